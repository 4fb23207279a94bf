/*
 * Presents and controls a vertical motor stage by wrapping a VerticalStageModel on top of the
 * shared advanced motor display view model. Initialize must run first: it waits for the model's
 * settings, reads the PID gains from the device, loads the motor configuration and then
 * initializes the base. The actuator checks, the re-check and the settings dialog each end in
 * ImplementSettings, which applies the configured settings. When Initialize found no actuator
 * defined, ImplementSettings then applies the device PID values on top. Disconnect releases the
 * model and sets _model to null, after which the null checks below skip their work.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.VerticalStageCLI;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.VerticalStageUI.Model;
using System.Windows;
using Thorlabs.MotionControl.VerticalStageUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.VerticalStageUI.ViewModels
{
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner
    {
        /// <summary>
        /// Assigned in the constructor and set to null by Disconnect, so later callers that check
        /// it do nothing once the device is disconnected.
        /// </summary>
        VerticalStageModel _model;

        ICommand _getSettingsCommand;
        public ICommand ClickSettingsCommand
        {
            // The command is created on first read and the same instance is returned afterwards,
            // so bindings see one stable command.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        ICommand _getRecheckSettingsCommand;
        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        /// Both image caches are static, so all instances share them; GetImage fills each one on
        /// its first request.
        /// </summary>
        static BitmapImage _getImageLarge = null;

        static BitmapImage _getImageSmall = null;

        public DisplayViewModel(VerticalStageModel model, DisplayTypeEnum displayType)
            : base(new KVSMotorSettingsFactory(), model, displayType, new DCMotorStatusViewModel(), model.DeviceID, null)
        {
            // ConnectionState comes from the base, so this can only run after the base constructor
            // has finished.
            PositionController = new PositionControlViewModel(ConnectionState);

            _model = model;
        }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            return KVSMotorSettings.GetSettings(new VerticalStageConfiguration(SerialNumber));
        }

        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                // The small and large images are cached separately, so repeated SmallDeviceImage
                // or DeviceImage reads return the same instance each time.
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.VerticalStageUI;component/Images/KVS.png")));
            }

            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.VerticalStageUI;component/Images/KVSLarge.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get
            {
                return GetImage(false);
            }
        }

        public BitmapImage DeviceImage
        {
            get
            {
                return GetImage(true);
            }
        }

        /// <summary>
        /// Set at the end of Initialize to true when the model has no actuator defined;
        /// ImplementSettings then overwrites the DC servo gains with the values read from the
        /// device.
        /// </summary>
        private bool _applyPIDFromDevice;

        /// <summary>
        /// Read from the stage in Initialize before the configuration is loaded, and used only by
        /// ApplyDevicePIDSettings.
        /// </summary>
        private DCPIDParameters _devicePIDParams;

        /// <summary>   Gets the control parameter of the stage. </summary>
        ///
        /// <exception cref="NullReferenceException">   Thrown when the encapsulated motor device settings    
        /// are not initialized. </exception>
        /// <exception cref="UnmatchedSerialNumberException">   Thrown if the motor's serial number does not    
        /// match the serial number expected in the loaded settings. </exception>
        ///
        /// <param name="startupSettingsMode">  Specifies the device settings to be used when connecting to    
        /// the motor. </param>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The wait must come before the PID read and the configuration load, which both depend
            // on the model's settings being ready.
            _model.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            _devicePIDParams = _model.VerticalStage.GetDCPIDParams();

            // use factory pattern via the model
            var settings = _model.LoadMotorConfiguration(SerialNumber, startupSettingsMode);

            // Both conditions must pass: the model's settings must be KVS motor settings and the
            // load must return non-null. Otherwise a warning is logged and the exception leaves
            // the base uninitialized.
            if (!(_model.MotorDeviceSettings is KVSMotorSettings) || settings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            InitializeBase(settings);

            // Captured only after the base has been initialized, so later settings applications
            // know whether device PID values should override the stored ones.
            _applyPIDFromDevice = !_model.IsActuatorDefined;
        }

        #region ISimCurrentInfo Changes  

        /// <summary>  Handle keyboard events if client interface does not handle it first.  </summary>
        ///
        /// <param name="keyEventArgs"> Arguments for Key Event.</param>
        /// <param name="down">         True if the key is pressed down. </param>
        public override void HandleKeyboardEvents(System.Windows.Input.KeyEventArgs keyEventArgs, bool down)
        {
            // Key events go only to the button velocity controller; the base implementation is not
            // called.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        #endregion

        #region Disconnect

        protected override void Disconnect()
        {
            // The base disconnects first, then the model. Setting the model to null makes a second
            // call skip the model step.
            base.Disconnect();

            if (_model != null)
            {
                _model.Disconnect(true);
                _model = null;
            }
        }

        #endregion

        public void ShowDeviceInfo()
        {
            // Nothing is shown unless the factory, the model and its device info are all present.
            if (ShowDeviceInfoFactory != null && _model != null && _model.DeviceInfo != null)
            {
                // add device specific image to page
                BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                // BitmapImage needs UriSource set between BeginInit and EndInit. A new image is
                // built on each call instead of taking the cached one from GetImage.
                image.BeginInit();
                image.UriSource = new System.Uri("pack://application:,,,/Thorlabs.MotionControl.VerticalStageUI;component/Images/KVSLarge.png");
                image.EndInit();

                var pageData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_model.DeviceInfo, pageData);
            }
        }

        protected override void ImplementSettings(bool persist)
        {
            // The configured settings are applied first. When _applyPIDFromDevice is true, a
            // second ApplySettings overrides the DC servo gains with the device values.
            var settings = KVSMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            ApplySettings(settings, persist);

            if (_applyPIDFromDevice)
            {
                ApplyDevicePIDSettings(persist);
            }
        }

        private void ApplyDevicePIDSettings(bool persist)
        {
            const int logID = 61653;
            string infoMsg = $"{logID} KVS serial no {SerialNumber} PID values PropGain={_devicePIDParams.ProportionalGain}, IntegralGain={_devicePIDParams.IntegralGain}, IntegralLimit={_devicePIDParams.IntegralLimit}, DerivativeGain={_devicePIDParams.DerivativeGain} read from device will be applied to settings";
            EventLogManager.DefaultLogger.RecordInfo(logID, infoMsg);

            // A separate settings object is fetched by settings name, serial number and device
            // type, and its four DC servo gains are replaced with the values read from the device.
            var settings = KVSMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration.DeviceSettingsName, SerialNumber,
                (uint)_model.DeviceTypeNo);

            settings.DCServo.DCDiff = _devicePIDParams.DerivativeGain;
            settings.DCServo.DCInt = _devicePIDParams.IntegralGain;
            settings.DCServo.DCIntLim = _devicePIDParams.IntegralLimit;
            settings.DCServo.DCProp = _devicePIDParams.ProportionalGain;

            // The current device configuration is saved under its existing name before the
            // PID-adjusted settings are applied.
            MotorMoveSettings.DeviceConfiguration.SaveDeviceSettings(MotorMoveSettings.DeviceConfiguration.DeviceSettingsName, false);

            ApplySettings(settings, persist);
        }

        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> result = null;

            var actuatorName = _model.FindActuatorFromDeviceInfo();

            // check for a matching settings from volatile memory
            var volatileSettings =
                DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, actuatorName).Select(item => item.ActuatorName).ToList();

            // A reselection happens on reset, when no actuator is defined, or when the connected
            // actuator has a non-empty name, appears in the stored list and differs from the
            // current generic name. For example, with the current generic name "A" and a connected
            // "B" found in the list, the condition is true.
            if (reset || !_model.IsActuatorDefined || (!string.IsNullOrEmpty(actuatorName) && volatileSettings.Contains(actuatorName) && MotorMoveSettings.ActuatorGenericName != actuatorName))
            {
                if (SettingsFactory != null && _model != null)
                {
                    // A null result means the factory picked the actuator itself, so settings are
                    // applied at once. A non-null result needs a user choice, which is returned as
                    // an action for the caller to run later with a parent window.
                    var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname, true);

                    // selection was successful not previous actuator change
                    if (selectActuatorViewModel == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();

                        ImplementSettings(false);
                    }
                    else
                    {
                        result = (Window parent) =>
                                     {
                                         // Settings are reapplied only if the user confirms a
                                         // selection; if the dialog is cancelled the current
                                         // configuration stays unchanged.
                                         if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                                         {
                                             MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();

                                             ImplementSettings(false);
                                         }
                                     };
                    }
                }
            }

            // Null when no user selection has to be deferred.
            return result;
        }

        /// <summary> Check device settings. </summary>
        ///
        /// <param name="reset"> Resets to hardware units. </param>
        public override void CheckDeviceSettings(bool reset)
        {
            // Uses the same reselection test as CheckAndDeferDeviceSettings, but SelectActuator
            // handles any prompt immediately instead of returning a deferred action.
            var actuatorName = _model.FindActuatorFromDeviceInfo();

            // check for a matching settings from volatile memory
            var volatileSettings =
                DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, actuatorName).Select(item => item.ActuatorName).ToList();

            if (reset || !_model.IsActuatorDefined || (!string.IsNullOrEmpty(actuatorName) && volatileSettings.Contains(actuatorName) && MotorMoveSettings.ActuatorGenericName != actuatorName))
            {
                // check if we pop up the dialog
                if (SettingsFactory != null && _model != null && SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname, true))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();

                    ImplementSettings(false);
                }
            }
        }

        /// <summary>   Re-Check device settings. </summary>
        public void RecheckDeviceSettings()
        {
            var actuatorName = _model.FindActuatorFromDeviceInfo();

            // check if we pop up the dialog
            if (SettingsFactory != null && _model != null && SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname, false))
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();

                ImplementSettings(false);
            }
        }

        public void ShowSettings()
        {
            if (SettingsFactory != null && _model != null)
            {
                bool persist;

                var connectedActuator = _model.FindActuatorFromDeviceInfo();

                // The persist flag set by the dialog is passed on, and settings are applied only
                // when the dialog reports success.
                if (SettingsFactory.ShowSettings(MotorMoveSettings, _model.VerticalStage.FirmwareVersion, _model, connectedActuator, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }
    }
}
