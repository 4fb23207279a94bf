/*
 * Presents one brushless motor channel of a modular rack as a WPF view model, adding rack-specific
 * behaviour to the generic advanced motor display. The constructor binds the rack model and
 * channel. Initialize must run next: it waits for the model's settings, caches firmware and
 * hardware versions, loads a motor configuration and hands it to the base class. Actuator
 * selection goes through CheckDeviceSettings, CheckAndDeferDeviceSettings or
 * RecheckDeviceSettings, and each of these ends in ImplementSettings, which pushes the model's
 * tuned settings into the view. Disconnect clears the model reference, after which the
 * null-guarded dialog paths are skipped.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorUI.Models;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.WPF;
using System.Windows.Input;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.ModularRackCLI.BrushlessMotor;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.Tools.Logging;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;
using Thorlabs.MotionControl.ModularRackUI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    /// <summary>
    /// Forwards many IDeviceViewModel members explicitly to base members, so interface callers and
    /// base-class callers see the same state and events.
    /// </summary>
    public class BrushlessMotorDisplayViewModel : AdvancedMotorDisplayViewModel, IDeviceViewModel, IMotorControllerOwner, IModularRackDevice
    {
        #region Fields

        /// <summary>
        /// The Model object for This class.
        /// </summary>
        private ModularRackBrushlessMotorModel _modularRackModel;

        ///<summary>
        /// Serial Number for this device.
        ///</summary>
        private string _identityString;

        /// <summary>
        /// Fixed at construction and passed to the base constructor as well as exposed through
        /// Channel.
        /// </summary>
        private readonly short _channel;

        // The "Command" objects
        private ICommand _getSettingsCommand;
        /// <summary>
        /// Both command fields start null and are filled lazily by their property getters.
        /// </summary>
        private ICommand _getRecheckSettingsCommand;

        private bool _isDeviceValid;
        private Version _version;
        private int _hardwareVersion;
        protected bool _hasPositionTriggerEnableFeature;
        /// <summary>
        /// Backing field for IsPositionTriggerEnabled; changing it through the property also writes
        /// the state to the rack channel.
        /// </summary>
        protected bool _isPositionTriggerEnabled;

        /// <summary>
        /// Static caches shared by every instance, so each image is loaded at most once per size
        /// for the process.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        #endregion

        public ICommand ClickSettingsCommand
        {
            // The first read builds a RelayCommand bound to the parameterless ShowSettings, and
            // later reads return that same instance, so bindings never see the command change.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickRecheckSettingsCommand
        {
            // Built the same lazy way as the settings command, but bound to RecheckDeviceSettings.
            get { return _getRecheckSettingsCommand ?? (_getRecheckSettingsCommand = new RelayCommand(RecheckDeviceSettings)); }
        }

        /// <summary>
        /// When null, the settings dialog, actuator selection and recheck are all skipped.
        /// </summary>
        public IBrushlessSettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// When null, ShowDeviceInfo does nothing.
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #region Constructors

        /// <summary>
        /// The base receives a fresh tuned settings factory, the model, the rack's serial number
        /// and the channel, so every channel of one rack reports the same serial number to the base
        /// class.
        /// </summary>
        public BrushlessMotorDisplayViewModel(ModularRackBrushlessMotorModel modularRackModel, DisplayTypeEnum displayType, short channel) :
            base(new BrushlessTunedMotorSettingsFactory(), modularRackModel, displayType, new DCMotorStatusViewModel(), modularRackModel.Rack.SerialNo, channel)
        {
            // overide PositionController with the encoder variant of the controller
            PositionController = new PositionEncoderViewModel(ConnectionState);

            _channel = channel;
            _modularRackModel = modularRackModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Widens the stored short to int for binding.
        /// </summary>
        public int Channel { get { return _channel; } }

        /// <summary>
        /// Determines if a position trigger can be applied to the device.
        /// </summary>
        public bool HasPositionTriggerEnableFeature
        {
            get { return _hasPositionTriggerEnableFeature; }
        }

        /// <summary>
        /// Determines if position trigger output is enabled
        /// </summary>
        public bool IsPositionTriggerEnabled
        {
            get { return _isPositionTriggerEnabled; }
            set
            {
                // The equality guard stops a binding that re-sets the same value from repeating
                // the hardware write and the change notification.
                if (_isPositionTriggerEnabled != value)
                {
                    _isPositionTriggerEnabled = value;
                    // Runs after the field update because SetChannelTrigger reads the property; in
                    // the other order the previous state would be sent to the channel.
                    SetChannelTrigger();
                    RaisePropertyChanged(() => IsPositionTriggerEnabled);
                }
            }
        }

            #endregion


        #region base class overrides

        // Attach the View Model DeviceSettings to the Model's BrushlessTunedMotorSettings using
        // the same settings structure.
        protected override DeviceSettings AttachToSettings(string SerialNo)
        {
            // we need a device configuration before we can get the settings
            var modularConfig = new ModularBrushlessMotorConfiguration(Identity);
            // Builds the configuration from Identity, so Identity must already be set, as
            // Initialize does first.
            return BrushlessTunedMotorSettings.GetSettings(modularConfig);
        }

        #endregion

        public static BitmapImage GetImage(bool large)
        {
            // For example, GetImage(false) loads Rack.png on the first call and returns the cached
            // instance afterwards; GetImage(true) does the same with RackLarge.png.
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/Rack.png")));
            }
            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }

        public BitmapImage DeviceImage { get { return GetImage(true); } }

        #region Action Handlers

        /// <summary>
        /// Initializes this instance using the specified startup settings.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Set first because both LoadMotorConfiguration below and AttachToSettings build
            // configurations from Identity.
            Identity = DeviceReference.Device.Fullname;

            // Wait for motor to build device settings.
            _modularRackModel.WaitForSettingsInitialized(20000);

            // populate info once communication has been enabled. It was not previously available.
            _modularRackModel.FetchDeviceInfo();

            // Cached so that the parameterless ShowSettings can pass a version without querying
            // the model again.
            _version = _modularRackModel.DeviceInfo.FirmwareVersion;
            _hardwareVersion = _modularRackModel.DeviceInfo.HardwareVersion;

            // all other information is available in the model info. We just need to store the model device settings for this view
            MotorConfiguration motorConfig = _modularRackModel.LoadMotorConfiguration(Identity, startupSettingsMode);

            // The as cast yields null when the model holds some other settings type, which leads
            // into the error branch below.
            BrushlessTunedMotorSettings currentDeviceSettings = _modularRackModel.MotorDeviceSettings as BrushlessTunedMotorSettings;

            // If either the tuned settings or the configuration is missing, a warning is logged
            // and an exception stops initialization before InitializeBase can run.
            if (currentDeviceSettings == null || motorConfig == null)
            {
                // error no settings
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            // Base initialization consumes the loaded motor configuration.
            InitializeBase(motorConfig);

            // intialize specific items not set from InitializeBase()
            ConfigureEncoderViewModel(currentDeviceSettings);
        }


        /// <summary>
        /// Called with the same tuned settings object both after InitializeBase and after
        /// ApplySettings, for encoder-specific items those calls do not cover.
        /// </summary>
        private void ConfigureEncoderViewModel(BrushlessTunedMotorSettings currentDeviceSettings)
        {

        }


        /// <summary>
        /// Replaces the base handling rather than extending it, since base is not called; every key
        /// event goes to the button velocity controller.
        /// </summary>
        public override void HandleKeyboardEvents(KeyEventArgs keyEventArgs, bool down)
        {
            ButtonVelocityController.ProcessKeyPress(keyEventArgs);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        protected override void Disconnect()
        {
            // The base tears down first, then the model reference is dropped, so the null checks
            // in ShowDeviceInfo, ShowSettings and RecheckDeviceSettings skip their work
            // afterwards.
            base.Disconnect();
            _modularRackModel = null;
        }

        public void ShowDeviceInfo()
        {
            // The device info window needs the factory, a live model and populated device info; if
            // any of these is missing, the call is silently ignored.
            if (ShowDeviceInfoFactory != null && _modularRackModel != null && _modularRackModel.DeviceInfo != null)
            {
                // A new image is built on each call instead of reusing the cached GetImage(true);
                // BeginInit and EndInit bracket setting UriSource as BitmapImage requires.
                BitmapImage image = new BitmapImage();

                image.BeginInit();
                image.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png");
                image.EndInit();

                DeviceInfoViewModel.DeviceInfoData data = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image,
                };

                // Passes both the rack-level device info and the channel info, so the window can
                // show both.
                ShowDeviceInfoFactory.ShowDeviceInfo(_modularRackModel.DeviceInfo, _modularRackModel.ChannelInfo, data);
            }
        }

        public ModularRackDevices ModularRackDeviceType { get { return ModularRackDevices.ModularRackBrushlessMotor; } }

        protected override void ImplementSettings(bool persist)
        {
            // Reads whatever settings the model currently holds, which the selection paths have
            // just updated through UpdateCurrentConfiguration.
            BrushlessTunedMotorSettings newDeviceSettings = _modularRackModel.MotorDeviceSettings as BrushlessTunedMotorSettings;

            ApplySettings(newDeviceSettings, false);

            // intialize specific items not set from ApplySettings()
            ConfigureEncoderViewModel(newDeviceSettings);
        }

        /// <summary>
        /// Returns null when no dialog is needed or the actuator was resolved at once; otherwise it
        /// returns an action that shows the selection dialog later, over the parent window it is
        /// given.
        /// </summary>
        public override Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            SelectDeviceActuatorViewModel selectActuatorViewModel = null;
            Action<Window> onCommunicationAction = null;

            // The part number the stage reports for its axis, compared below with the actuator
            // names already in the settings.
            string actuatorDefinition = _modularRackModel.GetStageAxisDefinition().PartNumber;

            // Because && binds tighter than ||, this reads as reset, or no actuator defined, or a
            // non-empty definition that differs from both names. For example, reset false,
            // actuator defined, definition "X" and ActuatorName "X" give false, so nothing
            // changes.
            if (reset || !_modularRackModel.IsActuatorDefined || ( !string.IsNullOrEmpty(actuatorDefinition)) && ((MotorMoveSettings.ActuatorName != actuatorDefinition) &&(MotorMoveSettings.ActuatorGenericName != actuatorDefinition)))
            {
                // Need to get new settings - this can include showing the dialog
                if (SettingsFactory != null && _modularRackModel != null)
                {
                    // Makes sure a settings entry exists for this actuator id before the factory
                    // looks it up.
                    MotorConfiguration config = InitMotorConfig(actuatorDefinition);

                    // A null result is treated as no actuator being known, and the device's own
                    // parameters are applied at once; otherwise the user's choice is deferred.
                    selectActuatorViewModel = SettingsFactory.AutoSelectActuator(config, actuatorDefinition, DeviceTitle, DeviceReference.Device.Fullname, true);

                    if (selectActuatorViewModel == null)
                    {
                        // no actuator is now known - need to just take the parameters from the device
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {

                        // The closure captures the selection view model, and settings are applied
                        // only if the user confirms the choice in the dialog.
                        onCommunicationAction = (parent) =>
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

            return onCommunicationAction;
        }

        private MotorConfiguration InitMotorConfig(string id)
        {

            // Works on the configuration already attached to the move settings and returns that
            // same object.
            MotorConfiguration config = MotorMoveSettings.DeviceConfiguration;

            var settings = BrushlessMotorSettings.GetSettings(config);

            // See if we No Config loaded - in which case we need to create and load one
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(id, config.DeviceTypeID))
            {
                // Registers a copy of the current settings under the actuator id, labelled
                // "Default", only when the manager has nothing for that id and device type.
                DeviceSettingsManager.Instance.CloneSettings(settings, id, SerialNumber, config.DeviceTypeID,
                    "Default");
            }

            return config;
        }


        /// <summary>
        /// Uses the same trigger condition as CheckAndDeferDeviceSettings, but shows the selection
        /// dialog straight away through SelectActuator instead of returning a deferred action.
        /// </summary>
        public override void CheckDeviceSettings(bool reset)
        {
            string actuatorDefinition = _modularRackModel.GetStageAxisDefinition().PartNumber;

            if (reset || !_modularRackModel.IsActuatorDefined || (!string.IsNullOrEmpty(actuatorDefinition)) && ((MotorMoveSettings.ActuatorName != actuatorDefinition) && (MotorMoveSettings.ActuatorGenericName != actuatorDefinition)))
            {
                // Need to get new settings - this can include showing the dialog
                if (SettingsFactory != null && _modularRackModel != null)
                {
                    MotorConfiguration config = InitMotorConfig(actuatorDefinition);

                    if (SettingsFactory.SelectActuator(config, actuatorDefinition, DeviceTitle, DeviceReference.Device.Fullname, true))
                    {
                        MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs without the trigger condition and offers the actuator filter from the current
        /// settings, so the user can re-pick even when the stage already matches.
        /// </summary>
        public void RecheckDeviceSettings()
        {
            if (SettingsFactory != null && _modularRackModel != null)
            {
                if (SettingsFactory.SelectActuator(MotorMoveSettings.DeviceConfiguration, MotorMoveSettings.ActuatorFilter,
                    DeviceTitle, DeviceReference.Device.Fullname, false))
                {
                    MotorMoveSettings.DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Passes the firmware version cached by Initialize.
        /// </summary>
        public void ShowSettings()
        {
            ShowSettings(_version); // Settings only allow for one version.
        }

        public void ShowSettings(Version version)
        {
            if (SettingsFactory != null && _modularRackModel != null)
            {

                // Ensures the stage's part number has a settings entry before the dialog opens.
                CreateStageSettings();

                bool persist;
                // The model fills two parameters of the dialog call; the persist flag it reports
                // is forwarded to ImplementSettings.
                if (SettingsFactory.ShowSettings(MotorMoveSettings, _modularRackModel, _modularRackModel, out persist))
                {
                    // Settings are applied only when the dialog reports success; the persist
                    // flag is passed through.
                    ImplementSettings(persist);
                }
            }
        }

        #endregion

        #region IDeviceViewModel

        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }
            // Unlike IsPositionTriggerEnabled, there is no equality check, so every assignment
            // raises a change notification.
            set
            {
                _isDeviceValid = value;
                RaisePropertyChanged(() => IsDeviceValid);
            }
        }
        public string Identity
        {
            get { return _identityString; }
            // Every assignment raises a change notification; AttachToSettings reads this value as
            // the device identity.
            set
            {
                _identityString = value;
                RaisePropertyChanged(() => Identity);
            }
        }

        private void SetChannelTrigger()
        {
            // Maps the boolean to the two trigger states: true sends TrigState_Enabled, false
            // sends TrigState_Disabled.
            TriggerState state = IsPositionTriggerEnabled
                ? TriggerState.TrigState_Enabled
                : TriggerState.TrigState_Disabled;

            // Writes to the model's channel object, so the trigger state lives on the hardware
            // channel rather than in this view model.
            _modularRackModel.Channel.SetPositionTriggerState(state);
        }

        protected void CreateStageSettings()
        {
            MotorConfiguration config = MotorMoveSettings.DeviceConfiguration;

            // Unlike InitMotorConfig, this uses the tuned settings and keys the entry by the stage
            // axis part number held in those settings.
            var settings = BrushlessTunedMotorSettings.GetSettings(config);

            // See if we No Config loaded - in which case we need to create and load one
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settings.StageAxis.PartNumber, config.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, settings.StageAxis.PartNumber, SerialNumber, config.DeviceTypeID,
                    "Default");
            }
        }
        #endregion

        #region IDeviceViewModel explicit interface implements

        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Forwarding to the base event means subscribers through the interface receive the
            // base class's raises.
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

        /// <summary>
        /// Each of these explicit members returns the matching base value unchanged, and
        /// DisplayType also writes through to the base.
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

        void IDeviceViewModel.PopulateHidInputs()
        {
            // Both HID calls delegate directly to the base, so device input registration stays in
            // one place.
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }

        #endregion

    }
}
