/*
 * Backs the DC servo settings dialog by routing the base motor-settings workflow into a
 * ConfigSettingsViewModel that holds the page structure, and by choosing which DC motor settings
 * are shown. The constructor fixes the call order: base setup, Initialize, resolving the settings,
 * then initializing the pages with this object as their editable owner. Settings come either from
 * the device's current values or from a named actuator. When an actuator name resolves to nothing,
 * the view falls back to current settings.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;

namespace Thorlabs.MotionControl.TCube.DCServoUI.ViewModels
{
    public class SettingsViewModel : MotorSettingsViewModel, IEditableSource
    {
        #region Fields

        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// Stage ID reported by the connected device, passed to the actuator picker.
        /// </summary>
        private readonly int _connectedActuator;

        #endregion

        #region Constructor

        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, int connectedActuator)
            : base(motorMoveSettings)
        {
            _connectedActuator = connectedActuator;
            // The pages convert units with the move settings' own converter.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter);

            // Must run before GetThorlabsDCMotorSettings, which reads inherited state such as
            // ActuatorName and ShowCurrentSettings.
            Initialize();

            var thorlabsDCMotorSettings = GetThorlabsDCMotorSettings();
            // A positive InternalVersion marks the loaded settings as already modified, while 0
            // leaves them unmodified.
            CurrentSettingsModified = thorlabsDCMotorSettings.InternalVersion > 0;
            _configSettingsViewModel.Initialize(this, thorlabsDCMotorSettings, ShowCurrentSettings,
                motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        #endregion

        #region Properties

        public ConfigSettingsViewModel ConfigSettingsViewModel { get { return _configSettingsViewModel; }}

        /// <summary>
        /// The dialog binds to the page container rather than to this object.
        /// </summary>
        public override object DataContext { get { return _configSettingsViewModel; } }

        #endregion

        #region MotorSettingsViewModel overrides

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new DCMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast yields null for settings that are not IMotorDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var motorSettings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(motorSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsDCMotorSettings();
        }

        /// <summary>
        /// Without an actuator settings factory the base behaviour applies. With one, choosing a
        /// different, non-empty actuator marks the settings edited, updates them and recomputes
        /// CanSave. An empty result or the same name changes nothing.
        /// </summary>
        protected override void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            {
                var factory = DeviceSettingsFactory as ActuatorSettingsFactory;
                if (factory == null)
                {
                    base.ShowDeviceSettings();
                }
                else
                {
                    string actuator = factory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, _connectedActuator, EmbeddedSettingsName, Settings.SerialNo, Settings.DeviceTypeID, SettingsLoadOption,
                    GetDeviceSettingsFactory());
                    if (!string.IsNullOrEmpty(actuator) && actuator != ActuatorName)
                    {
                        DeviceSettingsEdited = true;
                        // Edits are pushed into the pages before ActuatorName changes, so
                        // GetActiveSettings still resolves the previous actuator.
                        if (SelectedSettingsEdited)
                        {
                            PutSettings(GetActiveSettings());
                        }
                        ActuatorName = actuator;

                        UpdateSettings();
                        CanSave = SelectedSettingsModified || DeviceSettingsEdited;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Example: with ShowCurrentSettings false and ActuatorName equal to the current-settings
        /// name, the actuator picker reopens until another actuator is chosen or the user cancels
        /// the prompt. If the chosen name yields no settings, ShowCurrentSettings becomes true and
        /// the device's own settings are returned.
        /// </summary>
        private DCMotorSettings GetThorlabsDCMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                var factory = DeviceSettingsFactory;
                if (factory != null)
                {
                    if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName()) //Check if already has a actuator selected.
                    {
                        var cancel = false;
                        while (!cancel && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            ShowDeviceSettings();
                            if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                            {
                                var result = System.Windows.MessageBox.Show("Please select an Actuator before continuing", "Settings", System.Windows.MessageBoxButton.OKCancel);
                                if (result == System.Windows.MessageBoxResult.Cancel)
                                    cancel = true;
                            }
                        }
                    }
                }
                // Also reached after a cancel, so ActuatorName may still equal the
                // current-settings name at this point.
                var settings = DCMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (settings != null) 
                    return settings;
                ShowCurrentSettings = true;
            }

            return DCMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// These explicit IEditableSource members forward to the inherited methods of the same
        /// name.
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
