using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.KCube.LaserDiodeCLI;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.Model;
using Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.KCube.LaserDiodeUI.ViewModels
{
    /// <summary>
    /// View Model assistant for the KCube.LaserDiodeDisplay which contains the status
    /// information.
    /// </summary>

    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel 
    { 

        #region Fields 

        /// <summary>
        /// Holds a model for the KCube.LaserDiode - a view model's model is the thing it reflects out
        /// </summary>
        private KCubeLaserDiodeModel _laserDiodeModel;

        /// <summary>
        /// The status view holder - this holds the status flags
        /// </summary>
        private readonly LaserDiodeStatusViewModel _status;

        private readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();

        private readonly PowerControlViewModel _powerControlViewModel = new PowerControlViewModel();

        private LaserDiodeConfiguration _deviceConfiguration;

        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private ICommand _getSetLaserSetPointCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getToggleLaserOnOffCommand;
        private bool _isReady;
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;
        private readonly DeviceLockingViewModel _deviceLocking;

        #endregion

        #region Constructors/finalise 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="laserDiodeModel"></param>
        /// <param name="displayType"></param>
        public DisplayViewModel(KCubeLaserDiodeModel laserDiodeModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsLaserDiodeSettingsFactory(), laserDiodeModel, displayType, laserDiodeModel.DeviceID)
        {
            _laserDiodeModel = laserDiodeModel;
            // Power controls stay disconnected until Initialize finds the device connected or a
            // status update reports a connection.
            _powerControlViewModel.Connected = false;

            _status = new LaserDiodeStatusViewModel(_laserDiodeModel, ConnectionState);

            DisplayType = displayType;

            // create settings bar
            MoreBarView = new MoreBarViewModel();

            // create the device locking more bar item using a common base class
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _laserDiodeModel.LaserDiode);

            // add items to the more bar view model
            MoreBarView.Add(_deviceLocking);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Icon
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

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

        public ICommand ClickSetLaserSetPointCommand
        {
            get
            {
                return _getSetLaserSetPointCommand ?? (_getSetLaserSetPointCommand = new RelayCommand(SetLaserSetPoint,CanSetLaserSetPoint));
            }
        }

        public ICommand ClickJogBackCommand
        {
            get
            {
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
                return _getToggleLaserOnOffCommand ?? (_getToggleLaserOnOffCommand = new RelayCommand(ToggleLaserOnOff));
            }
        }

        /// <summary>
        /// The factory holder used to get the settings dialog
        /// </summary>
        public ISettingsFactory SettingsFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the device info factory used to display device information/about box
        /// </summary>
        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Get the device locking more item view model
        /// </summary>
        public MoreBarViewModel MoreBarView { get; private set; }

        /// <summary>
        /// Get the jog parameters
        /// </summary>
        public ExtJogParamsViewModel JogParameters
        {
            get
            {
                return _jogParamsViewModel;
            }
        }

        /// <summary>
        /// Get the jog reverse buttons pressed indicator
        /// </summary>
        public bool ReverseButtonPressed
        {
            get
            {
                return _jogReverseButtonPressed;
            }
            set
            {
                // The old value is kept so that re-setting the same value from the binding only
                // raises the change notice and never starts or stops a second jog.
                bool old = _jogReverseButtonPressed;
                _jogReverseButtonPressed = value;
                RaisePropertyChanged(() => ReverseButtonPressed);

                if (old != value)
                {
                    if (value)
                    {
                        // One jog step happens straight away on press, then continuous jogging
                        // starts in the same direction; release stops it.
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
        /// Get the jog forward buttons pressed indicator
        /// </summary>
        public bool ForwardButtonPressed
        {
            get
            {
                return _jogForwardButtonPressed;
            }
            set
            {
                bool old = _jogForwardButtonPressed;
                _jogForwardButtonPressed = value;
                RaisePropertyChanged(() => ForwardButtonPressed);

                if (old != value)
                {
                    if (value)
                    {
                        // Same press and release rule as the reverse button, in the forward
                        // direction.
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

        public PowerControlViewModel PowerController
        {
            get
            {
                return _powerControlViewModel;
            }
        }

        /// <summary>
        /// Gets the configuration device settings
        /// </summary>
        public LaserDiodeConfiguration DeviceConfiguration
        {
            get
            {
                return _deviceConfiguration;
            }
        }

        /// <summary>
        /// Get status of if the device is busy or ready
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _isReady;
            }
            set
            {
                _isReady = value;
                RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Gets the device settings title
        /// </summary>
        public string DeviceSettingsTitle
        {
            get
            {
                return _deviceConfiguration.DeviceSettingsGenericName;
            }
        }

        /// <summary>
        /// Gets the device status
        /// </summary>
        public LaserDiodeStatusViewModel DeviceStatus 
        { 
            get 
            {
                return _status;
            }
        }

        #endregion

        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserDiodeUI;component/Images/LaserDiode.png")));
            }

            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserDiodeUI;component/Images/LaserDiodeLarge.png")));
        }

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        /// <summary>
        /// The device's image
        /// </summary>
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        #region Methods

        /// <summary>
        /// Initialize method
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // State which setting format to use
            _laserDiodeModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            // get the device configuration
            LaserDiodeConfiguration config = _laserDiodeModel.GetLaserDiodeConfiguration(SerialNumber, startupSettingsMode);
            // Both the model settings and the configuration are needed later: the jog step sizes
            // and DeviceSettingsTitle read them without null checks.
            if (_laserDiodeModel.LaserDiodeDeviceSettings == null || config == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            // store the device configuration - this holds the serial no etc
            _deviceConfiguration = config;

            ConnectionText = _laserDiodeModel.IsConnected ? "Yes" : "No";
           
            // The jog parameters must be set up before the status handlers are hooked, because a
            // status update refreshes them.
            _jogParamsViewModel.Initialize(_laserDiodeModel, config,new ThorlabsLaserDiodeSettingsFactory());

            // Register for position and status updates from the device 
            InitializeBase(_deviceConfiguration);

            // These handlers are removed in Uninitialize with matching delegates, and they must be
            // removed before Disconnect sets the model to null.
            _laserDiodeModel.Device.StatusUpdate += new LaserDiodeStatusUpdateDelegate(StatusUpdate);
            _laserDiodeModel.Device.MaxCurrentUpdate += Device_MaxCurrentUpdate;
            _laserDiodeModel.JogUpdate += OnJogUpdate;

            // Update the Pre-configure display
            ConnectionState.SetState(_laserDiodeModel.GetConnectionState());

            RefreshDisplay();

            // The initial status is pushed once so the jog step size and power mode match the
            // device before any polled update comes in.
            UpdateStatusBitsDisplay(_laserDiodeModel.Status);

            // Request hardware info from the device if hardware exists
            if (_laserDiodeModel.IsConnected)
            {
                _laserDiodeModel.FetchDeviceInfo();
                // Polling starts only when the device is connected; the value passed is 250.
                _laserDiodeModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                _powerControlViewModel.Initialize(_laserDiodeModel);
            }

            // Restore device locking after initialization
            _deviceLocking.Refresh();
        }

        /// <summary>
        /// Update the UI to the new selected settings
        /// </summary>
        /// <param name="currentSettings"></param>
        /// <param name="settingsID"></param>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.LaserControlSettings:
                    JogParameters.RefreshDisplay();
                    break;

                case DeviceSettingsSectionIDs.LaserInputSourceSettings:
                    RefreshDisplay();
                    break;

                case DeviceSettingsSectionIDs.LaserPowerFactorSettings:
                    _powerControlViewModel.UpdateDisplay(true);
                    break;

                case DeviceSettingsSectionIDs.LaserDisplayModeSetting:
                case DeviceSettingsSectionIDs.LaserMMISettings:
                    _powerControlViewModel.UpdateDisplay(true);
                    RefreshDisplay();
                    break;

                case DeviceSettingsSectionIDs.LaserPolaritySettings:
                    PowerController.UpdateDisplay(true);
                    break;
                case DeviceSettingsSectionIDs.KCubeLockState:
                    _deviceLocking.Refresh();
                    break;
            }
        }

        void Device_MaxCurrentUpdate(object sender, MaxCurrentEventArgs e)
        {
            _powerControlViewModel.UpdateSettingsOptions(true);
        }

        /// <summary>
        /// Uninitialize the device
        /// </summary>
        public override void Uninitialize()
        {
            _laserDiodeModel.Device.StatusUpdate -= new LaserDiodeStatusUpdateDelegate(StatusUpdate);
            _laserDiodeModel.Device.MaxCurrentUpdate -= Device_MaxCurrentUpdate;
            _laserDiodeModel.JogUpdate -= OnJogUpdate;
            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Disconnect the model from the device
        /// </summary>
        private void Disconnect()
        {
            _laserDiodeModel.StopPolling();
            _laserDiodeModel.Disconnect(true);
            // After this the model is null. Later calls that use it without a null check, such as
            // DisableDevice or the jog methods, would throw.
            _laserDiodeModel = null;
        }

        /// <summary>
        /// Set device settings to the model
        /// </summary>
        /// <param name="settings"></param>
        protected void ApplySettings(DeviceSettings settings,bool persist)
        {
            _laserDiodeModel.SetSettings(settings, persist);
            RefreshDisplay();

            SetSettingsUpdated();

            //Update jog parameters
            ThorlabsLaserDiodeSettings thorlabsSettings = _laserDiodeModel.LaserDiodeDeviceSettings;

            _powerControlViewModel.UpdateSettingsOptions(true);
            // The jog step follows the control mode: constant power uses MWattStepSize, otherwise
            // MAmpStepSize. The same split is made in UpdateStatusBitsDisplay.
            if (_laserDiodeModel.Status.ConstP)
            {
                _laserDiodeModel.SetJogStepSize(thorlabsSettings.Control.MWattStepSize);
                _jogParamsViewModel.RefreshParameters(true, thorlabsSettings.Control.MWattStepSize);
            }
            else
            {
                _laserDiodeModel.SetJogStepSize(thorlabsSettings.Control.MAmpStepSize);
                _jogParamsViewModel.RefreshParameters(false, thorlabsSettings.Control.MAmpStepSize);
            }
        }

        /// <summary>
        /// attach device settings to the device
        /// 
        /// We need to have checked for devices settings correctness
        /// before invoking this method
        /// </summary>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            // The SerialNo parameter is not used; the configuration is built from
            // this.SerialNumber.
            return ThorlabsLaserDiodeSettings.GetSettings(new LaserDiodeConfiguration(this.SerialNumber));
        }

        #region SettingsFactory calls

        /// <summary>
        /// Sends the device information to the UI factory interface to display
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _laserDiodeModel != null && _laserDiodeModel.DeviceInfo != null)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserDiodeUI;component/Images/LaserDiodeLarge.png");
                image.EndInit();

                DeviceInfoViewModel.DeviceInfoData data = new DeviceInfoViewModel.DeviceInfoData { Image = image };

                ShowDeviceInfoFactory.ShowDeviceInfo(_laserDiodeModel.DeviceInfo, data);
            }
        }

        /// <summary>
        /// Makes sure the generic laser diode settings are known for this device type and returns their name
        /// </summary>
        /// <returns></returns>
        private string InitDeviceConfig()
        {
            ThorlabsLaserDiodeSettings laserSettings = ThorlabsLaserDiodeSettings.GetSettings(DeviceConfiguration);
            // The generic "LaserDiode" settings are cloned from the "Default" ones once per device
            // type, so the settings factory always has a named group to offer.
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown("LaserDiode", DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(laserSettings, "LaserDiode", SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return "LaserDiode";
        }

        
        /// <summary>
        /// call one of the methods on the SettingsFactory interface which deferes the assignment of
        /// device settings until later, for the case where we are assisting with detection of devices
        /// plugged in
        /// 
        /// This raises different user dialogs inside the library depending on whether this
        /// is the first time a device has been plugged in and what the application wants.
        /// </summary>
        /// <param name="reset">use "true" if the device is being reset into the requested state e.g. pressing the Disable button </param>
        /// <returns>A delegate method to call if a dialog is raised - for the case where we need to assit with detecting devices plugged in</returns>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            SelectDeviceSettingsViewModel vm;

            // check the settings are available: if there's a dialog it will appear as a dialog with Ok and Cancel. It is done in this way to avoid 
            // user input reading settings/implementing settings while not connected - the device settings are set in response to a connect event 
            Action<Window> retVal = null;
            // The model is dereferenced here before the null check below, so a null model throws
            // at this line.
            if (!_laserDiodeModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _laserDiodeModel != null)
                {
                    string genericActuatorName = InitDeviceConfig();

                    vm = SettingsFactory.AutoSelectActuator(DeviceConfiguration, genericActuatorName, DeviceTitle, DeviceReference.Device.Fullname);

                    // A null view model means a default was picked without user input, so the
                    // settings are applied at once. Otherwise a delegate is returned that shows
                    // the dialog later under the given parent window.
                    if (vm == null)
                    {
                       // implement the device settings
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        // resends the settings to the device
                        ImplementSettings(false);                    
                    }
                    else
                    {
                        retVal = (Window parent) =>
                        {
                            if (SettingsFactory.UserSelectActuator(vm, parent))
                            {
                                DeviceConfiguration.UpdateCurrentConfiguration();

                                // resends the settings to the device
                                ImplementSettings(false);
                            }
                        };
                    }

                }
            }
            // Null when settings are already known or no factory is set; callers must expect no
            // dialog.
            return retVal;
        }

        /// <summary>
        /// call one of the methods on the SettingsFactory interface which sets device configuration OR
        /// allows user to change the device settings
        /// 
        /// This raises dialogs inside the library if the user needs to select settings or provides a dialog
        /// if the current settings arnt known or the device reports it was sitting in a settings setup which was
        /// not known to the computer (firmware update in factory means some settings not available for 
        /// user to read)
        /// </summary>
        /// <param name="reset">use "true" if the device is being reset into the requested state e.g. pressing the Disable button </param>
        public void CheckDeviceSettings(bool reset)
        {
            // check the settings are available: if there's a dialog it will appear as a dialog with Ok and Cancel. It is done in this way to avoid 
            // user input reading settings/implementing settings while not connected - the device settings are set in response to a connect event 
            if (!_laserDiodeModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _laserDiodeModel != null)
                {
                    string genericActuatorName = InitDeviceConfig();

                    if (SettingsFactory.SelectActuator(DeviceConfiguration, genericActuatorName, DeviceTitle, DeviceReference.Device.Fullname))
                    {
                        // resend the settings to the device
                        DeviceConfiguration.UpdateCurrentConfiguration();

                        // resends the settings to the device
                        ImplementSettings(false);
                    }
                }
            }
        }

        /// <summary>
        /// Show the device settings dialog, and optionally resend the device settings to the device
        /// 
        /// This method will show the device settings dialog. If connected to the hardware, the device settings
        /// will automatically be resent to the device.
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _laserDiodeModel != null)
            {
                bool persist;
                // call one of the ISettingsFactory methods to show a dialog and let the user pick device settings to use
                if (SettingsFactory.ShowSettings(DeviceConfiguration, _laserDiodeModel, out persist))
                {
                    // resend the settings to the device
                    ImplementSettings(persist);
                }
            }
        }


        #endregion

        /// <summary>
        /// Update the visual status depending on serial no etc. CALLED FROM THE UI THREAD (uses dispatcher)
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            // The display keeps focus, so disable the mouse interactivity if not connected
            ResetVisibility = !ConnectionState.Connected;

            // Get Status and display
            ConnectionText = _laserDiodeModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;
            // The status text is fixed and does not follow IsReady.
            StatusText = "IsReady";
            _powerControlViewModel.Connected = ConnectionState.Connected;
        }

        private void OnJogUpdate(object sender, EventArgs e)
        {
            _powerControlViewModel.CurrentSetPower = _laserDiodeModel.GetLaserSetPoint();
        }

        /// <summary>
        /// Refreshes the Common Display
        /// </summary>
        protected override void RefreshDisplay()
        {
            _status.UpdateDisplay();
        }

        /// <summary>
        /// Updating the status bit display component
        /// </summary>
        /// <param name="status"></param>
        private void UpdateStatusBitsDisplay(LaserDiodeStatus status)
        {
            // Step size and mode are refreshed only when UpdateStatus reports a change; the
            // setting options and ready state are refreshed on every update.
            if (DeviceStatus.UpdateStatus(status))
            {
                ThorlabsLaserDiodeSettings thorlabsSettings = _laserDiodeModel.LaserDiodeDeviceSettings;
                if (status.ConstP)
                {
                    _laserDiodeModel.SetJogStepSize(thorlabsSettings.Control.MWattStepSize);
                    _jogParamsViewModel.RefreshParameters(true, thorlabsSettings.Control.MWattStepSize);
                }
                else
                {
                    _laserDiodeModel.SetJogStepSize(thorlabsSettings.Control.MAmpStepSize);
                    _jogParamsViewModel.RefreshParameters(false, thorlabsSettings.Control.MAmpStepSize);
                }

                _powerControlViewModel.UpdateMode(status);
            }

            _powerControlViewModel.UpdateSettingsOptions(false);
            
            // TargetEnabled follows IsReady, which also gates the set point command through
            // CanSetLaserSetPoint.
            IsReady = !IsBusy;
            PowerController.TargetEnabled = IsReady;
        }

        /// <summary>
        ///"Push" method used by the model to update the position display - this method uses the dispatcher 
        /// to make sure updates occur on the UI thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusUpdate(object sender, LaserDiodeStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
        }

        
        /// <summary>
        /// Refreshes configuration
        /// </summary>
        protected override void RefreshConfiguration()
        {
            // Settings are reattached only if the device is connected and its settings come up
            // within 5000 ms; otherwise nothing is changed.
            if (_laserDiodeModel.IsConnected && _laserDiodeModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _laserDiodeModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        private void IdentifyDevice()
        {
            _laserDiodeModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _laserDiodeModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            // Unlike Identify and Enable, this goes through Device with no null guard on the
            // model.
            _laserDiodeModel.Device.DisableDevice();
        }

        private void ImplementSettings(bool persist)
        {
            ThorlabsLaserDiodeSettings deviceSettings = ThorlabsLaserDiodeSettings.GetSettings(DeviceConfiguration);
            ApplySettings(deviceSettings, persist);
        }

        private void SetLaserSetPoint()
        {
            if (_powerControlViewModel != null)
            {
                _powerControlViewModel.SetLaserSetPoint();
                // The set point popup closes after the value is sent.
                _powerControlViewModel.IsOpen = false;
            }
        }

        private bool CanSetLaserSetPoint()
        {
            return IsReady;
        }

        private void JogBack()
        {
            _laserDiodeModel.JogBack();
        }

        private void JogForward()
        {
            _laserDiodeModel.JogForward();
        }

        private void ToggleLaserOnOff()
        {
            // Flipping LaserEnabled on the status view model is what switches the laser.
            DeviceStatus.LaserEnabled = !DeviceStatus.LaserEnabled;            
        }

        #endregion
    }
}
