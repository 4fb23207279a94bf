/*
 * Presents one inertial motor device's settings as a single configuration view model that also
 * serves as the view's data context. The base collection class calls the overrides here to load,
 * store and lock settings, and each override forwards to the ConfigSettingsViewModel. When named
 * settings are in use and the actuator name matches the manager's current settings name, the user
 * is prompted repeatedly to choose other settings. If no named settings load, it falls back to the
 * current settings. Child view models report edits and busy state back through the IEditableSource
 * members.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using System.Windows;


namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();

        public SettingsViewModel(InertialMotorConfiguration settings)
            :base(settings, false, true, null)
        {
            // Initialize runs before the settings are fetched, which leaves ActuatorName and
            // ShowCurrentSettings ready for GetThorlabsInertialMotorSettings.
            Initialize();

            ThorlabsInertialMotorSettings deviceSettings = GetThorlabsInertialMotorSettings();
            // A positive internal version marks the loaded settings as already modified. For
            // example, version 0 gives false and version 2 gives true.
            CurrentSettingsModified = deviceSettings.InternalVersion > 0;
            // This passes itself as the IEditableSource, so child edits come back through
            // MarkAsModified and SetBusyState.
            _configSettingsViewModel.Initialize(this, deviceSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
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
            return new ThorlabsInertialMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The "as" cast yields null when the settings are not inertial motor settings, and
            // that null is passed on unchanged.
            _configSettingsViewModel.PutSettings(deviceSettings as IInertialMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            IInertialMotorDeviceSettings deviceSettingsInstance = deviceSettings as IInertialMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(deviceSettingsInstance, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsInertialMotorSettings();
        }

        private ThorlabsInertialMotorSettings GetThorlabsInertialMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool canceled = false;
                    // The loop ends only when the user picks settings with a different name or
                    // presses Cancel on the prompt.
                    while (!canceled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select InertialMotor Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                canceled = true;
                        }
                    }

                }

                // After a cancel, this still attempts a lookup with the unchanged actuator name.
                ThorlabsInertialMotorSettings deviceSettings = ThorlabsInertialMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (deviceSettings != null)
                    return deviceSettings;

                // This switches the view model into current-settings mode, so later calls skip the
                // named lookup. The settings then come from the configuration below.
                ShowCurrentSettings = true;
            }

            return ThorlabsInertialMotorSettings.GetSettings(Settings);
        }

        #region IEditableSource
        /// <summary>
        /// This explicit implementation exposes the base method to child view models that hold only
        /// an IEditableSource.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            base.MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            base.SetBusyState(vm, state);
        }
        #endregion

    }

}
