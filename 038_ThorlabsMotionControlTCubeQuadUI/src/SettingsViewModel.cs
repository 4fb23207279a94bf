/*
 * Shows the Quad device-specific settings by delegating to a ConfigSettingsViewModel, which it
 * also exposes as the data context. The protected overrides create the settings factory, put and
 * get settings and toggle editing, and each hands its work to the config view model.
 * GetThorlabsQuadSettings picks the settings to load, and may first make the user choose settings
 * other than the current ones.
 */
using System.Windows;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    /// <summary>
    ///  Creates the User Interface for Device Specific Settings for a Thorlabs.MotionControl.TCube.QuadCLI device
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(QuadConfiguration settings, Version version)
            : base(settings, false, true)
        {
            // Created before Initialize and before any settings are fetched, because the overrides
            // below dereference it.
            _configSettingsViewModel = new ConfigSettingsViewModel(version);

            Initialize();

            // Uses the same lookup as GetActiveSettings, so construction may already show the
            // settings UI.
            var deviceSettings = GetThorlabsQuadSettings();
            CurrentSettingsModified = deviceSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, deviceSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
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
            return new ThorlabsQuadSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast passes null on when deviceSettings is not IQuadDeviceSettings;
            // GetSettings below does the same.
            _configSettingsViewModel.PutSettings(deviceSettings as IQuadDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IQuadDeviceSettings quadDeviceSettings = deviceSettings as IQuadDeviceSettings;

            _configSettingsViewModel.GetSettings(quadDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsQuadSettings();
        }

        /// <summary>
        /// When current settings are not shown and the actuator name matches the current settings
        /// name, the settings UI is shown again and again until the name changes or the user
        /// cancels. Settings are then looked up by name, serial number and device type. If none are
        /// found, ShowCurrentSettings is set so later calls go straight to loading from Settings.
        /// </summary>
        private ThorlabsQuadSettings GetThorlabsQuadSettings()
        {
            // if we need to show a device settings page to get settings, do it here !
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancelled = false;
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings(); // shows the UI for this device, or changes the settings name OR we have cancelled out of our connection
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            var result = MessageBox.Show("Please select an Quad Settings before continuing", "Settings", MessageBoxButton.OKCancel);
                            // Cancel only ends the loop; the lookup below still runs with the
                            // unchanged name.
                            if (result == MessageBoxResult.Cancel)
                            {
                                cancelled = true;
                            }
                        }
                    }
                }

                ThorlabsQuadSettings deviceSettings = ThorlabsQuadSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (deviceSettings != null)
                {
                    return deviceSettings; // the settings we have requested are the currently loaded settings
                }
                
                ShowCurrentSettings = true;  // find the Current settings next time around
            }

            return ThorlabsQuadSettings.GetSettings(Settings);
        }

        #region IEditableSource

        /// <summary>
        /// Explicit interface members that forward to the base class's MarkAsModified and
        /// SetBusyState.
        /// </summary>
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
