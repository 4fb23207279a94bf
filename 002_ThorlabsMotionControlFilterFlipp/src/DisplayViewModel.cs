/*
 * Shows one filter flipper device in a WPF view, with bindable values (position, readiness,
 * transit time, connection text) and commands that forward to the FilterFlipperModel. Initialize
 * must run first: it loads the device configuration, subscribes to the device's settings, state
 * and status events, and starts polling when the device is connected; Uninitialize removes those
 * subscriptions and disconnects. State and status events run through UpdateStatusBitsDisplay,
 * which works out whether the device is ready and which of the two positions can be chosen.
 * Settings are edited and chosen through the injected ISettingsFactory, and applied settings go
 * back to the model before the display is refreshed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.FilterFlipperUI.Model;
using Thorlabs.MotionControl.FilterFlipperUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.FilterFlipperUI.ViewModels
{
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {
        #region Fields

        /// <summary>
        /// Set in the constructor and set to null by Disconnect. Members that run after
        /// Uninitialize therefore see a null model.
        /// </summary>
        private FilterFlipperModel _filterFlipperModel;
        /// <summary>
        /// Assigned in Initialize. DeviceConfiguration, RefreshDisplay and the settings methods
        /// read it, so they depend on Initialize having run.
        /// </summary>
        private FilterFlipperConfiguration _deviceConfiguration;

        #region UI Properties

        /// <summary>
        /// Derived in UpdateStatusBitsDisplay: true only when the device is not busy and its status
        /// reports enabled.
        /// </summary>
        private bool _isReady;
        private bool _canGo1;
        private bool _canGo2;
        private bool _isPos1;
        private bool _isPos2;
        /// <summary>
        /// 0 while the device is not ready; otherwise the position reported in the latest
        /// SimpleStatus.
        /// </summary>
        private int _currentPosition;
        /// <summary>
        /// Display text such as "500ms", built in RefreshDisplay from the configuration's transit
        /// time.
        /// </summary>
        private string _transitTime;

        #endregion

        #region Commands

        private ICommand _getSettingsCommand;
        private ICommand _getMoveToPositionCommand;
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;

        #endregion

        #endregion

        #region Properties

        #region Commands

        public ICommand ClickSettingsCommand
        {
            // Each command is created on first access and then reused, so every binding receives
            // the same instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickMoveToPositionCommand
        {
            // The command parameter is the target: 1 or 2 moves to that position and 0 toggles, as
            // handled in MoveToPosition.
            get { return _getMoveToPositionCommand ?? (_getMoveToPositionCommand = new RelayCommand<int>(MoveToPosition)); }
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
        #endregion

        /// <summary>
        /// Set by the host. While it is null, ShowSettings and both actuator selection methods do
        /// nothing.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// While this is null, ShowDeviceInfo does nothing.
        /// </summary>
        public DeviceManagerUI.ViewModels.FactoryInterfaces.IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #endregion

        /// <summary>
        /// Holds the decoded status bits. UpdateStatusBitsDisplay refreshes it and reads IsEnabled
        /// from it, and MoveToPosition reads IsInMotion from it.
        /// </summary>
        public MotorStatusViewModel DeviceStatus { get; } = new FilterFlipperStatusViewModel();

        /// <summary>
        /// Passes a new connection state, the flipper settings factory, the model, the display type
        /// and the flipper's device ID to the base view model.
        /// </summary>
        public DisplayViewModel(FilterFlipperModel filterFlipperModel, DisplayTypeEnum displayType) :
            base(new DeviceManagerUI.Models.ConnectionState(), new ThorlabsFilterFlipperSettingsFactory(), filterFlipperModel, displayType, filterFlipperModel.FilterFlipper.DeviceID)
        {
            _filterFlipperModel = filterFlipperModel;
        }

        /// <summary>
        /// Builds a new configuration for SerialNumber and returns its flipper settings section.
        /// RefreshConfiguration sends this result to the device.
        /// </summary>
        protected virtual DeviceSettings AttachToSettings(string serialNo)
        {
            var filterFlipperSettings = new FilterFlipperConfiguration(SerialNumber);
            return ThorlabsFilterFlipperSettings.GetSettings(filterFlipperSettings);
        }

        #region Device Image

        private string _connectionStr = "";

        /// <summary>
        /// Static caches shared by every instance: each image is created on its first request and
        /// then reused.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// Returns the large or the small picture, creating it on the first request for that size.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                if (_getImageSmall == null)
                    return _getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.FilterFlipperUI;component/Images/FilterFlipper.png"));
                else
                    return _getImageSmall;
            }
            else
            {
                if (_getImageLarge == null)
                    return _getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.FilterFlipperUI;component/Images/FilterFlipperLarge.png"));
                else
                    return _getImageLarge;
            }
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

        /// <summary>
        /// The settings wait and the null check come first because InitializeBase and
        /// RefreshDisplay need _deviceConfiguration. A missing configuration is logged as a warning
        /// and then throws, so the view model never runs on half-loaded state.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            

            _filterFlipperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            _deviceConfiguration = _filterFlipperModel.GetDeviceConfiguration(SerialNumber, startupSettingsMode);

            if (_filterFlipperModel.FilterFlipperDeviceSettings == null || _deviceConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            // Provisional text only: UpdateStatusDisplay, reached through StateUpdate below,
            // overwrites it.
            ConnectionText = _filterFlipperModel.IsConnected ? "Yes" : "No";

            

            // Runs before the event subscriptions, so the handlers can fire only after the base
            // has the configuration.
            InitializeBase(_deviceConfiguration);

            _filterFlipperModel.FilterFlipper.MotorSettingsUpdate += OnSettingsUpdate;
            _filterFlipperModel.FilterFlipper.MotorStateUpdate += MotorStateUpdate;
            _filterFlipperModel.FilterFlipper.StatusChanged += StatusChanged;

            // Seeds the connection state, display, busy state and status bits once, because the
            // handlers only report later changes.
            ConnectionState.SetState(_filterFlipperModel.GetConnectionState());
            RefreshDisplay();
            StateUpdate();
            UpdateStatusBitsDisplay(_filterFlipperModel.Status);

            // Device info and polling start only for a connected device. Polling is what drives
            // the state and status events subscribed above.
            if (_filterFlipperModel.IsConnected)
            {
                _filterFlipperModel.FetchDeviceInfo();
                _filterFlipperModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }
        }

        /// <summary>
        /// Unsubscribes first so that no device event reaches this object during teardown.
        /// Disconnect then sets the model reference to null.
        /// </summary>
        public override void Uninitialize()
        {
            _filterFlipperModel.FilterFlipper.MotorSettingsUpdate -= OnSettingsUpdate;
            _filterFlipperModel.FilterFlipper.MotorStateUpdate -= MotorStateUpdate;
            _filterFlipperModel.FilterFlipper.StatusChanged -= StatusChanged;

            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Only a change to the flipper settings section refreshes the display; changes to other
        /// sections are ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            if (settingsID == DeviceSettingsSectionIDs.FilterFlipperSettings)
            {
                RefreshDisplay();
            }
        }

        private void Disconnect()
        {
            _filterFlipperModel.Disconnect(true);
            _filterFlipperModel = null;
        }

        /// <summary>
        /// Builds a new large image on each call and passes it, together with the model's device
        /// info, to the factory. Nothing is shown until device info has been fetched, which
        /// Initialize does only for a connected device.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _filterFlipperModel != null && _filterFlipperModel.DeviceInfo != null)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.FilterFlipperUI;component/Images/FilterFlipperLarge.png");
                bitmap.EndInit();
                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData() { Image = bitmap };

                ShowDeviceInfoFactory.ShowDeviceInfo(_filterFlipperModel.DeviceInfo, deviceInfoData);
            }
        }

        /// <summary>
        /// State values of 32 and above are ignored. Other values refresh the busy flag, the status
        /// text and the status bits.
        /// </summary>
        private void MotorStateUpdate(object sender, StateChangedEventArgs e)
        {
            if (e.State < 32)
            {
                StateUpdate();
                UpdateStatusBitsDisplay(_filterFlipperModel.Status);
            }
        }

        private void StatusChanged(object sender, StatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
        }

        /// <summary>
        /// Sends settings rebuilt from the configuration without persisting them. It does this only
        /// when the device is connected and its settings initialize within the timeout.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_filterFlipperModel.IsConnected && _filterFlipperModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _filterFlipperModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        /// <summary>
        /// Connection states not listed in the switch leave ConnectionStr as it was. The transit
        /// time comes from the flipper section of the current configuration, so a transit time of
        /// 500 becomes "500ms"; when no section is found, the previous text stays.
        /// </summary>
        protected override void RefreshDisplay()
        {
            switch (ConnectionState.CurrentState)
            {
                case ThorlabsConnectionManager.ConnectionStates.Uninitialized:
                    ConnectionStr = "";
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Disconnected:
                case ThorlabsConnectionManager.ConnectionStates.Unavailable:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;
                case ThorlabsConnectionManager.ConnectionStates.Connected:
                    ConnectionStr = ConnectionState.ConnectionText;
                    break;
            }

            var filterFlipperSettings = ThorlabsFilterFlipperSettings.GetSettings(DeviceConfiguration);
            if (filterFlipperSettings != null)
            {
                TransitTime = $"{filterFlipperSettings.FilterFlipper.TransitTime}ms";
            }
        }

        /// <summary>
        /// IsBusy must be set before the status bits are processed, because UpdateStatusBitsDisplay
        /// reads it to compute IsReady.
        /// </summary>
        private void StateUpdate()
        {
            if (_filterFlipperModel != null)
            {
                IsBusy = _filterFlipperModel.IsDeviceBusy;
                UpdateStatusDisplay();
            }
        }

        /// <summary>
        /// Example: not busy, enabled and a device position of 1 give IsReady true, CurrentPosition
        /// 1, IsAtPosition1 true, CanMoveToPosition1 false and CanMoveToPosition2 true. If the
        /// device is busy or disabled, CurrentPosition becomes 0, so both IsAtPosition flags and
        /// both CanMove flags are false. A status that is not a SimpleStatus updates only the
        /// status bits and IsReady.
        /// </summary>
        private void UpdateStatusBitsDisplay(StatusBase status)
        {
            if ((this.DeviceStatus != null) && (status != null))
            {
                // Update the Status Bits
                this.DeviceStatus.UpdateStatus(status);

                // The Motor is Ready for any Action if !IsBusy and the Motor Control is Enabled
                this.IsReady = !(this.IsBusy || !this.DeviceStatus.IsEnabled);

                GenericMotorCLI.SimpleMotor.SimpleStatus simpleStatus = status as GenericMotorCLI.SimpleMotor.SimpleStatus;
                if (simpleStatus != null)
                {
                    this.CurrentPosition = this.IsReady ? simpleStatus.PositionInfo.DevicePosition : 0;
                    this.IsAtPosition1 = this.CurrentPosition == 1;
                    this.IsAtPosition2 = this.CurrentPosition == 2;

                    this.CanMoveToPosition1 = this.IsReady && !this.IsAtPosition1;
                    this.CanMoveToPosition2 = this.IsReady && !this.IsAtPosition2;
                }
            }
        }

        /// <summary>
        /// Shows "Unplugged" whenever the USB link is not connected, whatever the logical
        /// connection state says.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;
            ConnectionText = _filterFlipperModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;
            StatusText = _filterFlipperModel.State.ToString();
        }

        private void IdentifyDevice()
        {
            _filterFlipperModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _filterFlipperModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            _filterFlipperModel.DisableDevice();
        }

        /// <summary>
        /// Position 0 toggles based on the model's live Position: 1 goes to 2, and any other value
        /// goes to 1. For a request of 1 or 2 the check uses CurrentPosition, which is 0 when the
        /// device is not ready, so the move is still sent in that case. Any other value is ignored,
        /// and so is every request while the status shows motion.
        /// </summary>
        private void MoveToPosition(int position)
        {
            var devicePosition = _filterFlipperModel.Position;

            if (DeviceStatus.IsInMotion)
            {
                return; // No moves while in motion - this is not allowed
            }

            switch (position)
            {
                case 0:
                    _filterFlipperModel.SetPosition(devicePosition == 1 ? 2 : 1);
                    break;
                case 1:
                case 2:
                    if (CurrentPosition != position)
                    {
                        _filterFlipperModel.SetPosition(position);
                    }

                    break;
            }
        }

        public FilterFlipperConfiguration DeviceConfiguration => _deviceConfiguration;

        public int CurrentPosition
        {
            get
            {
                return _currentPosition;
            }
            set
            {
                _currentPosition = value;
                RaisePropertyChanged(() => CurrentPosition);
            }
        }

        /// <summary>
        /// Reading this before Initialize has set the configuration throws a
        /// NullReferenceException.
        /// </summary>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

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

        public bool CanMoveToPosition1
        {
            get
            {
                return _canGo1;
            }
            set
            {
                _canGo1 = value;
                RaisePropertyChanged(() => CanMoveToPosition1);
            }
        }

        public bool CanMoveToPosition2
        {
            get
            {
                return _canGo2;
            }
            set
            {
                _canGo2 = value;
                RaisePropertyChanged(() => CanMoveToPosition2);
            }
        }

        public bool IsAtPosition1
        {
            get
            {
                return _isPos1;
            }
            set
            {
                _isPos1 = value;
                RaisePropertyChanged(() => IsAtPosition1);
            }
        }

        public bool IsAtPosition2
        {
            get
            {
                return _isPos2;
            }
            set
            {
                _isPos2 = value;
                RaisePropertyChanged(() => IsAtPosition2);
            }
        }

        public string TransitTime
        {
            get
            {
                return _transitTime;
            }
            set
            {
                _transitTime = value;
                RaisePropertyChanged(() => TransitTime);
            }
        }

        /// <summary>
        /// Sends the flipper section of the current configuration to the device; the persist flag
        /// is passed through to the model.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            ApplySettings(ThorlabsFilterFlipperSettings.GetSettings(DeviceConfiguration), persist);
        }

        /// <summary>
        /// The display refresh and SetSettingsUpdated run after the model has received the
        /// settings, so listeners see the applied values.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _filterFlipperModel.SetSettings(settings, persist);

            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Makes sure settings stored under FilterFlipperConfiguration.DefaultName exist for this
        /// device type, cloning the current flipper section under that name when they are unknown.
        /// It returns that name for the actuator selection dialogs.
        /// </summary>
        private string InitDeviceConfig()
        {
            var filterFlipperSettings = ThorlabsFilterFlipperSettings.GetSettings(DeviceConfiguration);

            var actuatorSettingName = FilterFlipperConfiguration.DefaultName;
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(actuatorSettingName, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(filterFlipperSettings, actuatorSettingName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return actuatorSettingName;
        }

        /// <summary>
        /// Use this when the user's choice can be postponed. It returns null if the settings are
        /// already known or no factory is set, and also when the factory picks settings
        /// automatically, in which case they are applied at once. Otherwise it returns an action
        /// that the caller later runs with a parent window to ask the user; settings are applied
        /// only if the user confirms.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> action = null;
            if (!_filterFlipperModel.IsSettingsKnown && SettingsFactory != null && _filterFlipperModel != null)
            {
                var actuatorSettingName = InitDeviceConfig();
                var viewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, actuatorSettingName, DeviceTitle, this.DeviceReference.Device.Fullname);
                if (viewModel == null)
                {
                    _deviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    action = (parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(viewModel, parent))
                        {
                            _deviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }
            return action;
        }

        /// <summary>
        /// Blocking form of CheckAndDeferDeviceSettings: the factory asks the user at once, and
        /// settings are applied only when it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (!_filterFlipperModel.IsSettingsKnown && SettingsFactory != null && _filterFlipperModel != null)
            {
                var actuatorSettingName = InitDeviceConfig();
                if (SettingsFactory.SelectActuator(DeviceConfiguration, actuatorSettingName, DeviceTitle, this.DeviceReference.Device.Fullname))
                {
                    _deviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The settings dialog decides both whether anything is applied and whether the change is
        /// persisted.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            if (SettingsFactory != null && _filterFlipperModel != null && SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
            {
                ImplementSettings(persist);
            }
        }

        #region ConnectionStr Property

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

        /// <summary>
        /// These explicit interface members forward to the inherited events and properties, so
        /// callers using the interface and callers using the class share the same subscribers and
        /// values.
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

        DeviceInfo IDeviceViewModel.DeviceInfo => DeviceInfo;

        string IDeviceViewModel.DeviceTitle => DeviceTitle;

        bool IDeviceViewModel.IsSimulation => IsSimulation;

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return DisplayType; }
            set { DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => this.DeviceReference;

        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }
    }
}
