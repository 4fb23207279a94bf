/*
 * Backs the piezo settings dialog. The base collection class drives loading and saving, while each
 * settings section is passed to and from a ConfigSettingsViewModel, which also serves as the
 * dialog's data context. Active settings come from a stored set named for the selected actuator.
 * When current settings are shown, or no stored set matches, they are built from the device
 * configuration instead.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings;
using Thorlabs.MotionControl.KCube.PiezoCLI;

namespace Thorlabs.MotionControl.KCube.PiezoUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        public SettingsViewModel(
            PiezoConfiguration settings,
            PiezoSettingsOptions options,
            FeedbackLoopControlViewModel.FeedbackControlMode feedbackControlMode
        )
        : base(settings)
        {
            // Created first because EnableRestrictedSettings, PutSettings, GetSettings and
            // DataContext all use this field.
            _configSettingsViewModel = new ConfigSettingsViewModel(options, feedbackControlMode);
            Initialize();

            var activeSettings = GetThorlabsPiezoSettings();
            // A settings object with InternalVersion above zero counts as already edited: version
            // 2 sets CurrentSettingsModified to true, while version 0 leaves it false.
            CurrentSettingsModified = activeSettings.InternalVersion > 0;

            // The config view model receives this object as its IEditableSource, which is how it
            // marks the settings modified or busy.
            _configSettingsViewModel.Initialize(this, activeSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;

        public override object DataContext => _configSettingsViewModel;

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new KCubePiezoSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast passes null on for settings that are not IPiezoDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as IPiezoDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var piezoSettings = deviceSettings as IPiezoDeviceSettings;
            _configSettingsViewModel.GetSettings(piezoSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsPiezoSettings();
        }

        private PiezoDeviceSettings GetThorlabsPiezoSettings()
        {
            if (!ShowCurrentSettings)
            {
                // While the actuator name still equals the current-settings name, the selection
                // dialog is shown again. The loop ends once another name is picked or the user
                // presses Cancel on the prompt.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancel = false;
                    while (!cancel && (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()))
                    {
                        ShowDeviceSettings();

                        if ((ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                            && (MessageBox.Show("Please select Piezo Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel))
                            cancel = true;
                    }
                }

                // If no stored set matches this actuator, serial number and device type,
                // ShowCurrentSettings is switched on. The configuration's own settings are then
                // used, and later calls skip the stored lookup.
                var settings = KCubePiezoSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                    return settings;
                else
                    ShowCurrentSettings = true;
            }
            return KCubePiezoSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit members forward to the base methods, exposing them only through
        /// IEditableSource.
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
