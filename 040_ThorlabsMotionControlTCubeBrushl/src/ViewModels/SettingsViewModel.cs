/*
 * Supplies the settings dialog for the brushless motor by adapting the generic motor settings view
 * model to a ConfigSettingsViewModel that holds the editable fields. Settings loading, saving and
 * the editable state are all passed on to that inner view model. The view uses it as the data
 * context. The active settings come from the stored settings for the selected actuator. If no
 * actuator has been chosen, the user is asked to pick one. If no stored settings exist, the view
 * model switches to the device's current settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.TCube.BrushlessMotorUI.ViewModels
{
    public class SettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class
        /// </summary>
        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler)
            : base(motorMoveSettings)
        {
            // Built before base.Initialize, because the overrides below forward to this field.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, tunerContent, resetStageToDefaultsHandler);
            base.Initialize();
            BrushlessMotorSettings thorlabsMotorSettings = GetThorlabsBrushlessMotorSettings();
            // A positive InternalVersion marks the loaded settings as already modified.
            CurrentSettingsModified = thorlabsMotorSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, thorlabsMotorSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
            return;
        }


        public ConfigSettingsViewModel ConfigSettingsViewModel 
        { 
            get
            {
                return _configSettingsViewModel;
            }
        }


        public override object DataContext
        {
            get
            {
                return _configSettingsViewModel;
            }
        }


        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new BrushlessMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// The `as` cast passes null to the inner view model when the settings are not
        /// IMotorDeviceSettings.
        /// </summary>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings); 
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IMotorDeviceSettings motorDeviceSettings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(motorDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        /// <summary>
        /// Chooses the stored settings for the selected actuator. It falls back to the device's
        /// current settings, and that switch persists through ShowCurrentSettings.
        /// </summary>
        private BrushlessMotorSettings GetThorlabsBrushlessMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                // An actuator name equal to the current-settings name means no real actuator is
                // selected yet, so the user is asked to choose one.
                if (DeviceSettingsFactory != null && (ActuatorName == Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager.Instance.CurrentSettingsName()))
                {
                    bool settingsLoaded = false;
                    // Repeats until the name changes or the user cancels. Pressing OK with no
                    // selection shows the selection dialog again.
                    while (!settingsLoaded && (ActuatorName == Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();       // request actuator selection
                        if ((ActuatorName == Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager.Instance.CurrentSettingsName()) && (System.Windows.MessageBox.Show("Please select an Actuator before continuing", "Settings", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel))
                        {
                            // Cancel ends the loop even though the current-settings name is still
                            // selected.
                            settingsLoaded = true;     // stop loop current actuator still returned
                        }
                    }
                }

                BrushlessMotorSettings settings = BrushlessMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                // No stored settings for this actuator, serial and device type, so this call and
                // later ones use the device's current settings.
                ShowCurrentSettings = true;
            }
            return BrushlessMotorSettings.GetSettings(Settings);
        }
        /// <summary>
        /// Explicit interface members forwarding to the inherited serial number, modified marker
        /// and busy-state setter.
        /// </summary>
        string IEditableActuatorSource.SerialNumber => SerialNumber;
        void IEditableSource.MarkAsModified() => MarkAsModified();
        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state) => SetBusyState(vm, state);
    }
}
