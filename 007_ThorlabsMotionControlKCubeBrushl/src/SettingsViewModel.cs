/*
 * Builds the state of the brushless K-Cube settings dialog: it chooses which settings object to
 * show and hands all page work to one ConfigSettingsViewModel. The constructor first creates that
 * view model and then runs the base Initialize. It fetches the active settings, and only after
 * that initializes the config view model with this object as its editable owner, so the pages see
 * settings that are already chosen. The editing, loading and saving overrides forward straight to
 * the config view model and cast the generic settings to motor settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels
{
    /// <summary>
    /// Settings dialog model of the brushless K-Cube; the pages are the config settings view
    /// model's, which is also the data context.
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        /// <summary>
        /// partNumber is the stage the device reports; it is the base of the settings chooser.
        /// </summary>
        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, Version version, IPIDTunerContent tunerContent, IResetStageToDefaultsHandler resetStageToDefaultsHandler, string partNumber)
            : base(motorMoveSettings, partNumber)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, version, tunerContent, resetStageToDefaultsHandler);
            Initialize();
            KCubeBrushlessMotorSettings settings = GetKCubeBrushlessMotorSettings();
            // Settings with an InternalVersion above zero count as already modified; for example,
            // 0 gives false and 2 gives true.
            CurrentSettingsModified = settings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, settings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;

        public override object DataContext => _configSettingsViewModel;

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new KCubeBrushlessMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _configSettingsViewModel.GetSettings(deviceSettings as IMotorDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetKCubeBrushlessMotorSettings();
        }

        /// <summary>
        /// The settings of the chosen actuator, asking for one while none is chosen; the device's
        /// current settings when the actuator has none stored.
        /// </summary>
        private KCubeBrushlessMotorSettings GetKCubeBrushlessMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                // The chooser loop runs only when a settings factory exists and the actuator is
                // still set to the current-settings name.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancelled = false;
                    // Each pass opens the device settings chooser. OK on the prompt repeats the
                    // loop, and Cancel ends it with the actuator name unchanged.
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && System.Windows.MessageBox.Show("Please select an Actuator before continuing", "Settings", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                        {
                            cancelled = true;
                        }
                    }
                }

                // Looks up the stored settings for the chosen actuator under this device's serial
                // number and type ID.
                KCubeBrushlessMotorSettings settings = KCubeBrushlessMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                // With no stored settings, the dialog switches to the device's current settings.
                // Later calls skip the actuator path because ShowCurrentSettings is now true.
                ShowCurrentSettings = true;
            }
            return KCubeBrushlessMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit forwards let the config view model mark changes and set the busy state
        /// through IEditableSource.
        /// </summary>
        void IEditableSource.MarkAsModified() => MarkAsModified();
        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state) => SetBusyState(vm, state);
    }
}
