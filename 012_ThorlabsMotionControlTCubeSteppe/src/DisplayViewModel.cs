using System;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

using Thorlabs.MotionControl.TCube.StepperMotorUI.Model;
using Thorlabs.MotionControl.TCube.StepperMotorCLI;
using Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels.FactoryInterfaces;

using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;

using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.TCube.StepperMotorUI.ViewModels
{
    /// <summary>
    /// View model for the stepper cube's display panel; it owns the cube model until Disconnect
    /// releases it, after which the settings methods skip their work because they test the model
    /// for null.
    /// </summary>
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel
    {
        #region Fields
        /// <summary>
        /// Set in the constructor and cleared to null in Disconnect, so any use after disconnecting
        /// must be null-checked.
        /// </summary>
        TCubeStepperModel _cubeStepperModel;

        private ICommand _getSettingsCommand;
        private ICommand _getRecheckSettingsCommand;
        /// <summary>
        /// Read from the device info in Initialize; it stays 0 until then and is passed to every
        /// actuator selection and settings dialog.
        /// </summary>
        private int _hardwareVersion;
        #endregion

        #region Commands

        public ICommand ClickSettingsCommand
        {
            get
            {
                // Created on first access and reused afterwards, so bindings always see the same
                // command instance.
                return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings));
            }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            get
            {
                // Lazily created in the same way as ClickSettingsCommand.
                return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand =
                    new RelayCommand(RecheckDeviceSettings));
            }
        }

        #endregion // Commands

        #region Properties

        #region SettingsFactory

        ///<summary>Dependency Injection Setter</summary>
        public ISettingsFactory SettingsFactory
        {
            get;
            set;
        }

        #endregion // SettingsFactory
        #region DeviceInfoFactory

        ///<summary>Dependency Injection Setter</summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory
        {
            get;
            set;
        }
        #endregion // DeviceInfoFactory

        #endregion // Properties

        #region constructor
        /// <summary>Initializes a new instance of the ViewModel class.</summary>
        /// <param name="cube"></param>
        /// <param name="displayType"></param>
        public DisplayViewModel(TCubeStepperModel cube, DisplayTypeEnum displayType)
            : base(new ThorlabsTCubeStepperMotorSettingsFactory(), cube, displayType, new StepperMotorStatusViewModel(), cube.DeviceID)
        {
            // The position controller is built from the ConnectionState that the base constructor
            // has already set up.
            PositionController = new PositionControlViewModel(ConnectionState);
            _cubeStepperModel = cube;
        }
        #endregion

        #region Methods

        #region MotorSettings
        /// <summary>
        /// Supplies the base class with the stepper cube settings for the given serial number.
        /// </summary>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            return ThorlabsTCubeStepperMotorSettings.GetSettings(new TCubeStepperMotorConfiguration(serialNo));
        }
        #endregion

        #region ImageSources
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;
        /// <summary>
        /// Each image is decoded once and shared by every panel through the static fields; the
        /// small and large branches cache in the same way, written in two styles.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                if (_getImageSmall == null)
                {
                    return _getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.StepperMotorUI;component/Images/Cube.png"));
                }
                return _getImageSmall;
            }
            return (_getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.StepperMotorUI;component/Images/CubeLarge.png"))));
        }

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        #endregion

        #region Initialize
        /// <summary>
        /// Waits for the device settings, then loads the persisted motor configuration and the
        /// hardware version before initializing the base; throws if either settings object is
        /// missing.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The wait is capped at 5000 ms, and the code goes on whether or not settings arrived
            // in time; the null check below catches the case where they did not.
            _cubeStepperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            //We want to get stage type from persisted settings

            MotorConfiguration persistedSettings = _cubeStepperModel.LoadMotorConfiguration(SerialNumber, startupSettingsMode);

            Thorlabs.MotionControl.DeviceManagerCLI.DeviceInfo devInfo = _cubeStepperModel.GetDeviceInfo(Thorlabs.MotionControl.DeviceManagerUI.Models.GenericDeviceModel.DeviceInfoType.ControllerInfo);
            // Stored for later actuator selection and settings dialogs, which filter on the
            // hardware version.
            _hardwareVersion = devInfo.HardwareVersion;

            ThorlabsTCubeStepperMotorSettings currentDeviceSettings = _cubeStepperModel.MotorDeviceSettings as ThorlabsTCubeStepperMotorSettings;

            // Both objects must be present; otherwise a warning is logged and Initialize aborts
            // before InitializeBase runs.
            if (currentDeviceSettings == null || persistedSettings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            InitializeBase(persistedSettings);

            return;
        }
        #endregion

        #region HandleKeyboardEvents
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // Both key-down and key-up go to the velocity controller; the down flag is not used
            // here.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }
        #endregion

        #region Disconnect
        /// <summary>
        /// Actions to be taken when disconnecting the control
        /// </summary>
        protected override void Disconnect()
        {
            // The base tears down first, and then the model is disconnected and released, so
            // repeated calls do nothing further to the model.
            base.Disconnect();

            if (_cubeStepperModel != null)
            {
                _cubeStepperModel.Disconnect(true);
                _cubeStepperModel = null;
            }
        }
        #endregion

        #region ShowDeviceInfo
        public void ShowDeviceInfo()
        {
            // Nothing is shown when no factory was injected or the device has not reported its
            // info.
            if (ShowDeviceInfoFactory != null && _cubeStepperModel != null && _cubeStepperModel.DeviceInfo != null)
            {
                // Create Image source
                BitmapImage bitmapImage = new BitmapImage();
                // This is a fresh, uncached copy of the large image, separate from the shared
                // static one.
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.StepperMotorUI;component/Images/CubeLarge.png");
                bitmapImage.EndInit();

                DeviceInfoViewModel.DeviceInfoData deviceInfoData = new DeviceInfoViewModel.DeviceInfoData()
                {
                    Image = bitmapImage,
                    ActuatorName = ActuatorProductID
                };
                ShowDeviceInfoFactory.ShowDeviceInfo(_cubeStepperModel.DeviceInfo, deviceInfoData);
            }
        }

        #endregion // ShowDeviceInfo

        #region ImplementSettings

        /// <summary>
        /// Implement the device settings.
        /// </summary>
        protected override void ImplementSettings(bool persist)
        {
            // The settings are re-read for the current device configuration so that an actuator
            // choice made just before is included.
            ThorlabsTCubeStepperMotorSettings settings = ThorlabsTCubeStepperMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            base.ApplySettings(settings, persist);
        }
        #endregion

        #region DeviceSettings
        #region CheckAndDeferDeviceSettings
        /// <summary>
        /// Checks the current device settings and asks the user to select from a list of possible in the case that they are incorrect. Otherwise it does nothing.
        /// </summary>
        /// <param name="reset">If this flag is set to true the list of possible settings will shown</param>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Returns null when nothing is left for the caller to do: either no check was needed,
            // or settings were chosen automatically and already applied.
            Action<Window> action = null;
            // If reset, then display settings anyway, else only display if there aren't any settings currently
            if (reset || !_cubeStepperModel.IsActuatorDefined)
            {
                // The model is checked for null here only after IsActuatorDefined above has
                // already dereferenced it.
                if (SettingsFactory != null && _cubeStepperModel != null)
                {
                    var selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle,
                                                                    DeviceReference.Device.Fullname, _hardwareVersion, true);
                    if (selectActuatorViewModel == null) // In this case we were able to select based on filter.
                    {
                        // When we are using lookup table settings for initialization, we need to factor in the actuator ID.
                        // Update the current configuration helps in this regard.
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // The user prompt is deferred so the caller can supply the parent window;
                        // settings are applied only if the user confirms a choice.
                        action = (parent) =>
                        {
                            if (SettingsFactory.UserSelectActuator(selectActuatorViewModel, parent))
                            {
                                // When we are using lookup table settings for initialization, we need to factor in the actuator ID.
                                // Update the current configuration helps in this regard.
                                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);
                            }
                        };
                    }
                }
            }
            return action;
        }

        /// <summary>
        /// Checks the current device settings and asks the user to select from a list of possible in the case that they are incorrect. Otherwise it does nothing.
        /// </summary>
        /// <param name="reset">If this flag is set to true the list of possible settings will shown</param>
        public override void CheckDeviceSettings(bool reset)
        {

            // If reset, then display settings anyway, else only display if there aren't any settings currently
            if (reset || !_cubeStepperModel.IsActuatorDefined)
            {
                // The actuator is selected and applied right away instead of being deferred; the
                // final true asks for automatic selection only.
                if (SettingsFactory != null && _cubeStepperModel != null &&
                    SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, reset, DeviceTitle,
                                                      // ReSharper disable once PossibleNullReferenceException
                                                      DeviceReference.Device.Fullname, _hardwareVersion, true))
                {
                    // When we are using lookup table settings for initialization, we need to factor in the actuator ID.
                    // Update the current configuration helps in this regard.
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }

        }
        #endregion // CheckAndDeferDeviceSettings
        #region RecheckDeviceSettings
        /// <summary>
        /// Rechecks the device settings from a user command
        /// </summary>
        public void RecheckDeviceSettings()
        {
            // display settings anyway
            if (SettingsFactory != null && _cubeStepperModel != null &&
                SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, MotorMoveSettings.ActuatorFilter, DeviceTitle,
                                              DeviceReference.Device.Fullname, _hardwareVersion, false))
            {
                // When we are using lookup table settings for initialization, we need to factor in the actuator ID.
                // Update the current configuration helps in this regard.
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(false);
            }
        }
        #endregion // RecheckDeviceSettings
        #region ShowSettings
        /// <summary>
        /// Displays the settings to the user
        /// </summary>
        public void ShowSettings()
        {
            // display settings anyway
            bool persist;
            if (SettingsFactory != null && _cubeStepperModel != null &&
                 SettingsFactory.ShowSettings(MotorMoveSettings, _hardwareVersion, out persist))
            {
                ImplementSettings(persist);
            }
        }
        #endregion
        #endregion
        #endregion // Methods

        #region region IDeviceViewModel
        #region IDeviceViewModel Events
        /// <summary>
        /// Explicit interface events are passed through to the base events, so subscribers added
        /// through the interface are registered on the base.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { base.DeviceErrorUpdate += value; }
            remove { base.DeviceErrorUpdate -= value; }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { base.DeviceStopActivated += value; }
            remove { base.DeviceStopActivated -= value; }
        }
        #endregion // IDeviceViewModel Events
        #region IDeviceViewModel Properties
        /// <summary>
        /// These explicit interface members just expose the base class values.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo
        {
            get { return base.DeviceInfo; }
        }

        string IDeviceViewModel.DeviceTitle
        {
            get { return base.DeviceTitle; }
        }

        bool IDeviceViewModel.IsSimulation
        {
            get { return base.IsSimulation; }
        }

        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return base.DeviceSettingsTitle; }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return base.DisplayType; }
            set { base.DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return base.DeviceReference; }
        }
        #endregion // IDeviceViewModel Properties
        #region IDeviceViewModel Methods
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }
        #endregion // IDeviceViewModel Methods
        #endregion // IDeviceViewModel
    }
}
