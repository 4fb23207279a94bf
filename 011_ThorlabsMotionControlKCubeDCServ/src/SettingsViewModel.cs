using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.KCube.DCServoUI.ViewModels
{
    /// <summary>
    /// Settings dialog model of the K-Cube DC servo; the pages are the config settings view
    /// model's, which is also the data context.
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableSource
    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        private readonly int _connectedActuator;

        /// <summary>
        /// connectedActuator is the stage ID the device reports and baseSettingsID the actuator it
        /// names; both go to the actuator chooser.
        /// </summary>
        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, Version version, IResetStageToDefaultsHandler resetStageToDefaultsHandler, int connectedActuator, string baseSettingsID)
            : base(motorMoveSettings, baseSettingsID)
        {
            _connectedActuator = connectedActuator;
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, version, resetStageToDefaultsHandler);
            Initialize();
            KCubeDCMotorSettings settings = GetKCubeDCMotorSettings();
            CurrentSettingsModified = settings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, settings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        public ConfigSettingsViewModel ConfigSettingsViewModel => _configSettingsViewModel;

        public override object DataContext => _configSettingsViewModel;

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new KCubeDCMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            _configSettingsViewModel.GetSettings(deviceSettings as IMotorDeviceSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetKCubeDCMotorSettings();
        }

        /// <summary>
        /// The actuator chooser offers the stages of the connected stage ID. A different choice
        /// marks the device settings edited, after pending section edits are written back.
        /// </summary>
        protected override void ShowDeviceSettings()
        {
            var factory = DeviceSettingsFactory as ActuatorSettingsFactory;
            if (factory == null)
            {
                base.ShowDeviceSettings();
                return;
            }
            string actuator = factory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, _connectedActuator, EmbeddedSettingsName, Settings.SerialNo, Settings.DeviceTypeID, SettingsLoadOption,
                GetDeviceSettingsFactory());
            if (!string.IsNullOrEmpty(actuator) && actuator != ActuatorName)
            {
                DeviceSettingsEdited = true;
                if (SelectedSettingsEdited)
                {
                    PutSettings(GetActiveSettings());
                }
                ActuatorName = actuator;
                UpdateSettings();
                CanSave = SelectedSettingsModified || DeviceSettingsEdited;
            }
        }

        /// <summary>
        /// The settings of the chosen actuator, asking for one while none is chosen; the device's
        /// current settings when the actuator has none stored.
        /// </summary>
        private KCubeDCMotorSettings GetKCubeDCMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    AskForActuator();
                }

                KCubeDCMotorSettings settings = KCubeDCMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null)
                {
                    return settings;
                }
                ShowCurrentSettings = true;
            }
            return KCubeDCMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Shows the actuator chooser until an actuator is chosen or the user cancels.
        /// </summary>
        private void AskForActuator()
        {
            bool cancelled = false;
            while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
            {
                ShowDeviceSettings();
                if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && System.Windows.MessageBox.Show("Please select an Actuator before continuing", "Settings", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                {
                    cancelled = true;
                }
            }
        }

        void IEditableSource.MarkAsModified() => MarkAsModified();
        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state) => SetBusyState(vm, state);
    }
}
