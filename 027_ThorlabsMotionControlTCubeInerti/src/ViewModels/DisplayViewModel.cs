/*
 * A WPF view model drives a four-channel inertial motor T-Cube panel. It keeps one
 * ChannelViewModel per motor channel and exposes buttons that act on whichever visible channel is
 * selected. Initialize must run first: it loads the device configuration, initializes every
 * channel, subscribes to device status events and starts polling when connected. Uninitialize
 * undoes this and drops the model. Status events travel through StatusUpdate and UpdateStatus to
 * the matching channel and the CanMove/CanStop flags. Settings chosen through the settings dialogs
 * go through ImplementSettings and ApplySettings to the device, then UpdateDisplay rebuilds the
 * visible channel list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Joystick;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.InertialMotorUI.Model;
using Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.DeviceManagerUI.Models;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    /// <summary>
    /// Part of IDeviceViewModel is implemented by explicit members at the end of the class, which
    /// forward to members inherited from CommonDisplayViewModel.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
	{
        /// <summary>
        /// Disconnect sets this to null, so members that use ?. or null checks do nothing after
        /// Uninitialize.
        /// </summary>
        private TCubeInertialMotorModel _inertialMotorModel;
        private ChannelViewModel _selectedChannel;
        /// <summary>
        /// Stays null until Initialize assigns it; DeviceConfiguration and DeviceSettingsTitle
        /// return or read this field.
        /// </summary>
        private InertialMotorConfiguration _deviceConfiguration;
        private ICommand _getZeroCommand;
        private ICommand _getStopCommand;
        private ICommand _getMoveToCommand;
        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private bool _isReady;
        private bool _canMove;
        private bool _canStop;

        /// <summary>
        /// Each Click*Command property creates its RelayCommand on first read and caches it in the
        /// backing field, so every binding receives the same instance.
        /// </summary>
        public ICommand ClickSettingsCommand
        {
            get
            {
                return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings));
            }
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
        public ICommand ClickZeroCommand
        {
            get { return _getZeroCommand ?? (_getZeroCommand = new RelayCommand(Zero)); }
        }
        public ICommand ClickMoveToCommand
        {
            get { return _getMoveToCommand ?? (_getMoveToCommand = new RelayCommand(MoveTo)); }
        }
        public ICommand ClickStopCommand
        {
            get
            {
                return _getStopCommand ?? (_getStopCommand = new RelayCommand(Stop));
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

        public ISettingsFactory SettingsFactory { get; set; }


        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

		/// <summary>
		/// Holds all four channels whatever the display mask says; UpdateStatus routes incoming
		/// status by channel key through this map, and Initialize and UpdateDisplay iterate it.
		/// </summary>
		readonly Dictionary<InertialMotorStatus.MotorChannels, ChannelViewModel> _channels = new Dictionary<InertialMotorStatus.MotorChannels, ChannelViewModel>();
        /// <summary>
        /// The subset of channels shown in the UI; UpdateDisplay replaces it with a new collection
        /// rather than editing it in place.
        /// </summary>
        private ObservableCollection<ChannelViewModel> _visibleChannels = new ObservableCollection<ChannelViewModel>();
        /// <summary>
        /// The base constructor runs first and supplies ConnectionState, so each channel view model
        /// is built with the same connection state object as this view model.
        /// </summary>
        public DisplayViewModel(TCubeInertialMotorModel inertialMotorModel, DisplayTypeEnum displayType)
            :base(new ConnectionState(), new ThorlabsInertialMotorSettingsFactory(), inertialMotorModel, displayType, inertialMotorModel.InertialMotor.DeviceID)
        {
            _inertialMotorModel = inertialMotorModel;

            _channels.Add(InertialMotorStatus.MotorChannels.Channel1, new ChannelViewModel(ConnectionState, inertialMotorModel, InertialMotorStatus.MotorChannels.Channel1, displayType));
            _channels.Add(InertialMotorStatus.MotorChannels.Channel2, new ChannelViewModel(ConnectionState, inertialMotorModel, InertialMotorStatus.MotorChannels.Channel2, displayType));
            _channels.Add(InertialMotorStatus.MotorChannels.Channel3, new ChannelViewModel(ConnectionState, inertialMotorModel, InertialMotorStatus.MotorChannels.Channel3, displayType));
            _channels.Add(InertialMotorStatus.MotorChannels.Channel4, new ChannelViewModel(ConnectionState, inertialMotorModel, InertialMotorStatus.MotorChannels.Channel4, displayType));

            DisplayType = displayType;
        }

        /// <summary>
        /// Assigning a new collection raises the change so bindings switch to it; adding to the
        /// existing collection would not raise this notification.
        /// </summary>
        public ObservableCollection<ChannelViewModel> VisibleChannels
        {
            get { return _visibleChannels; }
            set
            {
                _visibleChannels = value;
                RaisePropertyChanged(() => VisibleChannels);
            }
        }

        /// <summary>
        /// Setting this marks at most one visible channel as IsSelected (none if the value is null
        /// or not visible) and copies that channel's CanMove/CanStop. With null, both flags become
        /// false.
        /// </summary>
        public ChannelViewModel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                RaisePropertyChanged(() => SelectedChannel);
                foreach (var visibleChannel in _visibleChannels)
                {
                    visibleChannel.IsSelected = visibleChannel == _selectedChannel;
                }

                CanMove = SelectedChannel?.CanMove ?? false;
                CanStop = SelectedChannel?.CanStop ?? false;
            }
        }
        
        /// <summary>
        /// Each size is created once and held in a static field, so all instances share the same
        /// two BitmapImage objects.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.InertialMotorUI;component/Images/InertialMotorLarge.png", UriKind.RelativeOrAbsolute)));
            }
            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.InertialMotorUI;component/Images/InertialMotor.png", UriKind.RelativeOrAbsolute)));
        }

        private static BitmapImage _getImageLarge;

        private static BitmapImage _getImageSmall;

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

        /// <summary>
        /// The result of the settings wait is not checked; the null test below on the configuration
        /// and current settings decides whether initialization can go on.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _inertialMotorModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            InertialMotorConfiguration inertialMotorConfig = _inertialMotorModel.GetInertialMotorConfiguration(SerialNumber, startupSettingsMode);
            var currentSettings = _inertialMotorModel.InertialMotorDeviceSettings;

            // If either the configuration or the device settings are missing, a warning is logged
            // and NullReferenceException is thrown before any channel or event is set up.
            if (currentSettings == null || inertialMotorConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            _deviceConfiguration = inertialMotorConfig;
            // Channels are initialized before InitializeBase and before the status subscription,
            // so they already hold the configuration when the first status arrives.
            foreach (var channel in _channels)
            {
                channel.Value.Initialize(_deviceConfiguration);
            }

            // Init connection
            ConnectionText = _inertialMotorModel.IsConnected ? "Yes" : "No";
            InitializeBase(_deviceConfiguration);

            // This subscription is removed in Uninitialize; without that, the device would keep
            // calling into this instance.
            _inertialMotorModel.Device.StatusUpdate += StatusUpdate;
            ConnectionState.SetState(_inertialMotorModel.GetConnectionState());

            // Device info and polling are requested only when the model already reports a
            // connection.
            if (_inertialMotorModel.IsConnected)
            {
                _inertialMotorModel.FetchDeviceInfo();
                _inertialMotorModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
            }

            // Jog parameters are not refreshed here (false); only the labels and the visible
            // channel list are built from the current settings.
            UpdateDisplay(currentSettings, false);
        }

        /// <summary>
        /// The base teardown runs first, then the status handler is removed before polling stops
        /// and the device disconnects. After this, _inertialMotorModel is null and the instance
        /// cannot be initialized again.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            _inertialMotorModel.Device.StatusUpdate -= StatusUpdate;
            Disconnect();
        }

        private void Disconnect()
        {
            _inertialMotorModel.StopPolling();
            _inertialMotorModel.Disconnect(true);
            _inertialMotorModel = null;
        }

        /// <summary>
        /// A status for a channel that is not in the dictionary is ignored. CanStop becomes true if
        /// any of the four channels can stop, and CanMove is its inverse. For example, if channel 3
        /// is moving while channel 1 is selected, CanStop is true and CanMove is false. This
        /// overrides the values the SelectedChannel setter copied.
        /// </summary>
        public void UpdateStatus(InertialMotorStatus status)
        {
            if (_channels.ContainsKey(status.Channel))
            {
                _channels[status.Channel].UpdateDisplay(null, status);
                CanStop = _channels.Any(item => item.Value.CanStop);
                CanMove = !CanStop;
            }
        }

        #region protected voids

        /// <summary>
        /// Settings go to the device first, then to the UI. If settings is not a
        /// ThorlabsInertialMotorSettings, the cast yields null and UpdateDisplay shows all four
        /// channels without updating their labels.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // Apply Settings to device
            _inertialMotorModel.SetSettings(settings, persist);
            
            //Apply settings to UI
            var s = settings as ThorlabsInertialMotorSettings;
            UpdateDisplay(s, true /*Update jog params*/);
            SetSettingsUpdated();
        }

        /// <summary>
        /// With settings, each channel's jog step, step rate and acceleration labels are rebuilt,
        /// and only channels set in the display mask become visible. Acceleration is divided by
        /// 1000, so a value of 100000 is shown as "100 kSteps/s²".
        /// </summary>
        private void UpdateDisplay(ThorlabsInertialMotorSettings inertialMotorSettings, bool updateJogParams)
        {
            if (inertialMotorSettings != null)
            {
                var visibleChannel = new List<ChannelViewModel>();
                foreach (var viewModel in _channels.Values)
                {
                    var channel = viewModel.Channel;
                    // Jog parameters are refreshed only when settings have just been applied
                    // (ApplySettings), not during Initialize.
                    if (updateJogParams)
                    {
                        viewModel.JogParameters.RefreshParameters();
                    }

                    viewModel.JogStep = $"{inertialMotorSettings.Jog.Channel(channel).JogStep} Steps";
                    viewModel.StepRate = $"{inertialMotorSettings.Drive.Channel(channel).StepRate} Steps/s";
                    viewModel.StepAcceleration = $"{inertialMotorSettings.Drive.Channel(channel).StepAcceleration / 1000} kSteps/s²";

                    if (InertialMotorChannel.IsSetDisplayMask(inertialMotorSettings.Display.DisplayMask, channel))
                    {
                        visibleChannel.Add(viewModel);
                    }
                }
                VisibleChannels = new ObservableCollection<ChannelViewModel>(visibleChannel);
            }
            else
            {
                // Without settings, every channel is shown.
                VisibleChannels = new ObservableCollection<ChannelViewModel>(_channels.Values);
            }

            // The current selection is kept if it is still visible; otherwise the first visible
            // channel is selected. First() throws InvalidOperationException when no channel is
            // visible, for example when the display mask selects none.
            if (SelectedChannel == null || !VisibleChannels.Contains(SelectedChannel))
            {
                SelectedChannel = VisibleChannels.First();
            }
        }

        /// <summary>
        /// Builds settings from a fresh configuration for this view model's SerialNumber.
        /// </summary>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            return ThorlabsInertialMotorSettings.GetSettings(new InertialMotorConfiguration(SerialNumber));
        }

        /// <summary>
        /// Runs only when a factory, a model and fetched device info are all present. A new large
        /// image is loaded on each call rather than taken from the GetImage cache.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _inertialMotorModel != null && _inertialMotorModel.DeviceInfo != null)
            {
                var bigImage = new BitmapImage();
                bigImage.BeginInit();
                bigImage.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.TCube.InertialMotorUI;component/Images/InertialMotorLarge.png");
                bigImage.EndInit();
                var imageParams = new DeviceInfoViewModel.DeviceInfoData { Image = bigImage };

                ShowDeviceInfoFactory.ShowDeviceInfo(_inertialMotorModel.DeviceInfo, imageParams);
            }
        }

        /// <summary>
        /// If no settings are registered for this device type under "InertialMotor", the defaults
        /// built from the current configuration are cloned as "Default". The returned name is the
        /// filter that the actuator selection calls use.
        /// </summary>
        private string InitDeviceConfig()
        {
            // Add default settings available based on model type
            var settings = ThorlabsInertialMotorSettings.GetSettings(DeviceConfiguration);

            // create default settings based on device model
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown("InertialMotor", DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, "InertialMotor", SerialNumber , DeviceConfiguration.DeviceTypeID, "Default");
            }

            return "InertialMotor";
        }

        /// <summary>
        /// Returns null when the settings are already known or when automatic actuator selection
        /// succeeded and was applied at once. Otherwise it returns an action that the caller runs
        /// later with a parent window; that action shows the user selection and applies the
        /// settings only if the user confirms.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> update = null;
            if (!_inertialMotorModel.IsSettingsKnown && SettingsFactory != null && _inertialMotorModel != null)
            {
                string selectedFilter = InitDeviceConfig();

                // Determine if we should ask the User Selection
                var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, selectedFilter, DeviceTitle, DeviceReference.Device.Fullname);
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    update = parent =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }

            return update;
        }

        /// <summary>
        /// Unlike CheckAndDeferDeviceSettings, this asks for actuator selection straight away and
        /// applies the settings without persisting them if SelectActuator returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (!_inertialMotorModel.InertialMotor.IsSettingsKnown && SettingsFactory != null && _inertialMotorModel != null)
            {
                string selectedFilter = InitDeviceConfig();
                if (SettingsFactory.SelectActuator(DeviceConfiguration, selectedFilter, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The settings dialog decides through persist whether the applied settings are also
        /// stored; nothing is applied if the dialog returns false.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            if (SettingsFactory != null && _inertialMotorModel != null && SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
            {
                ImplementSettings(persist);
            }
        }

        protected override void RefreshDisplay()
        {

        }

        /// <summary>
        /// The reset control is shown only while disconnected. A Disconnected USB state is shown as
        /// "Unplugged"; otherwise the connection state's text is used.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;
            // A Disconnected USB state is shown as "Unplugged" in place of the connection
            // text.
            ConnectionText = _inertialMotorModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;

            StatusText = "IsReady";
        }

        /// <summary>
        /// Only the jog settings section triggers a refresh, and only for visible channels; every
        /// other section ID is ignored here.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            if (settingsID == DeviceSettingsSectionIDs.InertialMotorJogSettings)
            {
                foreach (var visibleChannel in VisibleChannels)
                {
                    visibleChannel.JogParameters.RefreshParameters();
                }

            }
        }

        #endregion


        #region private voids

        /// <summary>
        /// Device event handler subscribed in Initialize. It updates the channel first, then sets
        /// IsReady from the base IsBusy flag.
        /// </summary>
        private void StatusUpdate(object sender, InertialMotorStatusEventArgs e)
        {
            UpdateStatus(e.Status);
            IsReady = !IsBusy;
        }

        /// <summary>
        /// Only when connected and the settings did not initialize within the timeout: fresh
        /// settings for the serial number are applied to the device without persisting them.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_inertialMotorModel.IsConnected)
            {
                if (!_inertialMotorModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
                {
                    DeviceSettings newSettings = AttachToSettings(SerialNumber);
                    _inertialMotorModel.SetSettings(newSettings, false);
                }
            }
        }

        private void IdentifyDevice()
        {
            _inertialMotorModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _inertialMotorModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            _inertialMotorModel.DisableDevice();
        }

        /// <summary>
        /// Shared final step of the three settings paths: settings are read again from the current
        /// DeviceConfiguration and then applied.
        /// </summary>
        void ImplementSettings(bool persist)
        {
            var newSettings = ThorlabsInertialMotorSettings.GetSettings(DeviceConfiguration);
            ApplySettings(newSettings, persist);
        }

        #endregion

        // Data bound properties
        #region General

        public InertialMotorConfiguration DeviceConfiguration
        {
            get { return _deviceConfiguration; }
        }
        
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
        /// Reads the configuration directly, so it throws NullReferenceException if bound before
        /// Initialize has set _deviceConfiguration.
        /// </summary>
        public string DeviceSettingsTitle
        {
            get { return _deviceConfiguration.DeviceSettingsGenericName; }
        }
        #endregion

        #region Channel Selection 
        
        public void Zero()
        {
            SelectedChannel?.Zero();
        }

        public void MoveTo()
        {
            SelectedChannel?.MoveTo();
        }

        public bool CanMove
        {
            get { return _canMove; }
            set
            {
                _canMove = value;
                RaisePropertyChanged(() => CanMove);
            }
        }

        /// <summary>
        /// The selected channel is stopped if there is one. StopButtonPressed on the base is then
        /// called even when no channel is selected.
        /// </summary>
        public void Stop()
        {
            SelectedChannel?.Stop();

            StopButtonPressed();
        }
        
        public bool CanStop
        {
            get { return _canStop; }
            set
            {
                _canStop = value;
                RaisePropertyChanged(() => CanStop);
            }
        }
        #endregion

        #region Jog Specific
        private void JogBack()
        {
            SelectedChannel?.JogBack();
        }
        
        private void JogForward()
        {
            SelectedChannel?.JogForward();
        }
        
        /// <summary>
        /// Proxies the selected channel's button state. With no selection, the getter returns false
        /// and the setter does nothing and raises no change.
        /// </summary>
        public bool ReverseButtonPressed
        {
            get
            {
                return SelectedChannel != null && SelectedChannel.ReverseButtonPressed;
            }
            set
            {
                if (SelectedChannel != null)
                {
                    SelectedChannel.ReverseButtonPressed = value;
                    RaisePropertyChanged(() => ReverseButtonPressed);
                }
            }
        }

        /// <summary>
        /// Same proxy as ReverseButtonPressed, for the forward button of the selected channel.
        /// </summary>
        public bool ForwardButtonPressed
        {
            get
            {
                return SelectedChannel != null && SelectedChannel.ForwardButtonPressed;
            }
            set
            {
                if (SelectedChannel != null)
                {
                    SelectedChannel.ForwardButtonPressed = value;
                    RaisePropertyChanged(() => ForwardButtonPressed);
                }
            }
        }

        #endregion

        #region IDeviceViewModel Members

        /// <summary>
        /// The explicit interface events add and remove handlers on the base events, so interface
        /// subscribers and base subscribers share one invocation list.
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

        DeviceInfo IDeviceViewModel.DeviceInfo { get { return DeviceInfo; } }

        string IDeviceViewModel.DeviceTitle { get { return DeviceTitle; } }

        bool IDeviceViewModel.IsSimulation { get { return IsSimulation; } }

        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return DisplayType; } set { DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return DeviceReference; } }

        /// <summary>
        /// The HID input calls forward to the base implementations, which take part in joystick
        /// input handling.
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
