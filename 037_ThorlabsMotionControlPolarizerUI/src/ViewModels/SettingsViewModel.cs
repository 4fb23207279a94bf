namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    using System;
    using System.Windows;

    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.PolarizerCLI;

    /// <summary>
    /// This class controls the "Settings" tabs that user will enter when they click the SETTINGS button on the UI.
    /// It inherits from the Device Manager SettingsCollectionViewModel, but it extends the properties that are cached in the 
    /// settings file to include properties relevant to this controller.  If this is not relevant for your controller software there
    /// is no reason to change this implementation, on the other hand, if you have device specific settings (such as options for
    /// different actuators) then you should modify the code to fit your needs. 
    /// 
    /// This class handles the state and logic of changing which settings a user will want to use. Some settings are per device and 
    /// some are true for all settings. The UI handles this logic internaly, it will save all the property values currently being
    /// used. If the user changes the device to connect to while the UI is open, if the setting are all the same nothing is saved.
    /// However, if the settings are different, the previous device's settings are saved, and the new settings are being used.
    /// If the user changes the value of a setting, the UI is disconnect from any saved device's and all the settings are used
    /// until this UI is save (using the SAVE button)
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="paddleCount">The number of paddles in this device.</param>
        /// <param name="maxTravel">The maximum travel for the paddles in this device.</param>
        public SettingsViewModel(PolarizerConfiguration settings, short paddleCount, Decimal maxTravel)
            : base(settings, false, true, null)
        {
            // The config view model has to exist before Initialize runs, because base overrides
            // such as PutSettings and EnableRestrictedSettings write to it.
            _configSettingsViewModel = new ConfigSettingsViewModel(paddleCount, maxTravel);

            Initialize();

			// This must come after Initialize so that ShowCurrentSettings, ActuatorName and
			// Settings are already set up; it may also show a dialog asking the user to pick
			// settings.
			var polarizerSettings = GetThorlabsPolarizerMotorSettings();
			// The settings count as modified whenever the loaded settings have an InternalVersion
			// above zero.
			CurrentSettingsModified = polarizerSettings.InternalVersion > 0;

			_configSettingsViewModel.Initialize(this, polarizerSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        /// <summary>
        /// Gets the view model associated with the configuration settings.
        /// </summary>
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        /// Gets the data context for the device setup tab
        /// </summary>
        public override object DataContext
        {
            // The device setup tab binds to the config view model, not to this class.
            get { return _configSettingsViewModel; }
        }

        /// <summary>
        /// Gets the device configuration setting factory.
        /// </summary>
        /// <returns>
        /// A <see cref="DeviceSettingsFactory"/> object specific to this controller.
        /// </returns>
        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsPolarizerSettingsFactory();
        }

        /// <summary>
        /// Enables users to enter or edit the internal settings of the device. Please note that editing internal parameters outside
        /// the permissible ranges may lead to the device not working at all or properly.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> the restricted settings view and editing should be enabled.</param>
        protected override void EnableRestrictedSettings(bool enable)
        {         
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// Puts the settings in to the viewmodel.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // A settings object that does not implement IPolarizerDeviceSettings reaches the
            // config view model as null.
            _configSettingsViewModel.PutSettings(deviceSettings as IPolarizerDeviceSettings);
        }

        /// <summary>
        /// Gets the settings that are in the view model.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="currentSettings">if set to <c>true</c> [current settings].</param>
        /// <param name="settingsLoadOption">The settings load option.</param>
        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as IPolarizerDeviceSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
        }

        /// <summary>
        /// Retrieves the configuration settings from the device, as opposed to <see cref="DeviceManagerUI.ViewModels.SettingsCollectionViewModel.Settings"/>, which contains data from the INI file. 
        /// This method is only called when the device has been selected, <see cref="DeviceManagerUI.ViewModels.SettingsCollectionViewModel.ShowCurrentSettings" /> 
        /// is equal to <see langword="true" />, and the <see cref="DeviceManagerUI.SettingsViewHostUI" /> calls its <see cref="DeviceManagerUI.SettingsViewHostUI.InitializeSettings" />
        /// method passing the actuator's serial number and device type id. If the settings equal those already saved in the INI file, this method should set 
        /// <see cref="DeviceManagerUI.ViewModels.SettingsCollectionViewModel.ShowCurrentSettings" /> to <see langword="false" />.
        /// </summary>
        /// <returns>An INI file section of the Device Configuration settings.</returns>
        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsPolarizerMotorSettings();
        }

        /// <summary>
        /// Runs the appropriate over ride of the PolarizerSettings associated with this device. This is a helper method that
        /// retrieves the Device Configuration settings from the accordance device registry using the 
        /// <see cref="ThorlabsPolarizerSettings" /> helper class.
        /// </summary>
        /// <returns>An INI file section of the Device Configuration settings.</returns>
        private ThorlabsPolarizerSettings GetThorlabsPolarizerMotorSettings()
        {
            // When current device settings are not shown, the settings are looked up by actuator
            // name, serial number and device type, and the INI-based Settings are used only as a
            // fallback.
            if (!ShowCurrentSettings)
            {
                // While the actuator name still equals the current settings name, no
                // polarizer-specific settings have been picked, so the user is asked to choose
                // some first.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    // Force the Polarizer to get its settings.
                    bool cancel = false;
                    // The loop repeats until the user picks different settings or presses Cancel;
                    // the prompt is skipped once the choice has already changed.
                    while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                            MessageBox.Show("Please select Polarizer Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        {
                            cancel = true;
                        }
                    }
                }
                // If Cancel was pressed, the lookup still runs with the unchanged name and may
                // return null.
                var settings = ThorlabsPolarizerSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (settings != null)
                {
                    return settings;
                }
                // When no named settings are found, this switches to showing the current settings,
                // which changes later calls to this method, and falls through to build settings
                // from Settings.
                ShowCurrentSettings = true;
            }
            return ThorlabsPolarizerSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Explicit interface members forward to the base methods so the config view model can
        /// report edits and busy state back through IEditableSource.
        /// </summary>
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
