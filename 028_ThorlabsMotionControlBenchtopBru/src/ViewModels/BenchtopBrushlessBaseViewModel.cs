/*
 * Shared view model for one channel of a benchtop brushless motor controller. It wraps a
 * BenchtopBrushlessMotorModel and, when given one, the motherboard model it shares with other
 * channels. Construction builds the channel Identity. Initialize must be called next: it waits for
 * device settings, requires a stage part number, loads the motor configuration, updates the
 * motherboard, runs the derived InitializeConfigSettings and only then InitializeBase. Actuator
 * settings are chosen through SettingsFactory in one of three ways: an immediate check, a check
 * deferred to the caller, or the settings dialog. Derived classes supply the settings type checks
 * and the stage defaults.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.Model.MultiChannel;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorUI.ViewModels
{
    public abstract class BenchtopBrushlessBaseViewModel : AdvancedMotorDisplayViewModel, IChannelDeviceViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Assigned in Construct and set to null by Disconnect. Methods that test it for null do
        /// nothing after a disconnect.
        /// </summary>
        protected BenchtopBrushlessMotorModel _benchtopBrushlessMotor;
        private string _identityString;
        /// <summary>
        /// Null when the four-argument constructor is used; Initialize then skips the motherboard
        /// steps.
        /// </summary>
        private readonly MotherboardModel _motherBoardModel;
        private readonly short _channel;
        private ICommand _getSettingsCommand;
        private ICommand _getRecheckSettingsCommand;
        private bool _isDeviceValid;
        private bool _showChannel;

        /// <summary>
        /// Both flags are left to derived classes. This base class never sets them.
        /// </summary>
        protected bool _hasPositionTriggerEnableFeature;
        protected bool _isPositionTriggerEnabled;

        /// <summary>
        /// Chains to the full constructor with no motherboard.
        /// </summary>
        protected BenchtopBrushlessBaseViewModel(BenchtopBrushlessMotorModel benchtopBrushlessMotor, DisplayTypeEnum displayType, short channel, DeviceSettingsFactory deviceSettingsFactory)
            : this(benchtopBrushlessMotor, displayType, channel, deviceSettingsFactory, null)
        {
        }

        /// <summary>
        /// A channel of a multi-channel controller shares the controller's motherboard model.
        /// </summary>
        protected BenchtopBrushlessBaseViewModel(BenchtopBrushlessMotorModel benchtopBrushlessMotor, DisplayTypeEnum displayType, short channel, DeviceSettingsFactory deviceSettingsFactory, MotherboardModel motherboard)
            : base(deviceSettingsFactory, benchtopBrushlessMotor, displayType, new DCMotorStatusViewModel(), benchtopBrushlessMotor.DeviceID, channel)
        {
            // Both fields are assigned before Construct because Construct reads _channel when it
            // builds the Identity suffix.
            _channel = channel;
            _motherBoardModel = motherboard;
            Construct(benchtopBrushlessMotor, channel);
        }

        protected abstract void InitializeConfigSettings();
        protected abstract void CreateStageSettings();

        /// <summary>
        /// The motor model's feature takes precedence. The base lookup runs only when there is no
        /// model or the model returns null for that name.
        /// </summary>
        public override object GetFeature(string featureName)
        {
            if (_benchtopBrushlessMotor != null)
            {
                object brushlessMotorFeature = _benchtopBrushlessMotor.GetFeature(featureName);
                if (brushlessMotorFeature != null)
                    return brushlessMotorFeature;
            }
            return base.GetFeature(featureName);
        }

        internal BenchtopBrushlessMotorModel MotorModel
        {
            get { return _benchtopBrushlessMotor; }
        }

        public ICommand ClickSettingsCommand
        {
            // Each command is created on first access and then reused, so bindings always get the
            // same instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
 
        private void Construct(BenchtopBrushlessMotorModel benchtopBrushlessMotor, short channel)
        {
            PositionController = new PositionControlViewModel(ConnectionState);
             _benchtopBrushlessMotor = benchtopBrushlessMotor;
            // Example: serial S on a multi-device channel 2 gives Identity "S-2". Other device
            // types keep the plain serial number.
            Identity = SerialNumber;
            if (_benchtopBrushlessMotor.Device.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel)
                Identity += "-" + _channel;
            DeviceTypePrefix = _benchtopBrushlessMotor.DeviceTypeNo;
        }

        public int DeviceTypePrefix { get; private set; }

        public int Channel
        {
            get { return _channel; }
        }

        public bool ShowChannel
        {
            get { return _showChannel; }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged; the
                // same holds for IsDeviceValid and Identity.
                _showChannel = value;
                RaisePropertyChanged(() => ShowChannel);
            }
        }

        /// <summary>
        /// Static caches shared by all instances of this class and of any derived class that does
        /// not hide these members. Each image is built on first use.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ??
                       (_getImageSmall =
                        new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotor.png")));
            }
            return _getImageLarge ??
                   (_getImageLarge =
                    new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        public virtual void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks for up to the settings load timeout before the stage definition is read.
            _benchtopBrushlessMotor.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            // An empty or null stage part number is logged and thrown before device info is
            // fetched or any configuration is loaded.
            if(string.IsNullOrEmpty(_benchtopBrushlessMotor.GetStageAxisDefinition().PartNumber))
            {
                EventLogManager.DefaultLogger.RecordError(SerialNumber, "Initialize", "No stage identified");
                throw new InvalidStageException(SerialNumber, "Initialize");
            }
            _benchtopBrushlessMotor.FetchDeviceInfo();

            // The configuration is loaded under Identity, so each channel of a multi-device
            // controller gets its own settings.
            MotorConfiguration estConfig = _benchtopBrushlessMotor.LoadMotorConfiguration(Identity, startupSettingsMode);
            if (_motherBoardModel != null)
            {
                // The shared motherboard is initialized and then updated with this channel's
                // configuration and number. This happens in each channel's Initialize that holds
                // the motherboard.
                _motherBoardModel.Initialize(startupSettingsMode);
                _motherBoardModel.UpdateFunctionActorsWithChannelSettings(estConfig, Channel);
            }

            // The derived check runs before InitializeBase, so an exception here stops the base
            // setup.
            InitializeConfigSettings();

            InitializeBase(estConfig);


            // Computed by the same test Construct uses for the Identity suffix.
            ShowChannel = _benchtopBrushlessMotor.Device.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDeviceChannel;
        }

        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            // Update Controller Button State and handle key press
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        protected override void Disconnect()
        {
            // The base disconnect runs while the model is still set; the model is cleared only
            // afterwards.
            base.Disconnect();
            _benchtopBrushlessMotor = null;
        }

        /// <summary>
        /// ChannelInfo and RackInfo read the model directly, so they need a connected model.
        /// </summary>
        public ChannelDeviceInfo ChannelInfo
        {
            get { return _benchtopBrushlessMotor.ChannelInfo; }
        }

        public RackDeviceInfo RackInfo
        {
            get { return _benchtopBrushlessMotor.DeviceInfo; }
        }

        public virtual void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _benchtopBrushlessMotor != null && _benchtopBrushlessMotor.ChannelInfo != null)
            {
                // A new image is built on each call, unlike the cached GetImage results.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.BrushlessMotorUI;component/Images/BrushlessMotorLarge.png");
                image.EndInit();

                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image,
                    Opacity = (decimal)0.35,
                    ActuatorName = ActuatorProductID
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_benchtopBrushlessMotor.DeviceInfo, _benchtopBrushlessMotor.ChannelInfo,
                                                     deviceInfoData);
            }
        }

        /// <summary>
        /// Handle the SettingsUpdated event.
        /// </summary>
        protected override void OnSettingsUpdate(object sender, SettingsUpdateEventArgs e)
        {
            base.OnSettingsUpdate(sender, e);
        }

        public void ImplementMultiSettings(MultiChannelSettingsModel multiModel)
        {
            // Persist is OR-accumulated in channel order. Example: channel flags false, true,
            // false apply settings with false, true and true, and the motherboard then gets true.
            // Each channel's settings go through that channel's own DisplayViewModel.
            bool persist = false;
            foreach (var channel in multiModel.Channels)
            {
                persist |= channel.SettingsViewModel.PersistSettings;
                // Implement Channel   
                var bMotorSettings = BrushlessTunedMotorSettings.GetSettings(channel.DisplayViewModel.MotorMoveSettings.DeviceConfiguration);
                channel.DisplayViewModel.ApplySettings(bMotorSettings, persist);
            }
            persist |= multiModel.Motherboard.PersistSettings;
            // The motherboard's settings are applied after all channels.
            _motherBoardModel.ImplementSettings(persist);
            
        }

        private MotorConfiguration InitMotorConfig(string id)
        {
            // When the settings store has no entry for this id and device type, the current
            // settings are cloned under it as "Default". The returned configuration is the same
            // object MotorMoveSettings holds.
            var config = MotorMoveSettings.DeviceConfiguration;
            var settings = BrushlessMotorSettings.GetSettings(config);
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(id, config.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, id, SerialNumber, config.DeviceTypeID, "Default");
            }
            return config;
        }

        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> continuationAction = null;
            var id = _benchtopBrushlessMotor.GetStageAxisDefinition().PartNumber;
            // A check runs on reset, when no actuator is defined, or when a non-empty stage part
            // number matches neither ActuatorName nor ActuatorGenericName.
            if (reset || !_benchtopBrushlessMotor.IsActuatorDefined || 
                (!string.IsNullOrEmpty(id) && MotorMoveSettings.ActuatorName != id && MotorMoveSettings.ActuatorGenericName != id))
            {
                if (SettingsFactory != null && _benchtopBrushlessMotor != null)
                {
                    var config = InitMotorConfig(id);

                    // A null result is treated as resolved: the configuration is updated and
                    // applied at once, and the method returns null.
                    var scvm = SettingsFactory.AutoSelectActuator(config, id, DeviceTitle, DeviceReference.Device.Fullname, true);
                    if (scvm == null)
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        // Defer the continuation handling to the caller.
                        continuationAction = parent =>
                        {
                            if (SettingsFactory.UserSelectActuator(scvm, parent))
                            {
                                MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);
                            }
                        };
                    }
                }
            }
            // Null when no check was needed, when the factory or model is missing, or when
            // auto-selection finished the job.
            return continuationAction;
        }

        public override void CheckDeviceSettings(bool reset)
        {
            var id = _benchtopBrushlessMotor.GetStageAxisDefinition().PartNumber;
            // Same trigger conditions as CheckAndDeferDeviceSettings, but the selection happens
            // immediately inside SelectActuator.
            if (reset || !_benchtopBrushlessMotor.IsActuatorDefined ||
                (!string.IsNullOrEmpty(id) && MotorMoveSettings.ActuatorName != id && MotorMoveSettings.ActuatorGenericName != id))
            {
                if (SettingsFactory != null && _benchtopBrushlessMotor != null)
                {
                    var config = InitMotorConfig(id);

                    if (SettingsFactory.SelectActuator(config, id, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        public virtual void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _benchtopBrushlessMotor != null)
            {
                // The part number comes from the current settings rather than the device's stage
                // definition. The last argument is false here, where CheckDeviceSettings passes
                // true.
                var settings = BrushlessMotorSettings.GetSettings(MotorMoveSettings.DeviceConfiguration);
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, settings.StageAxis.PartNumber, DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public void ShowSettings()
        {
            if (SettingsFactory != null && _benchtopBrushlessMotor != null)
            {
                // Stage defaults are created before any dialog opens, so the dialog can load them.
                CreateStageSettings();
                if (_benchtopBrushlessMotor.UsesMultiChannelViewModel)
                {
                    // GET_MULTISETTINGS - minimal call from SettingsFactory.
                    var multiModel = SettingsFactory.ShowMultiSettings(_benchtopBrushlessMotor, _benchtopBrushlessMotor.ChannelInfo.ChannelNo);
                    if (multiModel != null)
                    {
                        ImplementMultiSettings(multiModel);
                        return;// Don't need to do anything else in this function
                    }
                }
                else
                {   // GET_SETTINGS - minimal call from SettingsFactory
                    var persist = false;
                    // The dialog reports through persist whether the accepted settings should be
                    // saved. Nothing is applied when the dialog returns false.
                    if (SettingsFactory.ShowSettings(MotorMoveSettings, _benchtopBrushlessMotor, _benchtopBrushlessMotor, out persist))
                    {
                        ImplementSettings(persist);
                    }
                }
            }
        }

        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }
            set
            {
                _isDeviceValid = value;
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

        public override void Uninitialize()
        {
            if (_benchtopBrushlessMotor.UsesMultiChannelViewModel)
            {
                // Multi-channel devices remove this channel from the shared manager by Identity. A
                // failed removal is only logged, and the base Uninitialize still runs.
                if (!MultChannelDeviceViewModelManager.Instance.RemoveDeviceChannel(Identity))
                    EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Uninitialize", "Could not remove device from view model manager");
            }

            base.Uninitialize();
        }

        /// <summary>
        /// Whether the device has the position trigger in its feature set.
        /// </summary>
        public bool HasPositionTriggerEnableFeature { get { return _hasPositionTriggerEnableFeature; } }
        /// <summary>
        /// Controls whether the position trigger is enabled.
        /// Derived classes may choose not to implement this feature.
        /// </summary>
        public virtual bool IsPositionTriggerEnabled 
        {
            // This base accessor only stores the value and writes nothing to the device. Derived
            // classes override it to do that.
            get { return _isPositionTriggerEnabled;}
            set { _isPositionTriggerEnabled = value;}
        }
#region Interface IDeviceViewModel
        // None interface methods needed for interface implementation
        #region Events
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Explicit IDeviceViewModel members that forward each event, property and method to
            // the inherited member.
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
        #endregion

        // Properties.
        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }

        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }

        bool IDeviceViewModel.IsSimulation { get { return base.IsSimulation; } }

        string IDeviceViewModel.DeviceSettingsTitle { get { return base.DeviceSettingsTitle; } }

        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return base.DeviceReference; } }

        // Methods.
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
