/*
 * Shows the settings window for brushless motor settings and passes the actual editing to a
 * ConfigSettingsViewModel. The constructor builds that view model and initializes the base. It
 * then resolves the active settings, flags them as modified when their InternalVersion is above
 * zero, and hands them to the config view model. The put, get and editable-state overrides route
 * to the same config view model. Active settings are actuator-specific unless ShowCurrentSettings
 * is set or no actuator settings are found, in which case they come from the device's current
 * Settings.
 */
namespace Thorlabs.MotionControl.TDIEngineUI.ViewModels
{
    using DeviceManagerCLI;
    using DeviceManagerUI.ViewModels;
    using GenericMotorCLI.Settings;
    using GenericMotorUI.ViewModels;
    using GenericMotorUI.Models;
    using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

    /// <summary>
    ///     Settings window view model.
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableSource
    {
        #region Fields

        private readonly ConfigSettingsViewModel _configSettingsViewModel;

        #endregion Fields

        #region Constructors

        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, IPIDTunerContent tunerContent)
            : base(motorMoveSettings, null)
        {
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, tunerContent);

            // _configSettingsViewModel is assigned before Initialize, so any override that
            // Initialize reaches and that dereferences it is already usable.
            Initialize();

            BrushlessMotorSettings MotorSettings = GetThorlabsBrushlessMotorSettings();

            // For example, InternalVersion 0 leaves CurrentSettingsModified false, and 1 sets it
            // true.
            CurrentSettingsModified = MotorSettings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, MotorSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        ///     Gets the custom settings view model.
        /// </summary>
        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get { return _configSettingsViewModel; }
        }

        public override object DataContext
        {
            // The view binds to the config view model rather than to this class.
            get { return _configSettingsViewModel; }
        }
        #endregion Properties

        #region Methods

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new BrushlessMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // The as cast passes null when the settings do not implement IMotorDeviceSettings.
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var motorMoveSettings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(motorMoveSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsBrushlessMotorSettings();
        }

        private BrushlessMotorSettings GetThorlabsBrushlessMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                // The code treats an ActuatorName equal to the current settings name as no
                // actuator chosen yet.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    var tryAgain = false;
                    // Shows the selection dialog repeatedly until the name changes or the user
                    // presses Cancel, which sets tryAgain to true and ends the loop.
                    while (tryAgain == false && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();

                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            // OK returns to the dialog; Cancel lets the code go on with the
                            // unchanged name.
                            if (System.Windows.MessageBox.Show("Please select an Actuator before continuing", "Settings", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                            {
                                tryAgain = true;
                            }
                        }
                    }
                }

                // Looks up stored settings by actuator name, serial number and device type.
                var motorSettings = BrushlessMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);

                if (motorSettings != null)
                {
                    return motorSettings;
                }

                // When nothing is found, the view model switches to current settings from then on,
                // and the return below serves this call.
                ShowCurrentSettings = true;
            }

            // Builds settings from the device's current Settings object.
            return BrushlessMotorSettings.GetSettings(Settings);
        }

        void IEditableSource.MarkAsModified()
        {
            MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            SetBusyState(vm, state);
        }

        #endregion Methods
    }
}
