using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;
using Thorlabs.MotionControl.KCube.StepperMotorUI.Model;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.KCube.StepperMotorUI.ViewModels
{
    /// <summary>
    /// View model for the Kcube Stepper Moror control
    /// </summary>
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel
    {
        private KCubeStepperModel _cubeStepperModel;
        private ICommand _getSettingsCommand;
        private ICommand _getRecheckSettingsCommand;
        private readonly DeviceLockingViewModel _deviceLocking;
        /// <summary>
        /// Hold the Hardware version od the device in the scope of the viewmodel instance
        /// </summary>
        private int _hardwareVersion;
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;


        /// <summary>
        /// Gets the click settings command.
        /// </summary>
        public ICommand ClickSettingsCommand
        {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        /// <summary>
        /// Gets the click Recheck Settings Command.
        /// </summary>
        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        /// <summary>
        /// Property of type ISettingsFactory to register the settings factory to the view model
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Property of type IDeviceInfoFactory to register the device Information data factory to the view model
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        /// Gets the more bar view model.
        /// </summary>
        public MoreBarViewModel MoreBarView { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="cube">The cube.</param>
        /// <param name="displayType">Type of the display.</param>
        public DisplayViewModel(KCubeStepperModel cube, DisplayTypeEnum displayType)
            : base(new ThorlabsKCubeStepperMotorSettingsFactory(), cube, displayType, new StepperMotorStatusViewModel(), cube.DeviceID)
        {
            // Built before the base class can ask for it; the encoder mode stays unset until
            // Initialize or a settings update configures it.
            PositionController = new PositionEncoderViewModel(ConnectionState);
            _cubeStepperModel = cube;
            MoreBarView = new MoreBarViewModel();          
            // Locking is bound to the stepper motor of this cube and shown in the more bar.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, cube.StepperMotor);
            MoreBarView.Add(_deviceLocking);
        }

        /// <summary>
        /// Overridden to provide a specific settings type for the KCube Stepper motor device type
        /// </summary>
        /// <param name="serialNo"></param>
        /// <returns></returns>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // Returns the stepper-specific settings type, so later casts to
            // ThorlabsKCubeStepperMotorSettings succeed.
            return ThorlabsKCubeStepperMotorSettings.GetSettings(new KCubeStepperMotorConfiguration(serialNo));
        }

        /// <summary>
        /// Gets device image
        /// </summary>
        /// <param name="large">if set to <c>true</c> [large].</param>
        /// <returns></returns>
        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                // The images are cached in static fields, so all instances share one instance per
                // size; creation is lazy and not synchronised, so it is meant to happen on the UI
                // thread.
                return (_getImageLarge) ??
                       (_getImageLarge =
                        new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.StepperMotorUI;component/Images/CubeLarge.png")));
            }
            return (_getImageSmall) ??
                   (_getImageSmall =
                    new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.StepperMotorUI;component/Images/Cube.png")));
        }

        /// <summary>
        /// Gets the small device image.
        /// </summary>
        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        /// <summary>
        /// Gets the large device image.
        /// </summary>
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        /// <summary>
        /// Initialize KCube motor view model from device instance
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            //Wait for settings to be initialized as these are required to populate the UI
            _cubeStepperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            //Load the settings
            MotorConfiguration motorConfig = _cubeStepperModel.LoadMotorConfiguration(SerialNumber, startupSettingsMode);

            var deviceInfo = _cubeStepperModel.GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo);
            _hardwareVersion = deviceInfo.HardwareVersion;

            // Get settings specific to this device type so that we can initialise encoder view model
            ThorlabsKCubeStepperMotorSettings currentDeviceSettings = _cubeStepperModel.MotorDeviceSettings as ThorlabsKCubeStepperMotorSettings;

            // Both are needed: the encoder setup casts to the device-specific type and the base
            // initialisation needs the motor configuration, so the method stops here rather than
            // leaving the UI half-built.
            if (currentDeviceSettings == null || motorConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }
            // Runs before the encoder setup and the lock refresh, which rely on state set by the
            // base initialisation.
            InitializeBase(motorConfig);

            ConfigureEncoderViewModel(currentDeviceSettings);

            //refresh device lock.
            _deviceLocking.Refresh();
        }

        private void ConfigureEncoderViewModel(ThorlabsKCubeStepperMotorSettings currentDeviceSettings)
        {
            // If PositionController has been replaced by another type, the encoder setup is
            // silently skipped.
            PositionEncoderViewModel viewModel = PositionController as PositionEncoderViewModel;
            //Setup the position encoder control
            if (viewModel != null)
            {
                // Checked before the encoder branch so a device reporting both uses the PID loop
                // path.
                if (currentDeviceSettings.PIDLoopEncoder != null 
                    && currentDeviceSettings.PIDLoopEncoder.EncoderPIDCalibCoeff != 0)
                {
                    // A non-zero PID calibration coefficient takes priority over a fitted encoder;
                    // the display uses a factor of 1 and keeps the device's loop mode instead of
                    // forcing open loop.
                    viewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.PIDLoopEncoder, 1
                        , currentDeviceSettings.PIDLoopEncoder.LoopMode);
                }
                else if (currentDeviceSettings.EncoderFitted 
                    && (currentDeviceSettings.Encoder != null))
                {
                    // The displayed scale is the product of calibration and QEP sense, so a sense
                    // of -1 flips the sign; for example 0.5 times -1 gives -0.5.
                    viewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.Encoder,
                        (decimal)(currentDeviceSettings.Encoder.EncoderCalib * currentDeviceSettings.Encoder.EncoderQEPSense), PIDLoopEncoderParameters.LoopModes.OpenLoop);
                }
                else
                {
                    // With no PID encoder and no fitted encoder the display falls back to no
                    // encoder with a zero factor, so it must not divide by this value.
                    viewModel.SetCalibrationFactor(PositionEncoderViewModel.EncoderModes.None, 0, PIDLoopEncoderParameters.LoopModes.OpenLoop);
                }               
            }
        }

        /// <summary>
        /// Handles the keyboard events sent from the view
        /// </summary>
        /// <param name="keyEventArgs"></param>
        /// <param name="down"></param>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // The key-up or key-down flag is ignored; the velocity controller reads the event
            // itself.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        protected override void Disconnect()
        {
            // The base disconnect runs first, while the model is still set.
            base.Disconnect();

            if (_cubeStepperModel != null)
            {
                _cubeStepperModel.Disconnect(true);
                // Cleared so a second Disconnect does nothing; later calls that use the model
                // without a null check will throw.
                _cubeStepperModel = null;
            }
        }

        /// <summary>
        /// Provide access to the device information
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _cubeStepperModel != null && _cubeStepperModel.DeviceInfo != null)
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // Hardware version 4 selects a different product image; every other version uses
                // the generic large cube image.
                bitmapImage.UriSource = _cubeStepperModel.DeviceInfo.HardwareVersion == 4 ?
                 new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.StepperMotorUI;component/Images/KST201Large.png") :
                    new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.StepperMotorUI;component/Images/CubeLarge.png");
                bitmapImage.EndInit();

                // The actuator name is taken from the current settings, so it shows whatever
                // actuator was last applied.
                var data = new DeviceInfoViewModel.DeviceInfoData() { Image = bitmapImage, ActuatorName = ActuatorProductID };
                ShowDeviceInfoFactory.ShowDeviceInfo(_cubeStepperModel.DeviceInfo, data);
            }
        }

        /// <summary>
        /// Overridden to allow for device specific paramters
        /// </summary>
        /// <param name="persist"></param>
        protected override void ImplementSettings(bool persist)
        {
            // Settings are re-read from the device configuration so that the encoder display
            // matches exactly what was applied.
            ThorlabsKCubeStepperMotorSettings currentDeviceSettings = ThorlabsKCubeStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            base.ApplySettings(currentDeviceSettings, persist);
            // Runs after the settings are applied so the encoder display reflects the new values.
            ConfigureEncoderViewModel(currentDeviceSettings);
        }

        /// <summary>
        /// Checks the and defer device settings.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        /// <returns>Deferred task.</returns>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> handler = null;
            int stageId = _cubeStepperModel.GetStageID();
            string defaultActuator = _cubeStepperModel.FindActuatorFromDeviceInfo(stageId);
            List<string> configurations =
                 DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageId).Select(item => item.ActuatorName)
                                         .ToList();

            // The actuator prompt appears when a reset is asked for, when no actuator is defined,
            // or when the saved actuator name is not among the configurations known for this stage
            // ID.
            if (reset || !_cubeStepperModel.IsActuatorDefined || !configurations.Contains(MotorMoveSettings.ActuatorName))
            {
                // The null check on the model sits after GetStageID has already used it, so it
                // cannot guard the calls above.
                if (SettingsFactory != null && _cubeStepperModel != null)
                {
                    SelectDeviceActuatorViewModel selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, stageId,
                                           defaultActuator, DeviceTitle, DeviceReference.Device.Fullname, true);
                    // A null result means the actuator was chosen without asking the user, so the
                    // settings are applied at once and no handler is returned.
                    if (selectActuatorViewModel == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // The dialog is deferred so the caller can show it over a parent window
                        // later; settings are applied only if the user confirms, and a cancel
                        // leaves them unchanged.
                        handler = (Window parent) =>
                        {
                            if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                            {
                                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);
                            }
                        };
                    }
                }
            }

            // Null when nothing is pending, either because no prompt was needed or because the
            // settings were already applied.
            return handler;
        }

        /// <summary>
        /// Checks the device settings.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        public override void CheckDeviceSettings(bool reset)
        {
            int stageId = _cubeStepperModel.GetStageID();
            string defaultActuator = _cubeStepperModel.FindActuatorFromDeviceInfo(stageId);
            List<string> configurations =
                 DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(MotorMoveSettings.DeviceConfiguration.DeviceTypeID, null, stageId).Select(item => item.ActuatorName)
                                         .ToList();
            if (reset || !_cubeStepperModel.IsActuatorDefined || !configurations.Contains(MotorMoveSettings.ActuatorName))
            {
                if (SettingsFactory != null && _cubeStepperModel != null)
                {
                    // Passes true for automatic selection, unlike RecheckDeviceSettings, which
                    // passes false so the user is always asked.
                    if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, stageId, defaultActuator, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        // The current configuration must be updated before ImplementSettings
                        // re-reads the settings from it.
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Recheck Device Settings
        /// </summary>
        public void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _cubeStepperModel != null)
            {
                int stageId = _cubeStepperModel.GetStageID();
                string defaultActuator = _cubeStepperModel.FindActuatorFromDeviceInfo(stageId);
                // Always asks again whatever the current actuator state, because automatic
                // selection is turned off.
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, stageId, defaultActuator, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Shows Settings Flyout.
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _cubeStepperModel != null)
            {
                bool persist;
                int connectedActuator = _cubeStepperModel.GetStageID();
                // persist is set by the dialog and only used when the user accepts; on cancel
                // nothing is applied.
                if (SettingsFactory.ShowSettings(MotorMoveSettings, _cubeStepperModel.StepperMotor.FirmwareVersion, _cubeStepperModel.StepperMotor.HardwareVersion, connectedActuator, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        /// <summary>
        /// Overridden to set the view model properties
        /// </summary>
        /// <param name="currentSettings">The current settings.</param>
        /// <param name="settingsID">The settings identifier.</param>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            base.UpdateUI(currentSettings, settingsID);
            switch (settingsID)
            {               
                case DeviceSettingsSectionIDs.EncoderSettings:
                    // Only encoder configuration changes rebuild the encoder display; other
                    // sections are handled by the base.
                    ThorlabsKCubeStepperMotorSettings currentDeviceSettings = ThorlabsKCubeStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                    ConfigureEncoderViewModel(currentDeviceSettings);
                    break;
                case DeviceSettingsSectionIDs.KCubeLockState:
                    //refresh device lock.
                    _deviceLocking.Refresh();
                    break;
            }
        }
    }
}
