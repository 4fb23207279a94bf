/*
 * Edits the motor settings of a device with a connected actuator index, choosing the named
 * settings set to load the same way ISCSettingsViewModel does. Its config view model uses fixed
 * feature flags. The actuator index, not a hardware version, is what the actuator settings dialog
 * receives. Construction runs the base Initialize, then loads the settings, and initializes the
 * config view model last. From then on the base class drives the Get, Put and ShowDeviceSettings
 * overrides.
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
    public class MLJSettingsViewModel : SettingsCollectionViewModel, IEditableActuatorSource
    {
        private DeviceSettingsActuatorViewModel _deviceSettingsActuator;
        private readonly ISCConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// The actuator index that ShowDeviceSettings passes to the actuator settings dialog.
        /// </summary>
        private readonly int _connectedActuator;

        /// <summary>
        /// baseSettingsID goes only to the base constructor, together with the two fixed flags.
        /// </summary>
        public MLJSettingsViewModel(IMotorMoveSettings motorMoveSettings, int connectedActuator, string baseSettingsID)
            : base(motorMoveSettings.DeviceConfiguration, false, true, baseSettingsID)
        {

            _connectedActuator = connectedActuator;

            // Unlike ISCSettingsViewModel, the flags do not depend on a hardware version. The
            // first two are always true, and the two that ISC fills from usesPotSettings and
            // ignoresHomeVelocity are always false.
            _configSettingsViewModel = new ISCConfigSettingsViewModel(motorMoveSettings.UnitConverter, true, true, false, false);

            Initialize();

            var settings = GetDeviceSettings();
            // An InternalVersion above 0, for example 1, starts the view with the current settings
            // marked modified. A version of 0 leaves them unmodified.
            CurrentSettingsModified = settings.InternalVersion > 0;

            _configSettingsViewModel.Initialize(this, settings as GenericMotorCLI.Settings.IMotorDeviceSettings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);
        }

        protected override void UpdateSettings()
        {
            base.UpdateSettings();
            // Rebuilt after the base refresh so the details match the name now held in
            // SettingsNameDisplay.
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
            return new ThorlabsLabJackSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }


        protected override void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            {
                ActuatorSettingsFactory factory = DeviceSettingsFactory as ActuatorSettingsFactory;
                if (factory == null)
                {
                    base.ShowDeviceSettings();
                    return;
                }

                // The connected actuator index takes the place of a hardware version in this call,
                // and the factory from GetDeviceSettingsFactory is passed along for the dialog.
                string result = factory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, _connectedActuator, null, Settings.SerialNo, Settings.DeviceTypeID, SettingsLoadOption, GetDeviceSettingsFactory());

                // An unchanged name leaves every flag and the current selection untouched.
                if (result != ActuatorName)
                {
                    DeviceSettingsEdited = true;

                    // Edits are pushed into the set still named by ActuatorName, because
                    // GetActiveSettings resolves by that name. Reassigning the name first would
                    // write them into the newly picked set instead.
                    if (SelectedSettingsEdited)
                        PutSettings(GetActiveSettings());

                    ActuatorName = result;
                    UpdateSettings();
                    // DeviceSettingsEdited is always true by this point, so CanSave always ends up
                    // true on this path.
                    CanSave = (SelectedSettingsModified == true || DeviceSettingsEdited);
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
                    // Repeats until the user picks a name other than the current settings name, or
                    // cancels the prompt. After a Cancel, the lookup below still uses the
                    // unchanged name.
                    while (cancelled == false && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();

                        if ( ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName() && MessageBox.Show("Please select Settings before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            cancelled = true;
                    }
                }

                var deviceSettings = ThorlabsIntegratedStepperMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                if (deviceSettings != null)
                    return deviceSettings;

                // No named settings were found, so the view falls back to current settings built
                // from Settings.
                ShowCurrentSettings = true;
            }
            return ThorlabsIntegratedStepperMotorSettings.GetSettings(Settings);

        }

        #region IEditableActuatorSource Implementation

        /// <summary>
        /// These explicit interface members forward to the inherited members of the same name.
        /// </summary>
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
