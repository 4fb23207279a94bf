/*
 * Connects the generic motor settings machinery to the stage's settings pages. The constructor
 * creates a ConfigSettingsViewModel, runs base initialization, reads the active settings and hands
 * them to that object. Afterwards the overrides forward editability, reads and writes to it.
 * GetThorlabsKVSMotorSettings prefers stored settings for a chosen actuator and prompts until one
 * is chosen or the user cancels. If none is found, it switches to the device's current settings.
 * The class also passes itself to Initialize as the editable source and relays modified and busy
 * notices to the base class.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;

namespace Thorlabs.MotionControl.VerticalStageUI.ViewModels
{
    public class SettingsViewModel : MotorSettingsViewModel, IEditableSource
    {

        #region Fields

        /// <summary>
        /// The only page container; it is also returned as DataContext, so the view binds to it
        /// rather than to this object.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        #endregion
        #region Constructor

        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, Version version, IResetStageToDefaultsHandler resetStageToDefaultsHandler, string baseSettingsID) : base(motorMoveSettings,baseSettingsID)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, version, resetStageToDefaultsHandler);
            // Base initialization comes before the lookup below, which reads base state such as
            // ShowCurrentSettings, ActuatorName and DeviceSettingsFactory.
            Initialize();

            KVSMotorSettings settings = GetThorlabsKVSMotorSettings();

            // A positive InternalVersion marks the loaded settings as already modified; a version
            // of 0 leaves them unmodified.
            CurrentSettingsModified = settings.InternalVersion > 0;
            // ShowCurrentSettings is read after the lookup, so it already reflects any fallback to
            // current device settings made there.
            _configSettingsViewModel.Initialize(this, settings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }
        #endregion

        #region Properties

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;
        public override object DataContext => _configSettingsViewModel;
        #endregion

        #region Methods

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            // This factory must be non-null for the actuator prompt in GetThorlabsKVSMotorSettings
            // to run.
            return new KVSMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The "as" cast hands null to the pages when the object is not motor settings.
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(settings,currentSettings,settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsKVSMotorSettings();
        }

        /// <summary>
        /// Returns stored settings for the chosen actuator when stored settings are being shown;
        /// otherwise it reads the device's current settings. A failed stored lookup sets
        /// ShowCurrentSettings to true and falls through to the current settings.
        /// </summary>
        private KVSMotorSettings GetThorlabsKVSMotorSettings()
        {
            // If user selects Current Device Settings then don't allow them to modify settings data file with unknown actuator, the next if statement ensures they choose one.
            if (!ShowCurrentSettings)
            {
                // The DeviceSettingsFactory has to be set before the call to ShowDeviceSettings, otherwise the Actuator Name will not get updated.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    // The loop ends either when the actuator name differs from the
                    // current-settings name, or when the user presses Cancel, which sets wait to
                    // true.
                    bool wait = false;
                    while (!wait && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {
                                wait = true;
                            }
                        }
                    }
                }

                // Lookup by actuator name, serial number and device type; null means nothing is
                // stored for that combination, including after a cancelled prompt.
                var settings = KVSMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (settings != null)
                {
                    return settings;
                }

                ShowCurrentSettings = true;
            }

            // Reached when current settings were shown from the start or after the fallback above.
            return KVSMotorSettings.GetSettings(Settings);
        }

        void IEditableSource.MarkAsModified()
        {
            // Explicit interface members forward to the base implementations, so pages holding
            // only IEditableSource still reach them.
            base.MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            base.SetBusyState(vm, state);
        }

        #endregion Methods
    }
}
