/*
 * Adapts laser source device settings to the shared settings collection screen and delegates field
 * editing to a ConfigSettingsViewModel, which is also the view's data context. On construction it
 * resolves the active settings, marks them modified when their internal version is above zero, and
 * hands them to the config view model with this object as the editable source. Reading, writing
 * and edit locking pass straight through to that view model, with the base settings cast to
 * ILaserSourceDeviceSettings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    using System.Windows;
    using DeviceManagerUI.ViewModels;
    using LaserSourceCLI;

    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        public SettingsViewModel(LaserSourceConfiguration settings)
            : base(settings)
        {
            // Runs before GetThorlabsLaserSettings, which reads ShowCurrentSettings, ActuatorName
            // and DeviceSettingsFactory from the base class.
            Initialize();

            ThorlabsLaserSourceSettings lss = GetThorlabsLaserSettings();

            // A saved internal version above zero counts as already modified, and version 0 does
            // not.
            CurrentSettingsModified = lss.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, lss, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;

        public override object DataContext => _configSettingsViewModel;

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsLaserSourceSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The cast with as passes null on when the settings object does not implement
            // ILaserSourceDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as ILaserSourceDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            ILaserSourceDeviceSettings lss = deviceSettings as ILaserSourceDeviceSettings;
            _configSettingsViewModel.GetSettings(lss, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsLaserSettings();
        }

        private ThorlabsLaserSourceSettings GetThorlabsLaserSettings()
        {
            // Named settings are used only when current settings are not being shown; otherwise
            // the device's own settings are returned below.
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    //Bad result, get new values.
                    bool cancelled = false;
                    // Keeps showing the device settings dialog until a name other than the current
                    // settings name is chosen or the prompt is cancelled, and pressing OK without
                    // a change repeats the loop.
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                            MessageBox.Show("Please select Laser Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        {
                            cancelled = true;
                        }
                    }
                }
                // Looks up the named settings for this serial number and device type.
                ThorlabsLaserSourceSettings lss = ThorlabsLaserSourceSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (lss != null)
                    return lss;

                // When no named settings are found, the view switches to current settings for
                // later calls and falls through to the fallback below.
                ShowCurrentSettings = true;
            }

            return ThorlabsLaserSourceSettings.GetSettings(Settings);
        }

        void IEditableSource.MarkAsModified()
        {
            // The explicit interface members forward to the base class methods of the same name.
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }
    }
}
