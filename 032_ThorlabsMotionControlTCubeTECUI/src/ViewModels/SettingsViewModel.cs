/*
 * Adapts a TEC configuration to the shared settings-collection view model, handing all display and
 * editing to one child ConfigSettingsViewModel, which also serves as the DataContext. The
 * constructor runs the base Initialize, resolves the active TEC settings, flags them as modified
 * when their InternalVersion is above zero, and only then initializes the child. Resolving
 * settings may keep prompting the user until a settings entry other than the current one is
 * chosen. If no device-specific settings exist, it falls back to settings built from the
 * configuration. Base-class overrides for putting, getting and restricting settings each forward
 * to the child.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.TCube.TECCLI;


namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        /// <summary>
        /// Single child instance created with the object; both ConfigSettingsViewModel and
        /// DataContext return it.
        /// </summary>
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();
        
        public SettingsViewModel(TECConfiguration settings) : base(settings, false, true, null)
        {
            Initialize();

            // Runs before the child is initialized because it can switch ShowCurrentSettings to
            // true, and the child receives that updated value.
            ThorlabsTECSettings localTECSettings = GetThorlabsTECSettings();

            // An InternalVersion of 0 leaves the settings unmodified; any value above 0 marks them
            // modified.
            CurrentSettingsModified = localTECSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, localTECSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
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

        #region Settings

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsTECSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            // Maps the base type's restricted-settings switch onto the child's editability.
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast yields null for settings that are not ITECDeviceSettings, and that null
            // is passed on unchanged.
            _configSettingsViewModel.PutSettings(deviceSettings as ITECDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            ITECDeviceSettings localSettings = deviceSettings as ITECDeviceSettings;

            _configSettingsViewModel.GetSettings(localSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsTECSettings();
        }

        private ThorlabsTECSettings GetThorlabsTECSettings()
        {
            // The prompt and device-specific lookup apply only when current settings are not being
            // shown.
            if(!ShowCurrentSettings)
            {
                //// force selection of settings file
                if ((DeviceSettingsFactory != null) && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                {
                    bool cancelled = false;

                    // Repeats until the actuator name differs from the current settings name or
                    // the user cancels; after a cancel the device-specific lookup still runs with
                    // the unchanged name.
                    while ((!cancelled) && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();

                        // The name is checked again before asking, so no message appears once a
                        // different entry has been chosen.
                        if ((ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()) && (MessageBox.Show("Please select TEC Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel))
                        {
                            cancelled = true;
                        }
                    }
                }

                //// get device specific settings
                ThorlabsTECSettings deviceSpecificSettings = ThorlabsTECSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (deviceSpecificSettings != null)
                {
                    return deviceSpecificSettings;
                }

                // Switching to current settings means later calls skip the prompt and lookup and
                // go straight to the configuration-based settings.
                ShowCurrentSettings = true;
            }

            return ThorlabsTECSettings.GetSettings(Settings);
        }

        #endregion

        #region IEditableSource

        /// <summary>
        /// Explicit interface members forward to inherited members of the same name.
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
