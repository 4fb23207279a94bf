/*
 * Drives the display and control panel for a KCube DC servo controller. The constructor hands a
 * settings factory, a status view model and the device ID to the AdvancedMotorDisplayViewModel
 * base, then builds a position controller and a "more" bar that holds a device-locking view model.
 * Initialize must be called once the device is connected: it waits for settings, loads the motor
 * configuration, passes it to the base and refreshes the lock state. The settings flows ask the
 * externally set SettingsFactory to pick an actuator or edit settings. When that succeeds, they
 * call ImplementSettings, which re-reads KCubeDCMotorSettings from the device configuration and
 * applies them. The explicit IDeviceViewModel members forward to the matching base members.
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
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Thorlabs.MotionControl.KCube.DCServoUI.Model;
using Thorlabs.MotionControl.KCube.DCServoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.DCServoUI.ViewModels
{
    /// <summary>
    ///     APT Device controller widget view model
    /// </summary>
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner
    {
        #region Fields

        /// <summary>
        /// Device model set by the constructor and cleared by Disconnect; once it is null,
        /// ShowSettings and ShowDeviceInfo do nothing.
        /// </summary>
        private KCubeDCServoModel _model;

        /// <summary>
        /// Cached command instances, created on first access by the command properties so that
        /// bindings get the same object each time.
        /// </summary>
        private ICommand _getSettingsCommand;
        private ICommand _getRecheckSettingsCommand;

        /// <summary>
        /// Shared with MoreBarView; refreshed after Initialize and whenever the KCubeLockState
        /// settings section updates.
        /// </summary>
        private readonly DeviceLockingViewModel _deviceLocking;

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="DisplayViewModel" /> class.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="displayType"> </param>
        /// <exception cref="ArgumentNullException">If model is null</exception>
        /// <exception cref="ArgumentException">model DeviceID is zero length string</exception>
        public DisplayViewModel(KCubeDCServoModel model, DisplayTypeEnum displayType) :
            base(new KCubeDCMotorSettingsFactory(), model, displayType, new DCMotorStatusViewModel(), model.DeviceID)
        {
            // Runs after the base constructor, so ConnectionState is already available to the
            // position controller.
            PositionController = new PositionControlViewModel(ConnectionState);
            _model = model;

            // MoreBarView must exist before the locking view model is built, because that view
            // model receives it as a constructor argument.
            MoreBarView = new MoreBarViewModel();
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _model.KCubeDCServo);
            MoreBarView.Add(_deviceLocking);
        }

        /// <summary>
        ///     Gets the command used to display the settings dialog
        /// </summary>
        public ICommand ClickSettingsCommand
        {
            // The ?? with assignment creates the RelayCommand on the first get only; later gets
            // return the stored instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        /// <summary>
        ///     Gets the command used to recheck the device stage
        /// </summary>
        public ICommand ClickRecheckSettingsCommand
        {
            get
            {
                // Same lazy pattern as ClickSettingsCommand, wired to RecheckDeviceSettings.
                return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings));
            }
        }

        /// <summary>
        ///     Gets or sets the factory to create dialogs and windows to display the settings
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        ///     Gets view model for the device information window, set from FactoryLoader
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        ///     Gets the more menu view
        /// </summary>
        public MoreBarViewModel MoreBarView { get; }

        /// <summary>
        /// Builds a KCube DC servo configuration from this view model's SerialNumber property and
        /// loads the KCube DC motor settings for it.
        /// </summary>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            return KCubeDCMotorSettings.GetSettings(new KCubeDCServoConfiguration(SerialNumber));
        }

        /// <summary>
        /// Static caches shared by all instances, so each image size is loaded at most once per
        /// process.
        /// </summary>
        private static BitmapImage _getImageLarge;

        private static BitmapImage _getImageSmall;

        /// <summary> Gets small bitmap representation for this device. </summary>
        /// <param name="large">True for getting large images</param>
        /// <returns> The small bitmap image. </returns>
        public static BitmapImage GetImage(bool large)
        {
            // Example: the first GetImage(true) loads CubeLarge.png and stores it in
            // _getImageLarge, and later calls return that same object; false does the same with
            // Cube.png and _getImageSmall.
            return large
                ? _getImageLarge ??
                  (_getImageLarge =
                      new BitmapImage(
                          new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.DCServoUI;component/Images/CubeLarge.png")))
                : _getImageSmall ??
                  (_getImageSmall =
                      new BitmapImage(
                          new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.DCServoUI;component/Images/Cube.png")));
        }

        #region Properties

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        /// <summary>
        ///     Gets a value indicating whether the device firmware supports the motor current feature
        /// </summary>
        public bool HasMotorCurrentFeature
        {
            get
            {
                // Reads the controller firmware version and compares it with 2.2.7, so 2.2.6 gives
                // false while 2.2.7 and 2.3.0 give true. Initialize raises a change notification
                // for this once the device is connected.
                return _model.GetDeviceInfo(GenericDeviceModel.DeviceInfoType.ControllerInfo).FirmwareVersion >=
                       new DeviceManagerCLI.Version(2, 2, 7);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// initialise the control. Must be called after device is connected.
        /// </summary>
        /// <param name="startupSettingsMode"></param>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks for up to LoadSettingsTimeout so that the model's settings exist before the
            // configuration is loaded.
            _model.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            MotorConfiguration deviceSettings = _model.LoadMotorConfiguration(SerialNumber, startupSettingsMode);
            // Both the model's settings type and the loaded configuration are checked; if either
            // fails, a warning is logged and the exception stops initialisation before the base is
            // set up.
            if (!(_model.MotorDeviceSettings is KCubeDCMotorSettings) || deviceSettings == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            // The base is initialised first, then the lock state is read, then bindings are told
            // that the firmware-dependent feature flag may have changed.
            base.InitializeBase(deviceSettings);
            _deviceLocking.Refresh();
            RaisePropertyChanged(() => HasMotorCurrentFeature);
        }

        /// <summary>
        ///     Handle keyboard events. Called from mainwindow
        /// </summary>
        /// <param name="keyEventArgs"></param>
        /// <param name="down"></param>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // Passes the key event on to the button velocity controller.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        #endregion

        protected override void Disconnect()
        {
            // Disconnects the base first, then the model. Nulling _model makes a second Disconnect
            // skip the model call.
            base.Disconnect();
            if (_model != null)
            {
                _model.Disconnect(true);
                _model = null;
            }
        }

        /// <summary> Toggles the visibility of the Device Info widget. </summary>
        public void ShowDeviceInfo()
        {
            // Does nothing unless the info factory, the model and its device info are all present.
            if (ShowDeviceInfoFactory != null && _model != null && _model.DeviceInfo != null)
            {
                // Builds a fresh image instead of using the GetImage cache. UriSource must be set
                // between BeginInit and EndInit for the BitmapImage to load it.
                BitmapImage deviceImage = new BitmapImage();
                deviceImage.BeginInit();
                deviceImage.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.DCServoUI;component/Images/CubeLarge.png");
                deviceImage.EndInit();
                // Pairs the large image with the actuator product ID for the info window.
                DeviceInfoViewModel.DeviceInfoData dataContext = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = deviceImage,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_model.DeviceInfo, dataContext);
            }
        }

        #region Protected Methods

        /// <summary>
        /// Re-reads the settings from the current DeviceConfiguration, so changes made by
        /// UpdateCurrentConfiguration or a dialog take effect. The persist flag is passed on to
        /// ApplySettings.
        /// </summary>
        protected override void ImplementSettings(bool persist)
        {
            KCubeDCMotorSettings deviceSettings =
                KCubeDCMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
            ApplySettings(deviceSettings, persist);
        }
        #endregion


        #region Settings

        /// <summary>Check device settings and update.</summary>
        /// <param name="reset"> True to reset. </param>
        /// <returns>An Action&lt;Window&gt;</returns>
        public override Action<System.Windows.Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Stays null unless a user choice has to be deferred, so callers receive null when
            // nothing is left to run.
            Action<System.Windows.Window> deferAction = null;
            // Gets the stage ID reported by the hardware and maps it to a base settings ID, which
            // is used as the default selection.
            int connectedActuator = _model.GetStageID();
            string baseSettingsID = _model.FindActuatorFromDeviceInfo(connectedActuator);

            // Gathers the actuator names known for this device type and connected stage.
            var list = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(
                MotorMoveSettings.DeviceConfiguration.DeviceTypeID,
                null, connectedActuator).Select(item => item.ActuatorName).ToList();

            // Selection is needed when a reset is requested, when no actuator is defined, or when
            // the configured actuator is not in the list. For example, a stored actuator name
            // absent from the connected stage's list triggers selection.
            if (reset || !_model.IsActuatorDefined || !list.Contains(MotorMoveSettings.ActuatorName))
            {
                if (SettingsFactory != null && _model != null)
                {
                    // When AutoSelectActuator returns null, the current configuration is applied
                    // at once. Otherwise the returned view model is kept for a deferred user
                    // choice.
                    SelectDeviceActuatorViewModel selectActuatorViewModel = SettingsFactory.AutoSelectActuator(MotorMoveSettings.DeviceConfiguration, connectedActuator, baseSettingsID, DeviceTitle, DeviceReference.Device.Fullname, true);
                    if (selectActuatorViewModel == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // The closure captures the selection view model, and the caller runs it
                        // later with a parent window. Settings are applied only if
                        // UserSelectActuator returns true.
                        deferAction = (System.Windows.Window parent) =>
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
            return deferAction;
        }

        /// <summary>Check device settings and update.</summary>
        /// <param name="reset"> True to reset. </param>
        public override void CheckDeviceSettings(bool reset)
        {
            // Synchronous counterpart of CheckAndDeferDeviceSettings: it uses the same stage
            // lookup and the same selection condition.
            int connectedActuator = _model.GetStageID();
            string baseSettingsID = _model.FindActuatorFromDeviceInfo(connectedActuator);

            var list = DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(
                MotorMoveSettings.DeviceConfiguration.DeviceTypeID,
                null, connectedActuator).Select(item => item.ActuatorName).ToList();

            if (reset || !_model.IsActuatorDefined || !list.Contains(MotorMoveSettings.ActuatorName))
            {
                if (SettingsFactory != null && _model != null)
                {
                    // Calls SelectActuator with autoSelect set to true, and applies the
                    // configuration only when the selection succeeds.
                    if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, connectedActuator, baseSettingsID, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>   Recheck device settings. </summary>
        public void RecheckDeviceSettings()
        {
            // Skips the reset and actuator-list checks, so selection is offered on every call.
            int connectedActuator = _model.GetStageID();
            string baseSettingsID = _model.FindActuatorFromDeviceInfo(connectedActuator);

            if (SettingsFactory != null && _model != null)
            {
                // Calls SelectActuator with autoSelect set to false.
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, connectedActuator, baseSettingsID, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary> Shows the settings dialog. </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _model != null)
            {
                bool persist;
                int connectedActuator = _model.GetStageID(); // find the connected stage type from hardware

                string baseSettingsID = _model.FindActuatorFromDeviceInfo(connectedActuator);
                // Passes _model as the stage-defaults reset handler. The settings are applied only
                // when the dialog returns true, and its persist output decides whether they are
                // stored on the device.
                if (SettingsFactory.ShowSettings(MotorMoveSettings,
                    _model.KCubeDCServo.FirmwareVersion, _model, connectedActuator, baseSettingsID, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }


        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // The base updates first; the lock view is then refreshed only for the KCubeLockState
            // section.
            base.UpdateUI(currentSettings, settingsID);

            if (settingsID == DeviceSettingsSectionIDs.KCubeLockState)
            {
                _deviceLocking.Refresh();
            }
        }

        #endregion

        #region IDeviceViewModel

        /// <summary>
        /// Explicit interface implementation that forwards subscriptions to the base event, so
        /// handlers attached through IDeviceViewModel receive the base's raises.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        /// <summary>
        /// Forwards subscriptions to the base error event in the same way.
        /// </summary>
        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add { base.DeviceErrorUpdate += value; }
            remove { base.DeviceErrorUpdate -= value; }
        }

        /// <summary>
        /// Forwards subscriptions to the base stop event in the same way.
        /// </summary>
        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { base.DeviceStopActivated += value; }
            remove { base.DeviceStopActivated -= value; }
        }

        /// <summary>
        /// Read-only forwards of base properties, exposed through the interface.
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
            get
            {
                return base.IsSimulation;
            }
        }

        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return base.DeviceSettingsTitle; }
        }

        /// <summary>
        /// Both the getter and the setter go to the base, so a change made through the interface
        /// updates the base's display type.
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return base.DisplayType; }
            set { base.DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return base.DeviceReference; }
        }

        /// <summary>
        /// Forwards HID input setup to the base.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        /// <summary>
        /// Forwards HID input removal to the base.
        /// </summary>
        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }

        #endregion
    }
}
