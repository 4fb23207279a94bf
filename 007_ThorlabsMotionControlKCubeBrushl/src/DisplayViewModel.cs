/*
 * Presents a brushless KCube motor to the device UI. It wraps the motor model, exposes commands
 * for the settings dialog and the settings recheck, and adds a device-locking panel to the more
 * bar. Initialize runs once settings are loaded: it requires an identified stage and a motor
 * configuration, then starts the base display and refreshes the lock state. The actuator checks
 * compare the stage part number read from the device with the actuator names in the current
 * settings. When these differ, or on reset, they resolve the actuator through SettingsFactory and
 * reapply settings through ImplementSettings. Disconnect clears the model reference, after which
 * the methods that test it for null skip their work.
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
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.KCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.BrushlessMotorUI.ViewModels
{
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel
    {
        #region Fields

        /// <summary>
        /// Set in the constructor and cleared by Disconnect; several methods test it for null
        /// before use.
        /// </summary>
        private KCubeBrushlessMotorModel _cubeBrushlessMotor;

        private ICommand _getSettingsCommand;
        private ICommand _getRecheckSettingsCommand;
        /// <summary>
        /// Built once in the constructor and refreshed after Initialize and on lock-state settings
        /// updates.
        /// </summary>
        private readonly DeviceLockingViewModel _deviceLocking;

        #endregion

        #region Properties

        public ICommand ClickSettingsCommand
        {
            // Created on first read and cached, so every binding gets the same command instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }
        /// <summary>
        /// Assigned from outside; while either factory is null, the methods that depend on it do
        /// nothing.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        #endregion

        public DisplayViewModel(KCubeBrushlessMotorModel cubeBrushlessMotor, DisplayTypeEnum displayType)
            : base(new KCubeBrushlessMotorSettingsFactory(), cubeBrushlessMotor, displayType, new DCMotorStatusViewModel(), cubeBrushlessMotor.DeviceID)
        {
            // ConnectionState comes from the base class, which the base constructor call has
            // already set up.
            PositionController = new PositionControlViewModel(ConnectionState);
            _cubeBrushlessMotor = cubeBrushlessMotor;
            MoreBarView = new MoreBarViewModel();
            // The locking view model gets the more bar and the underlying BrushlessMotor, and is
            // then added to the bar so it appears there.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, this._cubeBrushlessMotor.BrushlessMotor);
            MoreBarView.Add(_deviceLocking);
        }

        public MoreBarViewModel MoreBarView { get; }

        /// <summary>
        /// Builds a new configuration from the SerialNumber property and returns the brushless
        /// settings for it.
        /// </summary>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            return KCubeBrushlessMotorSettings.GetSettings(new KCubeBrushlessMotorConfiguration(SerialNumber));
        }

        #region Images

        /// <summary>
        /// Static caches shared by all instances; each image is loaded on first request and reused
        /// afterwards.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// The large flag picks one of two pack URIs inside this assembly, and each image is
        /// created at most once per cache slot.
        /// </summary>
        public static BitmapImage GetImage(bool large)//usefull to get the default image without having to create an instance of this class
        {
            if (large)
            {
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png")));
            }
            return _getImageSmall ?? (_getImageSmall = new  BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.BrushlessMotorUI;component/Images/BrushlessMotor.png")));
        }
        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }
        public BitmapImage DeviceImage { get { return GetImage(true); } }
        #endregion

        #region overriden methods

        /// <summary>
        /// The order matters: settings must be loaded before the stage check, and the configuration
        /// must exist before InitializeBase.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks for up to LoadSettingsTimeout while the device settings finish initializing.
            _cubeBrushlessMotor.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            // An empty or null stage part number means no stage is identified, so it logs an error
            // and throws before any configuration is loaded.
            if (string.IsNullOrEmpty(_cubeBrushlessMotor.GetStageAxisDefinition().PartNumber))
            {
                EventLogManager.DefaultLogger.RecordError(SerialNumber, "Initialize", "No stage identified");
                throw new InvalidStageException(SerialNumber, "Initialize");
            }

            MotorConfiguration motorConfig = _cubeBrushlessMotor.LoadMotorConfiguration(SerialNumber, startupSettingsMode);

            // Fails if the settings are not the brushless KCube type or if no configuration was
            // loaded; either case logs a warning and throws.
            if (!(_cubeBrushlessMotor.MotorDeviceSettings is KCubeBrushlessMotorSettings) || (motorConfig == null))
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            InitializeBase(motorConfig);

            // Refreshed last so the lock panel reflects the device after base initialization.
            _deviceLocking.Refresh();
        }

        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // Every key event goes to ButtonVelocityController, whatever the down flag says.
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        protected override void Disconnect()
        {
            // The base disconnect runs first. Then the model is disconnected and its field is
            // nulled, so later calls that test for null skip their work.
            base.Disconnect();
            if (_cubeBrushlessMotor != null)
            {
                _cubeBrushlessMotor.Disconnect(true);
                _cubeBrushlessMotor = null;
            }
        }

        public void ShowDeviceInfo()
        {
            if ((ShowDeviceInfoFactory != null) && (_cubeBrushlessMotor != null) && (_cubeBrushlessMotor.DeviceInfo != null))
            {
                // Builds a fresh image from the large-image URI each time, instead of using the
                // static cache.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png");
                image.EndInit();

                var data = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_cubeBrushlessMotor.DeviceInfo, data);
            }
        }

        /// <summary>
        /// Implements any new MotorSettings,then signal UIs to update their display values
        /// </summary>
        /// <param name="persist">if true the settings are persisted</param>
        protected override void ImplementSettings(bool persist)
        {
            // Reads the settings again from the current DeviceConfiguration, then applies them,
            // persisting only when persist is true.
            var motorConfiguration = KCubeBrushlessMotorSettings.GetSettings(
                MotorMoveSettings.DeviceConfiguration);

            ApplySettings(motorConfiguration, persist);
        }

        /// <summary>
        /// Makes sure settings are registered under the given actuator id, cloning the current
        /// settings under the name Default when that id is unknown, then returns the current
        /// configuration.
        /// </summary>
        private MotorConfiguration InitMotorConfig(string id)
        {
            MotorConfiguration motorConfiguration = MotorMoveSettings.DeviceConfiguration;
            KCubeBrushlessMotorSettings newSettings = KCubeBrushlessMotorSettings.GetSettings(
                        motorConfiguration);

            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(id, motorConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(newSettings, id, SerialNumber, motorConfiguration.DeviceTypeID, "Default");
            }

            return motorConfiguration;
        }

        /// <summary>
        /// Returns null when no selection is needed or the actuator was auto-selected; otherwise it
        /// returns an action that needs a parent window to ask the user.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> action = null;
            string actuatorName = _cubeBrushlessMotor.GetStageAxisDefinition().PartNumber;
            // A check is needed on reset, when no actuator is defined, or when the device part
            // number is non-empty and matches neither ActuatorName nor ActuatorGenericName. For
            // example, part X with names Y and X needs no check.
            if (reset || !_cubeBrushlessMotor.IsActuatorDefined || (!String.IsNullOrEmpty(actuatorName) && MotorMoveSettings.ActuatorName != actuatorName && MotorMoveSettings.ActuatorGenericName != actuatorName))
            {
                if ((SettingsFactory != null) && (_cubeBrushlessMotor != null))
                {
                    MotorConfiguration motorConfiguration = InitMotorConfig(actuatorName);

                    SelectDeviceActuatorViewModel selectActuatorViewModel = SettingsFactory.AutoSelectActuator(motorConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname, true);

                    // Null means the actuator was chosen without user input, so the settings are
                    // refreshed and applied at once.
                    if (selectActuatorViewModel == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // The deferred action applies settings only if the user confirms a
                        // selection in the dialog shown over the parent.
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
            }

            return action;
        }

        /// <summary>
        /// Uses the same test as CheckAndDeferDeviceSettings, but selects the actuator immediately
        /// instead of returning a deferred action.
        /// </summary>
        public override void CheckDeviceSettings(bool reset)
        {
            string actuatorName = _cubeBrushlessMotor.GetStageAxisDefinition().PartNumber;
            if (reset || !_cubeBrushlessMotor.IsActuatorDefined || (!String.IsNullOrEmpty(actuatorName) && MotorMoveSettings.ActuatorName != actuatorName && MotorMoveSettings.ActuatorGenericName != actuatorName))
            {
                if ((SettingsFactory != null) && (_cubeBrushlessMotor != null))
                {
                    MotorConfiguration motorConfiguration = InitMotorConfig(actuatorName);

                    if (SettingsFactory.SelectActuator(motorConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the part number stored in the current settings, not the one from the device, and
        /// passes false where the automatic checks pass true.
        /// </summary>
        public void RecheckDeviceSettings()
        {
            if ((SettingsFactory != null) && (_cubeBrushlessMotor != null))
            {
                KCubeBrushlessMotorSettings newSettings = KCubeBrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, newSettings.StageAxis.PartNumber, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public void ShowSettings()
        {
            if ((SettingsFactory != null) && (_cubeBrushlessMotor != null))
            {
                MotorConfiguration motorConfiguration = MotorMoveSettings.DeviceConfiguration;
                KCubeBrushlessMotorSettings newSettings = KCubeBrushlessMotorSettings.GetSettings(
                    motorConfiguration);

                // Before the dialog opens, settings for the stage part number are registered under
                // Default if they are not already known.
                if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(newSettings.StageAxis.PartNumber, motorConfiguration.DeviceTypeID))
                {
                    DeviceSettingsManager.Instance.CloneSettings(newSettings, newSettings.StageAxis.PartNumber, SerialNumber, motorConfiguration.DeviceTypeID, "Default");
                }

                bool persist;
                string partNumber = _cubeBrushlessMotor.GetStageAxisDefinition().PartNumber;
                // Settings are applied only when the dialog returns true; persist, set by the
                // dialog, decides whether they are saved.
                if (SettingsFactory.ShowSettings(MotorMoveSettings, _cubeBrushlessMotor.BrushlessMotor.FirmwareVersion, _cubeBrushlessMotor, _cubeBrushlessMotor, partNumber, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            base.UpdateUI(currentSettings, settingsID);

            // Only lock-state updates refresh the locking panel; other sections are handled by the
            // base class.
            if (settingsID == DeviceSettingsSectionIDs.KCubeLockState)
            {
                _deviceLocking.Refresh();
            }
        }
        #endregion

        #region IDevice
        /// <summary>
        /// These explicit interface members forward to the inherited base members, so the interface
        /// and the class expose the same events and values.
        /// </summary>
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

        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }
        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }
        bool IDeviceViewModel.IsSimulation { get { return base.IsSimulation; } }
        string IDeviceViewModel.DeviceSettingsTitle { get { return this.DeviceSettingsTitle; } }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return this.DisplayType; }
            set { this.DisplayType = value; }
        }
        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return this.DeviceReference; } }

        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }
        #endregion

    }
}
