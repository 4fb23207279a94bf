using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.ModularRackCLI.Piezo;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.ModularRackUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Xceed.Wpf.Toolkit;
using System.Threading.Tasks;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    /// <summary>
    /// Piezo specific display
    /// </summary>
    public class PiezoDisplayViewModel : AdvancedPiezoDisplayViewModel, IChannelDeviceViewModel, IModularRackDevice
    {
        private ModularRackPiezoModel _modularPiezo;
        private string _identityString = null;
        private readonly Int16 _channel;
        private System.Windows.Input.ICommand _getSettingsCommand;
        private bool _isDeviceValid = false;
        private string _maxTravel = null;

        /// <summary>
        /// Clicking the settings button command
        /// </summary>
        public ICommand ClickSettingsCommand
        {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        /// <summary>
        /// Setting the Settings Factory
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Set the show device info
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public PiezoDisplayViewModel(ModularRackPiezoModel piezoModel, DisplayTypeEnum displayType, short channel)
            : base(
                new ThorlabsBenchtopPiezoSettingsFactory(),
                piezoModel,
                displayType,
                new BenchtopPiezoStatusViewModel(piezoModel),
                new TargetControlViewModel(),
                piezoModel.Rack.SerialNo, channel)
        {
            // The display output is created from the connection state after the base constructor
            // runs; DisplayOutput casts this instance back to the concrete type.
            DisplayOutputBase = new DisplayOutputViewModel(ConnectionState);
            _channel = channel;
            _modularPiezo = piezoModel;
        }


        /// <summary>
        /// Return the linear channel 
        /// </summary>
        public int Channel
        {
            get { return _channel; }
        }

        /// <summary>
        /// Attached the view to its settings
        /// </summary>
        /// <param name="SerialNo">The serial number.</param>
        /// <returns></returns>
        protected override DeviceSettings AttachToSettings(string SerialNo)
        {
            // The SerialNo argument is not used; the settings are looked up from the Identity,
            // which Initialize sets to the device's full name.
            return ThorlabsBenchtopPiezoSettings.GetSettings(new ModularPiezoConfiguration(Identity));
        }

        private static System.Windows.Media.Imaging.BitmapImage _getImageLarge = null;
        private static System.Windows.Media.Imaging.BitmapImage _getImageSmall = null;

        /// <summary>
        /// Get the large or small image
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage GetImage(bool large)
        {
            // Each size is loaded once on first request and then shared by every instance through
            // the static fields.
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/Rack.png")));
            }
            return _getImageLarge ?? (_getImageLarge = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png")));
        }

        /// <summary>
        /// Gets the small device image.
        /// </summary>
        public BitmapImage SmallDeviceImage
        {
            get { return PiezoDisplayViewModel.GetImage(false); }
        }

        /// <summary>
        /// Gets the device image.
        /// </summary>
        /// <value>The device image.</value>
        public BitmapImage DeviceImage
        {
            get { return PiezoDisplayViewModel.GetImage(true); }
        }

        /// <summary>
        /// Initialize the UI
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            Identity = DeviceReference.Device.Fullname;
            // Blocks for up to 20000 ms (20 s) waiting for the model's settings, before the
            // configuration is read from them.
            _modularPiezo.WaitForSettingsInitialized(20000);


            var deviceConfig = _modularPiezo.GetPiezoConfiguration(Identity, startupSettingsMode);

            // Both the model's piezo settings and the configuration are required; when either is
            // missing a warning is logged and initialization aborts before any event handlers are
            // attached. Uninitialize would then detach handlers that were never added.
            if (_modularPiezo.PiezoDeviceSettings == null || deviceConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            // Handlers are attached before InitializeBase and the initial max-travel and
            // control-mode sync, so a device event can arrive while those are still running.
            // Uninitialize removes these same three handlers.
            _modularPiezo.Device.ControlModeUpdate += ControlModeUpdate;
            _modularPiezo.Channel.MaxTravelChanged += DeviceOnMaxTravelChanged;
            _modularPiezo.Channel.StatusChanged += StatusChanged;

            // InitializeBase runs before the range and mode setup below, which use
            // TargetController, DisplayOutput and JogParameters.
            base.InitializeBase(deviceConfig);
            UpdateMaxTravel(_modularPiezo.GetMaxTravel());
            DisplayOutput.SetPermittedModes(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Position);

            // The starting mode comes from the status's closed-loop flag. It is set here rather
            // than waiting for the first ControlModeUpdate event.
            UpdateControlMode(_modularPiezo.Status.IsClosedLoop
                ? Thorlabs.MotionControl.GenericPiezoCLI.Piezo.PiezoControlModeTypes.CloseLoop
                : PiezoControlModeTypes.OpenLoop);
        }

        /// <summary>
        /// Uninitialize
        /// </summary>
        public override void Uninitialize()
        {
            // These must mirror the subscriptions made in Initialize, so the model stops calling
            // into this view model after it is torn down.
            _modularPiezo.Device.ControlModeUpdate -= ControlModeUpdate;
            _modularPiezo.Channel.MaxTravelChanged -= DeviceOnMaxTravelChanged;
            _modularPiezo.Channel.StatusChanged -= StatusChanged;
            base.Uninitialize();
        }

        /// <summary>
        /// Disconnect from the device.
        /// </summary>
        protected override void Disconnect()
        {
            // The base disconnect runs first, then the model is disposed and cleared. After this,
            // members that dereference _modularPiezo without a check throw NullReferenceException:
            // ChannelInfo, RackInfo, the settings checks and UpdateSettings.
            base.Disconnect();

            if (_modularPiezo != null)
            {
                _modularPiezo.Dispose();
                _modularPiezo = null;
            }
        }

        #region IModularRackDevice Implementation

        /// <summary>
        /// The modular rack device must have its channel identification information.
        /// </summary>
        public ChannelDeviceInfo ChannelInfo
        {
            get { return _modularPiezo.ChannelInfo; }
        }

        /// <summary>
        /// The modular rack device must have its rack identification information.
        /// </summary>
        public RackDeviceInfo RackInfo
        {
            get { return _modularPiezo.DeviceInfo; }
        }

        /// <summary>
        /// Shows the additional device information.
        /// </summary>
        public void ShowDeviceInfo()
        {
            // The info view is shown only when a factory has been supplied and the channel info
            // exists; otherwise nothing happens.
            if (ShowDeviceInfoFactory != null && _modularPiezo != null && _modularPiezo.ChannelInfo != null)
            {
                // A new image is built on every call instead of reusing the cached
                // GetImage(false), even though it points to the same resource.
                var myImage = new BitmapImage();

                myImage.BeginInit();
                myImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/Rack.png");
                myImage.EndInit();

                ShowDeviceInfoFactory.ShowDeviceInfo(_modularPiezo.DeviceInfo, _modularPiezo.ChannelInfo, new DeviceManagerUI.ViewModels.DeviceInfoViewModel.DeviceInfoData
                {
                    Image = myImage
                });
            }
        }

        /// <summary>
        /// Modular Piezo has its own type enumeration
        /// </summary>
        public ModularRackDevices ModularRackDeviceType
        {
            get { return ModularRackDevices.ModularRackPiezo; }
        }
        #endregion


        /// <summary>
        /// Implement the settings
        /// </summary>
        protected void ImplementSettings(bool persist)
        {
            ApplySettings(ThorlabsBenchtopPiezoSettings.GetSettings(DeviceConfiguration), persist);
        }

        /// <summary>
        /// In order to set the correct configuration settings, need to pass the node name and the default settings name
        /// to the DeviceSettingsManager. Will then automatically return the appropriate DeviceSettings.
        /// </summary>
        /// <returns>The settings key.</returns>
        private string InitDeviceConfig()
        {
            // The current configuration's settings are used as the template for the "Rack.Piezo"
            // node. They are cloned only when the node is not yet known for this device type, so
            // an existing node is never overwritten.
            Thorlabs.MotionControl.Benchtop.PiezoCLI.ThorlabsBenchtopPiezoSettings piezoSettings =
                ThorlabsBenchtopPiezoSettings.GetSettings(this.DeviceConfiguration);
            if (
                !Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager.Instance.IsDeviceSettingsKnown(
                    "Rack.Piezo", DeviceConfiguration.DeviceTypeID))
            {
                Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsManager.Instance.CloneSettings(
                    piezoSettings,
                    "Rack.Piezo", SerialNumber, DeviceConfiguration.DeviceTypeID,
                    "Default");
            }
            // The node name is the settings key, whether or not a clone was made.
            return "Rack.Piezo";
        }

        /// <summary>
        /// Check and defer device settings so that the startup sequence can be initiated in order with the popups first.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> reset.</param>
        /// <returns>The Action<Window> to initialize the device</returns>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> initAction = null;
            
            // When the settings are already known, no action is returned and nothing is applied.
            // Because _modularPiezo is dereferenced here, the null test below cannot prevent a
            // NullReferenceException after Disconnect.
            if (!_modularPiezo.IsSettingsKnown)
            {
                if (SettingsFactory != null && _modularPiezo != null)
                {
                    //Settings will be the node
                    var settingsKey = InitDeviceConfig();

                    //defer until after the main application window is open
                    var viewModel = SettingsFactory.AutoSelectActuator(this.DeviceConfiguration, settingsKey,
                        DeviceTitle, DeviceReference.Device.Fullname);
                    // If auto-selection yields a view model, the user prompt is deferred into the
                    // returned action, which the caller runs with a parent window. If it yields
                    // null, the configuration is updated and applied at once, and null is
                    // returned.
                    if (viewModel != null)
                    {
                        initAction = (parent) =>
                            {
                                //wait user input
                                var selected = SettingsFactory.UserSelectActuator(viewModel, parent);

                                //user has accepted - then use these settings to rewrite the settings.
                                if (selected)
                                {
                                    // The current configuration is refreshed before the settings
                                    // are applied, so ImplementSettings reads the user's choice.
                                    // Both calls use persist false.
                                    DeviceConfiguration.UpdateCurrentConfiguration();
                                    ImplementSettings(false);
                                }
                            };
                    }
                    else
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }

            return initAction;
        }

        /// <summary>
        /// Activates the settings selection form to allow a particular actuator
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            //No settings so go find some
            if (!_modularPiezo.IsSettingsKnown)
            {
                if (SettingsFactory != null && _modularPiezo != null)
                {
                    //Settings will be the node
                    var settingsKey = InitDeviceConfig();

                    //Showing as popup window. If false then user clicked cancel - still in default mode
                    var selected = SettingsFactory.SelectActuator(this.DeviceConfiguration, settingsKey,
                        DeviceTitle, DeviceReference.Device.Fullname);
                    // If the user cancels, the device keeps its default configuration and nothing
                    // is applied.
                    if (selected)
                    {
                        //user has accepted - then use these settings to rewrite the settings.
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Show the Settings form
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _modularPiezo != null)
            {
                // Settings are applied only when the settings form reports acceptance.
                if (SettingsFactory.ShowSettings(DeviceConfiguration, SettingsOptions))
                {
                    ImplementSettings(false);
                }
            }
        }



        /// <summary>
        /// Called when the UI should be updated as recognition of a settings update
        /// </summary>
        /// <param name="settingsID">The settings identifier.</param>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Only piezo control section updates refresh the jog parameters; every other section ID is ignored.
            if (settingsID == DeviceSettingsSectionIDs.PiezoControlSettings)
            {
                JogParameters.Update();
            }
        }

        /// <summary>
        /// Updates the settings with their associated controls
        /// </summary>
        /// <param name="settings">The settings.</param>
        protected override void UpdateSettings(DeviceSettings settings)
        {
            var theSettings = _modularPiezo.PiezoDeviceSettings;
            if (theSettings != null)
            {
                // The voltage range is taken from the model's settings; the settings argument is
                // not used.
                TargetController.SetVoltageRange(theSettings.OutputVoltageRange.MaxOutputVoltage);
            }
        }

        /// <summary>
        /// Update the status bits display also updating the position if required
        /// </summary>
        /// <param name="status">The device status, may be a basic or extended status.</param>
        protected override void UpdateStatusBitsDisplay(IPiezoStatus status)
        {
            base.UpdateStatusBitsDisplay(status);

            var statusEx = status as BenchtopPiezoStatus;
            if (statusEx != null)
            {
                // Each flag only resets the range when the target controller's current maximum
                // differs. This avoids redundant range resets on every status update. If more than
                // one flag is set, the later check wins, so 150 overrides 100, which overrides 75.
                if (statusEx.Is75VoltMax && TargetController.MaxVoltage != 75)
                {
                    TargetController.SetVoltageRange(75);
                }
                if (statusEx.Is100VoltMax && TargetController.MaxVoltage != 100)
                {
                    TargetController.SetVoltageRange(100);
                }
                if (statusEx.Is150VoltMax && TargetController.MaxVoltage != 150)
                {
                    TargetController.SetVoltageRange(150);
                }
            }
        }

        /// <summary>
        /// The device status.
        /// </summary>
        public BenchtopPiezoStatusViewModel BenchtopDeviceStatus
        {
            get { return DeviceStatus as BenchtopPiezoStatusViewModel; }
        }

        /// <summary>
        /// Whether the device is valid or not, this also determines whether there will be an indicator on the device
        /// </summary>
        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }
            set
            {
                _isDeviceValid = value;
                RaisePropertyChanged(() => IsDeviceValid);
            }
        }


        /// <summary>
        /// Gets or sets the identity.
        /// </summary>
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
        /// Returns the maximum travel attainable in microns
        /// </summary>
        public string MaxTravel
        {
            get { return _maxTravel; }
            set
            {
                _maxTravel = value;
                RaisePropertyChanged(() => MaxTravel);
            }
        }

        #region Event Handlers
        // Status update messages.   This message is processed on the GUI thread
        void StatusChanged(object sender, PiezoStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);

            var display = this.DisplayOutput;
            var controller = this.TargetController;
            // Both voltage and position are stored on every status update, so switching modes
            // shows current data without waiting for a new status. The display is then refreshed
            // once.
            display.SetModeData(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Voltage, e.Status.Voltage);
            display.SetModeData(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Position, e.Status.Position);
            display.UpdateDisplay();
        }


        // Notification that the control mode has changed from the device.  
        void ControlModeUpdate(object sender, ControlModeEventArgs controlModeEventArgs)
        {
            // The control mode update is posted to the UI dispatcher rather than run on the
            // thread that raised the event. So UpdateControlMode and the display, target and jog
            // updates it drives run on the GUI thread. With no Application, as when the panel is
            // hosted outside a WPF application, it runs on the calling thread.
            if (Application.Current == null)
            {
                UpdateControlMode(controlModeEventArgs.ControlMode);
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateControlMode(controlModeEventArgs.ControlMode);
            }));
        }

        protected override void UpdateControlMode(PiezoControlModeTypes mode)
        {

            // Both closed-loop variants map to the position display; every other mode, including
            // open loop, falls back to the voltage display.
            if (mode == PiezoControlModeTypes.CloseLoop || mode == PiezoControlModeTypes.CloseLoopSmooth)
            {
                UpdateControlMode(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Position);
            }
            else
            {
                UpdateControlMode(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes.Voltage);
            }
        }

        void UpdateControlMode(Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits.ControlDisplayModes selected)
        {
            // The display, target controller and jog parameters are all switched to the same mode
            // together, keeping them consistent.
            DisplayOutput.Mode = selected;
            //set the display back to position if closed-loop, or voltage if open-loop.
            TargetController.SetMode(selected);
            JogParameters.RefreshParameters(selected);
        }


        // message that the maximum travel has changed.  This message is handled on the GUI Thread.
        private void DeviceOnMaxTravelChanged(object sender, MaxTravelEventArgs maxTravelEventArgs)
        {
            UpdateMaxTravel(maxTravelEventArgs.MaxTravel);
        }

        private void UpdateMaxTravel(decimal maxTravel)
        {
            TargetController.SetPositionRange(maxTravel);
            // The value is formatted to one decimal place in microns, for example 20 becomes
            // "20.0µm". The range is set on the controller before the text is updated.
            MaxTravel = String.Format("{0:0.0}µm", maxTravel);
        }

        /// <summary>
        /// Gets the target controller.
        /// </summary>
        public TargetControlViewModel TargetController
        {
            get { return TargetControllerBase as TargetControlViewModel; }
        }

        /// <summary>
        /// Gets the display output.
        /// </summary>
        public DisplayOutputViewModel DisplayOutput
        {
            get { return DisplayOutputBase as DisplayOutputViewModel; }
        }

        #endregion
    }
}
