/*
 * Drives the WPF display for a solenoid K-Cube device, sitting between a KCubeSolenoidModel and
 * the views that bind to its properties and commands. The constructor wires the model to a status
 * view model and a more-bar holding a device-locking view model. Initialize must run next: it
 * waits for settings, loads the configuration, subscribes to device status events, refreshes the
 * display and starts polling if the device is connected. Uninitialize unsubscribes and
 * disconnects, then drops the model reference, after which the null-checked button handlers do
 * nothing. Settings dialogs go through SettingsFactory, and any chosen configuration is pushed to
 * the model by ImplementSettings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.KCube.SolenoidCLI;
using Thorlabs.MotionControl.KCube.SolenoidUI.Model;
using Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels.FactoryInterfaces;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.KCube.SolenoidUI.ViewModels
{
    /// <summary>
    /// Uses CommonDisplayViewModel for shared display behaviour and meets IDeviceViewModel by
    /// forwarding most interface members explicitly to that base class.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {

        
        #region Constructor

        /// <summary>
        /// The base class gets a fresh ConnectionState, a solenoid settings factory and the model's
        /// device ID; the body then builds the child view models from the model.
        /// </summary>
        public DisplayViewModel(KCubeSolenoidModel solenoidModel, DisplayTypeEnum displayType)
            : base(new DeviceManagerUI.Models.ConnectionState(), new ThorlabsKCubeSolenoidSettingsFactory(), solenoidModel, displayType, solenoidModel.Device.DeviceID)
        {
            _solenoidModel = solenoidModel;
            // ConnectionState here is the base-class instance created in the base constructor
            // call, so the status view model and this class share one connection state.
            DeviceStatus = new SolenoidStatusViewModel(_solenoidModel, ConnectionState);

            MoreBarView = new MoreBarViewModel();
            // The locking view model gets both the more-bar and the device, and is added to the
            // more-bar right away; Initialize and lock-state setting updates call its Refresh.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _solenoidModel.Device);
            MoreBarView.Add(_deviceLocking);

        }


        /// <summary>
        /// Reads the configuration from the settings stored on the device (UseDeviceSettings) and
        /// converts it to a DeviceSettings object; RefreshConfiguration uses this when settings are
        /// not ready in time.
        /// </summary>
        protected virtual DeviceSettings AttachToSettings(string SerialNo)
        {
            var settings = _solenoidModel.GetSolenoidConfiguration(SerialNumber, SolenoidConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
            return ThorlabsKCubeSolenoidSettings.GetSettings(settings);
        }

        #endregion Constructor

        // Explanation: Depending on the instrument, this static converter property is used for the ListDevices tree and in the InfoHeader.
        private static BitmapImage _getImageLarge;
        /// <summary>
        /// Both images are static, so every instance shares them; GetImage creates each one on
        /// first request.
        /// </summary>
        private static BitmapImage _getImageSmall;

        // This block of code is used for the ListDevicesView. They allow a user to click and perform an action in the ListDevicesView.
        #region ClickCommands 

        private ICommand _getSettingsCommand;
        public ICommand ClickSettingsCommand
        {
            // The command is created on the first get and cached, so every binding receives the
            // same RelayCommand instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        private ICommand _getIdentifyCommand;
        public ICommand ClickIdentifyCommand
        {
            get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); }
        }


        private ICommand _getStartActionCommand;
        public ICommand ClickStartActionCommand
        {
            get { return _getStartActionCommand ?? (_getStartActionCommand = new RelayCommand(StartAction)); }
        }


        private ICommand _getStopActionCommand;
        public ICommand ClickStopActionCommand
        {
            get { return _getStopActionCommand ?? (_getStopActionCommand = new RelayCommand(StopAction)); }
        }

        private ICommand _getOpenActionCommand;
        public ICommand ClickOpenActionCommand
        {
            get { return _getOpenActionCommand ?? (_getOpenActionCommand = new RelayCommand(OpenAction)); }
        }

        private ICommand _getCloseActionCommand;
        public ICommand ClickCloseActionCommand
        {
            get { return _getCloseActionCommand ?? (_getCloseActionCommand = new RelayCommand(CloseAction)); }
        }

        private ICommand _getToggleModeCommand;
        public ICommand ClickToggleModeCommand
        {
            // This command takes an int parameter, which must equal one of the
            // SolenoidStatus.OperatingModes values cast to int for ToggleMode to act.
            get { return _getToggleModeCommand ?? (_getToggleModeCommand = new RelayCommand<int>(ToggleMode)); }
        }


        #endregion ClickCommands

        
        /// <summary>
        /// Each size is loaded from its embedded pack resource at most once, on first request; for
        /// example two calls to GetImage(false) return the same BitmapImage object.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            BitmapImage newImage;
            if (!large)
            {
                if (_getImageSmall == null)
                {
                    _getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.SolenoidUI;component/Images/KCubeSolenoid.png"));
                }
                newImage = _getImageSmall;
            }
            else
            {
                if (_getImageLarge == null)
                {
                    _getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.SolenoidUI;component/Images/KCubeSolenoidLarge.png"));
                }
                newImage = _getImageLarge;
            }
            return newImage;
        }

        /// <summary>
        /// Small variant for list entries; DeviceImage below returns the large one.
        /// </summary>
        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        /// <summary>
        /// The image to display in the device 'button' and header
        /// </summary>
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        // Required for IDeviceViewModel
        public ISettingsFactory SettingsFactory { get; set; }

        // Required for IDeviceViewModel
        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public MoreBarViewModel MoreBarView { get; }

        #region Initialize

        /// <summary>
        /// Must run after construction and before the device is used; startupSettingsMode chooses
        /// where the configuration is read from.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Wait for settings to initialise
            _solenoidModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            // The configuration is stored in _deviceConfiguration, which DeviceConfiguration,
            // DeviceSettingsTitle and the settings dialogs read later.
            _deviceConfiguration = _solenoidModel.GetSolenoidConfiguration(base.SerialNumber, startupSettingsMode);
            // If either the model's settings or the configuration is missing, a warning is logged
            // and NullReferenceException is thrown, so callers must be ready to catch it.
            if (_solenoidModel.SolenoidDeviceSettings == null || _deviceConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            ConnectionText = _solenoidModel.IsConnected ? "Yes" : "No";
            // Base initialization comes first, before the device status handler is attached and
            // before any display refresh.
            InitializeBase(_deviceConfiguration);

            // Uninitialize removes this handler; pair each Initialize with one Uninitialize,
            // because every call adds the handler again.
            _solenoidModel.Device.StatusUpdate += StatusUpdate;

            ConnectionState.SetState(_solenoidModel.GetConnectionState());
            RefreshDisplay();
            StateUpdate();
            // The initial status is applied with update set to true, while status events from the
            // device pass false.
            UpdateStatusBitsDisplay(_solenoidModel.Status, true);

            // Device info is fetched and polling started only if the device is already connected;
            // otherwise no status polling begins here.
            if (_solenoidModel.Device.IsConnected)
            {
                _solenoidModel.FetchDeviceInfo();
                _solenoidModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }

            _deviceLocking.Refresh();
        }


        /// <summary>
        /// The base cleanup runs first, then the event handler is removed before the model is
        /// disconnected and dropped.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            _solenoidModel.Device.StatusUpdate -= StatusUpdate;
            Disconnect();
        }


        private void Disconnect()
        {
            _solenoidModel.Disconnect(true);
            // After this every handler that reads _solenoidModel must null-check it; the button
            // handlers do, but RefreshDisplay does not.
            _solenoidModel = null;
        }
        

        #endregion Initialize
        
        public void ShowDeviceInfo()
        {
            // Nothing is shown unless the info factory, the model and its DeviceInfo are all
            // present.
            if ((ShowDeviceInfoFactory != null) && (_solenoidModel != null) && (_solenoidModel.DeviceInfo != null))
            {
                // show info
                BitmapImage image = new BitmapImage();
                // UriSource must be set between BeginInit and EndInit; this builds a new large
                // image each call instead of reusing the cached one from GetImage.
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.SolenoidUI;component/Images/KCubeSolenoidLarge.png");
                image.EndInit();

                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_solenoidModel.DeviceInfo, deviceInfoData);
            }
        }

        /// <summary>
        /// Only two settings sections are handled: lock state refreshes the locking view model, and
        /// cycle settings refresh the display; all other section IDs are ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Because MoreBarView.Refresh fires its own events, we don't need to respond to MoreBar updates
            if (settingsID != DeviceSettingsSectionIDs.KCubeLockState)
            {
                // Can use the SettingsID to determine which tab is changing
                if (settingsID == DeviceSettingsSectionIDs.SolenoidCycleSettings)
                {
                    RefreshDisplay();
                }
            }
            else
            {
                _deviceLocking.Refresh();
            }
        }

        /// <summary>
        /// Handler for receiving status updates from the device
        /// </summary>
        private void StatusUpdate(object sender, SolenoidStatusEventArgs e)
        {
            // Device-driven updates pass update as false, unlike the initial call in Initialize.
            UpdateStatusBitsDisplay(e.Status, false);
        }

        /// <summary>
        /// Does nothing while the device is disconnected; when connected and settings fail to
        /// initialize within the timeout, settings read from the device are applied without
        /// persisting.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_solenoidModel.Device.IsConnected)
            {
                if (!_solenoidModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
                {
                    _solenoidModel.SetSettings(AttachToSettings(SerialNumber), false);
                }
            }
        }

        protected override void RefreshDisplay()
        {
            // PreConnecting clears the string; Connected, Connecting and Disconnected show the
            // connection text; any other state leaves the previous string in place.
            switch (ConnectionState.CurrentState)
            {
                case ThorlabsConnectionManager.ConnectionStates.PreConnecting:
                    ConnectionStr = "";
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Connected:
                case ThorlabsConnectionManager.ConnectionStates.Connecting:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Disconnected:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;
                default:
                    break;
            }

            // Duration and cycle fields are only updated when the model has cycle parameters;
            // otherwise the old values stay displayed.
            CycleSettings cycleSettings = _solenoidModel.CycleParams;
            if (cycleSettings != null)
            {
                // Times under 1000 are shown in milliseconds, others in seconds using decimal
                // division, so 250 becomes "250ms" and 1500 becomes "1.5s", with the decimal
                // separator taken from the current culture.
                OpenDuration = cycleSettings.OpenTime < 1000
                                            ? string.Format("{0}ms", cycleSettings.OpenTime)
                                            : string.Format("{0}s", cycleSettings.OpenTime / 1000M);
                ClosedDuration = cycleSettings.ClosedTime < 1000
                                            ? string.Format("{0}ms", cycleSettings.ClosedTime)
                                            : string.Format("{0}s", cycleSettings.ClosedTime / 1000M);

                CycleCount = cycleSettings.NumberOfCycles;
            }        
        }

        /// <summary>
        /// Updates based on new information
        /// </summary>
        private void StateUpdate()
        {
            // Skips all work once Disconnect has cleared the model.
            if (_solenoidModel != null)
            {
                IsBusy = _solenoidModel.IsDeviceBusy;
                DeviceStatus.UpdateStatus(_solenoidModel.Device.Status, true);
                // Ready means not busy and enabled; for example, a busy but enabled device gives
                // IsReady false.
                IsReady = !IsBusy && DeviceStatus.IsEnabled;
            }
        }

        /// <summary>
        /// Updates the GUI with the status code.
        /// </summary>
        private void UpdateStatusBitsDisplay(SolenoidStatus status, bool update)
        {
            // A null status or missing status view model is ignored, leaving IsReady unchanged.
            if ((DeviceStatus != null) && (status != null))
            {
                DeviceStatus.UpdateStatus(status, update);
                IsReady = !IsBusy && DeviceStatus.IsEnabled;
            }
        }

        protected override void UpdateStatusDisplay()
        {
            // The reset control is shown only while the connection state is not connected.
            ResetVisibility = !ConnectionState.Connected;
            // "Unplugged" is shown when the USB state is Disconnected.
            ConnectionText = _solenoidModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;
            // Status text is cleared on every status display update.
            StatusText = "";
        }
        #region Button handlers
        private void IdentifyDevice()
        {
            _solenoidModel?.IdentifyDevice();
        }

        /// <summary>
        /// Sets only the flag matching the given mode; an int that matches no listed mode is
        /// ignored.
        /// </summary>
        private void ToggleMode(int mode)
        {
            switch (mode)
            {
                case (int)SolenoidStatus.OperatingModes.ManualMode:
                    DeviceStatus.IsManualOperation = true;
                    break;
                case (int)SolenoidStatus.OperatingModes.SingleShotMode:
                    DeviceStatus.IsSingleOperation = true;
                    break;
                case (int)SolenoidStatus.OperatingModes.AutoMode:
                    DeviceStatus.IsAutoOperation = true;
                    break;
                case (int)SolenoidStatus.OperatingModes.TriggerMode:
                    DeviceStatus.IsTriggerOperation = true;
                    break;
                default:
                    break;
            }
        }

        private void StartAction()
        {
            // Start and Stop act only outside manual mode, while Open and Close below act only in
            // manual mode; both pairs map to the Active and Inactive operating states.
            if((_solenoidModel != null) && !DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Active);
            }
        }

        private void StopAction()
        {
            if ((_solenoidModel != null) && !DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Inactive);
            }
        }

        /// <summary>
        /// Manual-mode counterpart of StartAction, sending the same Active state.
        /// </summary>
        private void OpenAction()
        {
            if ((_solenoidModel != null) && DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Active);
            }
        }

        private void CloseAction()
        {
            if ((_solenoidModel != null) && DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Inactive);
            }
        }
        #endregion Button handlers
        #region Private Members

        /// <summary>
        /// Not readonly, because Disconnect sets it to null.
        /// </summary>
        private KCubeSolenoidModel _solenoidModel;
        /// <summary>
        /// Stays null until Initialize succeeds, so members reading it depend on Initialize having
        /// run.
        /// </summary>
        private SolenoidConfiguration _deviceConfiguration;
        private bool _isReady;

        private string _openDuration;
        private string _closedDuration;
        private int _cycleCount;

        /// <summary>
        /// Set once in the constructor and kept for the lifetime of the view model.
        /// </summary>
        private readonly DeviceLockingViewModel _deviceLocking;
        #endregion
        #region Public Members

        /// <summary>
        /// Gets simple status information to aid the GUI.
        /// </summary>
        public SolenoidStatusViewModel DeviceStatus { get; }

        /// <summary>
        /// Gets the device settings.
        /// </summary>
        public SolenoidConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// Gets a string containing a device and serial number identity
        /// </summary>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;
        
        /// <summary>
        /// Gets if the device is ready to receive commands.
        /// </summary>
        public bool IsReady
        {
            get { return _isReady; }
            // PropertyChanged is raised on every set, even when the value has not changed; the
            // other bound properties below behave the same way.
            set { _isReady = value; RaisePropertyChanged(() => IsReady); }
        }
        #endregion

        /// <summary>
        /// Converts the current DeviceConfiguration into solenoid settings and applies them;
        /// persist is passed through to the model unchanged.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            ThorlabsKCubeSolenoidSettings settings = ThorlabsKCubeSolenoidSettings.GetSettings(DeviceConfiguration);
            // Use the device settings to transfer values to the model
            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Applies the settings to the solenoid model.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // Order matters: the model receives the settings first, the display then reads the
            // updated cycle values, and only then is SettingsUpdated signalled.
            _solenoidModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
        }

        public string OpenDuration
        {
            get { return _openDuration; }
            set { _openDuration = value; RaisePropertyChanged(() => OpenDuration); }
        }

        public string ClosedDuration
        {
            get { return _closedDuration; }
            set { _closedDuration = value; RaisePropertyChanged(() => ClosedDuration); }
        }

        public int CycleCount
        {
            get { return _cycleCount; }
            set { _cycleCount = value; RaisePropertyChanged(() => CycleCount); }
        }


        #region Device Settings

        /// <summary>
        /// Initializes the device configuration.
        /// </summary>
        /// <returns>The name of the device configuration.</returns>
        private string InitDeviceConfig()
        {
            // Determine the device settings file name
            ThorlabsKCubeSolenoidSettings solenoidSettings = ThorlabsKCubeSolenoidSettings.GetSettings(DeviceConfiguration);
            // The name is always SolenoidConfiguration.DefaultName, whatever the device.
            string name = SolenoidConfiguration.DefaultName;

            // Check if this device already has settings saved
            var known = DeviceSettingsManager.Instance.IsDeviceSettingsKnown(name, DeviceConfiguration.DeviceTypeID);

            // Store the current device configuration
            if (!known)
            {
                // When no settings are stored under that name for this device type, the current
                // settings are cloned under it with the "Default" tag, so later lookups find them.
                DeviceSettingsManager.Instance.CloneSettings(solenoidSettings, name, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return name;
        }

        /// <summary>
        /// Checks the device settings and if not known then requests user input
        /// </summary>
        /// <param name="reset">Forces a reset on the checking process</param>
        /// <returns>Action to check the settings and prompt the user if required</returns>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            // Stays null when the settings are already known or the configuration can be applied
            // at once; a non-null result is meant to be run later with the loaded window as
            // parent.
            Action<Window> action = null;
            // check the settings are known, or forcing a check - passing in null for parent window as this isn't known yet,
            // deferring the choice of actuator until the window is loaded
            if (!_solenoidModel.IsSettingsKnown && (SettingsFactory != null) && (_solenoidModel != null))
            {
                var name = InitDeviceConfig();
                // A null result from AutoSelectActuator means no user choice is needed, so the
                // configuration is applied straight away.
                var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, name, DeviceTitle, DeviceReference.Device.Fullname);
                // If the device can be initialised automatically then just keep the current configuration and save it
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else // otherwise, builds the action that the caller needs to execute in the window loaded context  
                {
                    // The closure captures the selection view model, and the configuration is
                    // applied only if the user changes it in the dialog.
                    action =  new Action<Window>(parent => 
                    {
                        var configurationChanged = SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent);

                        // If a new configuration has been selected then we need to update the current configuration
                        if (configurationChanged)
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    });
                }
            }

            return action;
        }

        /// <summary>
        /// Checks the device settings and if not known then requests user input
        /// </summary>
        /// <param name="reset">Forces a reset on the checking process</param>
        public void CheckDeviceSettings(bool reset)
        {
            // check the settings are known, or forcing a check
            if (!_solenoidModel.IsSettingsKnown && (SettingsFactory != null) && (_solenoidModel != null))
            {
                // Blocking counterpart of CheckAndDeferDeviceSettings: the selection dialog runs
                // at once instead of being deferred to window load.
                var name = InitDeviceConfig();

                // The configuration is applied only when SelectActuator returns true.
                if (SettingsFactory.SelectActuator(DeviceConfiguration, name, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Handles ShowSettings from the ListDevices view. This shows the setting window.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            // persist is read only when ShowSettings has returned true, and short-circuit
            // evaluation guarantees that call ran, so the out value is always assigned before use.
            if ((SettingsFactory != null) && (_solenoidModel != null) && SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
            {
                ImplementSettings(persist);
            }
        }


        /// <summary>
        /// Starts empty so bindings show nothing before the first RefreshDisplay.
        /// </summary>
        private string _connectionStr = "";
        public string ConnectionStr
        {
            get { return _connectionStr; }
            set
            {
                _connectionStr = value;
                RaisePropertyChanged(() => ConnectionStr);
            }
        }

        #endregion

        #region IDeviceViewModel

        // Explicit implementations for functions inherited from IDeviceViewModel
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            // Interface subscribers are attached to the base-class event, so they receive whatever
            // the base raises, including the SetSettingsUpdated call in ApplySettings.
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
        /// These interface members read and write the base-class values directly and add no logic
        /// of their own.
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }
        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }
        bool IDeviceViewModel.IsSimulation { get { return base.IsSimulation; } }
        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }
        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return base.DeviceReference; } }
        void IDeviceViewModel.PopulateHidInputs() { base.PopulateHidInputs(); }
        void IDeviceViewModel.RemoveHidInputs() { base.RemoveHidInputs(); }

        #endregion
    }
}
