/*
 * Backs the dialog that picks custom run options for a sequence. Every edit writes straight into
 * the CustomRunOptions object passed in. DictionaryItemViewModel wraps one device entry of that
 * object's Devices dictionary and reads or writes its flags by key on each access.
 * SequenceRunOptionsViewModel builds one such item per device and a repeat-options view model. It
 * also exposes the step list and the first and last step from the same object. OK and Cancel only
 * close the dialog through DialogCloseFactory, which must be set before either command runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    /// <summary>
    /// Holds the dictionary and a key rather than the entry itself. Each property looks up
    /// _dictionary[_id] again, so removing the key from the dictionary would make the properties
    /// throw KeyNotFoundException.
    /// </summary>
    public class DictionaryItemViewModel : ObservableObject
    {
        private readonly Dictionary<DeviceDefinition, CustomRunDeviceItem> _dictionary;
        private readonly DeviceDefinition _id;

        public DictionaryItemViewModel(Dictionary<DeviceDefinition, CustomRunDeviceItem> dictionary, DeviceDefinition id)
        {
            _dictionary = dictionary;
            _id = id;
        }

        public string Name
        {
            get { return _id.DeviceReference.Fullname; }
        }

        public bool IsChecked
        {
            // IsChecked maps to the entry's IsRunEnabled, and IsEnabled below maps to
            // IsDeviceEnabled.
            get { return _dictionary[_id].IsRunEnabled; }
            set
            {
                _dictionary[_id].IsRunEnabled = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public bool IsEnabled
        {
            get { return _dictionary[_id].IsDeviceEnabled; }
            set
            {
                _dictionary[_id].IsDeviceEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }
    }

    public class SequenceRunOptionsViewModel : ObservableObject
    {
        private RepeatRunOptionsViewModel _repeatRunOptions;
        private readonly List<DictionaryItemViewModel> _deviceList;
        private readonly CustomRunOptions _runOptions;

        private ICommand _getOKRelayCommand;
        private ICommand _getCancelRelayCommand;

        public SequenceRunOptionsViewModel(CustomRunOptions runOptions)
        {
            _runOptions = runOptions;
            RepeatRunOptions = new RepeatRunOptionsViewModel(runOptions.RepeatOptions, null, false);
            // Items follow the dictionary's enumeration order, and each one shares the same
            // runOptions.Devices instance.
            _deviceList = runOptions.Devices.Select((KL => new DictionaryItemViewModel(runOptions.Devices, KL.Key))).ToList();
        }

        public IDialogCloseFactory DialogCloseFactory { get; set; }


        public ICommand ClickOKCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned after
                // that.
                return _getOKRelayCommand ?? (_getOKRelayCommand = new RelayCommand(OK));
            }
        }

        public ICommand ClickCancelCommand
        {
            get
            {
                return _getCancelRelayCommand ?? (_getCancelRelayCommand = new RelayCommand(Cancel));
            }
        }

        private void OK()
        {
            // There is nothing to apply on OK, because every property has already written into
            // _runOptions.
            DialogCloseFactory.CloseDialog();
        }

        public RepeatRunOptionsViewModel RepeatRunOptions
        {
            get
            {
                return _repeatRunOptions;
            }
            set
            {
                _repeatRunOptions = value;
                RaisePropertyChanged(() => RepeatRunOptions);
            }
        }

        private void Cancel()
        {
            // Cancel only closes the dialog and does not undo changes already written into
            // _runOptions.
            DialogCloseFactory.CancelDialog();
        }

        public List<DictionaryItemViewModel> DeviceList
        {
            get { return _deviceList; }
        }

        public SortedDictionary<int, string> SequenceSteps
        {
            // Returns the model's own dictionary rather than a copy.
            get{return _runOptions.SequenceSteps;}
        }

        public int FirstStep
        {
            get { return _runOptions.FirstStep; }
            set{
                // No range or order check is made against SequenceSteps or LastStep.
                _runOptions.FirstStep = value;
                RaisePropertyChanged(() => FirstStep);
            }
        }

        public int LastStep
        {
            get { return _runOptions.LastStep; }
            set
            {
                _runOptions.LastStep = value;
                RaisePropertyChanged(() => LastStep);
            }
        }
    }
}
