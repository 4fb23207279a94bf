/*
 * Drives the display panel for a T-Cube laser diode device: it wraps a device model, exposes
 * commands and child view models for jogging and power control, and mirrors device status into
 * bindable properties. The constructor only wires objects together; Initialize must run next,
 * because it loads the configuration, subscribes to device status, max-current and jog events, and
 * starts polling when the device is connected. Status events flow through UpdateStatusBitsDisplay,
 * which picks the jog step size for closed- or open-loop mode and sets IsReady, which gates the
 * set-point command. Settings chosen in dialogs reach the device through ImplementSettings and
 * ApplySettings. Uninitialize removes the event handlers and disconnects, leaving the model
 * reference null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using static Thorlabs.MotionControl.DeviceManagerUI.ViewModels.DeviceInfoViewModel;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.TCube.LaserDiodeCLI;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// Also implements IDeviceViewModel by forwarding its members to the inherited
    /// CommonDisplayViewModel members at the end of the class.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Not readonly because Disconnect sets it to null, so members called afterwards find no
        /// model.
        /// </summary>
        private TCubeLaserDiodeModel _laserDiodeModel;
        private readonly LaserDiodeStatusViewModel _status;
        /// <summary>
        /// Assigned only in Initialize, so DeviceConfiguration and DeviceSettingsTitle have no
        /// configuration to return before that call.
        /// </summary>
        private LaserDiodeConfiguration _deviceConfiguration;
        /// <summary>
        /// Command fields start null and are created on first read of their property, so each
        /// property returns the same RelayCommand instance from then on.
        /// </summary>
        private ICommand _getIdentifyCommand = null;
        private ICommand _getEnableCommand = null;
        private ICommand _getDisableCommand = null;
        private ICommand _getSettingsCommand = null;
        private ICommand _getSetLaserSetPointCommand = null;
        private ICommand _getJogBackCommand = null;
        private ICommand _getJogForwardCommand = null;
        private ICommand _getToggleLaserOnOffCommand = null;
        private bool _isReady;
        /// <summary>
        /// Remembered press states let the button setters start or stop jogging only when the state
        /// actually changes.
        /// </summary>
        private bool _jogReverseButtonPressed = false;
        private bool _jogForwardButtonPressed = false;
        /// <summary>
        /// Static, so both images are loaded once and shared by every instance of this class.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Child view models live as long as this instance and are exposed through JogParameters
        /// and PowerController.
        /// </summary>
        private readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
        private readonly PowerControlViewModel _powerControlViewModel = new PowerControlViewModel();

        #region Commmands

        public ICommand ClickSettingsCommand
        {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickIdentifyCommand
        {
            get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); }
        }

        public ICommand ClickEnableCommand
        {
            get { return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice)); }
        }

        public ICommand ClickDisableCommand
        {
            get { return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice)); }
        }

        public ICommand ClickSetLaserSetPointCommand
        {
            // Only this command has a can-execute check; it is tied to IsReady, which
            // UpdateStatusBitsDisplay sets to the opposite of IsBusy.
            get { return _getSetLaserSetPointCommand ?? (_getSetLaserSetPointCommand = new RelayCommand(SetLaserSetPoint, CanSetLaserSetPoint)); }
        }

        public ICommand ClickJogBackCommand
        {
            get { return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogBack)); }
        }

        public ICommand ClickJogForwardCommand
        {
            get { return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward)); }
        }

        public ICommand ClickToggleLaserOnOffCommand
        {
            get { return _getToggleLaserOnOffCommand ?? (_getToggleLaserOnOffCommand = new RelayCommand(ToggleLaserOnOff)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        #endregion Commmands

        #region Constructors

        /// <summary>
        /// The base receives a new connection state, a settings factory, the model and its device
        /// ID; no device events are subscribed here, that waits for Initialize.
        /// </summary>
        public DisplayViewModel(TCubeLaserDiodeModel laserDiodeModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsLaserDiodeSettingsFactory(), laserDiodeModel, displayType, laserDiodeModel.DeviceID)
        {
            _laserDiodeModel = laserDiodeModel;

            // Power control starts as not connected; UpdateStatusDisplay later copies the real
            // connection state into it.
            _powerControlViewModel.Connected = false;

            _status = new LaserDiodeStatusViewModel(_laserDiodeModel, ConnectionState);

            DisplayType = displayType;

            
        }

       #endregion Constructors

        #region Properties for binding

        // SmallDeviceImage
        public static BitmapImage GetImage(bool large)
        {
            // Each size is created on its first request and cached in its static field; the pack
            // URI names an image resource in the laser diode UI assembly.
            if (large)
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.LaserDiodeUI;component/Images/LaserDiodeLarge.png")));
            else
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.LaserDiodeUI;component/Images/LaserDiode.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        // DeviceImage
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The order of steps matters: settings must be loaded before the configuration is read,
        /// and the configuration must exist before the jog parameters and base are initialized with
        /// it.
        /// </summary>
        public void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The result of the wait is not checked here; if settings did not load, the null check
            // below stops initialization.
            _laserDiodeModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            LaserDiodeConfiguration settings = _laserDiodeModel.GetLaserDiodeConfiguration(SerialNumber, startupSettingsMode);

            // When either the model's settings or the configuration is missing, a warning is
            // logged with an empty data dictionary and a NullReferenceException ends Initialize
            // before any event is subscribed.
            if ((_laserDiodeModel.LaserDiodeDeviceSettings == null) || (settings == null))
            {
                System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", data);
                throw new NullReferenceException("Current Device Settings Null");
            }

            _deviceConfiguration = settings;

            ConnectionText = _laserDiodeModel.IsConnected ? "Yes" : "No";
                        
            _jogParamsViewModel.Initialize(_laserDiodeModel, settings, new ThorlabsLaserDiodeSettingsFactory());
            InitializeBase(_deviceConfiguration);
                        
            // These three subscriptions are removed again in Uninitialize.
            _laserDiodeModel.Device.StatusUpdate += StatusUpdate;
            _laserDiodeModel.Device.MaxCurrentUpdate += Device_MaxCurrentUpdate;

            _laserDiodeModel.JogUpdate += OnJogUpdate;

            // Connection state is set before the display refreshes so the status shown matches the
            // current connection.
            ConnectionState.SetState(_laserDiodeModel.GetConnectionState());

            RefreshDisplay();

            UpdateStatusBitsDisplay(_laserDiodeModel.Status);

            // Device info, polling and power control setup happen only for a connected device;
            // otherwise the power control view model is left without the model.
            if (_laserDiodeModel.IsConnected)
            {
                _laserDiodeModel.FetchDeviceInfo();

                _laserDiodeModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);

                _powerControlViewModel.Initialize(_laserDiodeModel);
            }     
        }

        /// <summary>
        /// Refreshes only the part of the panel that depends on the changed settings section. For
        /// example, a power factor change or a polarity change both update the power control view
        /// model (PowerController returns the same object), while a control settings change
        /// refreshes the jog parameters; any other section is ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.LaserControlSettings:
                    {
                        JogParameters.RefreshDisplay();
                        break;
                    }
                case DeviceSettingsSectionIDs.LaserInputSourceSettings:
                    {
                        RefreshDisplay();
                        break;
                    }
                case DeviceSettingsSectionIDs.LaserPowerFactorSettings:
                    {
                        _powerControlViewModel.UpdateDisplay();
                        break;
                    }
                case DeviceSettingsSectionIDs.LaserDisplaySettings:
                case DeviceSettingsSectionIDs.LaserDisplayModeSetting:
                    {
                        RefreshDisplay();
                        break;
                    }
                case DeviceSettingsSectionIDs.LaserPolaritySettings:
                    {
                        PowerController.UpdateDisplay();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// A new maximum current can change which settings options the power control offers, so
        /// they are rebuilt.
        /// </summary>
        private void Device_MaxCurrentUpdate(object sender, MaxCurrentEventArgs e)
        {
            _powerControlViewModel.UpdateSettingsOptions();
        }

        /// <summary>
        /// The base is uninitialized first, then this class removes its handlers, marks the
        /// connection as disconnected and finally disconnects the model.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

            _laserDiodeModel.Device.StatusUpdate -= StatusUpdate;
            _laserDiodeModel.Device.MaxCurrentUpdate -= Device_MaxCurrentUpdate;

            _laserDiodeModel.JogUpdate -= OnJogUpdate;

            // need set hardware disconnected.
            ConnectionState.SetState(ThorlabsConnectionManager.ConnectionStates.Disconnected);

            Disconnect();
        }

        /// <summary>
        /// Polling is stopped before the model disconnects; the model is then dropped, so later
        /// calls that need it find null.
        /// </summary>
        private void Disconnect()
        {
            _laserDiodeModel.StopPolling();   
            _laserDiodeModel.Disconnect(true);
            _laserDiodeModel = null;
        }

        /// <summary>
        /// Applies the changed settings and updates the display.
        /// </summary>
        /// <param name="settings">The settings to apply</param>
        /// <param name="persist">if set to <c>true</c> will persist the settings to the configuration.</param>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // Settings go to the model first, so the device settings read further down are read
            // after the change has been applied.
            _laserDiodeModel.SetSettings(settings, persist);

            // refresh display.
            RefreshDisplay();

            // Notify ResetDisplay that settings have been updated so the picker dialog can be shown.
            SetSettingsUpdated();

            ThorlabsLaserDiodeSettings laserDiodeSettings = _laserDiodeModel.LaserDiodeDeviceSettings;

            _powerControlViewModel.UpdateSettingsOptions();

            // In closed-loop mode the jog step comes from the milliwatt step size, otherwise from
            // the milliamp step size; the same value goes to both the model and the jog parameter
            // display so they agree. UpdateStatusBitsDisplay uses the same choice.
            if (_laserDiodeModel.Status.ClosedLoop)
            {
                _laserDiodeModel.SetJogStepSize(laserDiodeSettings.Control.MWattStepSize);
                _jogParamsViewModel.RefreshParameters(true, laserDiodeSettings.Control.MWattStepSize);
            }
            else
            {
                _laserDiodeModel.SetJogStepSize(laserDiodeSettings.Control.MAmpStepSize);
                _jogParamsViewModel.RefreshParameters(false, laserDiodeSettings.Control.MAmpStepSize);
            }
        }

        /// <summary>
        /// Binds current settings to device (initial device configuration
        /// Sets up device manager for device settings created from settings dialog.)
        /// </summary>
        /// <param name="SerialNo">serialNo of device</param>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            // Builds a new configuration for this device's SerialNumber and returns the settings
            // it describes; RefreshConfiguration sends them to the model.
            return ThorlabsLaserDiodeSettings.GetSettings(new LaserDiodeConfiguration(SerialNumber));
        }

        /// <summary>
        /// Show the device info for the current device.
        /// </summary>
        public void ShowDeviceInfo()
        {
            // Does nothing unless a factory, a model and its device info all exist; the large
            // image is built anew on each call rather than taken from the cached one.
            if ((ShowDeviceInfoFactory != null) && (_laserDiodeModel != null) && (_laserDiodeModel.DeviceInfo != null))
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.LaserDiodeUI;component/Images/LaserDiodeLarge.png");
                bmp.EndInit();

                DeviceInfoData image = new DeviceInfoData { Image = bmp };

                ShowDeviceInfoFactory.ShowDeviceInfo(_laserDiodeModel.DeviceInfo, image);
            }
        }

        /// <summary>
        /// Returns the fixed configuration name "LaserDiode" and, when the settings manager does
        /// not know this device type, first clones the current settings under that name as
        /// "Default" for this serial number.
        /// </summary>
        private string InitDeviceConfig()
        {
            ThorlabsLaserDiodeSettings tmpSettings = ThorlabsLaserDiodeSettings.GetSettings(DeviceConfiguration);

            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown("LaserDiode", DeviceConfiguration.DeviceTypeID))
            {
                // this will work for both initial setup and failure recovery when current configuration not in current settings
                DeviceSettingsManager.Instance.CloneSettings(tmpSettings, "LaserDiode", SerialNumber,
                                                              DeviceConfiguration.DeviceTypeID, "Default");
            }

            return "LaserDiode";
        }

        // deferred initialization for device settings plan.
        /// <summary>
        /// Checks the device settings and deferes initialization for a settings plan.
        /// This supports showing UI before a settings initialization if the actuator is not specified in a settings policy.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> unconditionally opens the settings dialog.</param>
        /// <returns></returns>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Has three outcomes: null when the settings are already known or no factory is set;
            // null after applying settings when the policy resolves them without a dialog;
            // otherwise an action that shows the selection dialog once the caller supplies a
            // parent window.
            if (!_laserDiodeModel.IsSettingsKnown && (SettingsFactory != null) && (_laserDiodeModel != null))
            {
                string deviceConfigName = InitDeviceConfig();

                SelectDeviceSettingsViewModel selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, deviceConfigName, DeviceTitle,
                    DeviceReference.Device.Fullname);

                // if settings can be resolved from policy without showing the dialog;
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                    return null;
                }

                // settings need to be resolved via user dialog. returns an action to show UI after initialization is complete.
                return new Action<Window>((parent) =>
                {
                    // Settings are applied only if the user confirms the dialog; cancelling leaves
                    // the configuration unchanged.
                    if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                });
            }

            return null; // settings either resolved already or no factory.
        }

        /// <summary>
        /// Checks the device settings and shows the UI for UI-on-demand.
        /// </summary>
        /// <param name="reset"> </param>
        public void CheckDeviceSettings(bool reset)
        {
            // Same check as CheckAndDeferDeviceSettings, but the selection is shown at once and
            // its result applied straight away.
            if (!_laserDiodeModel.IsSettingsKnown && (SettingsFactory != null) && (_laserDiodeModel != null))
            {
                string deviceConfigName = InitDeviceConfig();

                // setup this device with the current settings
                if (SettingsFactory.SelectActuator(DeviceConfiguration, deviceConfigName, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The settings dialog reports both whether it changed anything and whether the change
        /// should be persisted; only a true result applies the settings.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            // show settings interface.
            if ((SettingsFactory != null) && (_laserDiodeModel != null) && SettingsFactory.ShowSettings(DeviceConfiguration, _laserDiodeModel, out persist))
            {
                // updated settings
                ImplementSettings(persist);
            }
        }

        /// <summary>
        /// Reset is offered only while disconnected, and a USB state of Disconnected shows
        /// "Unplugged" even when the connection state still reports connected.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;

            // The device may be still connected but the USB cable may be unplugged.
            ConnectionText = _laserDiodeModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;

            StatusText = "IsReady";

            _powerControlViewModel.Connected = ConnectionState.Connected;
        }

        /// <summary>
        /// After a jog the model's new set point is read back so the power control shows the value
        /// the device now uses.
        /// </summary>
        private void OnJogUpdate(object sender, EventArgs e)
        {
            _powerControlViewModel.CurrentSetPower = _laserDiodeModel.GetLaserSetPoint();
        }

        protected override void RefreshDisplay()
        {
            _status.UpdateDisplay();
        }

        /// <summary>
        /// Step sizes and the power control mode are updated only when the status view model
        /// reports that the status changed; IsReady and the power target's enabled state are
        /// recomputed on every call.
        /// </summary>
        private void UpdateStatusBitsDisplay(LaserDiodeStatus status)
        {
            if (DeviceStatus.UpdateStatus(status))
            {
                ThorlabsLaserDiodeSettings laserDiodeSettings = _laserDiodeModel.LaserDiodeDeviceSettings;

                if (status.ClosedLoop)
                {
                    _laserDiodeModel.SetJogStepSize(laserDiodeSettings.Control.MWattStepSize);
                    _jogParamsViewModel.RefreshParameters(true, laserDiodeSettings.Control.MWattStepSize);
                }
                else
                {
                    _laserDiodeModel.SetJogStepSize(laserDiodeSettings.Control.MAmpStepSize);
                    _jogParamsViewModel.RefreshParameters(false, laserDiodeSettings.Control.MAmpStepSize);
                }

                _powerControlViewModel.UpdateMode(status);
            }


            IsReady = !IsBusy;

            PowerController.TargetEnabled = IsReady;
        }

        private void StatusUpdate(object sender, LaserDiodeStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
        }

        /// <summary>
        /// Settings are resent only if the device is connected and its settings load within the
        /// timeout; they are applied without persisting.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_laserDiodeModel.IsConnected && _laserDiodeModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _laserDiodeModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        private void IdentifyDevice()
        {
            // The null-conditional call means the command does nothing once the model has been
            // released.
            _laserDiodeModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _laserDiodeModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            ((IGenericDeviceCLI)_laserDiodeModel.Device).DisableDevice();
        }

        /// <summary>
        /// Reads the settings described by the current configuration and passes them on, together
        /// with the persist flag, to ApplySettings.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            ThorlabsLaserDiodeSettings settings = ThorlabsLaserDiodeSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }
        #endregion Methods

        /// <summary>
        /// Sends the set point from the power control and then closes its popup by setting IsOpen
        /// to false.
        /// </summary>
        private void SetLaserSetPoint()
        {
            if (_powerControlViewModel != null)
            {
                _powerControlViewModel.SetLaserSetPoint();
                _powerControlViewModel.IsOpen = false;
            }
        }

        private bool CanSetLaserSetPoint()
        {
            return IsReady;
        }

        public ExtJogParamsViewModel JogParameters
        {
            get { return _jogParamsViewModel; }
        }

        /// <summary>
        /// A change notification is raised on every set, but device calls happen only on a change:
        /// going from false to true makes one reverse jog step and then starts continuous reverse
        /// jogging, going from true to false stops jogging, and setting the same value again does
        /// nothing more.
        /// </summary>
        public bool ReverseButtonPressed
        {
            get
            {
                return _jogReverseButtonPressed;
            }

            set
            {
                bool prevValue = _jogReverseButtonPressed;

                _jogReverseButtonPressed = value;

                RaisePropertyChanged(() => ReverseButtonPressed);

                if (prevValue != value)
                {
                    if (value)
                    {
                        JogBack();

                        _laserDiodeModel.StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Reverse);
                    }
                    else
                    {
                        _laserDiodeModel.StopJogging();
                    }
                }
            }
        }

        /// <summary>
        /// Works like ReverseButtonPressed in the forward direction: one forward jog step, then
        /// continuous forward jogging until the button is released.
        /// </summary>
        public bool ForwardButtonPressed
        {
            get
            {
                return _jogForwardButtonPressed;
            }

            set
            {
                bool prevValue = _jogForwardButtonPressed;

                _jogForwardButtonPressed = value;

                RaisePropertyChanged(() => ForwardButtonPressed);

                if (prevValue != value)
                {
                    if (value)
                    {
                        JogForward();

                        _laserDiodeModel.StartJogging(LaserDiodeJogBySettings.LaserDiodeJogDirection.Forward);
                    }
                    else
                    {
                        _laserDiodeModel.StopJogging();
                    }
                }
            }
        }

        private void JogBack()
        {
            _laserDiodeModel.JogBack();
        }

        private void JogForward()
        {
            _laserDiodeModel.JogForward();
        }

        /// <summary>
        /// Only flips the LaserEnabled property of the status view model; any effect on the device
        /// depends on that view model.
        /// </summary>
        private void ToggleLaserOnOff()
        {
            DeviceStatus.LaserEnabled = !DeviceStatus.LaserEnabled;
        }

        public PowerControlViewModel PowerController
        {
            get { return _powerControlViewModel; }
        }

        public LaserDiodeConfiguration DeviceConfiguration
        {
            get { return _deviceConfiguration; }
        }

        /// <summary>
        /// Setting it always raises a change notification, even when the value does not change.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
            set
            {
                _isReady = value;
                RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Reads the configuration directly, so it is usable only after Initialize has assigned
        /// one.
        /// </summary>
        public string DeviceSettingsTitle
        {
            get { return _deviceConfiguration.DeviceSettingsGenericName; }
        }

        public LaserDiodeStatusViewModel DeviceStatus
        {
            get { return _status; }
        }

        #region IDeviceViewModel Members
        // ------------------
        // The following code is required to explicitly define the event so that the compiler
        // can provide the filters with a specific implementation that they may call

        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Subscriptions through the interface are forwarded to the inherited event, so both
            // routes reach the same handlers.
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

        /// <summary>
        /// The interface properties below simply return or set the matching inherited members.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo
        {
            get
            {
                return DeviceInfo;
            }
        }

        string IDeviceViewModel.DeviceTitle
        {
            get
            {
                return DeviceTitle;
            }
        }

        bool IDeviceViewModel.IsSimulation
        {
            get
            {
                return IsSimulation;
            }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get
            {
                return DisplayType;
            }
            set
            {
                DisplayType = value;
            }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get
            {
                return DeviceReference;
            }
        }

        /// <summary>
        /// HID input handling is passed on to the inherited methods.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }

        #endregion
    }
}
