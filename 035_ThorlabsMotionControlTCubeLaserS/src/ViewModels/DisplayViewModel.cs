/*
 * Drives a WPF view of a laser source device through a model that owns the connection. It binds
 * commands, jog buttons, a power editor and status displays to that model. Initialize must run
 * before use: it loads the configuration, subscribes to status and jog events, and starts polling
 * when connected. Uninitialize undoes the subscriptions and disconnects. Status events set
 * readiness, which in turn enables setting power. Settings chosen in factory dialogs land in
 * DeviceConfiguration, and ImplementSettings then pushes them to the device.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.TCube.LaserSourceCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.TCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    /// <summary>
    /// Implements IDeviceViewModel mostly by forwarding the interface's events and properties to
    /// the inherited CommonDisplayViewModel members.
    /// </summary>
    public class DisplayViewModel : DeviceManagerUI.ViewModels.CommonDisplayViewModel, IDeviceViewModel
    {
        #region Fields
        /// <summary>
        /// Set in the constructor and cleared to null by Disconnect, after which members that
        /// null-check it do nothing.
        /// </summary>
        private TCubeLaserSourceModel _laserSourceModel;
        /// <summary>
        /// Shares the base ConnectionState and receives every status report passed to StatusUpdate.
        /// </summary>
        private readonly LaserSourceStatusViewModel _status;
        /// <summary>
        /// Stays null until Initialize obtains a configuration, so DeviceConfiguration and
        /// DeviceSettingsTitle are only meaningful after that.
        /// </summary>
        private LaserSourceConfiguration _deviceConfiguration;
        /// <summary>
        /// Filled in by Initialize, and its Modified flag decides whether jogging first prompts the
        /// user through CheckJogParamUpdates.
        /// </summary>
        private readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
        /// <summary>
        /// Starts disconnected, takes its range from UpdateControlViewModel and its Connected flag
        /// from UpdateStatusDisplay.
        /// </summary>
        private readonly PowerControlViewModel _powerControlViewModel = new PowerControlViewModel();
        #endregion

        #region CommandFields
        /// <summary>
        /// Each command field is created on the first read of its property and then cached, so
        /// every binding receives the same instance.
        /// </summary>
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private ICommand _getSetVoltageCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getToggleLaserOnOffCommand;
        /// <summary>
        /// Mirrors the negation of IsBusy from the latest status, and gates both the set-power
        /// command and the power target editor.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Hold the previous button state so the setters can react only to press and release
        /// transitions.
        /// </summary>
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;
        #endregion

        #region Commands

        public ICommand ClickSettingsCommand
        {
            get
            {
                return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings));
            }
        }

        public ICommand ClickIdentifyCommand
        {
            get
            {
                return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice));
            }
        }

        public ICommand ClickEnableCommand
        {
            get
            {
                return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice));
            }
        }

        public ICommand ClickDisableCommand
        {
            get
            {
                return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice));
            }
        }

        public ICommand ClickSetVoltageCommand
        {
            get
            {
                // Runs SetPower, with CanSetVoltage as the predicate, so whether the command can
                // run follows IsReady.
                return _getSetVoltageCommand ?? (_getSetVoltageCommand = new RelayCommand(SetPower, CanSetVoltage)); ;
            }
        }

        public ICommand ClickJogBackCommand
        {
            get
            {
                // Performs a single jog step, unlike pressing ReverseButtonPressed, which also
                // starts continuous jogging.
                return _getJogBackCommand ?? (_getJogBackCommand = new RelayCommand(JogBack));
            }
        }

        public ICommand ClickJogForwardCommand
        {
            get
            {
                return _getJogForwardCommand ?? (_getJogForwardCommand = new RelayCommand(JogForward));
            }
        }

        public ICommand ClickToggleLaserOnOffCommand
        {
            get
            {
                // Flips LaserEnabled on the status view model; this class does not talk to the
                // device here.
                return _getToggleLaserOnOffCommand ?? (_getToggleLaserOnOffCommand = new RelayCommand(ToggleLaserOnOff));
            }
        }

        #endregion

        #region Factories
        /// <summary>
        /// Assigned from outside; while it is null the settings dialog and the settings checks do
        /// nothing.
        /// </summary>
        public ViewModels.FactoryInterfaces.ISettingsFactory SettingsFactory
        {
            get;
            set;
        }
        /// <summary>
        /// While null, ShowDeviceInfo does nothing.
        /// </summary>
        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// laserSourceModel must be non-null because its DeviceID is read in the base call; no
        /// device communication happens until Initialize.
        /// </summary>
        public DisplayViewModel(TCubeLaserSourceModel laserSourceModel, DisplayTypeEnum displayType) :
            base(new ConnectionState(), new ThorlabsLaserSourceSettingsFactory(), laserSourceModel, displayType, laserSourceModel.DeviceID)
        {
            _laserSourceModel = laserSourceModel;
            _powerControlViewModel.Connected = false;
            // Created after the base constructor so it can share the ConnectionState the base now
            // holds.
            _status = new LaserSourceStatusViewModel(_laserSourceModel, ConnectionState);
            DisplayType = displayType;
        }
        #endregion

        #region ImageSource
        /// <summary>
        /// Static, so the two images are loaded once on first request and shared by all instances.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// The pack URI resolves an image resource compiled into the UI assembly; large selects
        /// LaserSourceLarge.png and anything else selects LaserSource.png.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.LaserSourceUI;component/Images/LaserSource.png")));
            }
            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.LaserSourceUI;component/Images/LaserSourceLarge.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get
            {
                return GetImage(false);
            }
        }

        public BitmapImage DeviceImage
        {
            get
            {
                return GetImage(true);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Order matters: settings must finish loading before the configuration is read. Events are
        /// subscribed only after base and jog initialization, and polling starts only on a live
        /// connection.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The wait's result is ignored, so a timeout is caught by the null check below
            // instead.
            _laserSourceModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            LaserSourceConfiguration deviceConfig = _laserSourceModel.GetLaserSourceConfiguration(SerialNumber, startupSettingsMode);

            if (_laserSourceModel.LaserSourceDeviceSettings == null || deviceConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                // Thrown after logging, before any handlers are attached or polling starts, so the
                // caller must handle it and nothing needs undoing.
                throw new NullReferenceException("Current Device Settings Null");
            }

            _deviceConfiguration = deviceConfig;

            ConnectionText = (_laserSourceModel.IsConnected) ? "Yes" : "No";

            base.InitializeBase(_deviceConfiguration);
            _jogParamsViewModel.Initialize(_laserSourceModel, deviceConfig, new ThorlabsLaserSourceSettingsFactory());
            // Uninitialize removes exactly these two handlers.
            _laserSourceModel.Device.StatusUpdate += StatusUpdate;
            _laserSourceModel.JogUpdate += OnJogUpdate;

            ConnectionState.SetState(_laserSourceModel.GetConnectionState());

            RefreshDisplay();
            UpdateStatusBitsDisplay(_laserSourceModel.Status);

            // When not connected, the power editor keeps its defaults and no polling starts.
            if (_laserSourceModel.IsConnected)
            {
                _laserSourceModel.FetchDeviceInfo();
                _laserSourceModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                UpdateControlViewModel();
            }
        }

        /// <summary>
        /// Resets the editor from the device. The range runs from 0 to the model's MaxPower in
        /// steps of 0.001, and a wavelength of 1550 renders as "1550 nm". Target is overwritten
        /// too, so a pending user entry is lost.
        /// </summary>
        private void UpdateControlViewModel()
        {
            _powerControlViewModel.MinValue = 0;
            _powerControlViewModel.MaxValue = _laserSourceModel.GetLimits().MaxPower;
            _powerControlViewModel.StepValue = new decimal(0.001);
            _powerControlViewModel.WavelengthStr = _laserSourceModel.GetWavelength().ToString("#### nm");
            _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
            // Target and CurrentSetPoint both start at the device's set power, so the editor opens
            // at the current value.
            _powerControlViewModel.Target = _laserSourceModel.GetSetPower();
        }

        /// <summary>
        /// Runs the base cleanup first and then releases this class's hooks. It ends by clearing
        /// the model reference, so only members that check it for null stay usable.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

            _laserSourceModel.Device.StatusUpdate -= StatusUpdate;
            _laserSourceModel.JogUpdate -= OnJogUpdate;
            ConnectionState.SetState(ThorlabsConnectionManager.ConnectionStates.Disconnected);
            Disconnect();
        }

        /// <summary>
        /// Disconnect the hardware unit.
        /// </summary>
        private void Disconnect()
        {
            // Polling stops before the connection closes.
            _laserSourceModel.StopPolling();
            _laserSourceModel.Disconnect(true);
            _laserSourceModel = null;
        }

        /// <summary>
        /// Sends settings to the model, refreshes jog and status displays, then tells the base
        /// class settings changed, in that order.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _laserSourceModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Builds settings from a new configuration keyed only by serial number, independent of the
        /// current DeviceConfiguration.
        /// </summary>
        protected DeviceSettings AttachToSettings(string serialNo)
        {
            return ThorlabsLaserSourceSettings.GetSettings(new LaserSourceConfiguration(serialNo));
        }

        /// <summary>
        /// Shows nothing unless the factory, the model and its DeviceInfo are all present; a fresh
        /// image is built on each call.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _laserSourceModel != null && _laserSourceModel.DeviceInfo != null)
            {
                BitmapImage img = new BitmapImage();
                // BitmapImage needs BeginInit and EndInit around setting UriSource for the source
                // to take effect.
                img.BeginInit();
                img.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.LaserSourceUI;component/Images/LaserSourceLarge.png");
                img.EndInit();
                DeviceInfoViewModel.DeviceInfoData devInfoData = new DeviceInfoViewModel.DeviceInfoData()
                {
                    Image = img
                };
                ShowDeviceInfoFactory.ShowDeviceInfo(_laserSourceModel.DeviceInfo, devInfoData);
            }
        }

        /// <summary>
        /// Registers the current settings under the fixed name "LaserSource", as "Default", only
        /// when the manager lacks that name for this device type. Repeat calls therefore do not
        /// clone again, and the name is returned for the settings factory.
        /// </summary>
        private string InitDeviceConfig()
        {
            var thsettings = ThorlabsLaserSourceSettings.GetSettings(DeviceConfiguration);
            string settingsName = "LaserSource";

            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settingsName, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(thsettings, settingsName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return settingsName;
        }

        /// <summary>
        /// Checks whether the current settings are known and otherwise
        /// selects settings for the connected device.
        /// </summary>
        public Action<System.Windows.Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Returns null when settings are already known, when the factory or model is missing,
            // or when auto-selection finishes without the user. Otherwise it returns an action
            // that the caller runs later with a parent window.
            Action<System.Windows.Window> returnAction = null;
            if (!_laserSourceModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _laserSourceModel != null)
                {
                    string settingsName = InitDeviceConfig();
                    var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname);

                    // A null result means no user choice is needed, so the current configuration
                    // is applied right away without persisting.
                    if (selectSettingsViewModel == null)
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();

                        ImplementSettings(false);
                    }
                    else
                    {
                        // The closure keeps the auto-select view model and applies settings only
                        // if the user's selection returns true.
                        returnAction = (System.Windows.Window parent) =>
                        {
                            if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                            {
                                DeviceConfiguration.UpdateCurrentConfiguration();
                                ImplementSettings(false);
                            }
                        };

                    }
                }

            }

            return returnAction;
        }

        /// <summary>
        /// Checks whether the current settings are known and otherwise
        /// selects settings for the connected device.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            // Unlike CheckAndDeferDeviceSettings, the selection dialog runs immediately, and
            // settings are applied only when it returns true.
            if (!_laserSourceModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _laserSourceModel != null)
                {
                    string settingsName = InitDeviceConfig();

                    if (SettingsFactory.SelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname))
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();

                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Applies settings only if the dialog returns true, passing on the dialog's persist
        /// choice.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            if (SettingsFactory != null && _laserSourceModel != null)
            {
                if (SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        protected override void UpdateStatusDisplay()
        {
            // The reset control is visible only while disconnected.
            ResetVisibility = !ConnectionState.Connected;
            // Shows "Unplugged" when USBConnected reports any state other than Connected; otherwise
            // shows the connection state's own text.
            ConnectionText = (_laserSourceModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected) ? "Unplugged" : ConnectionState.ConnectedText;
            StatusText = "IsReady";
            // Keeps the power editor's connected state in step with the shared ConnectionState.
            _powerControlViewModel.Connected = ConnectionState.Connected;
        }

        /// <summary>
        /// Refreshes jog parameters and status only; the power editor is refreshed separately by
        /// UpdateControlViewModel.
        /// </summary>
        protected override void RefreshDisplay()
        {
            _jogParamsViewModel.RefreshDisplay();
            _status.UpdateDisplay();
        }

        /// <summary>
        /// Returns true at once when no jog parameters are modified. Otherwise it asks the user:
        /// Yes applies them through the jog view model's set command and No keeps them unapplied,
        /// both returning true. Cancel or any other result returns false, so the caller skips the
        /// jog.
        /// </summary>
        protected bool CheckJogParamUpdates()
        {
            if (_jogParamsViewModel == null || _jogParamsViewModel.Modified == false)
                return true;

            //Ask User if they want to apply the current settings
            MessageBoxResult result = System.Windows.MessageBox.Show("The jog settings have been modified but not downloaded to the device" + Environment.NewLine + "Do you wish to apply the updated settings, Yes or No",
                                                                    "Settings not updated",
                                                                     System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Information);

            switch (result)
            {
                case MessageBoxResult.Yes:
                    _jogParamsViewModel.ClickSetCommand.Execute(null);
                    break;

                case MessageBoxResult.No:
                    break;

                case MessageBoxResult.Cancel:
                    return false;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Updates the status view model first, then derives IsReady from the inherited IsBusy and
        /// enables or disables the power target to match.
        /// </summary>
        private void UpdateStatusBitsDisplay(LaserSourceStatus status)
        {
            DeviceStatus.UpdateStatus(status);
            IsReady = !IsBusy;
            PowerController.TargetEnabled = IsReady;
        }

        /// <summary>
        /// Refreshes only what the changed settings section affects. LaserMaxLimits reloads the
        /// whole power editor, including Target, and the remaining sections need no refresh here.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.LaserControlSettings:
                    // Control settings affect only the jog parameter view.
                    JogParameters.RefreshDisplay();
                    break;

                case DeviceSettingsSectionIDs.LaserDisplaySettings:
                case DeviceSettingsSectionIDs.LaserDisplayModeSetting:
                case DeviceSettingsSectionIDs.LaserInputSourceSettings:
                    RefreshDisplay();
                    break;

                case DeviceSettingsSectionIDs.LaserSetPointValue:
                    // Only the displayed set point changes; any Target being edited is kept.
                    _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
                    break;

                case DeviceSettingsSectionIDs.LaserMaxLimits:
                    UpdateControlViewModel();
                    break;
                    
                case DeviceSettingsSectionIDs.LaserOnOffState:
                    break;

                case DeviceSettingsSectionIDs.LaserMMISettings:
                case DeviceSettingsSectionIDs.LaserTrigIOSettings:
                case DeviceSettingsSectionIDs.LaserOPModeSettings:
                case DeviceSettingsSectionIDs.LaserControlModeValue:
                case DeviceSettingsSectionIDs.LaserRampUpSettings:
                    break;

            }
        }

        /// <summary>
        /// After a jog the device's new set power is shown; Target is left as it was.
        /// </summary>
        private void OnJogUpdate(object sender, EventArgs e)
        {
            _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
        }

        /// <summary>
        /// Receives the Laser Source Status and updates the UI accordingly.
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Additional arguments such as the Laser Source Status.</param>
        /// <remarks>Called by the messaging thread.</remarks>
        /// </summary>
        private void StatusUpdate(object sender, LaserSourceStatusEventArgs e)
        {
            // Readiness and the power editor are updated before the status view model receives the
            // same report.
            UpdateStatusBitsDisplay(e.Status);

            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// Acts only when connected and settings load within the timeout. It applies settings
        /// rebuilt from the serial number without persisting them, and without the display refresh
        /// that ApplySettings does.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_laserSourceModel.IsConnected)
            {
                if (_laserSourceModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
                {
                    _laserSourceModel.SetSettings(AttachToSettings(SerialNumber), false);
                }
            }
        }

        /// <summary>
        /// Identify the device.
        /// </summary>
        private void IdentifyDevice()
        {
            // The null-conditional makes this a no-op after Disconnect.
            _laserSourceModel?.IdentifyDevice();
        }
        /// <summary>
        /// Enable the device.
        /// </summary>
        private void EnableDevice()
        {
            _laserSourceModel?.EnableDevice();
        }
        /// <summary>
        /// Disable the device.
        /// </summary>
        private void DisableDevice()
        {
            _laserSourceModel.Device.DisableDevice();
        }

        /// <summary>
        /// Implements the parameter values from this view model's DeviceConfiguration into
        /// the actual Laser Source device.
        /// </summary>
        /// <param name="persist">Whether the parameters should be persisted as the new defaults.</param>
        private void ImplementSettings(bool persist)
        {
            // Rebuilt from DeviceConfiguration each time, so whatever the dialogs wrote there is
            // what reaches the device.
            ThorlabsLaserSourceSettings settings = ThorlabsLaserSourceSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Sends Target to the device and closes the editor popup. CurrentSetPoint then shows
        /// Target until a jog or a set-point settings update reads the device value again.
        /// </summary>
        private void SetPower()
        {
            if (_laserSourceModel != null)
            {
                _laserSourceModel.SetPower(_powerControlViewModel.Target);
                _powerControlViewModel.IsOpen = false;
            }
            _powerControlViewModel.CurrentSetPoint = _powerControlViewModel.Target;
        }

        /// <summary>
        /// Returns IsReady, which status updates keep current.
        /// </summary>
        private bool CanSetVoltage()
        {
            return IsReady;
        }

        #endregion

        #region Properties
        public ExtJogParamsViewModel JogParameters
        {
            get
            {
                return _jogParamsViewModel;
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set but acts only when the value changes. A press makes
        /// one backward jog step and then starts continuous backward jogging. A release always
        /// calls StopJogging, even if the press was cancelled at the prompt.
        /// </summary>
        public bool ReverseButtonPressed
        {
            get
            {
                return _jogReverseButtonPressed;
            }
            set
            {
                // Holds the previous value, which is compared with the new one below.
                bool stateChange = _jogReverseButtonPressed;

                //Update GUI State
                _jogReverseButtonPressed = value;
                base.RaisePropertyChanged(() => ReverseButtonPressed);

                if (stateChange != value)
                {
                    if (value == true)
                    {
                        // The jog step and continuous jogging run only if CheckJogParamUpdates does
                        // not cancel.
                        if (CheckJogParamUpdates())
                        {
                            _laserSourceModel.JogBack();
                            _laserSourceModel.StartJogging(LaserSourceJogBySettings.LaserSourceJogDirection.Backward);
                        }
                    }
                    else
                    {
                        _laserSourceModel.StopJogging();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ReverseButtonPressed in the forward direction, including the prompt before
        /// jogging and the unconditional stop on release.
        /// </summary>
        public bool ForwardButtonPressed
        {
            get
            {
                return _jogForwardButtonPressed;
            }
            set
            {
                bool stateChange = _jogForwardButtonPressed;

                //Update GUI State
                _jogForwardButtonPressed = value;
                base.RaisePropertyChanged(() => ForwardButtonPressed);

                if (stateChange != value)
                {
                    if (value == true)
                    {
                        if (CheckJogParamUpdates())
                        {
                            _laserSourceModel.JogForward();
                            _laserSourceModel.StartJogging(LaserSourceJogBySettings.LaserSourceJogDirection.Forward);
                        }
                    }
                    else
                    {
                        _laserSourceModel.StopJogging();
                    }
                }
            }
        }

        /// <summary>
        /// A single backward step with no continuous jogging, still subject to the jog parameter
        /// prompt.
        /// </summary>
        private void JogBack()
        {
            bool updateParams = CheckJogParamUpdates();
            if (updateParams)
            {
                _laserSourceModel.JogBack();
            }
        }

        /// <summary>
        /// A single forward step with no continuous jogging, still subject to the jog parameter
        /// prompt.
        /// </summary>
        private void JogForward()
        {
            bool updateParams = CheckJogParamUpdates();
            if (updateParams)
            {
                _laserSourceModel.JogForward();
            }
        }

        private void ToggleLaserOnOff()
        {
            DeviceStatus.LaserEnabled = !DeviceStatus.LaserEnabled;
        }

        public PowerControlViewModel PowerController 
        {
            get
            {
                return _powerControlViewModel;
            }
        }

        /// <summary>
        /// Null until Initialize has stored a configuration.
        /// </summary>
        public LaserSourceConfiguration DeviceConfiguration
        {
            get
            {
                return _deviceConfiguration;
            }
        }

        /// <summary>
        /// The Laser Source is ready for new commands.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _isReady;
            }
            set
            {
                // Notifies on every set, including unchanged values, so each status report raises
                // IsReady.
                _isReady = value;
                base.RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Valid only after Initialize has stored a configuration.
        /// </summary>
        public string DeviceSettingsTitle { get { return _deviceConfiguration.DeviceSettingsGenericName; } }

        public LaserSourceStatusViewModel DeviceStatus { get { return _status; } }
        #endregion

        #region IDeviceViewModel

        /// <summary>
        /// Explicit interface events forward to the base events, so subscribers through the
        /// interface share the base's handlers.
        /// </summary>
        event System.EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add
            {
                base.DeviceErrorUpdate += value;
            }
            remove
            {
                base.DeviceErrorUpdate -= value;
            }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add
            {
                base.DeviceStopActivated += value;
            }
            remove
            {
                base.DeviceStopActivated -= value;
            }
        }

        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add
            {
                base.SettingsUpdated += value;
            }
            remove
            {
                base.SettingsUpdated -= value;
            }
        }

        /// <summary>
        /// Explicit interface members expose the inherited values unchanged.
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
            get{ return base.IsSimulation;}
        }

        /// <summary>
        /// Both read and write forward to the inherited DisplayType.
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return base.DeviceReference; }
        }

        /// <summary>
        /// HID input handling is delegated to the base class in both directions.
        /// </summary>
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
