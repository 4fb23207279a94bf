/*
 * Hosts the settings view for a cage rotator, acting as the editable source for the
 * config-settings view model it owns. The constructor resolves which stored settings to load,
 * possibly by asking the user to pick settings in a loop. It then initializes the child with those
 * settings and the load option. The base class calls back through the overrides here: PutSettings
 * and GetSettings forward to the child, and EnableRestrictedSettings toggles the child's
 * editability. UpdateSettings rebuilds the actuator details view model and raises a change
 * notification.
 */
namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    using System.Linq.Expressions;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
    using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;

    public class CageRotatorSettingsViewModel : SettingsCollectionViewModel, IEditableSource
    {
        private DeviceSettingsActuatorViewModel _deviceSettingsActuator;
        private readonly CageRotatorConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// The child view model is created before Initialize and GetDeviceSettings run, and it is
        /// initialized last, once the settings have been resolved. It receives this instance as
        /// owner together with the current ShowCurrentSettings flag.
        /// </summary>
        public CageRotatorSettingsViewModel(IMotorMoveSettings motorMoveSettings, IResetStageToDefaultsHandler resetStageToDefaultsHandler)
            : base(motorMoveSettings.DeviceConfiguration)
        {
            this._configSettingsViewModel = new CageRotatorConfigSettingsViewModel(motorMoveSettings.UnitConverter, resetStageToDefaultsHandler);

            this.Initialize();
            var deviceSettings = this.GetDeviceSettings();

            // Any InternalVersion above zero marks the current settings as modified. For example,
            // settings at version 0 leave the flag false.
            this.CurrentSettingsModified = deviceSettings.InternalVersion > 0;
            this._configSettingsViewModel.Initialize(this, deviceSettings as IMotorDeviceSettings, this.ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }


        public CageRotatorConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
        }

        /// <summary>
        /// The view binds to the config-settings child, not to this collection view model.
        /// </summary>
        public override object DataContext
        {
            get { return _configSettingsViewModel; }
        }

        protected override DeviceSettingsFactory GetDeviceSettingsFactory()
        {
            return new CageRotatorMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            this._configSettingsViewModel.SetEditable(enable);
        }

        protected override void UpdateSettings()
        {
            base.UpdateSettings();
            // Recreated on every update from the details registered under the current display
            // name, so the actuator panel follows whichever settings are now shown.
            DeviceSettingsActuator = new DeviceSettingsActuatorViewModel(DeviceSettingsManager.Instance.SettingsDetails(this.SettingsNameDisplay));
        }

        public DeviceSettingsActuatorViewModel DeviceSettingsActuator
        {
            get
            {
                return this._deviceSettingsActuator;
            }
            set
            {
                this._deviceSettingsActuator = value;
                this.RaisePropertyChanged(() => this.DeviceSettingsActuator);
            }
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // A cast that does not match yields null, and the child receives that null unchanged.
            this._configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var motorSettings = deviceSettings as IMotorDeviceSettings;
            this._configSettingsViewModel.GetSettings(motorSettings, currentSettings, settingsLoadOption);
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return this.GetDeviceSettings();
        }

        /// <summary>
        /// Unless current settings are already being shown, this first makes sure a named actuator
        /// is selected. It then tries to load stored settings for that actuator, serial number and
        /// device type. If no stored settings are found, it switches to showing current settings
        /// and loads those instead.
        /// </summary>
        private DeviceSettings GetDeviceSettings()
        {
            if (!this.ShowCurrentSettings)
            {
                if (this.DeviceSettingsFactory != null && this.ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    bool cancelled = false;
                    // The selector is shown repeatedly until the actuator name differs from the
                    // current-settings name or the user presses Cancel. Cancelling leaves the name
                    // unchanged, so the lookup below runs with it.
                    while (!cancelled && this.ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        this.ShowDeviceSettings();
                        if (this.ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            // user has cancelled with no settings selected
                            if (System.Windows.MessageBox.Show(
                                "Please select Settings before continuing",
                                "Settings",
                                System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
                            {
                                cancelled = true;
                            }
                        }
                    }
                }

                DeviceSettings deviceSettings = CageRotatorMotorSettings.GetSettings(this.ActuatorName,  this.Settings.SerialNo, this.Settings.DeviceTypeID);

                if (deviceSettings != null)
                {
                    return deviceSettings;
                }

                // This side effect is permanent for the instance, so later calls skip the named
                // lookup entirely.
                this.ShowCurrentSettings = true;
            }

            return CageRotatorMotorSettings.GetSettings(this.Settings);
        }

        /// <summary>
        /// Explicit interface members forward to the class's own MarkAsModified and SetBusyState,
        /// so child view models reach them only through IEditableSource.
        /// </summary>
        void IEditableSource.MarkAsModified()
        {
            this.MarkAsModified();
        }

        void IEditableSource.SetBusyState(SettingsBaseViewModel vm, bool state)
        {
            this.SetBusyState(vm, state);
        }
    }
}
