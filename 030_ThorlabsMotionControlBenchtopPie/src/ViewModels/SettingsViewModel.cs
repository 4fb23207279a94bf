/*
 * Backs the benchtop piezo settings dialog. The collection base manages loading and storing
 * settings, while page content lives in a ConfigSettingsViewModel that also serves as the
 * DataContext. GetThorlabsPiezoSettings chooses between the named actuator settings and the
 * device's current settings, and may prompt the user first.
 */
using System.Windows;
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(PiezoConfiguration settings, PiezoSettingsOptions options)
            : base(settings, false, true, null)
        {
            // The config view model must exist before Initialize, because the overrides below
            // forward to it.
            _configSettingsViewModel = new ConfigSettingsViewModel(options);
            Initialize();

            var deviceSettings = GetThorlabsPiezoSettings();
            // An InternalVersion above 0 marks the current settings as modified, and 0 leaves them
            // unmodified.
            CurrentSettingsModified = deviceSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, 
                                                deviceSettings, 
                                                ShowCurrentSettings,
                                                settings.WorkingSettingsLoadOption);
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
            return new ThorlabsBenchtopPiezoSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as-cast passes null if the settings are not IPiezoDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as IPiezoDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var benchTopSettings = deviceSettings as IPiezoDeviceSettings;
            _configSettingsViewModel.GetSettings(benchTopSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsPiezoSettings();
        }

        private ThorlabsBenchtopPiezoSettings GetThorlabsPiezoSettings()
        {
            // While named settings are wanted but the actuator name still equals the current
            // settings name, the chooser is shown again; an OK/Cancel box repeats the loop until
            // the name changes or the user cancels.
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool stop = false;
                    while (!stop && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() &&
                            MessageBox.Show("Please select Piezo Settings before continuing", "Settings", MessageBoxButton.OKCancel) ==
                            MessageBoxResult.Cancel)
                        {
                            stop = true;
                        }
                    }
                }

                // If no named settings exist, it falls back to the current device settings and
                // sets ShowCurrentSettings, so later calls skip the named lookup.
                ThorlabsBenchtopPiezoSettings benchTopSettings = ThorlabsBenchtopPiezoSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (benchTopSettings != null)
                    return benchTopSettings;
                ShowCurrentSettings = true;
            }
            return ThorlabsBenchtopPiezoSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Explicit interface members forward to the base implementations.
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
