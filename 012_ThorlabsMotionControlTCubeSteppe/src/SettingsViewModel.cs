/*
 * Top-level settings view model for a T-Cube stepper motor. It owns a `ConfigSettingsViewModel`,
 * exposes it as the `DataContext`, and forwards loading, storing and editability of settings to
 * it. A hardware version of 3 or more turns on both the trinamics flag and the bow-parameters flag
 * of that view model. Fetching settings for a named actuator can repeatedly show the device
 * settings dialog until a real actuator is chosen or the user cancels. If no named settings are
 * found, it switches to the device's current settings. The editable-source interface members
 * forward to base members.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.TCube.StepperMotorCLI;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels
{
    public class SettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// Kept so that it can be passed to the actuator factory's device settings dialog.
        /// </summary>
        private readonly int _hardwareVersion;

        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, int hardwareVersion) : base(motorMoveSettings)
        {
            _hardwareVersion = hardwareVersion;
            // For example, `hardwareVersion` 3 passes true for both flags, while 2 passes false
            // for both.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, hardwareVersion >= 3, hardwareVersion>= 3);

            Initialize();
            
            var tSettings = GetThorlabsStepperMotorSettings();
            // A non-zero `InternalVersion` marks the current settings as modified.
            CurrentSettingsModified = tSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, tSettings, ShowCurrentSettings,
                motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsTCubeStepperMotorSettingsFactory();
        }

        /// <summary>
        /// Restricted settings are enabled or disabled as a whole through the config view model,
        /// not per panel.
        /// </summary>
        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// Does nothing when there is no factory, and falls back to the base behaviour for a
        /// factory that is not an `ActuatorSettingsFactory`. Otherwise it shows the dialog, and
        /// only a changed actuator name has any effect.
        /// </summary>
        protected override void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            { 
                var actuatorSettinsFactory = DeviceSettingsFactory as ActuatorSettingsFactory;
                if (actuatorSettinsFactory == null) //*** Old 'factory' - might not work in this new load settings context.
                {
                    base.ShowDeviceSettings();
                }
                else
                {
                    var newName = actuatorSettinsFactory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, null, Settings.SerialNo,
                        Settings.DeviceTypeID, _hardwareVersion, SettingsLoadOption, GetDeviceSettingsFactory());
                    if (newName != ActuatorName)
                    {
                        DeviceSettingsEdited = true;
                        if (SelectedSettingsEdited)
                        {
                            // Pending edits are stored before `ActuatorName` changes.
                            // `GetActiveSettings` looks up settings by `ActuatorName`, so storing
                            // afterwards would write the edits into the newly chosen actuator's
                            // settings.
                            PutSettings(GetActiveSettings());
                        }
                        ActuatorName = newName;
                        UpdateSettings();

                        // Saving becomes possible when either the selected settings were modified
                        // or the actuator choice was edited.
                        CanSave = SelectedSettingsModified || DeviceSettingsEdited;
                    }
                }
            }
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsStepperMotorSettings();
        }

        /// <summary>
        /// Returns the named actuator's settings when not showing current settings and a lookup
        /// succeeds; otherwise it returns the device's current settings.
        /// </summary>
        private ThorlabsTCubeStepperMotorSettings GetThorlabsStepperMotorSettings()
        {
            // When not using Current Settings, the Device Settings Name may not be valid, as no settings named
            // ActuatorName exist. The Device Settings form is then shown until either a valid (existing) setting
            // is chosen, or the user confirms they want to cancel.
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    var cancelled = false;
                    // Each pass shows the dialog. If the name still equals the current-settings
                    // name, an OK/Cancel prompt follows: OK repeats the loop and Cancel ends it.
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                            MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        {
                            cancelled = true;
                        }
                    }
                }

                // After a cancel, `ActuatorName` can still be the current-settings name. A null
                // result then falls through to the current settings.
                var tSettings = ThorlabsTCubeStepperMotorSettings.GetSettings(ActuatorName, Settings.SerialNo,
                    Settings.DeviceTypeID);
                if (tSettings != null)
                {
                    return tSettings;
                }

                ShowCurrentSettings = true;// If still can't get the setting, default to using current settings.
            }

            // Reached either directly or after the fallback above. Because `ShowCurrentSettings`
            // was set to true, later calls come straight here.
            return ThorlabsTCubeStepperMotorSettings.GetSettings(Settings);
        }

        #region IEditableActuatorSource

        /// <summary>
        /// The explicit interface members below only forward to the inherited members with the same
        /// names.
        /// </summary>
        string  IEditableActuatorSource.SerialNumber => SerialNumber;

        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        #endregion

    }
}
