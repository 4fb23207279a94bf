#nullable enable
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericPiezoCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using static Thorlabs.MotionControl.GenericPiezoCLI.Settings.ControlSettings;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.Model;
using Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoUI.ViewModels
{
    /// <summary>
    /// A view model for displaying purposes.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel ,IDeviceViewModel
    {
        #region Private members
        private bool _isReady;
        private bool _jogReverseButtonPressed;
        private bool _jogForwardButtonPressed;
        private string _model;
        private PiezoConfiguration? _deviceConfiguration;
        private ICommand? _getSetVoltageCommand;
        private ICommand? _getJogBackCommand;
        private ICommand? _getJogForwardCommand;
        private ICommand? _getIdentifyCommand;
        private ICommand? _getEnableCommand;
        private ICommand? _getDisableCommand;
        private ICommand? _getSetZeroCommand;
        private ExtJogParamsViewModel _jogParamsViewModel = new ExtJogParamsViewModel();
        private readonly DeviceLockingViewModel? _deviceLocking;
        private IntegratedPrecisionPiezoModel? _integratedPrecisionPiezo;

        #endregion

        #region Public Events

        public event OnUpdateStateDelegate? OnUpdateState;

        public event OnUpdateStatusDelegate? OnUpdateStatus;

        #endregion

        #region Public Command Accessors

        /// <summary>
        /// Gets the click set voltage command.
        /// </summary>
        /// <value>
        /// The click set voltage command.
        /// </value>
        public ICommand ClickSetVoltageCommand
        {
            get
            {
                return this._getSetVoltageCommand ?? (this._getSetVoltageCommand = new RelayCommand(() => SetVoltage(), () => CanSetVoltage()));
            }
        }

        /// <summary>
        /// Gets the click jog back command.
        /// </summary>
        /// <value>
        /// The click jog back command.
        /// </value>
        public ICommand ClickJogBackCommand
        {
            get
            {
                return this._getJogBackCommand ?? (this._getJogBackCommand = new RelayCommand(() => JogBack()));
            }
        }

        /// <summary>
        /// Gets the click jog forward command.
        /// </summary>
        /// <value>
        /// The click jog forward command.
        /// </value>
        public ICommand ClickJogForwardCommand
        {
            get
            {
                return this._getJogForwardCommand ?? (this._getJogForwardCommand = new RelayCommand(() => JogForward()));
            }
        }

        /// <summary>
        /// Gets the click identify command.
        /// </summary>
        /// <value>
        /// The click identify command.
        /// </value>
        public ICommand ClickIdentifyCommand
        {
            get
            {
                return this._getIdentifyCommand ?? (this._getIdentifyCommand = new RelayCommand(() => IdentifyDevice()));
            }
        }

        /// <summary>
        /// Gets the click enable command.
        /// </summary>
        /// <value>
        /// The click enable command.
        /// </value>
        public ICommand ClickEnableCommand
        {
            get
            {
                return this._getEnableCommand ?? (this._getEnableCommand = new RelayCommand(() => this.EnableDevice()));
            }
        }

        /// <summary>
        /// Gets the click disable command.
        /// </summary>
        /// <value>
        /// The click disable command.
        /// </value>
        public ICommand ClickDisableCommand
        {
            get
            {
                return this._getDisableCommand ?? (this._getDisableCommand = new RelayCommand(() => this.DisableDevice()));
            }
        }

        
        /// <summary>
        /// Gets the click set zero command.
        /// </summary>
        /// <value>
        /// The click set zero command.
        /// </value>
        public ICommand ClickSetZeroCommand
        {
            get
            {
                return this._getSetZeroCommand ?? (this._getSetZeroCommand = new RelayCommand(() => SetZero()));
            }
        }
        
        /// <inheritdoc/>
        public MoreBarViewModel MoreBarView { get; }
        #endregion



        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="piezoModel">The piezo model.</param>
        /// <param name="displayType">Type of the display.</param>
        public DisplayViewModel(IntegratedPrecisionPiezoModel piezoModel, DisplayTypeEnum displayType)
            : base(new DeviceManagerUI.Models.ConnectionState(), new ThorlabsIntegratedPrecisionPiezoSettingsFactory(), piezoModel, displayType, piezoModel.DeviceID)
        {
            this.TargetControllerBase = new TargetControlViewModel();

            // This range holds until UpdateSettings replaces it with the device's minimum output
            // voltage and its configured maximum.
            TargetControllerBase.SetVoltageRange(-10, 140);
                
            this.DeviceStatus = new IntegratedPiezoStatusViewModel(piezoModel);
            this.SettingsOptions = new PiezoSettingsOptions();
            DisplayType = displayType;
            this.DisplayOutputBase = new DisplayOutputViewModel(ConnectionState);
            // The control-mode event switches the output display between loop modes without
            // waiting for the next status poll.
            this.DeviceStatus.OnControlModeChanged += DisplayOutput.ToggleDisplayMode;

            _integratedPrecisionPiezo = piezoModel;
            MoreBarView = new MoreBarViewModel();
            // The locking panel is given the more bar so it can place itself there; it is
            // refreshed at the end of Initialize.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, piezoModel.Piezo);
            MoreBarView.Add(_deviceLocking);
        }

        /// <summary>
        /// Updates the display mode when the loop mode changes.
        /// </summary>
        /// <param name="isClosedLoop">if set to <c>true</c> [is closed loop].</param>
        public void OnLoopControlModeChanged(bool isClosedLoop)
        {
            DisplayOutput.ToggleDisplayMode(isClosedLoop);
        }

        /// <summary>
        /// Updates the type of the jog parameters <see cref="GenericPiezoUI.ViewModels.ExtJogParamsViewModel"/>
        /// </summary>
        /// <typeparam name="T">instance of <see cref="GenericPiezoUI.ViewModels.ExtJogParamsViewModel"/></typeparam>
        protected void CreateNewJogParams<T>() where T : ExtJogParamsViewModel, new()
        {
            _jogParamsViewModel = new T();
        }


        /// <summary>
        /// Initializes the base.
        /// </summary>
        /// <param name="piezoConfiguration">The piezo configuration.</param>
        protected void InitializeBase(PiezoConfiguration piezoConfiguration)
        {
            this.Model = this.SettingsOptions.Model();
            _deviceConfiguration = piezoConfiguration;
            // ConnectionText is set here from IsConnected, but UpdateStatusDisplay later replaces
            // it with "Unplugged" or the connection state's own text.
            this.ConnectionText = _integratedPrecisionPiezo.IsConnected ? "Yes" : "No";
            _jogParamsViewModel.Initialize(_integratedPrecisionPiezo, _deviceConfiguration, _deviceSettingsFactory);
            // The jog parameters are initialized before the base so they exist when base
            // initialization and RefreshDisplay run, since RefreshDisplay refreshes the jog
            // parameters.
            base.InitializeBase(_deviceConfiguration);
            ConnectionState.SetState(_integratedPrecisionPiezo.GetConnectionState());
            this.RefreshDisplay();
            if (_integratedPrecisionPiezo.Device.IsConnected)
            {
                _integratedPrecisionPiezo.FetchDeviceInfo();
                // Polling at 250 ms starts only when the device is connected; Disconnect stops it.
                _integratedPrecisionPiezo.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                // Settings options and the model name are taken from the device only when
                // connected; otherwise the model comes from the default PiezoSettingsOptions
                // created in the constructor.
                SettingsOptions = _integratedPrecisionPiezo.GetSettingsOptions();
                this.Model = this.SettingsOptions.Model();
            }
            
            // This runs on every initialize, connected or not, and blocks the calling thread for
            // 100 ms.
            UpdateIsExternallyControlled();
        }

        private void UpdateIsExternallyControlled()
        {
            // The IO parameters are requested from the device and then read back after a fixed 100
            // ms wait. If the reply takes longer, GetIOParams may return the previous values and
            // the external-only flag will lag until the next call.
            _integratedPrecisionPiezo.Channel.RequestIOParams();
            System.Threading.Thread.Sleep(100); // delay to ensure settings are applied
            var ioParams = _integratedPrecisionPiezo.Channel.GetIOParams();
            // Only the ExtOnly control source inhibits software controls; every other source
            // leaves the jog and set controls enabled, subject to their other conditions.
            IsExternallyControlledOnly = (ioParams.ControlSrc ==IOSettings.IPPIOControlModes.ExtOnly);
        }

        /// <summary>
        /// Checks the jog parameter updates. If the parameters are updated then show a dialog box prompting the user to confirm
        /// the update
        /// </summary>
        /// <returns><c>true</c> if the operation should continue, <c>false</c> otherwise</returns>
        protected bool CheckJogParamUpdates()
        {
            // With nothing modified, no dialog is shown and the action goes ahead.
            if (_jogParamsViewModel != null && _jogParamsViewModel.Modified)
            {
                // Yes downloads the modified jog settings before continuing, No continues with the
                // settings already on the device, and Cancel or closing the box aborts the action.
                switch (MessageBox.Show("The jog settings have been modified but not downloaded to the device" + Environment.NewLine + "Do you wish to apply the updated settings, Yes or No", "Settings not updated", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk))
                {
                    case MessageBoxResult.Yes:
                        _jogParamsViewModel.ClickSetCommand.Execute(null);
                        return true;
                    case MessageBoxResult.No:
                        return true;
                    case MessageBoxResult.Cancel:
                        return false;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates the status display.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            // Reset is offered only while the device is disconnected.
            ResetVisibility = !ConnectionState.Connected;
            // An unplugged USB state takes priority over the connection state's own text.
            this.ConnectionText = _integratedPrecisionPiezo.USBConnected == ThorlabsConnectionManager.ConnectionStates.Disconnected ? "Unplugged" : ConnectionState.ConnectedText;
            this.StatusText = "IsReady";

            DisplayOutputBase.UpdateDisplay();
        }

        /// <summary>
        /// Applies the settings.
        /// </summary>
        /// <param name="settings">The deviceSettings.</param>
        /// <param name="persist"></param>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _integratedPrecisionPiezo.SetSettings(settings, persist);
            this.RefreshDisplay();
            this.SetSettingsUpdated();
            UpdateSettings(settings);
        }

        /// <summary>
        /// Gets the jog parameters.
        /// </summary>
        /// <value>
        /// The jog parameters.
        /// </value>
        public ExtJogParamsViewModel JogParameters
        {
            get
            {
                return _jogParamsViewModel;
            }
        }

        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <value>
        /// The device configuration.
        /// </value>
        public PiezoConfiguration? DeviceConfiguration
        {
            get
            {
                return this._deviceConfiguration;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsReady
        {
            get
            {
                return _isReady;
            }
            set
            {
                if (_isReady != value)
                {
                    _isReady = value;
                    RaisePropertyChanged(() => IsReady);
                    RaisePropertyChanged(() => IsForwardButtonEnabled);
                    RaisePropertyChanged(() => IsReverseButtonEnabled);
                }
            }
        }

        /// <summary>
        /// Gets the device settings title.
        /// </summary>
        /// <value>
        /// The device settings title.
        /// </value>
        public string? DeviceSettingsTitle
        {
            get
            {
                return this._deviceConfiguration.DeviceSettingsGenericName;
            }
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public string Model
        {
            get { return _model; }
            set { 
                _model = value;
                RaisePropertyChanged(() => this.Model);
            }
        }

        /// <summary>
        /// Refreshes the configuration.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            // Settings are re-applied only if they initialize within 5 s; otherwise the current
            // configuration is left untouched.
            if (_integratedPrecisionPiezo.Device.IsConnected && _integratedPrecisionPiezo.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                // The configuration is re-read from stored settings by serial number and applied
                // without persisting.
                _integratedPrecisionPiezo.SetSettings(this.AttachToSettings(SerialNumber), false);
            }
        }

        internal void IdentifyDevice()
        {
            _integratedPrecisionPiezo?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _integratedPrecisionPiezo?.EnableDevice();
        }

        private void DisableDevice()
        {
            _integratedPrecisionPiezo.DisableDevice();
        }

        /// <summary>
        /// Sets the Zero level.
        /// </summary>
        protected virtual void SetZero()
        {
            _integratedPrecisionPiezo?.SetZero();
        }

        /// <summary>
        /// Sets the voltage.
        /// </summary>
        protected virtual void SetVoltage()
        {
            if (this._integratedPrecisionPiezo != null)
            {
                // The target is sent in the unit of the current mode: volts, percent of travel or
                // position. Any other mode sends nothing.
                switch (this.TargetControllerBase.Mode)
                {
                    case DeviceUnits.ControlDisplayModes.ModeVolts:
                        _integratedPrecisionPiezo.SetOutputVoltage(this.TargetControllerBase.Target);
                        break;
                    case DeviceUnits.ControlDisplayModes.ModePercent:
                        _integratedPrecisionPiezo.SetPercentageTravel(TargetControllerBase.Target);
                        break;
                    case DeviceUnits.ControlDisplayModes.ModePosition:
                        _integratedPrecisionPiezo.SetPosition(TargetControllerBase.Target);
                        break;
                }
            }

            // The target entry is closed even when no device is attached and nothing was sent.
            this.TargetControllerBase.IsOpen = false;
        }

        /// <summary>
        /// Determines whether this instance [can set voltage].
        /// </summary>
        /// <returns><c>true</c> if this instance [can set voltage]; otherwise, <c>false</c>.</returns>
        private bool CanSetVoltage()
        {
            return this.IsReady;
        }

        public bool ReverseButtonPressed
        {
            get { return _jogReverseButtonPressed; }
            set {
                // The property change notifications fire on every set, but jogging starts or stops
                // only on a real transition, so setting the same value twice never sends a second
                // start or stop.
                var oldValue = _jogReverseButtonPressed;
                _jogReverseButtonPressed = value;
                this.RaisePropertyChanged(() => ReverseButtonPressed);
                this.RaisePropertyChanged(() => IsReverseButtonEnabled);
                if (oldValue != value)
                {
                    if (value)
                    {
                        // Pressing first runs a single jog step (after the modified-jog-settings
                        // prompt), then starts continuous jogging in the current target mode.
                        // Cancelling the prompt does neither.
                        if (CheckJogParamUpdates())
                        {
                            _integratedPrecisionPiezo.JogBack();
                            _integratedPrecisionPiezo.StartJogging(PiezoJogDirection.Backward, TargetControllerBase.Mode);
                        }
                    }
                    else
                    {
                        // Releasing always sends StopJogging, whichever direction was active.
                        _integratedPrecisionPiezo.StopJogging();
                    }
                }
            }
        }

        
        public bool ForwardButtonPressed
        {
            get { return _jogForwardButtonPressed; }
            set {
                var oldValue = _jogForwardButtonPressed;
                _jogForwardButtonPressed = value;
                this.RaisePropertyChanged(() => ForwardButtonPressed);
                this.RaisePropertyChanged(() => IsForwardButtonEnabled);
                if (oldValue != value)
                {
                    if (value)
                    {
                        // Pressing first runs a single jog step (after the modified-jog-settings
                        // prompt), then starts continuous jogging forwards. Cancelling the prompt
                        // does neither.
                        if (CheckJogParamUpdates())
                        {
                            _integratedPrecisionPiezo.JogForward();
                            _integratedPrecisionPiezo.StartJogging(PiezoJogDirection.Forward, TargetControllerBase.Mode);
                        }
                    }
                    else
                    {
                        _integratedPrecisionPiezo.StopJogging();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is forward enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is forward enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsForwardButtonEnabled
        {
            get
            {
                // A pressed button stays enabled while busy, so the release can still reach the
                // binding and stop the jog; otherwise it is enabled only when ready. External-only
                // control or zeroing always disables it.
                return !IsExternallyControlledOnly && (IsReady || ForwardButtonPressed) && !DeviceStatus.IsZeroing;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is reverse enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is reverse enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsReverseButtonEnabled
        {
            get
            {
                // Same rule as the forward button: held-down state keeps it enabled while busy, so
                // the release is delivered.
                return !IsExternallyControlledOnly && (IsReady || ReverseButtonPressed) && !DeviceStatus.IsZeroing;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the set target section is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is set enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSetButtonEnabled
        {
            get
            {
                // Unlike the jog buttons, this does not depend on IsReady; CanSetVoltage on the
                // command checks readiness separately.
                return !IsExternallyControlledOnly && !DeviceStatus.IsZeroing;
            }
        }
        
        /// <summary>
        /// Executes the jog back command.
        /// </summary>
        private void JogBack()
        {
            if (CheckJogParamUpdates())
            {
                _integratedPrecisionPiezo.JogBack();
            }
        }

        /// <summary>
        /// Executes the jog forward command.
        /// </summary>
        private void JogForward()
        {
            if (CheckJogParamUpdates())
            {
                _integratedPrecisionPiezo.JogForward();
            }
          
        }

        /// <summary>
        /// Gets the target controller base.
        /// </summary>
        /// <value>
        /// The target controller base.
        /// </value>
        protected TargetControlBaseViewModel TargetControllerBase { get; }

        /// <summary>
        /// Gets the display output base.
        /// </summary>
        /// <value>
        /// The display output base.
        /// </value>
        protected DisplayOutputBaseViewModel DisplayOutputBase { get; set; }

        #region IDeviceViewModel implementation

        /// <summary>
        /// Implementation of IDeviceViewModel.DeviceInfo
        /// </summary>
        DeviceInfo IDeviceViewModel.DeviceInfo => base.DeviceInfo;

        /// <summary>
        /// Implementation of IDeviceViewModel.DeviceTitle
        /// </summary>
        string IDeviceViewModel.DeviceTitle => base.DeviceTitle;

        /// <summary>
        /// Implementation of IDeviceViewModel.IsSimulation
        /// </summary>
        bool IDeviceViewModel.IsSimulation => base.IsSimulation;

        /// <summary>
        /// Implementation of IDeviceViewModel.DisplayType
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return base.DisplayType; }
            set { base.DisplayType = value; }
        }

        /// <summary>
        /// Implementation of IDeviceViewModel.SettingsUpdated
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
        }

        /// <summary>
        /// Implementation of IDeviceViewModel.DeviceReference
        /// </summary>
        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return base.DeviceReference; }
        }

        /// <summary>
        /// Implementation of IDeviceViewModel.DeviceErrorUpdate
        /// </summary>
        event EventHandler<ErrorUpdateBaseEventArgs>? IDeviceViewModel.DeviceErrorUpdate
        {
            add { base.DeviceErrorUpdate += value; }
            remove { base.DeviceErrorUpdate -= value; }
        }

        // implementation of IDeviceViewModel.DeviceStopActivated
        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add { base.DeviceStopActivated += value; }
            remove { base.DeviceStopActivated -= value; }
        }

        /// <summary>
        /// Populate dynamic debugging inputs when sub-panel is enabled
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        /// <summary>
        /// Remove dynamic debugging inputs when sub-panel is enabled
        /// </summary>
        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }

        #endregion //IDeviceViewModel implementation

        #region Public Properties

        public IntegratedPiezoStatusViewModel DeviceStatus { get; }

        /// <summary>
        /// Gets or sets the dialog.
        /// </summary>
        /// <value>
        /// The settings Dialog.
        /// </value>
        public ISettingsFactory? SettingsFactory { get; set; }

        /// <summary>
        /// Gets or sets the show device information
        /// </summary>
        /// <value>
        /// The show device info factory
        /// </value>
        public IDeviceInfoFactory? ShowDeviceInfoFactory { get; set; }

        private bool _showChannel;

        /// <summary>
        /// Gets or sets a value indicating whether to show the piezo channel number.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [should show channel]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowChannel
        {
            get
            {
                return _showChannel;
            }
            set
            {
                _showChannel = value;
                RaisePropertyChanged(() => ShowChannel);
            }
        }

        private bool _isExternallyControlledOnly;
        private string? _identityString;
        private ICommand? _getSettingsCommand;
        private bool _isDeviceValid;
        private string? _maxTravel;

        /// <summary>
        /// Used to determine if the device software controls are permitted. Based on IO settings control source mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if software controls are notminhibited; <c>false</c> to inhibit software controls.
        /// </value>
        public bool IsExternallyControlledOnly
        {
            get { return _isExternallyControlledOnly; }
            set
            {
                _isExternallyControlledOnly = value;
                RaisePropertyChanged(()=>IsForwardButtonEnabled);
                RaisePropertyChanged(()=>IsReverseButtonEnabled);
                RaisePropertyChanged(()=>IsExternallyControlledOnly);
                RaisePropertyChanged(()=>IsSetButtonEnabled);
            }
        }
        #endregion

        #region Piezo Attachment

        /// <summary>
        /// Attaches to settings.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        /// <returns></returns>
        protected DeviceSettings AttachToSettings(string serialNo)
        {
            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(new IntegratedPrecisionPiezoConfiguration(serialNo));
        }

        private static System.Windows.Media.Imaging.BitmapImage? _getImageLarge;
        private static System.Windows.Media.Imaging.BitmapImage? _getImageSmall;
        
        public static System.Windows.Media.Imaging.BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                // The small and large images are each created once and shared by all instances.
                return _getImageSmall ?? (_getImageSmall = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.IntegratedPrecisionPiezoUI;component/Images/CT1P_128x128.png")));
            }

            return _getImageLarge ?? (_getImageLarge = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.IntegratedPrecisionPiezoUI;component/Images/CT1P_800x600.png")));
        }

        public System.Windows.Media.Imaging.BitmapImage SmallDeviceImage => GetImage(false);

        public System.Windows.Media.Imaging.BitmapImage DeviceImage => GetImage(true);

        /// <summary>
        /// Gets the piezo device.
        /// </summary>
        /// <value>
        /// The piezo device.
        /// </value>
        public IntegratedPrecisionPiezoModel PiezoDevice => _integratedPrecisionPiezo;

        /// <summary>
        /// Initializes the specified start up settings mode.
        /// </summary>
        /// <exception cref="NullReferenceException">Current Device Settings Null</exception>
        /// <param name="startupSettingsMode">Start up condition</param>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            Identity = SerialNumber;

            EventLogManager.DefaultLogger.RecordDiagnostic(SerialNumber, "DisplayViewModel", "calls WaitForSettingsInitialized");
            // The wait result is ignored; a timeout surfaces as missing settings or configuration
            // in the check below.
            _integratedPrecisionPiezo.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            // Get the configuration.
            var configuration = _integratedPrecisionPiezo.GetPiezoConfiguration(Identity, startupSettingsMode);
            var currentSettings = _integratedPrecisionPiezo.PiezoDeviceSettings;
            // Initialization stops here if either the settings or the configuration is missing.
            // Nothing has been subscribed or started yet, so nothing needs undoing.
            if (currentSettings == null || configuration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available" );
                throw new NullReferenceException("Current Device Settings Null");
            }

            // The status subscription is made before InitializeBase so that status changes are
            // received once polling starts there. Uninitialize removes this same handler.
            _integratedPrecisionPiezo.Channel.StatusChanged += StatusChanged;
            this.InitializeBase(configuration);
            UpdateSettings(currentSettings);

            // GetMaxTravel is divided by 10 for display in micrometres: a value of 200 shows as
            // "20 µm".
            MaxTravel = (_integratedPrecisionPiezo.GetMaxTravel() / 10M).ToString() + " µm";
            this.UpdateStatusBitsDisplay(_integratedPrecisionPiezo.Status);
            // The channel number is shown only for the MultiDevice device type.
            ShowChannel = _integratedPrecisionPiezo.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDevice;

            _deviceLocking.Refresh();
        }

        /// <inheritdoc/>
        public override void Uninitialize()
        {
            // The handler is detached before Disconnect clears the model reference, so no status
            // event arrives for a disconnected view.
            _integratedPrecisionPiezo.Channel.StatusChanged -= StatusChanged;
            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        protected void Disconnect()
        {
            _integratedPrecisionPiezo.StopPolling();
            // After this the model reference is null. Members that use it without a null check
            // will throw if called later.
            this._integratedPrecisionPiezo = null;
        }
        
        /// <summary>
        /// Gets the rack information.
        /// </summary>
        /// <value>
        /// The rack information.
        /// </value>
        public RackDeviceInfo RackInfo { get { return _integratedPrecisionPiezo.DeviceInfo as RackDeviceInfo; } }

        // show device information
        public void ShowDeviceInfo()
        {
            // Nothing is shown without a factory or channel info.
            if (ShowDeviceInfoFactory != null && _integratedPrecisionPiezo != null && _integratedPrecisionPiezo.ChannelInfo != null)
            {
                // A new image is built for each call instead of using the shared large image, and
                // it is shown faded at 0.35 opacity.
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.IntegratedPrecisionPiezoUI;component/Images/CT1P_800x600.png");
                image.EndInit();
                var imageData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image,
                    Opacity = 0.35m
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_integratedPrecisionPiezo.DeviceInfo as SingleDeviceInfo, imageData);
            }
        }


        public void ImplementSettings(bool persist)
        {
            ThorlabsIntegratedPrecisionPiezoSettings deviceSettings = ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(DeviceConfiguration);
            this.ApplySettings(deviceSettings, persist);
        }

        protected override void RefreshDisplay()
        {
            _jogParamsViewModel.RefreshDisplay();
        }

      
        private string InitDeviceConfig()
        {
            ThorlabsIntegratedPrecisionPiezoSettings deviceSettings = ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(DeviceConfiguration);
            string deviceType = "IntegratedPrecisionPiezo";

            // Default settings are cloned for this device type ID only the first time, so existing
            // saved settings are never overwritten.
            if (!(DeviceSettingsManager.Instance.IsDeviceSettingsKnown(deviceType, DeviceConfiguration.DeviceTypeID)))
            {
                DeviceSettingsManager.Instance.CloneSettings(deviceSettings, deviceType, SerialNumber,
                    DeviceConfiguration.DeviceTypeID, "Default");
            }

            return deviceType;
        }


        public Action<Window>? CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window>? settingsAction = null;

            // Settings are selected only when the device does not already know its settings. If
            // auto-selection needs no user, settings are applied at once and null is returned;
            // otherwise the selection is deferred to an action run later with a parent window.
            if (!_integratedPrecisionPiezo.IsSettingsKnown && SettingsFactory != null && _integratedPrecisionPiezo != null)
            {
                string deviceType = InitDeviceConfig();

                var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, deviceType, DeviceTitle, DeviceReference.Device.Fullname);
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    settingsAction = parent =>
                        {
                            // Settings are applied only if the user confirms a selection; a cancel
                            // leaves the device settings unchanged.
                            if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                            {
                                DeviceConfiguration.UpdateCurrentConfiguration();
                                this.ImplementSettings(false);
                            }
                        };
                }
            }

            return settingsAction;
        }

        public void CheckDeviceSettings(bool reset)
        {
            if (!_integratedPrecisionPiezo.IsSettingsKnown && SettingsFactory != null && _integratedPrecisionPiezo != null)
            {
                string deviceType = InitDeviceConfig();

                // This blocking form applies settings only when the user confirms a selection.
                if (SettingsFactory.SelectActuator(DeviceConfiguration, deviceType, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        #endregion

        #region Show Settings

        /// <summary>
        /// Gets the click settings command.
        /// </summary>
        /// <value>
        /// The click settings command.
        /// </value>
        public ICommand ClickSettingsCommand
        {
            get
            {
                return this._getSettingsCommand ?? (this._getSettingsCommand = new RelayCommand(() => this.ShowSettings()));
            }
        }

        /// <summary>
        /// Gets the settings options.
        /// </summary>
        /// <value>
        /// The settings options.
        /// </value>
        public PiezoSettingsOptions SettingsOptions { get; set; }

        /// <summary>
        /// Shows the settings.
        /// </summary>
        public void ShowSettings()
        {
            if (this.SettingsFactory != null && _integratedPrecisionPiezo != null)
            {
                // The settings dialog decides whether the applied settings are persisted, through
                // its persist out value.
                if (SettingsFactory.ShowSettings(this.DeviceConfiguration, this.SettingsOptions, _integratedPrecisionPiezo, out bool persist, DeviceStatus.IsClosedLoop))
                {
                    this.ImplementSettings(persist);
                    // The settings apply step does not leave the IO control source current at
                    // once, so the external-only flag is read again after applying.
                    UpdateIsExternallyControlled();// need this as update above is async (with delay)
                }
            }
        }

       
        /// <summary>
        /// Updates the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        protected void UpdateSettings(DeviceSettings settings)
        {
            if (_integratedPrecisionPiezo.PiezoDeviceSettings is ThorlabsIntegratedPrecisionPiezoSettings ipeSettings)
            {
                // The minimum comes from the channel and the maximum from the output voltage range
                // in the current settings. When the settings are not the integrated type, the
                // range is left as it was.
                TargetController.SetVoltageRange(_integratedPrecisionPiezo.Channel.GetMinOutputVoltage(), ipeSettings.OutputVoltageRange.MaxOutputVoltage);
            }
            // Listeners are notified even when the voltage range was not updated.
            OnUpdateState?.Invoke();
        }
        #endregion
        #region Delegates
        public delegate void OnUpdateStateDelegate();

        public delegate void OnUpdateStatusDelegate(IPiezoStatus status);
        #endregion

        #region OnFunding Methods

        public IntegratedPiezoStatusViewModel IntegratedDeviceStatus => DeviceStatus;

        #endregion OnFunding Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is device valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is device valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsDeviceValid
        {
            get
            {
                return _isDeviceValid;
            }
            set
            {
                _isDeviceValid = value;
                RaisePropertyChanged(() => this.IsDeviceValid);
            }
        }

        /// <summary>
        /// Gets or sets the identity.
        /// </summary>
        /// <value>
        /// The identity.
        /// </value>
        public string? Identity
        {
            get
            {
                return _identityString;
            }
            set
            {
                _identityString = value;
                RaisePropertyChanged(() => this.Identity);
            }
        }

        /// <summary>
        /// Gets or sets the maximum travel string
        /// </summary>
        /// <value>
        /// The maximum travel string.
        /// </value>
        public string? MaxTravel
        {
            get
            {
                return _maxTravel;
            }
            set
            {
                _maxTravel = value;
                RaisePropertyChanged(() => this.MaxTravel);
            }
        }

        #endregion
        #region Update UI

        // part of CommonDisplayViewModel.UpdateUI
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Only the piezo control section triggers a jog parameter update; other settings
            // sections are ignored here.
            if (settingsID == DeviceSettingsSectionIDs.PiezoControlSettings)
            {
                this.JogParameters.Update();
            }
        }

        /// <summary>
        /// Statuses the changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void StatusChanged(object sender, PiezoStatusEventArgs e)
        {
            // Status bits are applied first because they set IsReady and IsZeroing, which the
            // enablement notifications at the end of this handler depend on.
            UpdateStatusBitsDisplay(e.Status);
           
            // Update the display mode if necessary.
            var displayViewModel = this.DisplayOutput;

            // In closed loop the target and jog parameters are forced into percent mode, and in
            // open loop into volts. This runs on every status change, so a mode the user picks by
            // hand is overwritten by the next status update.
            if (e.Status.IsClosedLoop)
            {
                // Percent is added to the permitted display modes only when it is absent, so
                // repeated status events do not reset the display's mode set.
                if (!displayViewModel.PermittedModes.HasFlag(DeviceUnits.ControlDisplayModes.ModePercent))
                {
                    displayViewModel.SetPermittedModes(DeviceUnits.ControlDisplayModes.ModePercent);
                }
                this.TargetController.SetMode(DeviceUnits.ControlDisplayModes.ModePercent);
                this.JogParameters.RefreshParameters(DeviceUnits.ControlDisplayModes.ModePercent);
            }
            else
            {
                // The permitted modes are reset to volts only when volts is already among them;
                // otherwise the permitted set stays as it is.
                if (displayViewModel.PermittedModes.HasFlag(DeviceUnits.ControlDisplayModes.ModeVolts))
                {
                    displayViewModel.SetPermittedModes(DeviceUnits.ControlDisplayModes.ModeVolts);
                }

                this.TargetController.SetMode(DeviceUnits.ControlDisplayModes.ModeVolts);
                this.JogParameters.RefreshParameters(DeviceUnits.ControlDisplayModes.ModeVolts);
            }

            // Both volts and percent data are pushed on every status, whatever the loop mode, so
            // switching display mode always has current values to show.
            displayViewModel.SetModeData(DeviceUnits.ControlDisplayModes.ModeVolts, e.Status.Voltage);
            // Position is scaled against 32767 to give a percentage of travel: a raw position of
            // 16383 shows as about 49.998%, and 32767 shows as exactly 100%. The decimal cast
            // keeps the division from truncating to an integer.
            displayViewModel.SetModeData(DeviceUnits.ControlDisplayModes.ModePercent, ((decimal)e.Status.Position) / 32767m * 100m);

            // Update the displays.
            
            displayViewModel.UpdateDisplay();
            OnUpdateStatus?.Invoke(e.Status);

            // Update button hold.
            RaisePropertyChanged(() => IsForwardButtonEnabled);
            RaisePropertyChanged(() => IsReverseButtonEnabled);
            RaisePropertyChanged(() => IsSetButtonEnabled);
            
        }

        /// <summary>
        /// Updates the status bits display.
        /// </summary>
        /// <param name="status">The status.</param>
        protected virtual void UpdateStatusBitsDisplay(IPiezoStatus status)
        {
            this.DeviceStatus.UpdateStatus(status);
            // IsReady follows the base busy state after DeviceStatus is updated, and the target
            // entry is enabled exactly when ready.
            this.IsReady = !this.IsBusy;
            this.TargetControllerBase.TargetEnabled = this.IsReady;
        }

        /// <summary>
        /// These casts return null if the base members hold other view model types; the constructor
        /// sets the matching types.
        /// </summary>
        public TargetControlViewModel TargetController => TargetControllerBase as TargetControlViewModel;

        public DisplayOutputViewModel DisplayOutput => DisplayOutputBase as DisplayOutputViewModel;
        private readonly string _stageName = "CT1P";

        /// <summary>
        /// Gets the stage name.
        /// </summary>
        public string StageName => _stageName;

        public bool FixedStageName => true;

        public string SoftwareDisabledMessage => "Controls are disabled - device control mode is set to 'external only' in settings";

        #endregion
    }
}
