/*
 * Extends the definition view model with selection, in-sequence and verification-error state for
 * device lists in the sequencer. One constructor wraps a definition already in a sequence and
 * keeps an owner that can repair a mismatched stage. The other wraps a connected device that is
 * not in the sequence and reads its actuator name from the device's stored configuration. Every
 * IsSelected assignment calls back to the delegate passed at construction, so the caller can react
 * to selection changes.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Tools.WPF;
using ICommand = System.Windows.Input.ICommand;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceDeviceViewModel : SequenceDeviceDefinitionViewModel
    {
        #region Fields

        /// <summary>
        /// Set only by the definition-based constructor. With the device-based constructor it stays
        /// null, and FixDevice then does nothing.
        /// </summary>
        private ISequenceDeviceOwner _owner;
        private bool _isSelected;
        private readonly SelectionChangedDelegate _selectionChanged;
        private bool _inSequence;
        private bool _deviceVerificationError;

        public delegate void SelectionChangedDelegate();

        #endregion
        #region Command

        private ICommand _getFixDeviceRelayCommand;

        public ICommand ClickFixDeviceRelayCommand
        {
            get { return _getFixDeviceRelayCommand ?? (_getFixDeviceRelayCommand = new RelayCommand(FixDevice)); }
        }

        #endregion

        #region Constructor

        public SequenceDeviceViewModel(ISequenceDeviceOwner owner, DeviceDefinition deviceDefinition, SelectionChangedDelegate selectionChanged) : base(deviceDefinition)
        {
            _owner = owner;
            _selectionChanged = selectionChanged;
            InSequence = true;
            DeviceVerificationError = false;
        }

        public SequenceDeviceViewModel(GenericDeviceHolder.GenericDevice device, SelectionChangedDelegate selectionChanged) : base(new DeviceDefinition("",device))
        {
            _selectionChanged = selectionChanged;
            InSequence = false;
            try
            {
                var confUsed = DeviceManagerCLI.DeviceConfigurationManager.Instance.GetDeviceConfiguration(Definition.DeviceReference.Fullname);
                // The configuration's generic settings name becomes the actuator only for devices
                // that use or are actuators; all other devices get an empty name.
                Definition.Actuator = ((device.UsesActuators || device.IsActuator)) ? confUsed.DeviceSettingsGenericName : "";
                // Flags the device when the view model's device differs from the definition's
                // reference, or its description differs from the actuator name just assigned.
                DeviceVerificationError = (Device.Device != Definition.DeviceReference || Device.ExtendedDescription != Definition.Actuator);
            }
            catch (DeviceSettingsException)
            {
                // A DeviceSettingsException clears the actuator name and leaves
                // DeviceVerificationError at its default of false.
                Definition.Actuator = "";
            }
        }

        #endregion

        #region Properties

        public bool InSequence
        {
            get { return _inSequence; }
            set
            {
                _inSequence = value;
                RaisePropertyChanged(() => InSequence);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                // Runs after the change notification on every assignment, including one that sets
                // the same value again.
                _selectionChanged?.Invoke();
            }
        }

        #endregion

        #region Methods
        public string DeviceRefStr { get { return Device.ToString(); } }
        public string DeviceName {  get { return Definition.DeviceName;} }

        /// <summary>
        /// True only for the Valid member of DeviceValidTypes; every other validity state reads as
        /// false.
        /// </summary>
        public bool Valid { get { return Definition.IsValid == DeviceDefinition.DeviceValidTypes.Valid; } }

        public int ID { get { return Definition.DevicePrefix; } }


        public bool DeviceVerificationError
        {
            get { return _deviceVerificationError; }
            set
            {
                _deviceVerificationError = value;
                RaisePropertyChanged(() => DeviceVerificationError);
            }
        }

        public override string ToString()
        {
            return Definition.DeviceReference.ToString();
        }

        private void FixDevice()
        {
            // A matched stage needs no repair. Otherwise the owner, if one exists, is asked to fix
            // this device's stage.
            if (StageMatched) return;
            _owner?.FixDeviceStage(this);
        }

        #endregion
    }
}
