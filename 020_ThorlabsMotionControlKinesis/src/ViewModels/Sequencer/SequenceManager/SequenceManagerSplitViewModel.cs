/*
 * Provides the split-sequence function of the sequence manager. It reads the shared selection from
 * the info view model, checks whether the ticked devices can go into a new sequence with the given
 * name, and shows the outcome in SplitText and CanSplitSequence. The command asks for confirmation
 * with that same text, asks the collection to split, revalidates the sequences involved, rebuilds
 * the shared device lists and refreshes the text. The owning manager calls UpdateText every time
 * the shared data raises ContentUpdated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class SequenceManagerSplitViewModel : SequenceManagerFunctionViewModel
    {
        private string _splitText;
        private bool _canSplitSequence;
        private bool _splitMoveDevices;
        private ICommand _getSplitRelayCommand;

        public ICommand ClickSplitRelayCommand
        {
            get
            {
                // The command is created on first read and then reused.
                if (_getSplitRelayCommand == null) _getSplitRelayCommand = new RelayCommand(SplitSequence);
                return _getSplitRelayCommand;
            }
        }

        public SequenceManagerSplitViewModel(SequenceManagerSequenceInfoViewModel functionData) : base(functionData, "Split Sequence")
        {
        }

        public string SplitText
        {
            get { return _splitText; }
            set
            {
                _splitText = value;
                RaisePropertyChanged(() => SplitText);
            }
        }

        public bool SplitMoveDevices
        {
            get { return _splitMoveDevices; }
            set
            {
                _splitMoveDevices = value;
                RaisePropertyChanged(() => SplitMoveDevices);
            }
        }

        public bool CanSplitSequence
        {
            get => _canSplitSequence;
            set
            {
                _canSplitSequence = value;
                RaisePropertyChanged(() => CanSplitSequence);
            }
        }

        /// <summary>
        /// The checks run in order and the first one that fails sets the message. Example: the
        /// sequence has 3 devices and all 3 are ticked, so the text is "Cannot move all devices…".
        /// The name check uses case-sensitive string equality. SelectedSequence must be non-null,
        /// which UpdateText ensures before calling this.
        /// </summary>
        private bool UpdateSplitText()
        {
            if (_functionData.SelectedDevices.Count == 0)
            {
                SplitText = "Please select devices to move to new sequence";
                return false;
            }
            else if (_functionData.SelectedDevices.Count == _functionData.SequenceDevices.Count)
            {
                SplitText = $"Cannot move all devices from {_functionData.SelectedSequence.SequenceName} to new sequence";
                return false;
            }
            else if (string.IsNullOrEmpty(_functionData.NewSequenceName))
            {
                SplitText = $"Please enter a name for the new sequence";
                return false;
            }
            else if (_functionData.SequenceCollection.SequenceViewModels.AsEnumerable().Any(item => item.SequenceName == _functionData.NewSequenceName))
            {
                SplitText = $"Sequence {_functionData.NewSequenceName} already exists";
                return false;
            }
            // On success, each selected device's string form is appended after a comma, giving
            // "Create new Sequence using devices, X, Y" for two devices.
            SplitText = _functionData.SelectedDevices.Aggregate("Create new Sequence using devices", (i, j) => i + ", " + j);
            return true;
        }

        public override void UpdateText()
        {
            // An empty collection is reported before a missing selection; only the final branch
            // can enable the split.
            if (_functionData.SequenceCollection.SequenceViewModels.Count == 0)
            {
                SplitText = "No sequences available to be managed.";
                CanSplitSequence = false;
            }
            else if (_functionData.SelectedSequence == null)
            {
                SplitText = "Please select a sequence to manage.";
                CanSplitSequence = false;
            }
            else
            {
                CanSplitSequence = UpdateSplitText();
            }
        }

        private void SplitSequence()
        {
            // The confirmation shows the current SplitText, so that text must be up to date when
            // the command runs.
            var result = MessageBox.Show(SplitText, "Sequence Manager", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                SequencerViewModel newSequence;
                // Only the device IDs are passed to the collection, not the view models.
                var devices =
                    _functionData.SelectedDevices.AsEnumerable().Select(item => item.Device.Device)
                        .ToList();
                // If the collection reports failure, nothing is revalidated or refreshed.
                if (_functionData.SequenceCollection.SplitSequence(
                    _functionData.SelectedSequence, devices, out newSequence,
                    _splitMoveDevices, _functionData.RemoveEmptyEvents, _functionData.RemoveMergeTimes,
                    _functionData.NewSequenceName))
                {
                    // The source sequence is revalidated only when devices were moved out of it;
                    // the new sequence is always revalidated.
                    if (_splitMoveDevices)
                    {
                        _functionData.SelectedSequence.ValidateSequence(false, true);
                    }
                    newSequence.ValidateSequence(false, true);
                    // UpdateDevices raises ContentUpdated, which makes the manager refresh every
                    // function; the call that follows refreshes this one again.
                    _functionData.UpdateDevices();
                    UpdateText();
                }
            }
        }
    }
}
