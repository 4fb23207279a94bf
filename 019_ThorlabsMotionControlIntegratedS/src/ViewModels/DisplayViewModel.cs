/*
 * Provides the shared WPF view model for integrated stepper devices, layered over the generic
 * advanced-motor display. The constructor hands an IntegratedStepperModel to the base class and
 * creates the position controller. Initialize must then run after the device settings have loaded,
 * and it throws if the motor settings or the loaded configuration are missing. Actuator selection
 * goes through an ISettingsFactory, and each successful selection refreshes the current
 * configuration and reapplies settings without persisting them. Derived classes supply the images
 * and the device-info and settings dialogs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsUI.ViewModels
{
    public abstract class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner
    {
        #region Private Fields

        /// <summary>
        /// Set by the constructor and cleared by Disconnect. RecheckDeviceSettings tests it for
        /// null before using it.
        /// </summary>
        private IntegratedStepperModel _integratedStepperModel;

        private ICommand _getSettingsCommand;

        private ICommand _getRecheckSettingsCommand;

        /// <summary>
        /// Read from the motor in Initialize and passed to the factory by all three selection
        /// methods, so it is zero until Initialize has run.
        /// </summary>
        private int _hardwareVersion;

        #endregion Private Fields

        #region DisplayViewModel Properties


        #region View Properties

        /// <summary>
        /// Gets the small device image for the device.  Image size is typically 120x80.
        /// </summary>
        public abstract BitmapImage SmallDeviceImage { get; }

        /// <summary>
        /// Gets the device image. Image size is typically 320x180.
        /// </summary>
        public abstract BitmapImage DeviceImage { get; }

        /// <summary>
        /// Displays device information.
        /// </summary>
        public abstract void ShowDeviceInfo();

        /// <summary>
        /// Gets the cube image file name.
        /// </summary>
        public abstract string CubeImage { get; }

        /// <summary>
        /// Display SettingsUI.
        /// </summary>
        public abstract void ShowSettings();

        public ICommand ClickSettingsCommand
        {
            get
            {
                // The command is built on first read and then reused, so every binding shares one
                // instance.
                return this._getSettingsCommand ?? (this._getSettingsCommand = new RelayCommand(ShowSettings));
            }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            get
            {
                // Executing this command runs RecheckDeviceSettings, which derived classes may
                // override.
                return this._getRecheckSettingsCommand ?? (this._getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings));
            }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public DeviceSettingsFactory DeviceSettingsFactory { get; set; }

        #endregion View Properties   

        #endregion DisplayViewModel Properties

        #region Public Methods

        protected DisplayViewModel(DeviceSettingsFactory deviceSettingsFactory, IntegratedStepperModel integratedStepperModel, DisplayTypeEnum displayType) :
            base(deviceSettingsFactory, integratedStepperModel, displayType, new StepperMotorStatusViewModel(), integratedStepperModel.DeviceID)
        {
            // The base constructor has already run, so ConnectionState is available to the
            // position controller. The status view model and the model's device ID go to the base
            // class.
            PositionController = new PositionControlViewModel(ConnectionState);
            _integratedStepperModel = integratedStepperModel;
        }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // The device type number is cast to uint and paired with SerialNumber.
            // DeviceSettingsFactory turns that pair into the device's settings.
            uint deviceTypeId = (uint)_integratedStepperModel.IntegratedStepperMotor.DeviceTypeNo;
            var motorConfiguration = new IntegratedStepperMotorConfiguration(SerialNumber, deviceTypeId);
            return DeviceSettingsFactory.GetSettings(motorConfiguration);       // uses the BenchTop or KCube (or Tcube) to get the appropriate settings.
        }

        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Waits, bounded by LoadSettingsTimeout, for the model's settings to initialize before
            // the configuration is loaded from them.
            _integratedStepperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            MotorConfiguration currentDeviceSettings = _integratedStepperModel.LoadMotorConfiguration(SerialNumber, startupSettingsMode);

            string firmwareVersion = _integratedStepperModel.IntegratedStepperMotor.FirmwareVersion.ToString();

            _hardwareVersion = _integratedStepperModel.IntegratedStepperMotor.HardwareVersion;

            // Initialization needs both the motor settings, which must be of the integrated
            // stepper type, and the loaded configuration. If either is missing, a warning is
            // logged and a NullReferenceException stops the method before InitializeBase runs.
            if((_integratedStepperModel.MotorDeviceSettings as ThorlabsIntegratedStepperMotorSettings) == null 
               || currentDeviceSettings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            InitializeBase(currentDeviceSettings);

        }

        #endregion Public Methods


        #region Protected Methods



        #region Base Class Process Overrides

        /// <summary>
        /// Processes the keyboard events.
        /// </summary>
        /// <param name="keyEventArgs">The key event arguments. </param>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        protected override void Disconnect()
        {
            // The base disconnect runs first, then the model disconnects and its reference is
            // dropped. The null check makes a repeated call skip the model step.
            base.Disconnect();
            if (_integratedStepperModel != null)
            {
                _integratedStepperModel.Disconnect(true);
                _integratedStepperModel = null;
            }
        }

        #endregion Base Class Process Overrides

        protected int HardwareVersion
        {
            get { return _hardwareVersion; }
        }

        protected IntegratedStepperModel IntegratedStepperModel
        {
            get { return _integratedStepperModel; }
        }

        protected override void ImplementSettings(bool persist)
        {
            // Settings are looked up for the move settings' current device configuration. The
            // persist flag goes straight to ApplySettings, and every caller in this class passes
            // false.
            DeviceSettings settings = DeviceSettingsFactory.GetSettings(MotorMoveSettings.DeviceConfiguration);

            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Returns null when the factory resolves the actuator on its own and the settings are
        /// applied at once. Otherwise it returns an action that shows the choice to the user,
        /// parented to the window it is given.
        /// </summary>
        protected Action<Window> SelectAndDeferActuator(string actuator)
        {
            Action<Window> furtherActionOption = null;
            SelectDeviceActuatorViewModel selectSettingsViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, actuator, DeviceTitle, DeviceReference.Device.Fullname, _hardwareVersion, true);

            // A null view model is treated as needing no user choice, so the configuration is
            // updated and applied at once.
            if (selectSettingsViewModel == null)
            {
                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(false); // not persist for now
            }
            else
            {
                // Nothing is shown until the caller invokes the action with a parent window.
                // Settings are applied only when UserSelectActuator returns true.
                furtherActionOption = (parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false); // not persist for now
                        }
                    };
            }
            return furtherActionOption;
        }

        protected void SelectActuator(string actuator)
        {
            DeviceConfiguration deviceConfiguration = MotorMoveSettings.DeviceConfiguration;
            // Unlike SelectAndDeferActuator, this call selects synchronously with autoSelect set
            // to true. Settings are reapplied only when the factory reports a selection.
            bool selected = SettingsFactory.SelectActuator(deviceConfiguration, actuator, DeviceTitle, DeviceReference.Device.Fullname, _hardwareVersion, true);

            if (selected)
            {
                deviceConfiguration.UpdateCurrentConfiguration();
                ImplementSettings(false); // not persist for now
            }
        }

        public virtual void RecheckDeviceSettings()
        {
            // Does nothing when no settings factory is assigned or after Disconnect has cleared
            // the model.
            if (SettingsFactory != null && _integratedStepperModel != null)
            {
                DeviceConfiguration settings = MotorMoveSettings.DeviceConfiguration;

                // Here autoSelect is false, and the actuator comes from the move settings' filter
                // instead of a name passed in by the caller.
                bool selected = SettingsFactory.SelectActuator(settings,
                    MotorMoveSettings.ActuatorFilter, // Which actuator type do we need to display
                    DeviceTitle, DeviceReference.Device.Fullname,
                    _hardwareVersion, false);

                if (selected)
                {
                    settings.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        #endregion Protected Methods

        #region IDeviceViewModel Interface methods, properties and events

        /// <summary>
        /// These explicit interface members forward to the class's own events and properties. A
        /// handler added through IDeviceViewModel therefore lands on the same event as a direct
        /// subscriber.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { this.SettingsUpdated += value; }
            remove { this.SettingsUpdated -= value; }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { this.DeviceErrorUpdate += value; }
            remove { this.DeviceErrorUpdate -= value; }
        }

        DeviceInfo IDeviceViewModel.DeviceInfo
        {
            get { return this.DeviceInfo; }
        }

        string IDeviceViewModel.DeviceTitle
        {
            get { return this.DeviceTitle; }
        }

        bool IDeviceViewModel.IsSimulation
        {
            get { return this.IsSimulation; }
        }

        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return this.DeviceSettingsTitle; }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return this.DisplayType; }
            // DisplayType is the only forwarded property with a setter, so callers using the
            // interface can change the display type.
            set { this.DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return this.DeviceReference; }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { this.DeviceStopActivated += value; }
            remove { this.DeviceStopActivated -= value; }
        }

        /// <summary>
        /// HID input population and removal are forwarded to the class's own methods in the same
        /// way.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            this.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            this.RemoveHidInputs();
        }

        #endregion IDeviceViewModel Interface methods, properties and events
    }
}
