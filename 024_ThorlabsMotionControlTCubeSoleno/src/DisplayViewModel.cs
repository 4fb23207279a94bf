using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.TCube.SolenoidUI.Model;
using Thorlabs.MotionControl.TCube.SolenoidCLI;
using Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels.FactoryInterfaces;


namespace Thorlabs.MotionControl.TCube.SolenoidUI.ViewModels
{
    /// <summary>
    /// View model for the T-Cube Solenoid
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Section ID that UpdateUI treats as the cycle-parameter settings; any other section ID
        /// reaching UpdateUI leaves the display unchanged.
        /// </summary>
        private const DeviceSettingsSectionIDs DeviceConfigSectionID = DeviceSettingsSectionIDs.SolenoidCycleSettings;

        //private backing fields
        private TCubeSolenoidModel _solenoidModel;
        private string _connectionStr = "";
        private SolenoidConfiguration _deviceConfiguration;
        private bool _isReady;



        private ICommand _getSettingsCommand;
        private ICommand _getIdentifyCommand;
        private ICommand _getStartActionCommand;
        private ICommand _getStopActionCommand;
        private ICommand _getOpenActionCommand;
        private ICommand _getCloseActionCommand;
        private ICommand _getToggleModeCommand;
        private string _openDuration;
        private string _closedDuration;
        private int _cycleCount;

        /// <summary>
        /// Gets the click settings command.
        /// </summary>
        /// <value>The click settings command.</value>
        public ICommand ClickSettingsCommand
        {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(
                () => ShowSettings()
                )); }
        }

        /// <summary>
        /// Gets the click identify command.
        /// </summary>
        /// <value>The click identify command.</value>
        public ICommand ClickIdentifyCommand
        {
            get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(
                () => IdentifyDevice()
                )); }
        }

        /// <summary>
        /// Gets the click start action command.
        /// </summary>
        /// <value>The click start action command.</value>
        public ICommand ClickStartActionCommand
        {
            get
            {
                return _getStartActionCommand ?? (_getStartActionCommand = new RelayCommand(
                    () => StartAction()
                    ));
            }
        }

        /// <summary>
        /// Gets the click stop action command.
        /// </summary>
        /// <value>The click stop action command.</value>
        public ICommand ClickStopActionCommand
        {
            get
            {
                return _getStopActionCommand ?? (_getStopActionCommand = new RelayCommand(
                    () => StopAction()
                    ));
            }
        }

        /// <summary>
        /// Gets the click open action command.
        /// </summary>
        /// <value>The click open action command.</value>
        public ICommand ClickOpenActionCommand
        {
            get
            {
                return _getOpenActionCommand ?? (_getOpenActionCommand = new RelayCommand(
                    () => OpenAction()
                    ));
            }
        }

        /// <summary>
        /// Gets the click close action command.
        /// </summary>
        /// <value>The click close action command.</value>
        public ICommand ClickCloseActionCommand
        {
            get
            {
                return _getCloseActionCommand ?? (_getCloseActionCommand = new RelayCommand(
                    () => CloseAction()
                    ));
            }
        }

        /// <summary>
        /// Gets the click toggle mode command.
        /// </summary>
        /// <value>The click toggle mode command.</value>
        public ICommand ClickToggleModeCommand
        {
            get
            {
                return _getToggleModeCommand ?? (_getToggleModeCommand = new RelayCommand<int>(
                    (p) => ToggleMode(p)
                    ));
            }
        }
        /// <summary>
        /// Gets or sets the settings factory.
        /// </summary>
        /// <value>The settings factory.</value>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Gets or sets the device information factory.
        /// </summary>
        /// <value>The device information factory.</value>
        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="solenoidModel">solenoid Model.</param>
        /// <param name="displayType">Type of the display.</param>
        public DisplayViewModel(TCubeSolenoidModel solenoidModel, DisplayTypeEnum displayType) : base(new DeviceManagerUI.Models.ConnectionState(), new ThorlabsTCubeSolenoidSettingsFactory(), solenoidModel, displayType, solenoidModel.Device.DeviceID)
        {
            _solenoidModel = solenoidModel;
            DeviceStatus = new SolenoidStatusViewModel(_solenoidModel, ConnectionState);
        }

        /// <summary>
        /// Attaches to settings.
        /// </summary>
        /// <param name="SerialNo">The serial no.</param>
        /// <returns></returns>
        protected virtual DeviceSettings AttachToSettings(string SerialNo)
        {
            return ThorlabsTCubeSolenoidSettings.GetSettings(_solenoidModel.GetSolenoidConfiguration(SerialNumber, DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings));
        }

        #region Image

        /// <summary>
        /// Shared by all instances and loaded on first request, so each image is decoded once per
        /// process.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <param name="large">if set to <c>true</c> [large].</param>
        /// <returns></returns>
        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                return _getImageLarge ?? (_getImageLarge =
                    new BitmapImage(
                        new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.SolenoidUI;component/Images/TCubeSolenoidLarge.png"))
                    );
            }
            else
            {
                return _getImageSmall ?? (_getImageSmall =
                    new BitmapImage(
                        new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.SolenoidUI;component/Images/TCubeSolenoid.png"))
                    );
            }
        }

        /// <summary>
        /// Get the small device image.
        /// </summary>
        /// <value>The small device image.</value>
        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        /// <summary>
        /// Get the large device image.
        /// </summary>
        /// <value>The device image.</value>
        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        #endregion

        /// <summary>
        /// Initializes the specified device.
        /// </summary>
        /// <param name="startupSettingsMode">The startup settings mode.</param>
        /// <exception cref="NullReferenceException">Current Device Settings Null</exception>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Gives the model up to 5000 ms to load settings; the result is ignored here because
            // the null checks below decide whether to proceed.
            _solenoidModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            _deviceConfiguration = _solenoidModel.GetSolenoidConfiguration(SerialNumber, startupSettingsMode);
            // Both the device settings and the configuration are required by InitializeBase and
            // RefreshDisplay, so initialization stops with an exception rather than showing
            // partial data.
            if ((_solenoidModel.SolenoidDeviceSettings == null) || (_deviceConfiguration == null))
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            ConnectionText = _solenoidModel.IsConnected ? "Yes" : "No";

            InitializeBase(_deviceConfiguration);

            // Subscribed only after validation succeeds, so a failed Initialize leaves no handler
            // attached.
            _solenoidModel.Device.StatusUpdate += StatusUpdate;

            ConnectionState.SetState(_solenoidModel.GetConnectionState());

            RefreshDisplay();
            StateUpdate();
            UpdateStatusBitsDisplay(_solenoidModel.Status);

            // Device info and 250 ms status polling only start for a connected unit; a
            // disconnected one shows the cached state only.
            if (_solenoidModel.IsConnected)
            {
                _solenoidModel.FetchDeviceInfo();
                _solenoidModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }
        }

        /// <summary>
        /// Uninitializes this instance.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

            // Unhooked before Disconnect so no status event reaches this view model after the
            // model reference is cleared.
            _solenoidModel.Device.StatusUpdate -= StatusUpdate;

            //Disconnect must be called last to avoid the serialNo being removed too early, as this is used for the de-initialise method in the model.
            Disconnect();
        }

        #region Action Commands

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        private void Disconnect()
        {
            _solenoidModel.Disconnect(true);
            // Clearing the reference makes the null checks in the command handlers turn later
            // clicks into no-ops.
            _solenoidModel = null;
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if ((ShowDeviceInfoFactory != null) && (_solenoidModel != null) && (_solenoidModel.DeviceInfo != null))
            {
                // A fresh image is built for each dialog rather than reusing the cached static
                // one.
                var _deviceImage = new BitmapImage();

                _deviceImage.BeginInit();
                _deviceImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.SolenoidUI;component/Images/TCubeSolenoidLarge.png");
                _deviceImage.EndInit();

                var imageData = new DeviceInfoViewModel.DeviceInfoData() { Image = _deviceImage };

                ShowDeviceInfoFactory.ShowDeviceInfo(_solenoidModel.DeviceInfo, imageData);
            }
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Updates the device UI.
        /// </summary>
        /// <param name="currentSettings">The current settings.</param>
        /// <param name="settingsID">The settings identifier.</param>
        protected override void UpdateUI(DeviceSettings currentSettings,
            DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceConfigSectionID:
                    RefreshDisplay();
                    break;
            }
        }

        /// <summary>
        /// Status Updates the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SolenoidStatusEventArgs"/> instance containing the event data.</param>
        private void StatusUpdate(object sender, SolenoidStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
        }

        /// <summary>
        /// Refreshes the configuration.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            // Apply the device settings if connected and the settings were not initialized in time
            if (_solenoidModel.IsConnected &&
                !_solenoidModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _solenoidModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }


        protected override void RefreshDisplay()
        {
            switch (ConnectionState.CurrentState)
            {
                case ThorlabsConnectionManager.ConnectionStates.Disconnected:
                    ConnectionStr = "";
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Connecting:
                case ThorlabsConnectionManager.ConnectionStates.PreConnecting:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Connected:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;

            }

            // With no cycle parameters yet, the previous durations and count stay on screen.
            // Example: OpenTime 500 shows as "500ms".
            var settings = _solenoidModel.CycleParams;
            if(settings != null)
            {
                OpenDuration = String.Format("{0}ms", settings.OpenTime);
                ClosedDuration = String.Format("{0}ms", settings.ClosedTime);
                CycleCount = settings.NumberOfCycles;
            }
        }

        /// <summary>
        /// States the update.
        /// </summary>
        private void StateUpdate()
        {
            if (_solenoidModel != null)
            {
                IsBusy = _solenoidModel.IsDeviceBusy;
                // Ready means not busy and the status reports enabled; the same rule is reapplied
                // on each status update.
                IsReady = !IsBusy && DeviceStatus.IsEnabled;

                UpdateStatusDisplay();
            }
        }

        private void UpdateStatusBitsDisplay(SolenoidStatus status)
        {
            if ((DeviceStatus != null) && (status != null))
            {
                DeviceStatus.UpdateStatus(status);
                IsReady = !IsBusy && DeviceStatus.IsEnabled;
            }
        }

        #endregion

        #region Device Commands

        /// <summary>
        /// Updates the status display.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;

            // A USB state other than Connected shows "Unplugged" even when the connection state
            // object reports connected.
            ConnectionText = _solenoidModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;

            StatusText = "";

        }

        /// <summary>
        /// Identifies the device with the Blink command.
        /// </summary>
        private void IdentifyDevice()
        {
            _solenoidModel?.IdentifyDevice();
        }

        /// <summary>
        /// Toggles the mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private void ToggleMode(int mode)
        {
            // Mode index comes from the view's command parameter: 0 manual, 1 single, 2 automatic,
            // 3 triggered; any other value is ignored.
            switch (mode)
            {
                case 0: DeviceStatus.IsManualOperation = true;
                    break;
                case 1:
                    DeviceStatus.IsSingleOperation = true;
                    break;
                case 2:
                    DeviceStatus.IsAutoOperation = true;
                    break;
                case 3:
                    DeviceStatus.IsTriggerOperation = true;
                    break;
                default: return;
            }
        }



        /// <summary>
        /// Starts the action.
        /// </summary>
        private void StartAction()
        {
            // Start and Stop only act outside manual mode, while Open and Close only act in manual
            // mode; both pairs drive the same Active and Inactive states.
            if (_solenoidModel != null && !DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Active);
            }
        }

        /// <summary>
        /// Stops the action.
        /// </summary>
        private void StopAction()
        {
            if (_solenoidModel != null && !DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Inactive);
            }
        }

        /// <summary>
        /// Opens the action.
        /// </summary>
        private void OpenAction()
        {
            // In manual mode, Active opens the valve directly instead of starting a cycle
            // sequence.
            if (_solenoidModel != null && DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Active);
            }
        }

        /// <summary>
        /// Closes the action.
        /// </summary>
        private void CloseAction()
        {
            if (_solenoidModel != null && DeviceStatus.IsManualOperation)
            {
                _solenoidModel.SetOperatingState(SolenoidStatus.OperatingStates.Inactive);
            }
        }


        /// <summary>
        /// Gets the device status control ViewModel.
        /// </summary>
        /// <value>The device status.</value>
        public SolenoidStatusViewModel DeviceStatus { get; }

        /// <summary>
        /// Gets the device settings.
        /// </summary>
        /// <value>The device settings.</value>
        public SolenoidConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// Gets the device settings title.
        /// </summary>
        /// <value>The device settings title.</value>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is device idle.
        /// </summary>
        /// <value><c>true</c> if this instance is device idle; otherwise, <c>false</c>.</value>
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
        /// Read from UI and apply all settings
        /// </summary>
        /// <param name="persist">
        /// When true, also save settings to persistent
        /// memory after updating the device
        /// </param>
        private void ImplementSettings(bool persist)
        {
            // Rebuilds device settings from the configuration the UI edits, then applies them and
            // optionally saves them on the unit.
            ApplySettings(ThorlabsTCubeSolenoidSettings.GetSettings(DeviceConfiguration), persist);
        }

        /// <summary>
        /// Apply all settings to the device
        /// </summary>
        /// <param name="settings">
        /// Device Settings to apply
        /// </param>
        /// <param name="persist">
        /// When true, also save settings to persistent
        /// memory after updating the device
        /// </param>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // The display refresh follows the write, so the shown durations reflect the model
            // after the new settings.
            _solenoidModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Gets or sets the open duration.
        /// </summary>
        /// <value>The open duration.</value>
        public string OpenDuration
        {
            get { return _openDuration; }
            set
            {
                _openDuration = value;
                RaisePropertyChanged(() => OpenDuration);
            }
        }

        /// <summary>
        /// Gets or sets the closed duration.
        /// </summary>
        /// <value>The closed duration.</value>
        public string ClosedDuration
        {
            get { return _closedDuration; }
            set
            {
                _closedDuration = value;
                RaisePropertyChanged(() => ClosedDuration);
            }
        }

        /// <summary>
        /// Gets or sets the cycle count.
        /// </summary>
        /// <value>The cycle count.</value>
        public int CycleCount
        {
            get { return _cycleCount; }
            set
            {
                _cycleCount = value;
                RaisePropertyChanged(() => CycleCount);
            }
        }

        #endregion

        #region Settings methods


        /// <summary>
        /// Initializes the device configuration.
        /// </summary>
        /// <returns></returns>
        private String InitDeviceConfig()
        {
            var tempSettings = ThorlabsTCubeSolenoidSettings.GetSettings(DeviceConfiguration);

            // clone the default device actuator
            var actuatorName = SolenoidConfiguration.DefaultName;
            // The default-name entry is cloned from the current configuration only once per device
            // type; later calls reuse the stored entry.
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(actuatorName, DeviceConfiguration.DeviceTypeID))
                DeviceSettingsManager.Instance.CloneSettings(tempSettings, actuatorName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");

            return actuatorName;
        }


        /// <summary>
        /// Checks the and defer device settings.
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        /// <returns></returns>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> m_asyncAction = null;

            // _solenoidModel is dereferenced before its null check, so this method must not run
            // after Uninitialize has cleared the model.
            if ((_solenoidModel.IsSettingsKnown == false) && (SettingsFactory != null) && (_solenoidModel != null))
            {

                String actuatorName = InitDeviceConfig();

                //we use the configuration
                var vm = SettingsFactory.AutoSelectActuator(DeviceConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname);

                // A null view model means the factory picked the actuator itself, so the
                // configuration is applied at once without persisting.
                if (vm == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // When the user must choose an actuator, the dialog is returned as a deferred
                    // action so the caller can run it once a parent window exists; null is
                    // returned when nothing is pending or settings were applied directly.
                    m_asyncAction = ((Window parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(vm, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }

                    });

                }
            }

            return m_asyncAction;
        }

        /// <summary>
        /// Checks the device settings.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            // Same ordering as CheckAndDeferDeviceSettings: IsSettingsKnown is read before the
            // null test, so the model must still be attached.
            if ((_solenoidModel.IsSettingsKnown == false) && (SettingsFactory != null) && (_solenoidModel != null))
            {
                String actuatorName = InitDeviceConfig();

                //we use the configuration                
                if (SettingsFactory.SelectActuator(DeviceConfiguration, actuatorName, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        public void ShowSettings()
        {
            if ((SettingsFactory != null) && (_solenoidModel != null))
            {
                bool persist;
                if (SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionStr
        {
            get { return _connectionStr; }
            set
            {
                _connectionStr = value;
                RaisePropertyChanged(() => ConnectionStr);
            }
        }
    }
}
