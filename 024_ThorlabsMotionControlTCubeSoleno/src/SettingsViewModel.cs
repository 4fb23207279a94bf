/*
 * Top-level settings editor for a solenoid device, which also acts as the IEditableSource owner
 * that the settings view models report edits and busy state to. It picks the settings object to
 * load, either one stored under the actuator name or one built from the device configuration. It
 * passes every get, put and edit-permission request to a single ConfigSettingsViewModel, which is
 * also what the view binds to.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.TCube.SolenoidCLI;

namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    public class SettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        readonly ConfigSettingsViewModel _configSettingsViewModel = new ConfigSettingsViewModel();
        public SettingsViewModel(SolenoidConfiguration settings)
            : base(settings, false, true, null)
        {
            Initialize();

            var tcubeSettings = GetThorlabsTCubeSolenoidMotorSettings();
            // ConfigSettingsViewModel.PutSettings increments InternalVersion, so a positive value
            // is taken to mean the loaded settings were already changed.
            CurrentSettingsModified = tcubeSettings.InternalVersion > 0; // Settings changed
            _configSettingsViewModel.Initialize(this, tcubeSettings, ShowCurrentSettings, settings.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel { get { return _configSettingsViewModel; } }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsTCubeSolenoidSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        /// <summary>
        /// The as cast yields null for any other settings type, and the config view model then
        /// shows an error box instead of writing.
        /// </summary>
        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as ITCubeSolenoidDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var tcubeSettings = deviceSettings as ITCubeSolenoidDeviceSettings;
            _configSettingsViewModel.GetSettings(tcubeSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsTCubeSolenoidMotorSettings();
        }

        private ThorlabsTCubeSolenoidSettings GetThorlabsTCubeSolenoidMotorSettings()
        {
            if (!ShowCurrentSettings) // Settings stored on the HDD
            {
                // While the actuator name still equals the manager's current settings name, the
                // settings chooser is shown and the user is asked to pick solenoid settings; this
                // repeats until the name changes or they press Cancel.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    var doneSettingStuff = false;
                    while (!doneSettingStuff && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();

                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select Solenoid Settings before continuing",
                                    "Settings",
                                    MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {
                                doneSettingStuff = true;
                            }
                        }
                    }
                }

                // If nothing is stored for this actuator, serial number and device type, the
                // method switches to showing current settings and falls through to build them from
                // the configuration.
                var settings = ThorlabsTCubeSolenoidSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (settings != null)
                {
                    return settings;
                }
                // In case the settings cannot be found on the HDD, just show the current settings
                ShowCurrentSettings = true;
            }
            return ThorlabsTCubeSolenoidSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Explicit interface members forward to the base class's own methods, so view models that
        /// hold only IEditableSource can reach them.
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
