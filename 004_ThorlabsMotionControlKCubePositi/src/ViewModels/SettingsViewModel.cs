/*
 * Supplies the position aligner's page to the shared settings dialog; the base collection class
 * drives loading, saving and editability while one config page handles the fields. Construction
 * order matters: the page exists before Initialize, then the active settings are resolved, and
 * only then is the page given them. Resolving prefers a named actuator set. While the actuator is
 * still the manager's current-settings name, the user is asked to pick one. If no named set loads,
 * the view falls back to the device's current settings.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels
{
    /// <summary>
    /// Device specific settings pages of a position aligner, shown by the settings dialog.
    /// </summary>
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(PositionAlignerConfiguration settings, Version version)
            : base(settings, false, true)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(version);

            Initialize();

            var deviceSettings = GetThorlabsPositionAlignerSettings();
            // A set whose InternalVersion is above zero starts out marked as modified; version 0
            // leaves it unmodified.
            CurrentSettingsModified = deviceSettings.InternalVersion > 0;

            // ShowCurrentSettings is read after the lookup, which may have switched it to true.
            _configSettingsViewModel.Initialize(this, deviceSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        /// <summary>
        /// The dialog binds to the config page, not to this collection.
        /// </summary>
        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsPositionAlignerSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            // Restricted editing is handled entirely by the config page.
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast passes null for settings of any other type.
            _configSettingsViewModel.PutSettings(deviceSettings as IPositionAlignerDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _configSettingsViewModel.GetSettings(deviceSettings as IPositionAlignerDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            // Active settings go through the same lookup as construction, so it may prompt the
            // user again.
            return GetThorlabsPositionAlignerSettings();
        }

        private ThorlabsPositionAlignerSettings GetThorlabsPositionAlignerSettings()
        {
            if (!ShowCurrentSettings)
            {
                // Prompting happens only when a settings factory exists and ActuatorName still
                // equals the manager's current-settings name.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancelled = false;
                    // Loops until a different actuator is chosen or the user cancels the message
                    // box; OK brings the selection dialog back.
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            var result = MessageBox.Show("Please select an Position Aligner Settings before continuing", "Settings", MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.Cancel)
                            {
                                cancelled = true;
                            }
                        }
                    }
                }

                // Looks up the named set by actuator, serial number and type id; a null result
                // falls through to the current settings.
                ThorlabsPositionAlignerSettings deviceSettings = ThorlabsPositionAlignerSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (deviceSettings != null)
                {
                    return deviceSettings;
                }
                // This switch stays on the view model, so later lookups skip the named path.
                ShowCurrentSettings = true;
            }

            // Reached when current settings are shown or no named set was found.
            return ThorlabsPositionAlignerSettings.GetSettings(Settings);
        }

        #region IEditableSource

        /// <summary>
        /// Explicit interface members forward to the base class so the config page can flag edits
        /// and busy state.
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
