/*
 * Drives the display of a KCube NanoTrak device and connects the device model, a status view
 * model, a settings summary and a circle-position graphic. After construction, Initialize must be
 * called: it loads the configuration and settings, subscribes to status, scanning and graphic
 * events, seeds every display and starts polling if the device is connected. Settings changes go
 * through ShowSettings or CheckDeviceSettings into ImplementSettings and ApplySettings, which push
 * them to the model and refresh all displays. Uninitialize removes the same subscriptions, stops
 * polling, disconnects and drops the model reference; the members that null-check the model then
 * do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using static Thorlabs.MotionControl.GenericNanoTrakCLI.ControlParameters.KTIARangeParameters;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;
using Thorlabs.MotionControl.KCube.NanoTrakCLI;
using Thorlabs.MotionControl.KCube.NanoTrakUI.Model;

using Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels.FactoryInterfaces;

using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;
using DeviceSettingsUseOptionType = Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration.DeviceSettingsUseOptionType;


namespace Thorlabs.MotionControl.KCube.NanoTrakUI.ViewModels
{
    /// <summary>
    /// View model behind one NanoTrak device panel, building on the shared display base and exposed
    /// to the host through IDeviceViewModel and IDisplayViewModel.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel, IDisplayViewModel
    {

        /// <summary>
        /// Set by the constructor and cleared by Disconnect, so handlers that can run after
        /// Uninitialize check it for null first.
        /// </summary>
        private KCubeNanoTrakModel _nanoTrakModel;
        /// <summary>
        /// Firmware version captured in Initialize; the parameterless ShowSettings passes it on,
        /// and it stays null until then.
        /// </summary>
        private Version _version;        

        /// <summary>
        /// Each command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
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

        /// <summary>
        /// Assigned by the host; while it is null, ShowSettings, CheckDeviceSettings and
        /// CheckAndDeferDeviceSettings do nothing.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Assigned by the host; ShowDeviceInfo does nothing while it is null.
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public MoreBarViewModel MoreBarView { get; }

        /// <summary>
        /// Created with the object so the PositionGraphic binding and the event hookups in
        /// Initialize always find an instance.
        /// </summary>
        private readonly PositionGraphicViewModel _positionGraphic = new PositionGraphicViewModel();

        /// <summary>
        /// The model must not be null, because its NanoTrak.DeviceID is read for the base
        /// constructor before the body runs.
        /// </summary>
        public DisplayViewModel(KCubeNanoTrakModel nanoTrakModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsNanoTrakSettingsFactory(), nanoTrakModel, displayType, nanoTrakModel.NanoTrak.DeviceID)
        {
            _nanoTrakModel = nanoTrakModel;
            // The status view model gets a range view model that starts at KTIARange.Range2.
            KCubeRangeViewModel rangeViewModel = new KCubeRangeViewModel(KTIARange.Range2);

            _status = new KCubeNanoTrakStatusViewModel(ConnectionState, _nanoTrakModel, rangeViewModel);
            DisplayType = displayType;
            MoreBarView = new MoreBarViewModel();
            // The locking view model is tied to the more-bar and to the NanoTrak device, then
            // added to the bar so it shows there.
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _nanoTrakModel.NanoTrak);

            MoreBarView.Add(_deviceLocking);
        }

        readonly KCubeNanoTrakStatusViewModel _status;

        /// <summary>
        /// Stays null until Initialize loads it; DeviceConfiguration and DeviceSettingsTitle depend
        /// on it.
        /// </summary>
        private NanoTrakConfiguration _deviceConfiguration;

        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;

        bool _isReady;
        private bool _isScanning;

        private readonly DeviceLockingViewModel _deviceLocking;

        /// <summary>
        /// One-time initialization.
        /// </summary>
        public void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Blocks for up to the default settings timeout and ignores the result; the null check
            // on the settings below handles a timeout.
            _nanoTrakModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            _deviceConfiguration = _nanoTrakModel.GetNanoTrakConfiguration(SerialNumber, startupSettingsMode);
            _nanoTrakModel.FetchDeviceInfo();
            // Device info must be fetched before the firmware version is read from it.
            _version = _nanoTrakModel.DeviceInfo.FirmwareVersion;            

            var nanoTrakSettings = _nanoTrakModel.NanoTrakDeviceSettings;
            // The panel cannot work without both settings and configuration, so a warning is
            // logged and initialization stops with an exception before any event is hooked.
            if (nanoTrakSettings == null || _deviceConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
            // If the settings are not the ThorlabsNanoTrakSettings type, the cast yields null and
            // the scale setup is skipped.
            SetPositionGraphicScales(nanoTrakSettings as ThorlabsNanoTrakSettings);

            ConnectionText = _nanoTrakModel.IsConnected ? "Yes" : "No";

            // The base class is given the configuration before the event hookups and the first
            // refresh, which read base members such as ConnectionState.
            InitializeBase(_deviceConfiguration);            

            // Every handler attached here is detached again in Uninitialize.
            _nanoTrakModel.Device.StatusUpdate += StatusUpdate;
            _nanoTrakModel.NanoTrak.ScanningUpdate += NanoTrakOnScanningUpdate;

            DeviceStatus.CircleDefUpdate += DeviceStatus_CircleDefUpdate;
            DeviceStatus.CircleDiameterChanged += DeviceStatus_CircleDiameterChanged;
            PositionGraphic.OutputChanged += PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged += PositionGraphic_PropertyChanged;

            // Syncs the connection indicator with the model before the first refresh, so the
            // status text matches the actual link.
            ConnectionState.SetState(_nanoTrakModel.GetConnectionState());
            RefreshDisplay();

            // Initialize display
            UpdateStatusBitsDisplay(_nanoTrakModel.Status);

            UpdateStatusDisplay(nanoTrakSettings as ThorlabsNanoTrakSettings);
            _settingsDisplay.UpdateValues(nanoTrakSettings as ThorlabsNanoTrakSettings);
            
            // Sets the nudge step sizes of the graphic from the GUI settings; ApplySettings
            // updates them again whenever settings change.
            _positionGraphic.NudgeX = nanoTrakSettings.GUI.RelativeCircleHorizontalIncrements;
            _positionGraphic.NudgeY = nanoTrakSettings.GUI.RelativeCircleVerticalIncrements;

            #region Startup Polling
            // Polling and the first circle position are only asked for from a connected device;
            // when it is offline the graphic keeps its default point.
            if (_nanoTrakModel.IsConnected)
            {
                _nanoTrakModel.FetchDeviceInfo();
                _nanoTrakModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);
                var position = _nanoTrakModel.GetCirclePosition();
                // Places the output marker at the device's current circle position at startup.
                PositionGraphic.OutputPoint.SetPosition(position.ToPoint());
            }
            #endregion

            // Run last so the lock state reflects the fully initialized device.
            _deviceLocking.Refresh();
        }

        /// <summary>
        /// Copies the circle geometry reported by the status view model onto the output marker,
        /// with the X and Y radii packed into one Point.
        /// </summary>
        private void DeviceStatus_CircleDefUpdate(object sender, NanoTrakStatusBaseViewModel<GenericNanoTrakUI.Model.KCubeNanoTrakModel, KCubeNanoTrakStatus>.CircleDefUpdateEventArgs e)
        {
            PositionGraphic.OutputPoint.Diameter = e.Diameter;
            PositionGraphic.OutputPoint.Radius = new Point(e.XRadius, e.YRadius);
        }

        /// <summary>
        /// The two images are built once per process, kept in static fields and shared by every
        /// instance; large selects the big image.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.NanoTrakUI;component/Images/NanoTrak.png")));                
            }
            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.NanoTrakUI;component/Images/NanoTrakLarge.png")));            
        }
        static BitmapImage _getImageLarge;
        static BitmapImage _getImageSmall;

        public BitmapImage SmallDeviceImage
        {
            get { return GetImage(false); }
        }

        public BitmapImage DeviceImage
        {
            get { return GetImage(true); }
        }

        /// <summary>
        /// Handlers are detached before the base teardown and before Disconnect, so no status or
        /// scanning callback reaches a view model whose model is being released.
        /// </summary>
        public override void Uninitialize()
        {
            DeviceStatus.CircleDefUpdate -= DeviceStatus_CircleDefUpdate;
            DeviceStatus.CircleDiameterChanged -= DeviceStatus_CircleDiameterChanged;
            PositionGraphic.OutputChanged -= PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged -= PositionGraphic_PropertyChanged;
            _nanoTrakModel.Device.StatusUpdate -= StatusUpdate;
            _nanoTrakModel.NanoTrak.ScanningUpdate -= NanoTrakOnScanningUpdate;
            base.Uninitialize();
            Disconnect();
        }

        /// <summary>
        /// Called for each settings section that changed, and refreshes only the part of the
        /// display that the section affects; other sections are ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.NanoTrakGUISettings:
                    // The type pattern skips the update when the settings object is not the
                    // NanoTrak settings type.
                    if (currentSettings is ThorlabsNanoTrakSettings gui)
                    {
                        SetPositionGraphicScales(gui);
                    }
                    break;
                case DeviceSettingsSectionIDs.NanoTrakControlModeSettings:
                case DeviceSettingsSectionIDs.NanoTrakTrackingSettings:
                    if (currentSettings is ThorlabsNanoTrakSettings nanoTrakSettings)
                    {
                        _settingsDisplay.UpdateValues(nanoTrakSettings);
                    }
                    break;
                // A lock-state change only needs the locking indicator refreshed.
                case DeviceSettingsSectionIDs.KCubeLockState:
                    _deviceLocking.Refresh();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order matters: polling stops first, then a one-second pause lets in-flight polls finish
        /// before the device is disconnected and the reference dropped.
        /// </summary>
        private void Disconnect()
        {
            _nanoTrakModel.StopPolling();
            System.Threading.Thread.Sleep(1000);
            _nanoTrakModel.Disconnect(true);
            _nanoTrakModel = null;
        }

        /// <summary>
        /// Only the CircleDiameter change is handled: it switches the stored tracking settings to
        /// user diameter mode with the new value, then shows that value in the settings summary.
        /// </summary>
        private void DeviceStatus_CircleDiameterChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (e.Name == "CircleDiameter")
            {
                ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if (nanoTrakSettings != null)
                {
                    nanoTrakSettings.Tracking.DiameterMode = CircleParameters.CircleDiameterModes.User;
                    nanoTrakSettings.Tracking.UserDiameter = e.NewValue;
                }
                _settingsDisplay.UpdateCircleDiameter(e.NewValue);
            }
        }

        /// <summary>
        /// Copies the label toggle from the graphic into the GUI settings, so the choice is saved
        /// with the rest of the device settings.
        /// </summary>
        private void PositionGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_positionGraphic.DisplayLabels))
            {
                ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if (nanoTrakSettings != null)
                {
                    nanoTrakSettings.GUI.DisplayLabels = _positionGraphic.DisplayLabels;
                }
            }
        }

        #region Simulation Stuff
        /// <summary>
        /// Pushes calibration, circle diameter and input and display units from the settings into
        /// the status view model; null settings leave the display unchanged.
        /// </summary>
        private void UpdateStatusDisplay(ThorlabsNanoTrakSettings nanoTrakSettings)
        {
            if (nanoTrakSettings != null)
            {
                _status.SetAWCalibration(nanoTrakSettings.IOSettings.OutputCalibration);
                SetPositionGraphicScales(nanoTrakSettings);

                // A user-defined diameter is only forwarded in user mode; in other modes the
                // status keeps the diameter reported by the device.
                if (nanoTrakSettings.Tracking.DiameterMode == CircleParameters.CircleDiameterModes.User)
                {
                    _status.SetCircleDiameter(nanoTrakSettings.Tracking.UserDiameter, true);
                }

                _status.SetDisplayModes(nanoTrakSettings.IOSettings.InputSource, nanoTrakSettings.IOSettings.PowerInputUnit, nanoTrakSettings.IOSettings.IO1Unit, nanoTrakSettings.IOSettings.IO1UserUnit, nanoTrakSettings.IOSettings.VoltageCalibration);
            }
        }

        /// <summary>
        /// Sends the settings to the model, with persist passed through, then refreshes the status,
        /// marks the settings as updated, and updates the summary and graphic from the same object.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _nanoTrakModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();

            // The cast yields null for settings of another type; UpdateStatusDisplay checks for
            // that, and the graphic updates below are skipped.
            var nanoTrakSettings = settings as ThorlabsNanoTrakSettings;
            UpdateStatusDisplay(nanoTrakSettings);
            _settingsDisplay.UpdateValues(nanoTrakSettings);

            if(nanoTrakSettings != null)
            {
                _positionGraphic.NudgeX = nanoTrakSettings.GUI.RelativeCircleHorizontalIncrements;
                _positionGraphic.NudgeY = nanoTrakSettings.GUI.RelativeCircleVerticalIncrements;

                // The graphic gets new axis units and calibration, so labels and nudges match the
                // selected display mode.
                _positionGraphic.UpdateUnits(nanoTrakSettings.GUI.GetDisplayUnits(false), nanoTrakSettings.GUI.RelativeCircleCalibrationByMode);
            }

            
        }

        /// <summary>
        /// Scale and intercept are fixed and do not depend on the settings; only the label
        /// visibility comes from the GUI settings.
        /// </summary>
        private void SetPositionGraphicScales(ThorlabsNanoTrakSettings nanoTrakSettings)
        {
            if (nanoTrakSettings == null)
            {
                return;
            }
            _positionGraphic.XYScale = new Point(10, -10);
            _positionGraphic.XYIntercept = new Point(0, 10);

            _positionGraphic.DisplayLabels = nanoTrakSettings.GUI.DisplayLabels;
        }

        /// <summary>
        /// Builds a new KCube configuration for this view model's SerialNumber and returns the
        /// NanoTrak settings resolved from it.
        /// </summary>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            return ThorlabsNanoTrakSettings.GetSettings(new KCubeNanoTrakConfiguration(SerialNumber));
        }
        #endregion Simulation Stuff

        /// <summary>
        /// Opens the info dialog only when the factory, the model and its fetched device info all
        /// exist; otherwise it does nothing.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _nanoTrakModel != null && _nanoTrakModel.DeviceInfo != null)
            {
                // A new large device image is loaded here for the dialog, separate from the cached
                // static images.
                var img = new BitmapImage();
                img.BeginInit();
                img.UriSource = new Uri(@"pack://application:,,,/Thorlabs.MotionControl.KCube.NanoTrakUI;component/Images/NanoTrakLarge.png");
                img.EndInit();

                DeviceInfoViewModel.DeviceInfoData deviceInfoData = new DeviceInfoViewModel.DeviceInfoData()
                {
                    Image = img,
                };

                DeviceInfoViewModel.DeviceInfoData info = deviceInfoData;

                ShowDeviceInfoFactory.ShowDeviceInfo(_nanoTrakModel.DeviceInfo, info);
            }
        }

        /// <summary>
        /// Makes sure the default KCube settings name is registered for this device type by cloning
        /// the current settings under it, then returns that name for the selection dialogs.
        /// </summary>
        private string InitDeviceConfig()
        {
            ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);

            string settingsName = NanoTrakConfiguration.DefaultKCubeName;
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settingsName, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(nanoTrakSettings, settingsName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return settingsName;
        }

        /// <summary>
        /// Returns null if no selection is needed or an automatic choice was applied; otherwise it
        /// returns a callback that shows the selection dialog over the given window later.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> Callback = null;

            if(_nanoTrakModel.IsSettingsKnown == false && SettingsFactory != null && _nanoTrakModel != null)
            {
                string settingsName = InitDeviceConfig();

                SelectDeviceSettingsViewModel selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname);

                // Null from AutoSelectActuator means no user choice is needed, so the
                // configuration is updated and the settings applied right away.
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // The callback applies the settings only if the user confirms a selection; if
                    // the dialog is cancelled, nothing changes.
                    Callback = (Window parent) => {

                        if(SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }

            return Callback;
        }

        /// <summary>
        /// Blocking counterpart of CheckAndDeferDeviceSettings: the selection dialog opens
        /// immediately, and the settings are applied only when it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (_nanoTrakModel.IsSettingsKnown == false && SettingsFactory != null && _nanoTrakModel != null)
            {
                string settingsName = InitDeviceConfig();

                if (SettingsFactory.SelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Uses the firmware version stored during Initialize.
        /// </summary>
        public void ShowSettings()
        {
            ShowSettings(_version);
        }

        public void ShowSettings(Version version)
        {
            if (SettingsFactory != null && _nanoTrakModel != null)
            {
                ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if(nanoTrakSettings != null)
                {
                    // Before the dialog opens, the current power and IO1 display modes are copied
                    // from the status view into the settings, so the dialog shows what the panel
                    // is displaying.
                    nanoTrakSettings.IOSettings.PowerInputUnit = _status.DisplayMode;
                    nanoTrakSettings.IOSettings.IO1Unit = _status.IO1Mode;
                }

                // The dialog reports through persist whether the changes should be saved; nothing
                // is applied if it returns false.
                if (SettingsFactory.ShowSettings(DeviceConfiguration, _nanoTrakModel, version, out bool persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        /// <summary>
        /// Dragging the target on the graphic sets that point as the circle home position and then
        /// moves the circle there; if the model is released, the event is ignored.
        /// </summary>
        private void PositionGraphicOutputChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e)
        {
            if (_nanoTrakModel != null)
            {
                _nanoTrakModel.SetCircleHomePosition(new HVPosition(e.TargetPosition.X, e.TargetPosition.Y));
                _nanoTrakModel.HomeCircle();
            }
        }        

        /// <summary>
        /// Reset is offered only while disconnected; a USB link that is not connected shows as
        /// "Unplugged", overriding the base connection text.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
            ResetVisibility = ConnectionState.Connected == false;

            ConnectionText = _nanoTrakModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;


            StatusText = "IsReady";
            ConnectionState.SetState(ConnectionState.CurrentState);
            _status.UpdateDisplay();
        }

        /// <summary>
        /// A refresh redraws only the status view model.
        /// </summary>
        protected override void RefreshDisplay()
        {
            _status.UpdateDisplay();
        }        

        /// <summary>
        /// The marker follows the device position only while the user is not working the control,
        /// so a poll does not move a point that is being dragged.
        /// </summary>
        private void UpdateStatusBitsDisplay(KCubeNanoTrakStatus status)
        {
            DeviceStatus.UpdateStatus(status);

            if (!_positionGraphic.OutputPoint.DisplayInControl)
            {
                _positionGraphic.OutputPoint.SetPosition(status.CirclePosition.ToPoint(), true);
                _positionGraphic.UpdateXYLabelWithRealPoint(status.CirclePosition.ToPoint());
            }
               

            // Ready is the inverse of the base IsBusy flag at the moment of each status update.
            IsReady = IsBusy == false;
        }        

        /// <summary>
        /// Each status event from the device updates the status bits, the graphic marker and the
        /// status view model.
        /// </summary>
        private void StatusUpdate(object sender, NanoTrakStatusEventArgs<KCubeNanoTrakStatus> e)
        {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// The scanning flag is kept in two places, on this view model and on the status view
        /// model, so bindings on either one update.
        /// </summary>
        private void NanoTrakOnScanningUpdate(object sender, bool isScanning)
        {
            IsScanning = isScanning;
            _status.IsScanning = isScanning;
        }

        /// <summary>
        /// Reloads settings into the model only when the device is connected and its settings
        /// finish loading within the timeout.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if (_nanoTrakModel.IsConnected && _nanoTrakModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _nanoTrakModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        /// <summary>
        /// The null-conditional call makes Identify and Enable do nothing after the model has been
        /// released.
        /// </summary>
        private void IdentifyDevice()
        {
            _nanoTrakModel?.IdentifyDevice();
        }
        private void EnableDevice()
        {
            _nanoTrakModel?.EnableDevice();
        }
        private void DisableDevice()
        {
            _nanoTrakModel.DisableDevice();
        }

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public NanoTrakConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// The setter raises the property change on every assignment, even when the value is the
        /// same.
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
        /// Reads the configuration directly, so it throws if read before Initialize has loaded it.
        /// </summary>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

        /// <summary>
        /// Reads the current settings from the configuration and applies them through
        /// ApplySettings; persist decides whether they are saved.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);

            ApplySettings(settings, persist);            
        }

        #region Bindings

        /// <summary>
        /// Summary of the control and tracking settings, updated from Initialize, UpdateUI,
        /// ApplySettings and the circle diameter handler.
        /// </summary>
        private readonly KCubeNanoTrakDispSettingsViewModel _settingsDisplay = new KCubeNanoTrakDispSettingsViewModel();
        public KCubeNanoTrakDispSettingsViewModel SettingsDisplay => _settingsDisplay;

        public KCubeNanoTrakStatusViewModel DeviceStatus => _status;

        public PositionGraphicViewModel PositionGraphic => _positionGraphic; 

        /// <summary>
        /// Set from the device's scanning event.
        /// </summary>
        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                _isScanning = value;
                RaisePropertyChanged(() => IsScanning);
            }
        }

        #endregion

        #region IDeviceViewModel

        /// <summary>
        /// These explicit members forward the interface events and properties to the base class
        /// members with the same names.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add => SettingsUpdated += value;
            remove => SettingsUpdated -= value;
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add => DeviceErrorUpdate += value;
            remove => DeviceErrorUpdate -= value;
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add => DeviceStopActivated += value;
            remove => DeviceStopActivated -= value;
        }

        DeviceInfo IDeviceViewModel.DeviceInfo => DeviceInfo;

        string IDeviceViewModel.DeviceTitle => DeviceTitle;

        bool IDeviceViewModel.IsSimulation => IsSimulation;

        /// <summary>
        /// The interface setter writes straight through to the base DisplayType.
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return DisplayType; }
            set
            {
                DisplayType = value;
            }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => DeviceReference;

        /// <summary>
        /// HID input setup and removal are passed on to the base class implementations.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }

        #endregion IDeviceViewModel
    }
}
