/*
 * Adapts the generic advanced-motor display view model to one channel of a benchtop stepper,
 * through a BenchtopStepperMotorModel. Initialize must run before the view model is used. It waits
 * for settings, loads the motor configuration under the channel's full name, reads the
 * controller's hardware version and only then calls InitializeBase. SettingsFactory and
 * ShowDeviceInfoFactory are filled in later by the view. Until then, the settings, actuator and
 * device info methods do nothing. Disconnect clears the model, and the methods that can run after
 * it check the model for null first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorUI.ViewModels
{
    /// <summary>
    /// Display view model for one benchtop stepper channel: loads the channel's settings, asks for
    /// the actuator when none is set and opens the settings view.
    /// </summary>
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Cleared by Disconnect. ShowDeviceInfo, CheckAndDeferDeviceSettings, CheckDeviceSettings
        /// and ShowSettings test it for null, while Initialize, AttachToSettings and
        /// ImplementSettings use it without a test.
        /// </summary>
        private BenchtopStepperMotorModel _stepperModel;
        private ICommand _getSettingsCommand;
        /// <summary>
        /// Read from the controller's device info in Initialize; it stays 0 until then. It is
        /// passed to the settings dialog and to actuator selection.
        /// </summary>
        private int _hardwareVersion;

        public DisplayViewModel(BenchtopStepperMotorModel stepperModel, DisplayTypeEnum displayType, short channel)
            : base(new ThorlabsBenchtopStepperMotorSettingsFactory(), stepperModel, displayType, new StepperMotorStatusViewModel(), stepperModel.DeviceID, channel)
        {
            // The position controller is built from the base type's ConnectionState.
            PositionController = new PositionControlViewModel(ConnectionState);
            _stepperModel = stepperModel;
        }

        public ICommand ClickSettingsCommand
        {
            // The command is created on first read and then reused.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        /// The image the device manager holds for this device type (its default when none is registered).
        /// </summary>
        public BitmapImage SmallDeviceImage { get { return DeviceManager.GetImage(SerialNumber); } }

        /// <summary>
        /// Both image properties make the same lookup by serial number.
        /// </summary>
        public BitmapImage DeviceImage { get { return DeviceManager.GetImage(SerialNumber); } }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // The configuration is keyed by the given serial number and the device type number of
            // the model.
            return ThorlabsBenchtopStepperMotorSettings.GetSettings(new BenchtopStepperMotorConfiguration(serialNo, (uint)_stepperModel.DeviceTypeNo));
        }

        /// <summary>
        /// Waits up to 5000 ms for the settings; throws when they are not benchtop stepper settings
        /// or no configuration loads.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _stepperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            // A channel's settings are kept under its full name, the controller serial and the channel.
            MotorConfiguration motorConfig = _stepperModel.LoadMotorConfiguration(DeviceReference.Device.Fullname, startupSettingsMode);
            // FetchDeviceInfo stores the controller info only when it is a RackDeviceInfo. Any
            // other type leaves DeviceInfo null, and the next line then throws a
            // NullReferenceException before the settings check below is reached.
            _stepperModel.FetchDeviceInfo();
            _hardwareVersion = _stepperModel.DeviceInfo.HardwareVersion;
            // Both conditions must hold for InitializeBase to run. Otherwise a warning is logged
            // for the serial number before the exception is thrown.
            if (!(_stepperModel.MotorDeviceSettings is ThorlabsBenchtopStepperMotorSettings) || motorConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
            InitializeBase(motorConfig);
        }

        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // Only the key press is passed on, to the button velocity controller.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        protected override void Disconnect()
        {
            // The base type disconnects first, and the model is dropped after it.
            base.Disconnect();
            _stepperModel = null;
        }

        public void ShowDeviceInfo()
        {
            // Device info is shown only between Initialize, which fetches DeviceInfo, and
            // Disconnect.
            if (ShowDeviceInfoFactory != null && _stepperModel != null && _stepperModel.DeviceInfo != null)
            {
                var data = new DeviceInfoViewModel.DeviceInfoData { Image = DeviceImage, ActuatorName = ActuatorProductID };
                ShowDeviceInfoFactory.ShowDeviceInfo(_stepperModel.DeviceInfo, data);
            }
        }

        protected override void ImplementSettings(bool persist)
        {
            // The settings are read again from the configuration of the current move settings and
            // applied. The persist flag is passed through to ApplySettings.
            ApplySettings(ThorlabsBenchtopStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration), persist);
        }

        /// <summary>
        /// Null when nothing is left to ask; otherwise the actuator choice to show once a parent
        /// window exists.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> action = null;
            // Selection runs only when a reset is asked for or the channel has no actuator
            // defined.
            if (SettingsFactory != null && _stepperModel != null && (reset || !_stepperModel.IsActuatorDefined))
            {
                var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle, DeviceReference.Device.Fullname, _hardwareVersion, true);
                // A null view model means the actuator was chosen automatically. The configuration
                // is then updated and the settings are applied at once, and null is returned.
                if (selectActuatorViewModel == null)
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // Otherwise the choice is deferred. The returned action shows the selection as
                    // a child of the window the caller passes in, and applies the settings only
                    // when the user confirms a choice.
                    action = parent =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                        {
                            MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }
            // Null here covers both "nothing to ask" and "already applied automatically".
            return action;
        }

        public override void CheckDeviceSettings(bool reset)
        {
            // This is the blocking form of CheckAndDeferDeviceSettings. SelectActuator may show
            // its dialog right away, and the settings are applied only when it returns true.
            if (SettingsFactory != null && _stepperModel != null && (reset || !_stepperModel.IsActuatorDefined)
                && SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle, DeviceReference.Device.Fullname, _hardwareVersion, true))
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(false);
            }
        }

        public void ShowSettings()
        {
            bool persist;
            // The settings are applied only when the dialog reports success. Whether they are
            // persisted depends on the flag the dialog returns.
            if (SettingsFactory != null && _stepperModel != null
                && SettingsFactory.ShowSettings(MotorMoveSettings, _hardwareVersion, out persist))
            {
                ImplementSettings(persist);
            }
        }
    }
}
