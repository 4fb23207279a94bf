using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.ThorlabsConnectionManager;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.TDIEngineCLI;
using Thorlabs.MotionControl.TDIEngineUI.Model;
using Thorlabs.MotionControl.TDIEngineUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TDIEngineUI.ViewModels
{
    /// <seealso cref="Thorlabs.MotionControl.GenericMotorUI.ViewModels.AdvancedMotorDisplayViewModel" />
    /// <seealso cref="Thorlabs.MotionControl.DeviceManagerUI.IChannelDeviceViewModel" />
    [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
    public class DisplayViewModel : AdvancedMotorDisplayViewModel, IChannelDeviceViewModel
    {
        #region Fields

        /// <summary>
        /// The TDIEngine motor controller
        /// </summary>
        private TDIEngineModel _tdiEngine;

        /// <summary>
        /// The identity string
        /// </summary>
        private string _identityString;

        /// <summary>
        /// The channel
        /// </summary>
        private readonly short _channel;

        /// <summary>
        /// The get settings command
        /// </summary>
        private ICommand _getSettingsCommand;

        /// <summary>
        /// The get recheck settings command
        /// </summary>
        private ICommand _getRecheckSettingsCommand;

        /// <summary>
        /// <c>true</c> if the device type is correct
        /// </summary>
        private bool _isDeviceValid;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the click settings command.
        /// </summary>
        /// <value>
        /// The click settings command.
        /// </value>
        public ICommand ClickSettingsCommand
        {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        /// <summary>
        /// Gets the click recheck settings command.
        /// </summary>
        /// <value>
        /// The click recheck settings command.
        /// </value>
        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        #endregion




        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="tdiEngine">The TDIEngine.</param>
        /// <param name="displayType">Display type.</param>
        /// <param name="channel">The TDIEngine channel.</param>
        public DisplayViewModel([NotNull] TDIEngineModel tdiEngine, DisplayTypeEnum displayType, short channel)
            : base(new BrushlessMotorSettingsFactory(), tdiEngine, displayType, new DCMotorStatusViewModel(), tdiEngine.DeviceID, channel)
        {
            PositionController = new PositionControlViewModel(ConnectionState);
            _channel = channel;
            _tdiEngine = tdiEngine;
        }

        /// <summary>
        /// Gets or sets the settings factory.
        /// </summary>
        /// <value>
        /// The settings factory.
        /// </value>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Gets or sets the show device information factory.
        /// </summary>
        /// <value>
        /// The show device information factory.
        /// </value>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public int Channel
        {
            get { return _channel; }
        }

        #endregion

#region VM base overrides

        /// <summary>
        /// Gets an instance of a SettingsBase and attaches (or initialises) the device settings
        /// </summary>
        /// <returns>Reference to the device settings</returns>
        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            //Get the settings object
            return BrushlessMotorSettings.GetSettings(new TDIMotorConfiguration(Identity));
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="large">if set to <c>true</c> the imaged returned is the large Size.</param>
        /// <returns></returns>
        public static BitmapImage GetImage(bool large)
        {
            // Each image is loaded once on first request and then shared by every instance through
            // the static fields.
            return large
                ? _getImageLarge ??
            (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TDIEngineUI;component/Images/TDIEngineLarge.png")))
                : _getImageSmall ??
                  (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TDIEngineUI;component/Images/TDIEngine.png")));
        }

        /// <summary>
        /// The image
        /// </summary>
        private static BitmapImage _getImageLarge;
        /// <summary>
        /// The image
        /// </summary>
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Gets the small device image.
        /// </summary>
        /// <value>
        /// The small device image.
        /// </value>
        public new BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        /// <summary>
        /// Gets the device image.
        /// </summary>
        /// <value>
        /// The device image.
        /// </value>
        public new BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        /// <summary>
        /// Initializes the specified startup settings mode.
        /// </summary>
        /// <param name="startupSettingsMode">The startup settings mode.</param>
        /// <exception cref="System.NullReferenceException">Current Device Settings Null</exception>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The settings identity is the serial number, with "-" and the channel appended only
            // on a multichannel device. For example, channel 2 of serial 123 gives "123-2".
            Identity = SerialNumber;
            if (_tdiEngine.Device.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDevice)
            {
                Identity += "-" + _channel;
            }

            //Ensure the device settings are physically downloaded from the controller
            _tdiEngine.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            //now load the configuration
            var config = _tdiEngine.LoadMotorConfiguration(Identity, startupSettingsMode);

            //check if items are null
            var motorSettings = _tdiEngine.MotorDeviceSettings as BrushlessMotorSettings;
            // Initialisation stops here if the device settings are not brushless motor settings or
            // no configuration was loaded. The base is then never initialised, and the caller gets
            // a NullReferenceException after a warning is logged.
            if (motorSettings == null || config == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            //load from base
            base.InitializeBase(config);
        }

        /// <summary>
        /// Handles the keyboard events.
        /// </summary>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        /// <param name="down">if set to <c>true</c> the press is down; otherwise it is a release.</param>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        /// <summary>
        /// Disconnect from the TDIEngine
        /// </summary>
        protected override void Disconnect()
        {
            base.Disconnect();
            // The engine reference is cleared after the base disconnect, which is why later
            // members check _tdiEngine for null. ChannelInfo, RackInfo and the settings check
            // methods still read it directly, however.
            _tdiEngine = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the TDIEngine Channel device information.
        /// </summary>
        /// <value>
        /// The channel device information.
        /// </value>
        public ChannelDeviceInfo ChannelInfo
        {
            get { return _tdiEngine.ChannelInfo; }
        }

        /// <summary>
        /// Gets the rack device information.
        /// </summary>
        /// <value>
        /// The rack device information.
        /// </value>
        public RackDeviceInfo RackInfo
        {
            get { return _tdiEngine.DeviceInfo; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the device information window.
        /// </summary>
        public void ShowDeviceInfo()
        {
            // Device info is only shown when a factory has been assigned and the engine reports
            // channel info. Otherwise the call does nothing.
            if (ShowDeviceInfoFactory != null && _tdiEngine != null && _tdiEngine.ChannelInfo != null)
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TDIEngineUI;component/Images/TDIEngineLarge.png");
                bitmapImage.EndInit();

                var viewModelData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = bitmapImage,
                    ActuatorName = ActuatorProductID,
                    Opacity = 0.35m,
                };
                ShowDeviceInfoFactory.ShowDeviceInfo(_tdiEngine.DeviceInfo, _tdiEngine.ChannelInfo, viewModelData);
            }
        }



        #endregion

        #region Settings

        /// <summary>
        /// Implements the selected settings and stores in the device
        /// </summary>
        /// <param name="persist">If true, the settings are also persisted to the default config file.</param>
        protected override void ImplementSettings(bool persist)
        {
            // The settings are rebuilt from the current device configuration, so any changes made
            // to that configuration beforehand are what get applied.
            var newSettings = BrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);

            ApplySettings(newSettings, persist);
        }

        /// <summary>
        /// Inits the motor configuration.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        private MotorConfiguration InitMotorConfig(string id)
        {
            // If the stage identifier has no stored settings for this device type, a set is cloned
            // from the current settings under that identifier, so that later selection can find
            // it.
            var config = MotorMoveSettings.DeviceConfiguration;

            var settings = BrushlessMotorSettings.GetSettings(config);
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(id, config.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, id, SerialNumber,
                    config.DeviceTypeID, "Default");
            }

            return config;
        }

        /// <summary>
        /// Checks the device settings and adjusts them if required.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> reset the actuator assigned to be unknown.</param>
        /// <returns></returns>
        public override Action<System.Windows.Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<System.Windows.Window> ret = null;

            var stageIdentifier = _tdiEngine.GetStageAxisDefinition().PartNumber;
            // Actuator selection runs in three cases: on reset, when no actuator is defined, or
            // when the stage reports a non-empty part number that matches neither the actuator
            // name nor its generic name. An empty part number alone does not trigger it.
            if (reset || !_tdiEngine.IsActuatorDefined || !string.IsNullOrEmpty(stageIdentifier) &&
                (MotorMoveSettings.ActuatorName != stageIdentifier &&
                 MotorMoveSettings.ActuatorGenericName != stageIdentifier))
            {
                if (SettingsFactory != null && _tdiEngine != null)
                {
                    var config = InitMotorConfig(stageIdentifier);
                    // A null result means the actuator was chosen automatically and is applied at
                    // once. Otherwise the user's choice is deferred to the returned action, which
                    // needs a parent window.
                    var tempResult = SettingsFactory.AutoSelectActuator(config, stageIdentifier, DeviceTitle, DeviceReference.Device.Fullname, true);
                    if (tempResult == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // The returned action applies settings only if the user confirms a
                        // selection. When nothing needs checking, the method returns null.
                        ret = parent =>
                        {
                            if (SettingsFactory.UserSelectActuator(tempResult, parent))
                            {
                                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);
                            }
                        };
                    }

                }
            }
            // The result is null when no selection was needed or when the factory or engine is
            // missing.
            return ret;
        }

        /// <summary>
        /// Checks the device settings and adjusts them if required.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> reset the actuator assigned to be unknown.</param>
        public override void CheckDeviceSettings(bool reset)
        {
            var stageIdentifier = _tdiEngine.GetStageAxisDefinition().PartNumber;

            // This uses the same trigger rule as CheckAndDeferDeviceSettings, but the selection is
            // made synchronously and its outcome is applied immediately.
            if (reset || !_tdiEngine.IsActuatorDefined || !string.IsNullOrEmpty(stageIdentifier) &&
                (MotorMoveSettings.ActuatorName != stageIdentifier &&
                 MotorMoveSettings.ActuatorGenericName != stageIdentifier))
            {
                if (SettingsFactory != null && _tdiEngine != null)
                {
                    var config = InitMotorConfig(stageIdentifier);
                    if (SettingsFactory.SelectActuator(config, stageIdentifier, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// This re-runs actuator selection for the stage part number already in the settings,
        /// whether or not it differs from the current actuator. It passes false where the check
        /// methods pass true.
        /// </summary>
        public void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _tdiEngine != null)
            {
                var settings = BrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                // The new configuration is applied only when the selection reports success.
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, settings.StageAxis.PartNumber, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _tdiEngine != null)
            {
                var config = MotorMoveSettings.DeviceConfiguration;

                // retrieve the settings
                var settings = BrushlessMotorSettings.GetSettings(config);
                // A default settings set is cloned for the stage part number when none is known,
                // before the dialog opens, so the dialog has a set to edit.
                if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settings.StageAxis.PartNumber,
                    config.DeviceTypeID))
                {
                    DeviceSettingsManager.Instance.CloneSettings(settings, settings.StageAxis.PartNumber, SerialNumber,
                        config.DeviceTypeID, "Default");
                }

                var resultPersist = false;

                // Settings are applied only if the dialog reports success. Whether they are
                // persisted is decided by the dialog's out value.
                if (SettingsFactory.ShowSettings(MotorMoveSettings, _tdiEngine, out resultPersist)) {ImplementSettings(resultPersist);}
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is device valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is device valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }
            set
            {
                _isDeviceValid = value;
                RaisePropertyChanged(() => IsDeviceValid);
            }
        }

        #endregion

        /// <summary>
        /// Gets the identity.
        /// </summary>
        /// <value>
        /// The identity.
        /// </value>
        public string Identity
        {
            get { return _identityString; }
            set
            {
                _identityString = value;
                RaisePropertyChanged(() => Identity);
            }
        }

        /// <summary>
        /// The explicit interface members below forward to the inherited base members of the same
        /// name.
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

        DeviceInfo IDeviceViewModel.DeviceInfo
        {
            get { return DeviceInfo; }
        }

        string IDeviceViewModel.DeviceTitle
        {
            get { return DeviceTitle; }
        }

        bool IDeviceViewModel.IsSimulation
        {
            get { return IsSimulation; }
        }

        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return DeviceSettingsTitle; }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return DisplayType; }
            set { DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return DeviceReference; }
        }

        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }
    }
}
