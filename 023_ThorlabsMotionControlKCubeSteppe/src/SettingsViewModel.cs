/*
 * Top-level settings view model for a KCube stepper, exposing ConfigSettingsViewModel as the
 * DataContext. It forwards put, get and editable-state calls to that object. The constructor
 * creates the config model, calls Initialize, loads the stepper settings, and passes them to the
 * config model. Loading named actuator settings can prompt the user repeatedly for an actuator. If
 * no named settings are found, it switches permanently to the device's current settings. The
 * explicit IEditableSource members forward to the inherited implementations.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Views.Factories;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels
{
    /// <summary>
    /// A stepper motor settings view model.
    /// </summary>
    public class SettingsViewModel : MotorSettingsViewModel, IEditableActuatorSource

    {
        private readonly ConfigSettingsViewModel _configSettingsViewModel;
        /// <summary>
        /// Passed unchanged to the actuator settings dialog in ShowDeviceSettings.
        /// </summary>
        private readonly int _connectedActuator;
        public SettingsViewModel(IMotorMoveSettings motorMoveSettings, DeviceManagerCLI.Version version, int hardwareVersion, int connectedActuator) : base(motorMoveSettings)
        {
            _connectedActuator = connectedActuator;
            // Built before Initialize(). The overrides below forward to this field without a null
            // check.
            _configSettingsViewModel = new ConfigSettingsViewModel(motorMoveSettings.UnitConverter, version, hardwareVersion);
            Initialize();

            var settings = GetThorlabsStepperMotorSettings();
            // An InternalVersion of 0 leaves the current settings unmodified, and any positive
            // value, such as 1, marks them modified.
            CurrentSettingsModified = settings.InternalVersion > 0;
            // ShowCurrentSettings is read after GetThorlabsStepperMotorSettings, which may have
            // switched it to true.
            _configSettingsViewModel.Initialize(this, settings, ShowCurrentSettings, motorMoveSettings.DeviceConfiguration.WorkingSettingsLoadOption);

        }

        public ConfigSettingsViewModel ConfigSettingsViewModel
        {
            get
            {
                return _configSettingsViewModel;
            }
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
            return new ThorlabsKCubeStepperMotorSettingsFactory();
        }

        protected override void EnableRestrictedSettings(bool enable)
        {
            _configSettingsViewModel.SetEditable(enable);
        }

        protected override void PutSettings(IDeviceSettingsBase deviceSettings)
        {
            // Uses an as-cast, so settings that are not IMotorDeviceSettings reach the config
            // model as null.
            _configSettingsViewModel.PutSettings(deviceSettings as IMotorDeviceSettings);
        }

        protected override void GetSettings(IDeviceSettingsBase deviceSettings, bool currentSettings, DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            var settings = deviceSettings as IMotorDeviceSettings;
            _configSettingsViewModel.GetSettings(settings, currentSettings, settingsLoadOption);
            
        }

        protected override IDeviceSettingsBase GetActiveSettings()
        {
            return GetThorlabsStepperMotorSettings();
        }

        protected override void ShowDeviceSettings()
        {
            if (DeviceSettingsFactory != null)
            {
                var actuatorSettingsFactory = DeviceSettingsFactory as ActuatorSettingsFactory;
                // Factories that are not actuator factories fall back to the base dialog.
                if (actuatorSettingsFactory == null)
                    base.ShowDeviceSettings();
                else
                {
                    var actuatorName = actuatorSettingsFactory.ShowDeviceSettings(ActuatorName, OriginalActuatorName, _connectedActuator, null, Settings.SerialNo, Settings.DeviceTypeID, SettingsLoadOption, GetDeviceSettingsFactory());
                    // Returning the same actuator name changes nothing, and CanSave is not
                    // touched.
                    if (actuatorName != ActuatorName)
                    {
                        DeviceSettingsEdited = true;
                        // Pending edits are pushed into the old actuator's settings before
                        // ActuatorName changes, because GetActiveSettings resolves settings by
                        // that name.
                        if (SelectedSettingsEdited)
                            PutSettings(GetActiveSettings());

                        ActuatorName = actuatorName;
                        UpdateSettings();
                        // Saving is enabled when either the selected settings were modified or a
                        // different actuator was chosen.
                        CanSave = SelectedSettingsModified || DeviceSettingsEdited;
                    }
                }
            }
        }

        private ThorlabsKCubeStepperMotorSettings GetThorlabsStepperMotorSettings()
        {
            if (!ShowCurrentSettings)
            {
                // A name equal to CurrentSettingsName means no real actuator is selected yet, so
                // the user is asked to choose one.
                if (DeviceSettingsFactory != null && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                {
                    var cancelled = false;
                    // Repeats the dialog until a different name is picked or the user presses
                    // Cancel. After a cancel, the lookup below still runs with the unchanged name.
                    while (!cancelled && ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                    {
                        ShowDeviceSettings();
                        if (ActuatorName == DeviceSettingsManager.Instance.CurrentSettingsName())
                        {
                            if (MessageBox.Show("Please select an Actuator before continuing", "Settings", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                                cancelled = true;
                        }
                    }
                }
                var settings = ThorlabsKCubeStepperMotorSettings.GetSettings(ActuatorName, Settings.SerialNo, Settings.DeviceTypeID);
                // A null lookup sets ShowCurrentSettings, so this call and every later one read
                // the device's current settings instead.
                if (settings != null)
                    return settings;
                else
                    ShowCurrentSettings = true;
            }
            // Reached when current settings are shown from the start, or when the named lookup
            // failed.
            return ThorlabsKCubeStepperMotorSettings.GetSettings(Settings);
        }

        /// <summary>
        /// Explicit interface members that forward to the inherited SerialNumber, MarkAsModified
        /// and SetBusyState.
        /// </summary>
        string IEditableActuatorSource.SerialNumber
        {
            get
            {
                return SerialNumber;
            }
        }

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
