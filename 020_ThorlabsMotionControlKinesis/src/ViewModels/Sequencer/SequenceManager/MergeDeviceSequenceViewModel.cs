/*
 * Drives a dialog that lets the user choose how two device sequences for the same device are
 * combined. SetData receives a Data object that builds four display lists up front, one per
 * MergeConfictResult choice. After that, changing MergeResolution or calling SetData only swaps
 * which list Results exposes. The view model is a lazily created singleton, so the resolution
 * choice, the UseForAllSubsequent flag and the window position stay on the single instance across
 * uses, and Reset clears only the flag. SetData must run before MergeResolution is changed or
 * SerialNo is read, since both dereference the stored Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager
{
    public class MergeDeviceSequenceViewModel : ObservableObject
    {
        /// <summary>
        /// Double-checked locking: volatile makes an instance written inside the lock visible to
        /// threads taking the unlocked fast path, and the second null test stops two threads that
        /// both passed the first test from each creating an instance.
        /// </summary>
        private static volatile MergeDeviceSequenceViewModel _instance;
        private static object _instanceLock = new Object();

        private bool _useForAllSubsequent;
        private MergeConfictResult _mergeResolution;

        private Data _data;
        private ObservableCollection<ObservableObject> _result;
        private ICommand _getOKRelayCommand;
        public IDialogCloseFactory DialogCloseFactory { get; set; }

        public static MergeDeviceSequenceViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                            _instance = new MergeDeviceSequenceViewModel();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// NaN marks that no window position has been stored yet.
        /// </summary>
        double _windowTop = double.NaN;
        double _windowLeft = double.NaN;

        /// <summary>
        /// The constructor is protected so callers go through Instance; a fresh instance starts
        /// with the first sequence's actions selected and the flag cleared.
        /// </summary>
        protected MergeDeviceSequenceViewModel()
        {
            _useForAllSubsequent = false;
            _mergeResolution = MergeConfictResult.UseFirst;
        }

        public ICommand ClickOKCommand
        {
            get
            {
                return _getOKRelayCommand ??
                       (_getOKRelayCommand = new RelayCommand(OK));
            }
        }

        /// <summary>
        /// DialogCloseFactory must be assigned before the OK command runs, as it is used without a
        /// null check.
        /// </summary>
        private void OK()
        {
            DialogCloseFactory.CloseDialog();
        }

        public bool UseForAllSubsequent
        {
            get { return _useForAllSubsequent; }
            set
            {
                _useForAllSubsequent = value;
                RaisePropertyChanged(() => UseForAllSubsequent);
            }
        }

        public MergeConfictResult MergeResolution
        {
            get { return _mergeResolution; }
            set
            {
                _mergeResolution = value;
                RaisePropertyChanged(() => MergeResolution);
                // Swaps Results to the precomputed list for the new choice, so the preview follows
                // the selection at once.
                ShowOutput();
            }
        }

        public void SetData(Data data)
        {
            _data = data;
            ShowOutput();
        }

        public class Data
        {
            readonly string _serialNo;
            /// <summary>
            /// Sized four, with one slot for each choice the constructor fills.
            /// </summary>
            readonly ArrayByEnum<ObservableCollection<ObservableObject>, MergeConfictResult> _outputs = new ArrayByEnum<ObservableCollection<ObservableObject>, MergeConfictResult>(4); 

            public Data(DeviceSequenceXML first, DeviceSequenceXML second)
            {
                _serialNo = first.DeviceName;
                
                _outputs[MergeConfictResult.UseFirst] = new ObservableCollection<ObservableObject>(BuildCollection(first.DeviceActions));

                _outputs[MergeConfictResult.UseSecond] = new ObservableCollection<ObservableObject>(BuildCollection(second.DeviceActions));

                // The lists are concatenated, not interleaved: with first actions A,B and second
                // actions C this yields A,B,C, and the list below yields C,A,B.
                var firstSecond = new List<DeviceActionXML>(first.DeviceActions);
                firstSecond.AddRange(second.DeviceActions);
                _outputs[MergeConfictResult.UseFirstBeforeSecond] = new ObservableCollection<ObservableObject>(BuildCollection(firstSecond));

                var secondFirst = new List<DeviceActionXML>(second.DeviceActions);
                secondFirst.AddRange(first.DeviceActions);
                _outputs[MergeConfictResult.UseSecondBeforeFirst] = new ObservableCollection<ObservableObject>(BuildCollection(secondFirst));
            }

            public string SerialNo
            { get { return _serialNo; } }

            public ObservableCollection<ObservableObject> this[MergeConfictResult index]
            {
                get { return _outputs[index]; }
            }
            /// <summary>
            /// Flattens actions into one list in which each action row is followed by rows for its
            /// parameters; an action A with parameters p1,p2 followed by an action B with none
            /// gives A, p1, p2, B.
            /// </summary>
            private List<ObservableObject> BuildCollection(IEnumerable<DeviceActionXML> source)
            {
                List<ObservableObject> collection = new List<ObservableObject>();
                foreach (var deviceActionXml in source)
                {
                    collection.Add(new DeviceActionXMLViewModel(deviceActionXml));
                    collection.AddRange(deviceActionXml.Parameters.Select(parameter => new NameValuePairViewModel(parameter)));

                }

                return collection;
            }
        }

        public ObservableCollection<ObservableObject> Results
        {
            get { return _result; }
            set
            {
                _result = value;
                RaisePropertyChanged(() => Results);
            }
        }

        public double WindowTop
        {
            get { return _windowTop; }
            set
            {
                _windowTop = value;
                RaisePropertyChanged(() => WindowTop);
            }
        }

        public double WindowLeft
        {
            get { return _windowLeft; }
            set
            {
                _windowLeft = value;
                RaisePropertyChanged(() => WindowLeft);
            }
        }

        public string SerialNo
        {
            get { return _data.SerialNo; }
        }

        private void ShowOutput()
        {
            Results = _data[_mergeResolution];
        }

        public void Reset()
        {
            // The field is written directly, so no PropertyChanged notification is raised for this
            // change.
            _useForAllSubsequent = false;
        }
    }
}
