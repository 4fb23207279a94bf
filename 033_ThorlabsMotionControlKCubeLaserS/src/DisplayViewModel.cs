/*
 * Connects one laser source device model to its WPF display. It holds the child view models for
 * power control, jog parameters, status and device locking. After construction, Initialize must
 * run: it waits for settings, loads the configuration, subscribes to the device's status and jog
 * events and, if connected, starts polling and fills in the power limits. Status events pass
 * through StatusUpdate into the status view model and the IsReady flag, which enables the
 * set-power command and the power target. Uninitialize detaches both handlers before it
 * disconnects and clears the model reference.
 */
using System;
using Thorlabs.MotionControl.KCube.LaserSourceCLI;
using System.Linq.Expressions;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.KCube.LaserSourceUI.Model;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools;


namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {
        private KCubeLaserSourceModel _laserSourceModel;
        /// <summary>
        /// Both child view models are created with the instance, so they exist before the
        /// constructor body runs and are never replaced.
        /// </summary>
        private readonly ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
        private readonly PowerControlViewModel _powerControlViewModel = new PowerControlViewModel();

        /// <summary>
        /// Built in the constructor with the base class's ConnectionState, so status and connection
        /// display share one state object.
        /// </summary>
        private readonly LaserSourceStatusViewModel _status;
        private LaserSourceConfiguration _deviceConfiguration;
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private ICommand _getSetVoltageCommand;

        private ICommand _getJogBackCommand;
        private ICommand _getJogForwardCommand;
        private ICommand _getToggleLaserOnOffCommand;

        /// <summary>
        /// Recomputed as the negation of IsBusy on each status update; it gates
        /// ClickSetVoltageCommand and PowerController.TargetEnabled.
        /// </summary>
        private bool _isReady;

        /// <summary>
        /// These backing flags hold the jog buttons' pressed state; only the press and release
        /// transitions start or stop continuous jogging.
        /// </summary>
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;

        private readonly DeviceLockingViewModel _deviceLocking;

        /// <summary>
        /// Each command is created on its first read and then cached, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand ClickSettingsCommand { get { return _getSettingsCommand ?? (_getSettingsCommand = new Tools.WPF.RelayCommand(ShowSettings)); } }
        public ICommand ClickIdentifyCommand { get { return _getIdentifyCommand ?? (_getIdentifyCommand = new Tools.WPF.RelayCommand(IdentifyDevice)); } }
        public ICommand ClickEnableCommand { get { return _getEnableCommand ?? (_getEnableCommand = new Tools.WPF.RelayCommand(EnableDevice)); } }
        public ICommand ClickDisableCommand { get { return _getDisableCommand ?? (_getDisableCommand = new Tools.WPF.RelayCommand(DisableDevice)); } }
        /// <summary>
        /// SetPower runs only while CanSetVoltage, meaning IsReady, returns true.
        /// </summary>
        public ICommand ClickSetVoltageCommand { get { return _getSetVoltageCommand ?? (_getSetVoltageCommand = new Tools.WPF.RelayCommand(SetPower, CanSetVoltage)); } }
        public ICommand ClickJogBackCommand { get { return _getJogBackCommand ?? (_getJogBackCommand = new Tools.WPF.RelayCommand(JogBack)); } }
        public ICommand ClickJogForwardCommand { get { return _getJogForwardCommand ?? (_getJogForwardCommand = new Tools.WPF.RelayCommand(JogForward)); } }

        public ICommand ClickToggleLaserOnOffCommand { get { return _getToggleLaserOnOffCommand ?? (_getToggleLaserOnOffCommand = new Tools.WPF.RelayCommand(ToggleLaserOnOff)); } }

        //custom factory -> ioc/unity
        public ISettingsFactory SettingsFactory { get; set; }
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        //the ViewModel data for the right hand menu
        public MoreBarViewModel MoreBarView { get; }

        /// <summary>
        /// The power control starts marked as disconnected; UpdateStatusDisplay later copies the
        /// real connection state into it.
        /// </summary>
        public DisplayViewModel(KCubeLaserSourceModel laserSourceModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsLaserSourceSettingsFactory(), laserSourceModel, displayType, laserSourceModel.DeviceID)
        {
            _laserSourceModel = laserSourceModel;
            _powerControlViewModel.Connected = false;
            _status = new LaserSourceStatusViewModel(_laserSourceModel, ConnectionState);
            DisplayType = displayType;

            MoreBarView = new MoreBarViewModel();
            // The locking entry gets the model's LaserSource and is added to the side menu; it is
            // refreshed at the end of Initialize and on KCubeLockState settings updates.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _laserSourceModel.LaserSource);
            MoreBarView.Add(_deviceLocking);
        }

        /// <summary>
        /// These static caches are shared by all instances, and each image is loaded only on its
        /// first request.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        public static BitmapImage GetImage(bool large)
        {
            if (large)
            {
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserSourceUI;component/Images/LaserSourceLarge.png")));
            }

            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserSourceUI;component/Images/LaserSource.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }
        public BitmapImage DeviceImage { get { return GetImage(true); } }

        /// <summary>
        /// The order matters: settings and configuration are checked before any event is
        /// subscribed. If either is null, a warning is logged and NullReferenceException is thrown
        /// with no handlers attached. The wait result itself is ignored, so a timeout only shows up
        /// through the null check.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _laserSourceModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            var deviceConfiguration = _laserSourceModel.GetLaserSourceConfiguration(SerialNumber, startupSettingsMode);

            if (_laserSourceModel.LaserSourceDeviceSettings == null || deviceConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new System.NullReferenceException("Current Device Settings Null");
            }

            _deviceConfiguration = deviceConfiguration;

            // This first value is later replaced by UpdateStatusDisplay, which can also show
            // "Unplugged".
            ConnectionText = _laserSourceModel.IsConnected ? "Yes" : "No";

            InitializeBase(_deviceConfiguration);

            _jogParamsViewModel.Initialize(_laserSourceModel, deviceConfiguration, new ThorlabsLaserSourceSettingsFactory());

            _laserSourceModel.Device.StatusUpdate += StatusUpdate;
            _laserSourceModel.JogUpdate += OnJogUpdate;
            ConnectionState.SetState(_laserSourceModel.GetConnectionState());
            RefreshDisplay();

            UpdateStatusBitsDisplay(_laserSourceModel.Status);

            // Device info, polling and power limits are set up only when a connection exists.
            // Otherwise the power control keeps its defaults until a LaserMaxLimits update
            // arrives.
            if (_laserSourceModel.IsConnected)
            {
                _laserSourceModel.FetchDeviceInfo();
                _laserSourceModel.StartPolling();
                UpdateControlViewModel();
            }
            _deviceLocking.Refresh();
        }

        /// <summary>
        /// Sets the target range to 0 through the device's MaxPower, with a step of 0.001. The
        /// wavelength is formatted with "#### nm", so 1550 gives "1550 nm". Both the shown set
        /// point and the editable target start at the device's current set power.
        /// </summary>
        private void UpdateControlViewModel()
        {
            _powerControlViewModel.MinValue = 0;
            _powerControlViewModel.MaxValue = _laserSourceModel.GetLimits().MaxPower;
            _powerControlViewModel.StepValue = (decimal)0.001;
            _powerControlViewModel.WavelengthStr = _laserSourceModel.GetWavelength().ToString("#### nm");
            _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
            _powerControlViewModel.Target = _laserSourceModel.GetSetPower();
        }

        /// <summary>
        /// The handlers are removed first, so no status or jog event reaches this object after
        /// Disconnect clears the model reference.
        /// </summary>
        public override void Uninitialize()
        {
            _laserSourceModel.Device.StatusUpdate -= StatusUpdate;
            _laserSourceModel.JogUpdate -= OnJogUpdate;
            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Polling stops before the disconnect. After this, the null-conditional calls such as
        /// IdentifyDevice and EnableDevice do nothing.
        /// </summary>
        private void Disconnect()
        {
            _laserSourceModel.StopPolling();
            _laserSourceModel.Disconnect(true);
            _laserSourceModel = null;
        }

        /// <summary>
        /// Pushes the settings to the model, redraws jog and status, then tells the base class that
        /// the settings changed.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _laserSourceModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
        }

        /// <summary>
        /// Reads the stored settings through a new configuration keyed only by serial number;
        /// RefreshConfiguration uses it.
        /// </summary>
        protected DeviceSettings AttachToSettings(string serialNo)
        {
            return ThorlabsLaserSourceSettings.GetSettings(new LaserSourceConfiguration(serialNo));
        }

        /// <summary>
        /// Runs only when the factory, the model and its DeviceInfo are all present. It builds a
        /// new image each time instead of using the static cache.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _laserSourceModel != null && _laserSourceModel.DeviceInfo != null)
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.LaserSourceUI;component/Images/LaserSourceLarge.png");
                image.EndInit();

                var imageData = new DeviceInfoViewModel.DeviceInfoData { Image = image };
                
                ShowDeviceInfoFactory.ShowDeviceInfo(_laserSourceModel.DeviceInfo, imageData);
            }
        }

        /// <summary>
        /// Every unit shares the generic name "LaserSource". If no settings exist yet under that
        /// name for this device type, the current settings are cloned under it, so later units find
        /// them already known.
        /// </summary>
        private string InitDeviceConfig()
        {
            string fixedName = "LaserSource";
            var cfg = ThorlabsLaserSourceSettings.GetSettings(DeviceConfiguration);

            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(fixedName, DeviceConfiguration.DeviceTypeID))
            {
                //reuse current settings structure.
                DeviceSettingsManager.Instance.CloneSettings(cfg, fixedName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return fixedName;
        }

        /// <summary>
        /// Acts only when the model reports unknown settings and a factory is set. It returns an
        /// action for the view to run once it knows the owning window. It returns null when nothing
        /// needs to be shown, including when the selection was applied at once.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            if (!_laserSourceModel.IsSettingsKnown && SettingsFactory != null && _laserSourceModel != null)
            {
                //we can be sure that a connected drive always has settings!!!
                var selectedDeviceType = InitDeviceConfig();
                
                //use a generic name. this will make the ability to switch the order of the cubes on the PC etc. easier later on.
                var deferedSelectViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, selectedDeviceType, DeviceTitle, DeviceReference.Device.Fullname);
                // A non-null view model means the user must choose, so the dialog is deferred. A
                // null result means the settings are applied immediately.
                if (deferedSelectViewModel != null)
                {
                    //defer the update and call this in the view code so we know that the owning window is known to centralize this call.
                    return (Window parent) =>
                    {
                        // The configuration is updated and applied only if the user confirms the
                        // selection in the dialog.
                        if (SettingsFactory.UserSelectActuator(deferedSelectViewModel, parent))
                        {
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
            return null;
        }

        /// <summary>
        /// Does the same work as CheckAndDeferDeviceSettings, except that SelectActuator shows the
        /// choice immediately and its result decides whether to apply.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (!_laserSourceModel.IsSettingsKnown && SettingsFactory != null && _laserSourceModel != null)
            {
                //we can be sure that a connected drive always has settings!!!
                var selectedDeviceType = InitDeviceConfig();

                if (SettingsFactory.SelectActuator(DeviceConfiguration, selectedDeviceType, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// The dialog's persist choice goes through ImplementSettings into ApplySettings. Nothing
        /// is applied if the dialog returns false.
        /// </summary>
        public void ShowSettings()
        {
            bool persist;
            if (SettingsFactory != null && _laserSourceModel != null && SettingsFactory.ShowSettings(DeviceConfiguration, out persist))
            {
                ImplementSettings(persist);
            }
        }

        /// <summary>
        /// Reset is offered only while disconnected. StatusText is always the fixed string
        /// "IsReady", whatever the device state.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = !ConnectionState.Connected;

            // The text is "Unplugged" when the USB state is Disconnected, otherwise the
            // connection state text.
            ConnectionText = (_laserSourceModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected) ? "Unplugged" : ConnectionState.ConnectedText;
            StatusText = "IsReady";

            // Applies the connection state's own current value again through SetState.
            ConnectionState.SetState(ConnectionState.CurrentState);
            
            _powerControlViewModel.Connected = ConnectionState.Connected;
        }

        /// <summary>
        /// Rereads jog parameters and redraws status. ApplySettings, Initialize and UpdateUI for
        /// operating-mode, input-source and MMI sections all call it.
        /// </summary>
        protected override void RefreshDisplay()
        {
            _jogParamsViewModel.RefreshParameters();
            _status.UpdateDisplay();
        }

        /// <summary>
        /// Returns whether a jog may go ahead. With no unsaved jog edits it returns true. Yes
        /// applies the edits through ClickSetCommand and returns true. No returns true and leaves
        /// the edits pending, so the prompt comes back on the next jog. Cancel, or closing the box,
        /// returns false.
        /// </summary>
        protected bool CheckJogParamUpdates()
        {
            if (_jogParamsViewModel != null && _jogParamsViewModel.Modified)
            {
                var res = MessageBox.Show("The jog settings have been modified but not downloaded to the device" + Environment.NewLine +
                    "Do you wish to apply the updated settings, Yes or No", "Settings not updated", MessageBoxButton.YesNoCancel, MessageBoxImage.Information);

                if (res == MessageBoxResult.Yes)
                {
                    _jogParamsViewModel.ClickSetCommand.Execute(null);
                    return true;
                }
                else if (res == MessageBoxResult.No)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The status view model is updated before IsReady is derived from IsBusy, and the power
        /// target's enabled state follows IsReady.
        /// </summary>
        private void UpdateStatusBitsDisplay(LaserSourceStatus status)
        {
            DeviceStatus.UpdateStatus(status);
            IsReady = !IsBusy;
            PowerController.TargetEnabled = IsReady;
        }

        /// <summary>
        /// Maps each changed settings section to the narrowest refresh. Sections not listed here
        /// cause no redraw.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.LaserControlSettings:
                    JogParameters.RefreshDisplay();
                    break;
                case DeviceSettingsSectionIDs.LaserOPModeSettings:
                case DeviceSettingsSectionIDs.LaserInputSourceSettings:
                case DeviceSettingsSectionIDs.LaserMMISettings:
                    RefreshDisplay();
                    break;
                // Only the shown set point is reread; the target the user is editing is left
                // alone.
                case DeviceSettingsSectionIDs.LaserSetPointValue:
                    _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
                    break;
                // New limits rebuild the whole power control: range, wavelength, set point and
                // target.
                case DeviceSettingsSectionIDs.LaserMaxLimits:
                    UpdateControlViewModel();
                    break;
                case DeviceSettingsSectionIDs.KCubeLockState:
                    _deviceLocking.Refresh();
                    break;
            }
        }

        /// <summary>
        /// A jog changes the device's set power, so the shown set point is reread from the model.
        /// </summary>
        private void OnJogUpdate(object sender, EventArgs e)
        {
            _powerControlViewModel.CurrentSetPoint = _laserSourceModel.GetSetPower();
        }

        /// <summary>
        /// Raised by the device after Initialize subscribes. Readiness is updated first, then the
        /// status view model gets the same status.
        /// </summary>
        private void StatusUpdate(object sender, LaserSourceStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// Reloads the stored settings without persisting them. It does this only when connected
        /// and when settings finish loading within the timeout.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_laserSourceModel.IsConnected && _laserSourceModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _laserSourceModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        private void IdentifyDevice()
        {
            _laserSourceModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _laserSourceModel?.EnableDevice();
        }
        /// <summary>
        /// Calls the device object directly, not the model's wrapper methods used by identify and
        /// enable.
        /// </summary>
        private void DisableDevice()
        {
            _laserSourceModel.Device.DisableDevice();
        }

        /// <summary>
        /// Reads whatever the current DeviceConfiguration holds, so the dialogs must update it
        /// before this runs.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            var settings = ThorlabsLaserSourceSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        /// <summary>
        /// Sends the target and closes the power editor. The shown set point is copied from Target
        /// in either case. Later jog events or LaserSetPointValue updates replace it with the
        /// device's value.
        /// </summary>
        private void SetPower()
        {
            if (_laserSourceModel != null)
            {
                _laserSourceModel.SetPower(_powerControlViewModel.Target);
                _powerControlViewModel.IsOpen = false;
            }
            //setting the text here doesn't feel that clean.. but maybe we must not update here but wait for the power update..
            _powerControlViewModel.CurrentSetPoint = _powerControlViewModel.Target;
        }

        private bool CanSetVoltage()
        {
            return IsReady;
        }

        public ExtJogParamsViewModel JogParameters { get { return _jogParamsViewModel; } }

        /// <summary>
        /// PropertyChanged is raised on every set. The device is called only when the value
        /// changes. A press first checks for pending jog edits, then does one step back and starts
        /// continuous jogging in the minus direction. A release always calls StopJogging, even if a
        /// cancelled prompt meant jogging never started.
        /// </summary>
        public bool ReverseButtonPressed
        {
            get { return _jogReverseButtonPressed; }
            set
            {
                var oldvalue = _jogReverseButtonPressed;
                _jogReverseButtonPressed = value;
                RaisePropertyChanged(() => ReverseButtonPressed);
                if (oldvalue != value)
                {
                    if (value)
                    {
                        // Jogging starts only when the user did not cancel the prompt.
                        if (CheckJogParamUpdates())
                        {
                            _laserSourceModel.JogBack();
                            _laserSourceModel.StartJogging(LaserSourceJogBySettings.LaserSourceJogDirection.JogMinus);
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
        /// Same as ReverseButtonPressed, but it steps forward and jogs in the plus direction.
        /// </summary>
        public bool ForwardButtonPressed
        {
            get { return _jogForwardButtonPressed; }
            set
            {
                var oldvalue = _jogForwardButtonPressed;
                _jogForwardButtonPressed = value;
                RaisePropertyChanged(() => ForwardButtonPressed);
                if (oldvalue != value)
                {
                    if (value)
                    {
                        if (CheckJogParamUpdates())
                        {
                            _laserSourceModel.JogForward();
                            _laserSourceModel.StartJogging(LaserSourceJogBySettings.LaserSourceJogDirection.JogPlus);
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
        /// The command version performs a single step back with no continuous jogging, after the
        /// same check for pending edits.
        /// </summary>
        private void JogBack()
        {
            if (CheckJogParamUpdates())
                _laserSourceModel.JogBack();
        }

        /// <summary>
        /// Performs a single step forward after the check for pending edits.
        /// </summary>
        private void JogForward()
        {
            if (CheckJogParamUpdates())
                _laserSourceModel.JogForward();
        }

        /// <summary>
        /// Only flips the status view model's LaserEnabled property; what that changes on the
        /// device depends on that setter.
        /// </summary>
        private void ToggleLaserOnOff()
        {
            DeviceStatus.LaserEnabled = !DeviceStatus.LaserEnabled;
        }

        public PowerControlViewModel PowerController { get { return _powerControlViewModel; } }

        public LaserSourceConfiguration DeviceConfiguration { get { return _deviceConfiguration; } }

        /// <summary>
        /// PropertyChanged is raised on every assignment, even when the value does not change.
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
        /// Reads the configuration loaded by Initialize, so it needs a successful Initialize first.
        /// </summary>
        public string DeviceSettingsTitle { get { return _deviceConfiguration.DeviceSettingsGenericName; } }

        public LaserSourceStatusViewModel DeviceStatus { get { return _status; } }
    }
}
