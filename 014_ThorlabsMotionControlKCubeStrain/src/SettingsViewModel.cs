/*
 * Backs the KCube strain gauge settings dialog with a SettingsCollectionViewModel whose editing
 * surface is a ConfigSettingsViewModel, which it also returns as DataContext. The base collection
 * class calls the overrides here to move settings into and out of that view model, to toggle
 * restricted editing and to get the active settings. Unless current settings are shown, settings
 * are looked up by actuator name, and the user may be prompted repeatedly to pick strain gauge
 * settings. If that lookup finds nothing, it falls back to the configuration's current settings.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;

namespace Thorlabs.MotionControl.KCube.StrainGaugeUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        public SettingsViewModel(StrainGaugeConfiguration settings) : base(settings, false, true)
        {
            // Base initialization runs before the settings lookup, which reads state it sets up
            // such as ShowCurrentSettings and ActuatorName.
            Initialize();
            var thorlabsStrainGaugeSettings = GetThorlabsStrainGaugeSettings();
            // A settings object whose InternalVersion is above zero starts out marked as modified.
            CurrentSettingsModified = thorlabsStrainGaugeSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, thorlabsStrainGaugeSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new KCubeStrainGaugeSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The cast gives null when the settings do not implement the strain gauge interface,
            // and that null is passed on.
            _configSettingsViewModel.PutSettings(deviceSettings as IStrainGaugeDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var strainGaugeSettings = deviceSettings as IStrainGaugeDeviceSettings;
            _configSettingsViewModel.GetSettings(strainGaugeSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsStrainGaugeSettings();
        }

        private KCubeStrainGaugeSettings GetThorlabsStrainGaugeSettings()
        {
            if (!ShowCurrentSettings)
            {
                // The actuator name matches the current-settings name only while no specific
                // strain gauge settings have been picked, so the user is prompted to choose.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    var done = false;
                    // The chooser is shown again after each OK while the name is still unchanged,
                    // and stops once a selection changes it or the user presses Cancel.
                    while (!done && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Strain Gauge Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {
                                done = true;
                            }
                        }
                    }
                }

                // A lookup by actuator name, serial number and device type may return null, for
                // example after a cancelled selection.
                var thorlabsStrainGaugeSettings = KCubeStrainGaugeSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (thorlabsStrainGaugeSettings != null)
                {
                    return thorlabsStrainGaugeSettings;
                }

                // Falling back also switches the view to current settings, so later calls skip the
                // actuator lookup.
                ShowCurrentSettings = true;
            }

            return KCubeStrainGaugeSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Explicit IEditableSource members forward to the inherited base implementations.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            base.MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }
    }
}
