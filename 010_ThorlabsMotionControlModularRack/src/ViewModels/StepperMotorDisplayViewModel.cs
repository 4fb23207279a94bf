/*
 * Drives the display of a stepper motor channel on a modular rack, reusing the benchtop stepper
 * settings, a stepper status view model and an encoder-aware position controller. Initialize must
 * follow construction. It sets Identity, waits for settings, fetches device info, caches the
 * firmware and hardware versions, loads the motor configuration, and sets up the base and the
 * encoder display, throwing if settings are missing. The settings paths (check, deferred check,
 * recheck and dialog) each end in ImplementSettings when a change is accepted, and that call
 * reapplies the settings and recalculates the encoder display. Disconnect drops the model
 * reference, after which the methods that check it for null do nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.ModularRackCLI;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.ModularRackCLI.StepperMotor;
using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    public class StepperMotorDisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner, IModularRackDevice
    {
        /// <summary>
        /// This field is not readonly because Disconnect sets it to null.
        /// </summary>
        ModularRackStepperMotorModel _modularRackModel;

        readonly short _channel;
        ICommand _getSettingsCommand;

        ICommand _getRecheckSettingsCommand;

        bool _isDeviceValid;
        string _identityString;
        Version _version;
        int _hardwareVersion;

        /// <summary>
        /// These static caches are shared by every instance; each image is built on first request
        /// in GetImage and reused after that.
        /// </summary>
        static BitmapImage _getImageLarge;
        static BitmapImage _getImageSmall;

        public ICommand ClickSettingsCommand
        {
            // The command is created on first access and the same instance is returned after that.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        /// <summary>
        ///     Generates the Settings dialog
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        ///     Generates the device information dialog
        /// </summary>
        public Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #region "Constructor, Destructor and Initialization"

        /// <summary>
        /// The base is given the rack's serial number, and the channel number is passed separately
        /// to identify the slot.
        /// </summary>
        public StepperMotorDisplayViewModel(ModularRackStepperMotorModel modularRackModel, DisplayTypeEnum displayType, short channel)
            : base(new ThorlabsBenchtopStepperMotorSettingsFactory(), modularRackModel, displayType, new StepperMotorStatusViewModel(), modularRackModel.Rack.SerialNo, channel)
        {
            // ConfigureEncoderViewModel depends on this type; if PositionController were replaced
            // by another type, encoder setup would silently do nothing.
            PositionController = new PositionEncoderViewModel(ConnectionState);

            _channel = channel;
            _modularRackModel = modularRackModel;
        }

        public int Channel
        {
            get { return _channel; }
        }

        protected override DeviceSettings AttachToSettings(string SerialNo)
        {
            // Settings are found through a configuration built from Identity, which Initialize
            // sets from the device's full name.
            return ThorlabsBenchtopStepperMotorSettings.GetSettings(new ModularStepperMotorConfiguration(Identity));
        }

        public static BitmapImage GetImage(Boolean large)
        {
            if (large)
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png")));

            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/Rack.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            Identity = DeviceReference.Device.Fullname;

            // We want to make sure the settings have been initialized so we don't get an initialization warning
            _modularRackModel.WaitForSettingsInitialized(20000);

            // Get the device information now
            _modularRackModel.FetchDeviceInfo();

            // These cached versions feed ShowSettings later; until Initialize runs they keep their
            // defaults of null and 0.
            _version = _modularRackModel.DeviceInfo.FirmwareVersion;
            _hardwareVersion = _modularRackModel.DeviceInfo.HardwareVersion;

            // Load the motor configuration
            MotorConfiguration motorConfiguration = _modularRackModel.LoadMotorConfiguration(Identity, startupSettingsMode);

            // Both conditions must hold: the settings must be the benchtop stepper type and a
            // configuration must have loaded. Otherwise a warning is logged and an exception is
            // thrown before the base is initialized.
            if (_modularRackModel.MotorDeviceSettings is ThorlabsBenchtopStepperMotorSettings currentDeviceSettings && motorConfiguration != null)
            {
                InitializeBase(motorConfiguration);

                ConfigureEncoderViewModel(currentDeviceSettings);

            }
            else
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
        }

        private void ConfigureEncoderViewModel(ThorlabsBenchtopStepperMotorSettings currentDeviceSettings)
        {
            if (!(PositionController is PositionEncoderViewModel positionEncoderViewModel))
            {
                return;
            }

            // If neither a quadrature or pi encoder are included, we'll use a default display
            if (currentDeviceSettings.PIDLoopEncoder != null && currentDeviceSettings.PIDLoopEncoder.EncoderPIDCalibCoeff != 0)
            {
                positionEncoderViewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.PI,
                        1.0m,
                        currentDeviceSettings.PIDLoopEncoder.LoopMode);
                return;
            }

            if (currentDeviceSettings.EncoderFitted && currentDeviceSettings.Encoder != null)
            {
                // The factor is the calibration times the sense, cast to decimal; for example, a
                // calibration of 1000 and a sense of -1 give -1000.
                positionEncoderViewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.Quadrature,
                    (decimal)(currentDeviceSettings.Encoder.EncoderCalib * currentDeviceSettings.Encoder.EncoderQEPSense));
                return;
            }

            positionEncoderViewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.Default, 0, 0);
        }

        #endregion

        #region Extended Keyboard handling

        /// <summary>
        /// Handle the key down and up events differently depending on whether it is a continuous move
        /// </summary>
        /// <param name="keyEventArgs"></param>
        /// <param name="down"></param>
        public override void HandleKeyboardEvents(System.Windows.Input.KeyEventArgs keyEventArgs, bool down)
        {
            // Key down and key up go through the same call, which receives only the event args.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }
        #endregion

        #region Object changed handlers

        protected override void Disconnect()
        {
            base.Disconnect();
            // The reference is cleared after the base has disconnected. ShowDeviceInfo, the
            // settings dialog and the recheck then return early because they test it for null.
            _modularRackModel = null;
        }

        public void ShowDeviceInfo()
        {
            // All three checks are needed: after Disconnect, or before FetchDeviceInfo, no dialog
            // is shown.
            if (ShowDeviceInfoFactory != null && _modularRackModel != null && _modularRackModel.DeviceInfo != null)
            {
                var uriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png");

                // This builds a fresh image for each dialog instead of using the static cache in
                // GetImage.
                var deviceInfoImage = new BitmapImage();
                deviceInfoImage.BeginInit();
                deviceInfoImage.UriSource = uriSource;
                deviceInfoImage.EndInit();

                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = deviceInfoImage
                };

                // ChannelInfo is passed as stored, so it is null if the channel info lookup's cast
                // failed.
                ShowDeviceInfoFactory.ShowDeviceInfo(_modularRackModel.DeviceInfo, _modularRackModel.ChannelInfo, deviceInfoData);
            }
        }

        #endregion

        #region Implement ModularRackDevice
        public ModularRackDevices ModularRackDeviceType => ModularRackDevices.ModularRackStepperMotor;
        #endregion


        #region Settings

        protected override void ImplementSettings(bool persist)
        {
            // The as cast gives null if the model holds settings of another type.
            var currentDeviceSettings = _modularRackModel.MotorDeviceSettings as ThorlabsBenchtopStepperMotorSettings;

            ApplySettings(currentDeviceSettings, persist: false);

            // The encoder display is recalculated after the settings are applied, so a changed
            // encoder or PID loop setting takes effect on screen.
            ConfigureEncoderViewModel(currentDeviceSettings);
        }


        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // A null result means there is nothing to defer: an actuator is already defined and no
            // reset was asked for.
            if (!reset && _modularRackModel.IsActuatorDefined)
            {
                return null;
            }

            if (SettingsFactory == null || _modularRackModel == null)
            {
                return null;
            }

            // A null result means the actuator was chosen without asking the user, so the
            // configuration is updated and applied at once.
            var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle, DeviceReference.Device.Fullname);
            if (selectActuatorViewModel == null)
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(persist: false);
                return null;
            }

            // Otherwise the caller gets an action to run later with a parent window, and settings
            // are applied only if the user confirms a selection.
            Action<Window> execute = (Window parent) =>
            {
                if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(persist: false);
                }
            };

            return execute;
        }


        public override void CheckDeviceSettings(bool reset)
        {
            if (!reset && _modularRackModel.IsActuatorDefined)
            {
                return;
            }

            if (SettingsFactory == null || _modularRackModel == null)
            {
                return;
            }

            // This is the immediate form of the deferred check: the configuration is updated and
            // applied only when SelectActuator reports a selection.
            if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle, DeviceReference.Device.Fullname))
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(persist: false);
            }
        }

        public void RecheckDeviceSettings()
        {
            if (SettingsFactory == null || _modularRackModel == null)
            {
                return;
            }

            // Unlike CheckDeviceSettings, this passes the current actuator filter and false
            // instead of a reset flag, so it always offers the selection.
            if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, MotorMoveSettings.ActuatorFilter, DeviceTitle, DeviceReference.Device.Fullname, false))
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(persist: false);
            }
        }

        public void ShowSettings()
        {
            // This uses the firmware version cached by Initialize.
            ShowSettings(_version);
        }

        public void ShowSettings(Version version)
        {
            if (SettingsFactory == null || _modularRackModel == null)
            {
                return;
            }
            // The flag is true for hardware version 3 or higher; for example, 2 gives false and 3
            // gives true.
            if (SettingsFactory.ShowSettings(MotorMoveSettings, _hardwareVersion, _hardwareVersion >= 3))
            {
                ImplementSettings(persist: false);
            }
        }

        #endregion

        #region Public properties

        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }

            set
            {
                _isDeviceValid = value;
                // A change is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(() => IsDeviceValid);
            }
        }

        public string Identity
        {
            get { return _identityString; }

            set
            {
                _identityString = value;
                RaisePropertyChanged(() => Identity);
            }
        }

        #endregion


        #region Interface Implementation

        #region IDeviceViewModel Events

        /// <summary>
        /// Subscriptions made through the interface are forwarded to the base class's events, so
        /// both routes share one handler list.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { SettingsUpdated += value; }
            remove { SettingsUpdated -= value; }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { DeviceErrorUpdate += value; }
            remove { DeviceErrorUpdate -= value; }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { DeviceStopActivated += value; }
            remove { DeviceStopActivated -= value; }
        }

        #endregion

        #region IDeviceViewModel Properties

        /// <summary>
        /// These explicit interface members return the base class's properties, so the interface
        /// and the class report the same values.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo => DeviceInfo;

        string IDeviceViewModel.DeviceTitle => DeviceTitle;

        bool IDeviceViewModel.IsSimulation => IsSimulation;

        string IDeviceViewModel.DeviceSettingsTitle => DeviceSettingsTitle;

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get => DisplayType;

            set => DisplayType = value;
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => DeviceReference;

        #endregion

        #region IDeviceViewModel Methods

        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }
        #endregion

        #endregion
    }
}
