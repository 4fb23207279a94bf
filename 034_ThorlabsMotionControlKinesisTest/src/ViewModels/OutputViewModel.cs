/*
 * Keeps a bounded, filterable log of timestamped output items. Every AddItem overload builds an
 * OutputItem and queues the add through the dispatcher. There the item goes into a backing list
 * capped at three times OutputLimit and, if its type passes OutputFlags, into the bound Output
 * collection capped at OutputLimit. Changing OutputFlags, directly or through the ShowComments,
 * ShowRx and ShowTx toggles, rebuilds Output from the backing list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    public class OutputViewModel : ObservableObject, IOutputView
    {
        private int _outputLimit;

        private ObservableCollection<OutputItem> _output;

        private ICommand _getClearRelayCommand;

        private bool _pauseOutput;

        private OutputTypes _outputFlags;

        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();

        /// <summary>
        /// Backing history of every unpaused item of any type, kept larger than Output so a filter
        /// change can refill Output with items that were hidden when added.
        /// </summary>
        private readonly List<OutputItem>  _collection = new List<OutputItem>();

        private double _deviceOutputWidth;

        private bool _hideStatus;

        public ICommand ClickClearOutputCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _getClearRelayCommand ?? (_getClearRelayCommand = new RelayCommand(Clear));
            }
        }

        public OutputViewModel()
        {
            // OutputLimit must be set before OutputFlags. The flags value differs from the default
            // of zero, so assigning it runs UpdateOutput, which uses the limit and creates the
            // first Output collection.
            OutputLimit = 200;
            OutputFlags = OutputTypes.Comment | OutputTypes.Response | OutputTypes.TxData | OutputTypes.RxData |
                          OutputTypes.Error;
        }

        #region Classes

        public class OutputItem
        {
            public OutputItem(OutputTypes outputType, string text)
            {
                Text = text;
                OutputType = outputType;
                // Stamped when the item is constructed, before the dispatcher runs the add.
                Time = DateTime.Now;
            }

            public string Text { get; private set; }

            public OutputTypes OutputType { get; private set; }

            public DateTime Time { get; private set; }
        }

        public class ExtendedOutputItem : OutputItem
        {
            public ExtendedOutputItem(OutputTypes outputType, string text, Dictionary<string, object> data) : base(outputType, text)
            {
                Data = data;
            }

            public ExtendedOutputItem(OutputTypes outputType, string text, Exception ex)
                : base(outputType, text)
            {
                // Keeps only the exception message, under the single key Detail.
                Data = new Dictionary<string, object>()
                {
                    {"Detail", ex.Message},
                };
            }

            public Dictionary<string, object> Data { get; private set; }
        }
        #endregion


        [Flags]
        public enum OutputTypes
        {
            Comment = 0x0010,
            Response = 0x0020,

            TxData = 0x0001,
            RxData = 0x0002,

            Error = 0x0100,
        }

        public void AddItem(OutputTypes outputType, string text)
        {
            AddItem(new OutputItem(outputType, text));
        }

        public void AddItem(OutputTypes outputType, string text, Dictionary<string, object> data)
        {
            AddItem(new ExtendedOutputItem(outputType, text, data));
        }

        public void AddItem(OutputTypes outputType, string text, Exception ex)
        {
            AddItem(new ExtendedOutputItem(outputType, text, ex));
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddItem(OutputItem item)
        {
            _dispatcher.BeginInvoke(() =>
            {
                // Paused items are discarded rather than stored, so unpausing or changing filters
                // never brings them back.
                if (PauseOutput) return;
                _collection.Add(item);

                // With OutputLimit 200 the backing list holds at most 600 items; adding the 601st
                // removes the single oldest entry.
                if (_collection.Count > (3 * OutputLimit))
                {
                    _collection.RemoveRange(0, _collection.Count - 3 * OutputLimit);
                }

                // HasFlag is true when every bit of the item's type is set in the current flags.
                if (OutputFlags.HasFlag(item.OutputType))
                {
                    Output.Add(item);

                    // A loop rather than a single removal lets Output shrink to a lowered
                    // OutputLimit on the next visible add.
                    while (Output.Count > OutputLimit)
                    {
                        Output.RemoveAt(0);
                    }
                }
            });
        }

        /// <summary>
        /// Updates the output.
        /// </summary>
        private void UpdateOutput()
        {
            // Builds a new collection holding the newest matching items. With 450 matching and a
            // limit of 200, the first 250 are skipped.
            var list = _collection.Where(item => OutputFlags.HasFlag(item.OutputType)).ToList();
            Output = list.Count <= OutputLimit
                ? new ObservableCollection<OutputItem>(list)
                : new ObservableCollection<OutputItem>(list.Skip(Math.Max(0, list.Count - OutputLimit)));
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        private void Clear()
        {
            _collection.Clear();
            // Assigning a new empty collection raises the Output notification, so bindings see the
            // cleared list.
            Output = new ObservableCollection<OutputItem>(_collection);
        }

        public int OutputLimit
        {
            get
            {
                return _outputLimit;
            }
            set
            {
                // Neither list is trimmed here; the new limit applies on the next add or filter
                // change.
                _outputLimit = value;
                RaisePropertyChanged(() => OutputLimit);
            }
        }

        public double DeviceOutputWidth
        {
            get => _deviceOutputWidth;
            set
            {
                _deviceOutputWidth = value;
                RaisePropertyChanged(() => DeviceOutputWidth);
            }
        }

        public void SetDeviceOutputWidth(double width)
        {
            // Writes the field directly, so unlike the DeviceOutputWidth setter no notification is
            // raised.
            _deviceOutputWidth = width;
        }

        public event EventHandler<bool> HideStatusStateChanged;
        public void UpdateHideStatus(bool hideStatus)
        {
            // Notifies bindings without raising HideStatusStateChanged, unlike the HideStatus
            // setter.
            _hideStatus = hideStatus;
            RaisePropertyChanged(() => HideStatus);
        }

        public bool HideStatus
        {
            get => _hideStatus;
            set
            {
                // The event fires only on an actual change, after the property notification.
                if (_hideStatus != value)
                {
                    _hideStatus = value;
                    RaisePropertyChanged(() => HideStatus);
                    HideStatusStateChanged?.Invoke(this, _hideStatus);
                }
            }
        }

        public bool PauseOutput
        {
            get
            {
                return _pauseOutput;
            }
            set
            {
                _pauseOutput = value;
                RaisePropertyChanged(() => PauseOutput);
            }
        }

        public ObservableCollection<OutputItem> Output
        {
            get
            {
                return _output;
            }
            set
            {
                _output = value;
                RaisePropertyChanged(() => Output);
            }
        }

        public OutputTypes OutputFlags
        {
            get
            {
                return _outputFlags;
            }
            set
            {
                if (_outputFlags != value)
                {
                    _outputFlags = value;
                    RaisePropertyChanged(() => OutputFlags);
                    UpdateOutput();
                    // The three toggles derive from the flags, so they are notified after every
                    // flag change.
                    RaisePropertyChanged(() => ShowComments);
                    RaisePropertyChanged(() => ShowRx);
                    RaisePropertyChanged(() => ShowTx);
                }
            }
        }

        public bool ShowComments
        {
            get
            {
                return _outputFlags.HasFlag(OutputTypes.Comment);
            }
            set
            {
                if (value)
                {
                    // Goes through the OutputFlags setter, so toggling rebuilds Output. The
                    // notification below still fires when the bit was already set.
                    OutputFlags |= OutputTypes.Comment;
                }
                else
                {
                    OutputFlags &= ~OutputTypes.Comment;
                }
                RaisePropertyChanged(() => ShowComments);

            }
        }

        public bool ShowRx
        {
            get
            {
                return _outputFlags.HasFlag(OutputTypes.RxData);
            }
            set
            {
                if (value)
                {
                    OutputFlags |= OutputTypes.RxData;
                }
                else
                {
                    OutputFlags &= ~OutputTypes.RxData;
                }
                RaisePropertyChanged(() => ShowRx);

            }
        }

        public bool ShowTx
        {
            get
            {
                return _outputFlags.HasFlag(OutputTypes.TxData);
            }
            set
            {
                if (value)
                {
                    // Same pattern as ShowComments, for the TxData bit.
                    OutputFlags |= OutputTypes.TxData;
                }
                else
                {
                    OutputFlags &= ~OutputTypes.TxData;
                }
                RaisePropertyChanged(() => ShowTx);

            }
        }
    }
}
