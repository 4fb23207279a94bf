/*
 * Shows one device's motor settings for editing and works out which named settings set to load.
 * The constructor builds the config view model, runs the base Initialize, loads settings through
 * GetDeviceSettings, and only then initializes the config view model with them. After that the
 * base class calls back into the overrides here. PutSettings and GetSettings move motor settings
 * to and from the config view model, and EnableRestrictedSettings toggles its editability.
 * ShowDeviceSettings lets the user switch to another named set, and UpdateSettings then refreshes
 * the actuator details. When no named set can be loaded, GetDeviceSettings falls back to settings
 * built from the device's current configuration.
 */
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    public class ISCSettingsViewModel : SettingsCollectionViewModel, IEditableActuatorSource
    {
        /// <summary>
        /// Holds the details of the selected named settings. It is replaced on every UpdateSettings
        /// and exposed through DeviceSettingsActuator for binding.
        /// </summary>
        private DeviceSettingsActuatorViewModel _deviceSettingsActuator;
        private readonly ISCConfigSettingsViewModel _configSettingsViewModel;
        private readonly int _hardwareVersion;

        public ISCSettingsViewModel(IMotorMoveSettings motorMoveSettings, int hardwareVersion, bool ignoresHomeVelocity, bool usesPotSettings)
            : base(motorMoveSettings.DeviceConfiguration, false)
        {
            _hardwareVersion = hardwareVersion;
            // Both feature flags are true from hardware version 3 upward. Version 2 passes false
            // for both, while version 3 or 4 passes true for both.
            _configSettingsViewModel = new ISCConfigSettingsViewModel(motorMoveSettings.UnitConverter, hardwareVersion >= 3, hardwareVersion >= 3, usesPotSettings, ignoresHomeVelocity);
            Initialize();

            var settings = GetDeviceSettings();
            // Settings with InternalVersion 0 start out unmodified. Any higher version, such as 1,
            // marks the current settings as already modified.
            CurrentSettingsModified = settings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, settings as GenericMotorCLI.Settings.IMotorDeviceSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
            
        }

        protected override void UpdateSettings()
        {
            base.UpdateSettings();
            // This runs after the base refresh, so SettingsNameDisplay already holds the newly
            // chosen name. Assigning through the property raises the change notification for the
            // view.
            DeviceSettingsActuator = new DeviceSettingsActuatorViewModel(DeviceSettingsManager.Instance.SettingsDetails(SettingsNameDisplay));
                
        }

        public DeviceSettingsActuatorViewModel DeviceSettingsActuator
        {
            get { return _deviceSettingsActuator; }
            set
            {
                _deviceSettingsActuator = value;
                RaisePropertyChanged(() => DeviceSettingsActuator);
            }
        }

        public ISCConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new ThorlabsLongTravelStageSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            {
                // A factory that is not an ActuatorSettingsFactory gets the base dialog. Only an
                // actuator factory receives the hardware version and the factory from
                // GetDeviceSettingsFactory.
                var factory = DeviceSettingsFactory as ActuatorSettingsFactory;
                if (factory == null)
                {
                    base.ShowDeviceSettings();
                    return;
                }

                string result = factory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, null, Settings.SerialNo, Settings.DeviceTypeID, _hardwareVersion, SettingsLoadOption, GetDeviceSettingsFactory());

                // If the dialog returns the same name, nothing was picked and all state is left as
                // it is.
                if (result != ActuatorName)
                {
                    DeviceSettingsEdited = true;

                    // Pending edits are written while ActuatorName still names the old set,
                    // because GetActiveSettings resolves by that name. If the name were reassigned
                    // first, the edits would land in the newly picked set.
                    if (SelectedSettingsEdited)
                        PutSettings(GetActiveSettings());

                    ActuatorName = result;
                    UpdateSettings();
                    // DeviceSettingsEdited was just set, so CanSave is always true on this path.
                    CanSave = (SelectedSettingsModified || DeviceSettingsEdited);
                }
            }
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as GenericMotorCLI.Settings.IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var motorSettings = deviceSettings as GenericMotorCLI.Settings.IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(motorSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetDeviceSettings();
        }


        private DeviceSettings GetDeviceSettings()
        {
            if (ShowCurrentSettings == false)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancelled = false;
                    // Reopens the settings picker while the name still equals the current settings
                    // name, meaning nothing else was chosen. Choosing Cancel on the prompt ends
                    // the loop, and the unchanged name is still used for the lookup below.
                    while (cancelled == false && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();

                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && MessageBox.Show("Please select Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            cancelled = true;
                    }
                }

                var deviceSettings = ThorlabsIntegratedStepperMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (deviceSettings != null)
                    return deviceSettings;

                // No named set was found, so the view switches to current settings and the return
                // below supplies them.
                ShowCurrentSettings = true;
            }
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(Settings);
        }
        #region IEditableActuatorSource Implementation

        string IEditableActuatorSource.SerialNumber
        {
            get { return SerialNumber; }
        }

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
