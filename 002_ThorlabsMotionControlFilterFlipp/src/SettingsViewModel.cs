/*
 * Settings editor view model for one filter flipper. It decides which stored settings to show and
 * hands editing and transfer of their values to a ConfigSettingsViewModel, which is also the
 * view's DataContext. The base collection view model calls the overrides to read, write and lock
 * settings. The IEditableSource members let the child editor report edits and busy state back to
 * the base.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        /// <summary>
        /// Initialize runs before any settings are fetched. A nonzero InternalVersion marks the
        /// current settings as already modified.
        /// </summary>
        public SettingsViewModel(FilterFlipperConfiguration settings) : base(settings, false, true)
        {
            Initialize();

            var filterFlipperSettings = GetThorlabsFilterFlipperMotorSettings();
            CurrentSettingsModified = filterFlipperSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, filterFlipperSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        /// <summary>
        /// The view binds to the child editor rather than to this collection view model.
        /// </summary>
        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsFilterFlipperSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IFilterFlipperDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as IFilterFlipperDeviceSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsFilterFlipperMotorSettings();
        }

        /// <summary>
        /// When named settings are requested but the actuator name still equals the
        /// current-settings name, the settings chooser is shown again and again until a different
        /// name is picked or the user presses Cancel. If loading the named settings returns null,
        /// ShowCurrentSettings is switched on for good and the current settings are returned
        /// instead.
        /// </summary>
        private ThorlabsFilterFlipperSettings GetThorlabsFilterFlipperMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    // Ensure we have actual motor settings not the default settings
                    var cancel = false;
                    while (!cancel && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();

                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Filter Flipper Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {  // if user says cancel then exit, otherwise do nothing and show menu again.
                                cancel = true;
                            }
                        }
                    }
                }

                var filterFlipperSettings = ThorlabsFilterFlipperSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (filterFlipperSettings != null)
                {
                    return filterFlipperSettings;
                }
                ShowCurrentSettings = true;
            }

            return ThorlabsFilterFlipperSettings.GetSettings(Settings);
        }

        #region IEditableSource

        /// <summary>
        /// These explicit members expose the base's MarkAsModified and SetBusyState to the child
        /// editor, which received this object in the constructor.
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
