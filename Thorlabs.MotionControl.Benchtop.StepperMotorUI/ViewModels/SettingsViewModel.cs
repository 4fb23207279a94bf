/*
 * Connects the generic MotorSettingsViewModel to a ConfigSettingsViewModel. The config view model
 * is the DataContext, and the base type's hooks for editing, putting and getting settings are
 * forwarded to it. The constructor builds the config view model, runs the base Initialize, fetches
 * the stepper settings and then initializes the config view model with this object as owner.
 * Fetching the settings can ask the user to choose an actuator first. The explicit IEditableSource
 * members pass MarkAsModified and SetBusyState through to the base type, so the page editors can
 * reach them through their owner.
 */
using System.Windows;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels
{
    /// <summary>
    /// The settings dialog's view model of a benchtop stepper motor channel; the pages are those of
    /// its config view model.
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, int hardwareVersion, bool usesJoystick, bool usePIDEncoding)
            : base(motorMoveSettings)
        {
            // The joystick and PID flags decide whether the Advanced page includes those editors.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, usesJoystick, usePIDEncoding);
            Initialize();

            // This call may show message boxes before the dialog opens.
            var settings = GetThorlabsStepperMotorSettings();
            // An InternalVersion of 0 leaves CurrentSettingsModified false; 1 or more sets it to
            // true.
            CurrentSettingsModified = settings.InternalVersion > 0;
            // This object is the owner passed on to every page editor. The current
            // ShowCurrentSettings value and the configuration's working load option are passed
            // along with it.
            _configSettingsViewModel.Initialize(this, settings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsBenchtopStepperMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        /// <summary>
        /// The as cast gives null for settings that are not IMotorDeviceSettings, and that null is
        /// passed on as it is.
        /// </summary>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _configSettingsViewModel.GetSettings(deviceSettings as IMotorDeviceSettings, currentSettings, settingsLoadOption);
        }

        /// <summary>
        /// This can prompt for an actuator again, as in the constructor, as long as
        /// ShowCurrentSettings is still false.
        /// </summary>
        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsStepperMotorSettings();
        }

        /// <summary>
        /// While the actuator name is still the current settings name, asks for an actuator until
        /// one is chosen or Cancel is pressed; without stored settings for it, the device's current
        /// settings are shown.
        /// </summary>
        private ThorlabsBenchtopStepperMotorSettings GetThorlabsStepperMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                var cancelled = false;
                // With no DeviceSettingsFactory, the loop is skipped and the current actuator name
                // is used as it is.
                while (DeviceSettingsFactory != null && !cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    ShowDeviceSettings();
                    // OK repeats the loop, and ShowDeviceSettings is called again. Cancel ends it
                    // with the actuator name unchanged.
                    if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()
                        && MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        cancelled = true;
                    }
                }
                // Settings are looked up under the actuator name, with the serial number and
                // device type of the current settings.
                var settings = ThorlabsBenchtopStepperMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                // Once no stored settings are found, the flag stays true, so later calls skip the
                // prompt and go straight to the device's current settings.
                ShowCurrentSettings = true;
            }
            return ThorlabsBenchtopStepperMotorSettings.GetSettings(Settings);
        }

        string IEditableActuatorSource.SerialNumber
        {
            get { return SerialNumber; }
        }

        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }
    }
}
