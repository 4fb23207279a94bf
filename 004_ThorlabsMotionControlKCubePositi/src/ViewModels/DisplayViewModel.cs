/*
 * Binds a position aligner cube to its WPF panel: it turns device status into the position graphic
 * and status view models, and turns user actions on the graphic, commands and dialogs into calls
 * on the controller model. Initialize must run before anything else, because it reads the firmware
 * version and configuration and subscribes to the model, graphic and polling events that
 * Uninitialize later removes in the same set. Settings flow one way: a configuration is picked or
 * edited through SettingsFactory, then ImplementSettings and ApplySettings send it to the device
 * and rescale the graphic. Once Uninitialize has run, the model reference is null, so the view
 * model cannot be reused.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.Model;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels {
    /// <summary>
    /// Position aligner GUI display view model
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel {
        /// <summary>
        /// Set to null by Disconnect, which is why the command handlers and graphic callbacks reach
        /// the model through null-conditional calls.
        /// </summary>
        private KCubePositionAlignerModel _positionAlignerModel;

        /// <summary>
        /// Firmware version captured in Initialize; it selects the default settings name, the
        /// filter tuner availability and the settings dialog variant.
        /// </summary>
        private Version _version;

        private readonly PositionAlignerStatusViewModel _status;

        private readonly PositionAlignerLoopParametersViewModel _loopParameters = new PositionAlignerLoopParametersViewModel();

        private readonly PositionAlignerPosDemandParamsViewModel _posDemandParams = new PositionAlignerPosDemandParamsViewModel();

        /// <summary>
        /// Assigned only in Initialize, before InitializeBase, so that DeviceConfiguration is
        /// already set when the base class uses it.
        /// </summary>
        private PositionAlignerConfiguration _deviceConfiguration;

        private readonly PositionGraphicViewModel _positionGraphic = new PositionGraphicViewModel();

        /// <summary>
        /// Popup shown on the position graphic for each operating mode. UpdateStatusBitsDisplay
        /// looks the current mode up with the indexer, so the status must only report one of these
        /// three keys. Initialize replaces the closed loop entry with a plain popup on older
        /// firmware.
        /// </summary>
        private Dictionary<PositionAlignerStatus.OperatingModes, PopupContentViewModel> _popupViewModels =
            new Dictionary<PositionAlignerStatus.OperatingModes, PopupContentViewModel>() {
                { PositionAlignerStatus.OperatingModes.Detached, new PopupContentViewModel() },
                { PositionAlignerStatus.OperatingModes.OpenLoop, new OpenLoopPopupContent() },
                { PositionAlignerStatus.OperatingModes.ClosedLoop, new CloseLoopPopupContent() }
            };

        /// <summary>
        /// Each command is created on first access and then cached in its backing field, so
        /// bindings always get the same instance.
        /// </summary>
        public ICommand ClickSettingsCommand {
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ICommand ClickIdentifyCommand {
            get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); }
        }

        public ICommand ClickEnableCommand {
            get { return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice)); }
        }

        public ICommand ClickDisableCommand {
            get { return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice)); }
        }

        public ICommand ClickFilterTunerCommand {
            get { return _getFilterTunerCommand ?? (_getFilterTunerCommand = new RelayCommand(ShowFilterTuner)); }
        }

        public IFilterTunerFactory FilterTunerFactory { get; set; }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public MoreBarViewModel MoreBarView { get; }

        private ICommand _getIdentifyCommand;

        private ICommand _getEnableCommand;

        private ICommand _getDisableCommand;

        private ICommand _getSettingsCommand;

        private ICommand _getFilterTunerCommand;

        private bool _isReady;

        private readonly DeviceLockingViewModel _deviceLocking;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="positionAlignerModel">Controller model</param>
        /// <param name="displayType">Display type</param>
        public DisplayViewModel(KCubePositionAlignerModel positionAlignerModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsPositionAlignerSettingsFactory(), positionAlignerModel, displayType, positionAlignerModel.PositionAligner.DeviceID) {
            _positionAlignerModel = positionAlignerModel;
            // Marked disconnected until Initialize confirms the model is connected.
            _status = new PositionAlignerStatusViewModel(_positionAlignerModel) { Connected = false };
            DisplayType = displayType;
            MoreBarView = new MoreBarViewModel();
            _deviceLocking = new DeviceLockingViewModel(MoreBarView, _positionAlignerModel.PositionAligner);
            MoreBarView.Add(_deviceLocking);
        }

        /// <summary>
        /// Static caches shared by every instance; each image is loaded on first request for its
        /// size and reused afterwards.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;
        /// <summary>
        /// Returns the large panel image when large is true and the small one otherwise.
        /// </summary>
        public static BitmapImage GetImage(bool large) {
            return large
                ? _getImageLarge ??
                  (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PositionAlignerUI;component/Images/PositionAlignerLarge.png")))
                : _getImageSmall ??
                  (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PositionAlignerUI;component/Images/PositionAligner.png")));
        }
        /// <summary>
        /// Device image for small uses
        /// </summary>
        public BitmapImage SmallDeviceImage {
            get { return GetImage(false); }
        }

        /// <summary>
        /// Device image for panel
        /// </summary>
        public BitmapImage DeviceImage {
            get { return GetImage(true); }
        }

        /// <summary>
        /// Initializing the cube and setting up UI
        /// </summary>
        /// <param name="startupSettingsMode">The type of device settings that will be used </param>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode) {
            // Blocks for at most the default load timeout; the result is ignored, and the null
            // check below catches settings that never arrived.
            _positionAlignerModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);
            _positionAlignerModel.PositionAligner.PollingRateEvent += Cube_PollingRateEvent;
            var config = _positionAlignerModel.GetPositionAlignerConfiguration(SerialNumber, startupSettingsMode);
            _positionAlignerModel.FetchDeviceInfo();
            // Read before any use of _version, such as InitDeviceConfig, CanTuneFilters and
            // ShowSettings.
            _version = _positionAlignerModel.DeviceInfo.FirmwareVersion;
            var settings = _positionAlignerModel.PositionAlignerDeviceSettings;
            // Missing settings or configuration abort initialization with an exception, after a
            // warning is logged against the serial number.
            if (settings == null || config == null) {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }
            SetPositionGraphicScales(settings);
            _deviceConfiguration = config;
            ConnectionText = _positionAlignerModel.IsConnected ? "Yes" : "No";
            InitializeBase(_deviceConfiguration);
            _positionAlignerModel.Device.StatusUpdate += StatusUpdate;
            PositionGraphic.OutputChanged += PositionGraphicOutputChanged;
            PositionGraphic.ClosedLoopPositionChanged += PositionGraphicClosedLoopPositionChanged;
            PositionGraphic.PropertyChanged += PositionGraphic_PropertyChanged;
            // Seeds the connection state from the model so that the first status display is
            // correct before any StatusUpdate event arrives.
            ConnectionState.SetState(_positionAlignerModel.GetConnectionState());
            UpdateSettings(settings);
            
            // Draws the model's current status once, so the graphic is populated even before
            // polling starts.
            UpdateStatusBitsDisplay(_positionAlignerModel.Status);
            // Polling and the demanded position are only set up when the device is connected;
            // otherwise the panel stays in its disconnected state.
            if (_positionAlignerModel.IsConnected) {
                _positionAlignerModel.FetchDeviceInfo();
                _positionAlignerModel.StartPolling(100);
                _status.Connected = true;
                // Places the draggable output marker at the demand the device already holds, so
                // that the first drag starts from the real position.
                XYPosition outputPos = _positionAlignerModel.GetDemandedPosition();
                PositionGraphic.OutputPoint.Position = new Point(outputPos.X, outputPos.Y);
                // Firmware below 2.0.2 gets the plain popup in closed loop mode, replacing the
                // closed loop popup content.
                if (_positionAlignerModel.PositionAligner.FirmwareVersion < new Version(2, 0, 2)) {
                    _popupViewModels[PositionAlignerStatus.OperatingModes.ClosedLoop] = 
                        new PopupContentViewModel();
                }
            }
            _deviceLocking.Refresh();
        }

        /// <summary>
        /// Updated UI with specified settings
        /// </summary>
        /// <param name="settings"></param>
        private void UpdateSettings(ThorlabsPositionAlignerSettings settings) {
            RefreshDisplay();
            _loopParameters.Update(_positionAlignerModel.GetLoopPIDparams());
            _posDemandParams.Update(_positionAlignerModel.GetPosDemandParams());
            if (settings != null) {
                _posDemandParams.Detector = settings.GUI.Detector;
                _status.Detector = settings.GUI.Detector;
                _status.Normalized = settings.GUI.NormalizeXYToSum;
            }
        }

        /// <summary>
        /// Uninitialize the device. This will close the connection to the cube.
        /// </summary>
        public override void Uninitialize() {
            // Calls the base first, then removes every handler added in Initialize, and finally
            // disconnects, which also clears the model reference.
            base.Uninitialize();
            PositionGraphic.OutputChanged -= PositionGraphicOutputChanged;
            PositionGraphic.ClosedLoopPositionChanged -= PositionGraphicClosedLoopPositionChanged;
            PositionGraphic.PropertyChanged -= PositionGraphic_PropertyChanged;
            _positionAlignerModel.PositionAligner.PollingRateEvent -= Cube_PollingRateEvent;
            _positionAlignerModel.Device.StatusUpdate -= StatusUpdate;
            _status.Connected = false;
            Disconnect();
        }

        /// <summary>
        /// Reacts to a single changed settings section. Sections not listed here are ignored. The
        /// GUI and position demand sections rescale the graphic, but only if the settings are the
        /// position aligner type.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID) {
            switch (settingsID) {
                case DeviceSettingsSectionIDs.Section_PositionAlignerGUI:
                    var guiSettings = currentSettings as ThorlabsPositionAlignerSettings;
                    if (guiSettings == null) break;
                    SetPositionGraphicScales(guiSettings);
                    break;
                case DeviceSettingsSectionIDs.Section_PosDemand:
                    // Demand limits are reloaded from the device before rescaling, so the
                    // parameter view and the graphic agree.
                    PosDemandParameters.Update(_positionAlignerModel.GetPosDemandParams());
                    var posDemandSettings = currentSettings as ThorlabsPositionAlignerSettings;
                    if (posDemandSettings == null) break;
                    SetPositionGraphicScales(posDemandSettings);
                    break;
                case DeviceSettingsSectionIDs.Section_FeedbackLoop:
                    FeedbackLoopParameters.Update(_positionAlignerModel.GetLoopPIDparams());
                    break;
                case DeviceSettingsSectionIDs.Section_Home:
                    // Changes to the home section may affect locking, so the locking state is
                    // refreshed.
                    _deviceLocking.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Disconnect the model
        /// </summary>
        private void Disconnect() {
            _positionAlignerModel.StopPolling();
            System.Threading.Thread.Sleep(1000);
            _positionAlignerModel.Disconnect(true);
            _status.Connected = false;
            _positionAlignerModel = null;
        }

        /// <summary>
        /// Applying the specified settings
        /// </summary>
        /// <param name="settings">Settings to apply</param>
        /// <param name="persist">Persist the settings</param>
        protected void ApplySettings(DeviceSettings settings, bool persist) {
            _positionAlignerModel.SetSettings(settings, persist);
            var settingDevice = settings as ThorlabsPositionAlignerSettings;
            UpdateSettings(settingDevice); //update the parameters, views etc.
            //Force an update of the settings
            SetSettingsUpdated();

            if (settingDevice != null) {
                var demand = new XYPosition(_status.XDemandPosition, _status.YDemandPosition);
                // Clamps each axis into the range from the minimum to the maximum demand. For
                // example, with X limits 0 and 10, a demand of 12 gives Min(12,10)=10 and then
                // Max(10,0)=10, while a demand of -3 gives Min(-3,10)=-3 and then Max(-3,0)=0.
                var newDemand = new XYPosition {
                    X = Math.Max(
                        Math.Min(demand.X, settingDevice.PositionDemanding.MaxXDemand),
                        settingDevice.PositionDemanding.MinXDemand),
                    Y = Math.Max(
                        Math.Min(demand.Y, settingDevice.PositionDemanding.MaxYDemand),
                        settingDevice.PositionDemanding.MinYDemand)
                };

                // Only a demand that actually moved is sent to the device, and the output marker
                // is then moved to it. Otherwise only the scales are refreshed.
                if (demand != newDemand) {
                    _positionAlignerModel.SetPosition(newDemand);
                    SetPositionGraphicScales(settingDevice, newDemand);
                }
                else {
                    SetPositionGraphicScales(settingDevice);
                }
            }
        }

        /// <summary>
        /// Copies the user's display toggles from the graphic back into the GUI section of the
        /// current configuration. Only these three property names are handled, and nothing is
        /// written if the configuration has no position aligner settings.
        /// </summary>
        private void PositionGraphic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case nameof(_positionGraphic.NormalizeXYToSum):
                    var positionAlignerSettings = ThorlabsPositionAlignerSettings.GetSettings(DeviceConfiguration);
                    if (positionAlignerSettings == null) break;
                    positionAlignerSettings.GUI.NormalizeXYToSum = _positionGraphic.NormalizeXYToSum;
                    // The normalize flag is also pushed to the status view model so that its
                    // readouts match the graphic.
                    _status.Normalized = positionAlignerSettings.GUI.NormalizeXYToSum;
                    break;

                case nameof(_positionGraphic.DisplayLabels):
                    var settings = ThorlabsPositionAlignerSettings.GetSettings(DeviceConfiguration);
                    if (settings == null) break;
                    settings.GUI.DisplayLabels = _positionGraphic.DisplayLabels;
                    break;

                case nameof(_positionGraphic.OverlaySumMask):
                    var positionSettings = ThorlabsPositionAlignerSettings.GetSettings(DeviceConfiguration);
                    if (positionSettings == null) break;
                    positionSettings.GUI.OverlaySumMask = _positionGraphic.OverlaySumMask;
                    break;
            }
        }

        /// <summary>
        /// Maps the demand range onto the graphic and copies the GUI toggles into it. Null settings
        /// leave the graphic unchanged. If a new position is given, the output marker is moved to
        /// it.
        /// </summary>
        private void SetPositionGraphicScales(ThorlabsPositionAlignerSettings positionAlignerSettings,
            XYPosition? newPositionAlignerPosition = null) {

            if (positionAlignerSettings == null) return;
            _positionGraphic.DisplayDiffPoint = true;
            // The Y span is negated and the intercept sits at (MinX, MaxY), so the Y axis runs
            // from MaxY down to MinY. For example, limits of -10 to 10 on both axes give a scale
            // of (20, -20) and an intercept of (-10, 10).
            _positionGraphic.XYScale = new Point(
                positionAlignerSettings.PositionDemanding.MaxXDemand - positionAlignerSettings.PositionDemanding.MinXDemand,
                -(positionAlignerSettings.PositionDemanding.MaxYDemand - positionAlignerSettings.PositionDemanding.MinYDemand));
            _positionGraphic.XYIntercept = new Point(
                positionAlignerSettings.PositionDemanding.MinXDemand,
                positionAlignerSettings.PositionDemanding.MaxYDemand);
            _positionGraphic.OverlaySumMask = positionAlignerSettings.GUI.OverlaySumMask;
            _positionGraphic.NormalizeXYToSum = positionAlignerSettings.GUI.NormalizeXYToSum;
            _positionGraphic.DisplayLabels = positionAlignerSettings.GUI.DisplayLabels;
            // The sum axis always uses intercept 0 and scale 10, whatever the settings are.
            PositionGraphic.SumIntercept = 0;
            PositionGraphic.SumScale = 10;
            PositionGraphic.RefreshAxisLabels();
            if (newPositionAlignerPosition.HasValue)
                PositionGraphic.OutputPoint.Position = newPositionAlignerPosition.Value.ToPoint();
        }

        /// <summary>
        /// Attaching to the specified settings
        /// </summary>
        /// <param name="SerialNo">Serial number to get settings for</param>
        /// <returns>Device settings</returns>
        protected DeviceSettings AttachToSettings(string SerialNo) {
            var config = new PositionAlignerConfiguration(SerialNumber);
            return ThorlabsPositionAlignerSettings.GetSettings(config);
        }

        /// <summary>
        /// Get and display device info
        /// </summary>
        public void ShowDeviceInfo() {
            if (ShowDeviceInfoFactory != null && _positionAlignerModel != null && _positionAlignerModel.DeviceInfo != null) {
                var bi = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.KCube.PositionAlignerUI;component/Images/PositionAlignerLarge.png");
                bi.EndInit();
                var deviceInfoData = new DeviceInfoViewModel.DeviceInfoData {
                    Image = bi
                };
                ShowDeviceInfoFactory.ShowDeviceInfo(_positionAlignerModel.DeviceInfo, deviceInfoData);
            }
        }

        /// <summary>
        /// Chooses the default settings name by firmware major version: 3 and above uses the TPA
        /// name, and lower versions use the KPA name. If that name is not yet known for this device
        /// type, the current settings are cloned under it, tagged "Default".
        /// </summary>
        private string InitDeviceConfig() {
            var settings = ThorlabsPositionAlignerSettings.GetSettings(DeviceConfiguration);
            string DefaultName = _version.Major >= 3 ? PositionAlignerConfiguration.DefaultTPAName : 
                                                       PositionAlignerConfiguration.DefaultKPAName;
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(DefaultName, DeviceConfiguration.DeviceTypeID)) {
                DeviceSettingsManager.Instance.CloneSettings(settings, DefaultName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return DefaultName;
        }

        /// <summary>
        /// Returns null when there is nothing to do, when no model or factory is set, or when the
        /// actuator is selected automatically and applied at once. Otherwise it returns an action
        /// that asks the user with the given parent window, and the settings are applied only if
        /// the user confirms.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset) {
            if (_positionAlignerModel != null && !_positionAlignerModel.IsSettingsKnown && SettingsFactory != null) {
                var DefaultName = InitDeviceConfig();

                var viewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, DefaultName, DeviceTitle, DeviceReference.Device.Fullname);
                if (viewModel is null) {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                } else {
                    return (parent) => {
                        if (SettingsFactory.UserSelectActuator(viewModel, parent)) {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            } return null;
        }

        /// <summary>
        /// Blocking counterpart of CheckAndDeferDeviceSettings: the selection dialog is shown
        /// immediately, and the settings are applied only if it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset) {
            if (_positionAlignerModel != null && !_positionAlignerModel.IsSettingsKnown && SettingsFactory != null) {
                
                var DefaultName = InitDeviceConfig();
                if(SettingsFactory.SelectActuator(DeviceConfiguration, DefaultName, DeviceTitle, DeviceReference.Device.Fullname)) {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }
        /// <summary>
        /// Show the filter tuning GUI
        /// </summary>
        public void ShowFilterTuner() {
            if (FilterTunerFactory != null && _positionAlignerModel != null) {
                if (FilterTunerFactory.ShowTuner(_positionAlignerModel)) {
                    var notchFilterParameters = _positionAlignerModel.GetNotchFilterparams();
                    var notchFilterCenterFrequency = notchFilterParameters.NotchFilterCenterFrequency;
                    var deviceStettings = _positionAlignerModel.PositionAlignerDeviceSettings;
                    if (deviceStettings != null &&
                        (int)deviceStettings.FeedbackLoop.NotchFilterCenterFrequency != (int)notchFilterCenterFrequency) {
                        if (MessageBox.Show("Update current settings with new Notch Filter Center Frequency", "Settings Update", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                            // Only the in-memory settings object changes here; nothing is sent to
                            // the device until the settings are applied.
                            deviceStettings.FeedbackLoop.NotchFilterCenterFrequency = notchFilterCenterFrequency;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Show the settings GUI
        /// </summary>
        public void ShowSettings() {
            ShowSettings(_version);
        }

        /// <summary>
        /// Settings are applied only when the dialog returns true, and they are persisted as the
        /// dialog's persist flag says.
        /// </summary>
        public void ShowSettings(Version version) {
            //Show GUI to change settings
            bool persist;
            if (SettingsFactory != null && _positionAlignerModel!= null 
                && SettingsFactory.ShowSettings(DeviceConfiguration, version, out persist)) {
                ImplementSettings(persist);
            }
        }

        #region Callbacks

        private void Cube_PollingRateEvent(object sender, PollingRateChangedEventArgs e) {
            // Forwards each polling rate change from the device to the status view model.
            DeviceStatus.SetPollingRate(e.PollingRate);
        }

        /// <summary>
        /// A drag of the output marker sets the device's position demand directly.
        /// </summary>
        private void PositionGraphicOutputChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e)
        {
            _positionAlignerModel?.SetPosition(new XYPosition(e.TargetPosition.X, e.TargetPosition.Y));
        }

        /// <summary>
        /// A closed loop target chosen on the graphic goes to the model's closed loop position call
        /// instead of the plain demand.
        /// </summary>
        private void PositionGraphicClosedLoopPositionChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e) {
            _positionAlignerModel?.SetClosedLoopPosition(new XYPosition(e.TargetPosition.X, e.TargetPosition.Y));
        }

        /// <summary>
        /// The reset control is visible only while the device is disconnected. "Unplugged"
        /// overrides the connection text whenever USB is not connected.
        /// </summary>
        protected override void UpdateStatusDisplay() {
            ResetVisibility = !ConnectionState.Connected;
            ConnectionText = _positionAlignerModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected
                ? "Unplugged"
                : ConnectionState.ConnectedText;
            StatusText = "IsReady";
            _status.Connected = ConnectionState.Connected;
        }

        protected override void RefreshDisplay() { }

        /// <summary>
        /// Redraws the graphic from one status sample: the popup for the current mode, the sum
        /// marker at the origin, and the difference point. Dragging is disabled in closed loop
        /// mode.
        /// </summary>
        private void UpdateStatusBitsDisplay(PositionAlignerStatus status) {
            DeviceStatus.UpdateStatus(status);
            _positionGraphic.PopupContent = _popupViewModels[DeviceStatus.OperatingMode];
            _positionGraphic.Sum = status.Sum;
            _positionGraphic.SumPoint.Position = new Point(0, 0);

            _positionGraphic.CanDrag = !status.ClosedLoop;
            if (_positionGraphic.NormalizeXYToSum) {
                // When normalizing, the difference is scaled so that a sum fills the fixed sum
                // scale of 10. For example, a sum of 5 and a difference of (1, -2) give a ratio of
                // 2 and a plotted point of (2, -4). A sum near zero gives a ratio of 0, which pins
                // the point at the origin instead of dividing by zero.
                var ratio = Math.Abs(status.Sum) > 0.0000000001 ? 10 / status.Sum : 0;
                _positionGraphic.DiffPoint.PositionExt = status.PositionDifference.ToPoint();
                _positionGraphic.DiffPoint.Position = new Point(status.PositionDifference.X * ratio, status.PositionDifference.Y * ratio);
                // Normalized mode keeps the sum circle at the full scale of 10, because the
                // difference has already been scaled to it.
                _positionGraphic.SumPoint.Radius = new Point(10, -10);
            }
            else {
                _positionGraphic.DiffPoint.PositionExt = status.PositionDifference.ToPoint();
                _positionGraphic.DiffPoint.Position = status.PositionDifference.ToPoint();
                // Without normalizing, the raw difference is plotted and the sum circle's radius
                // follows the measured sum, with Y negated to match the flipped axis.
                _positionGraphic.SumPoint.Radius = new Point(status.Sum, -status.Sum);
            }
            // The output marker is left alone while the user drags it, so incoming status does not
            // pull it back under the pointer.
            if (!_positionGraphic.IsDragging)
                _positionGraphic.OutputPoint.Position = status.DemandedPosition.ToPoint();
            IsReady = !IsBusy;
        }

        #endregion

        #region ICommands

        /// <summary>
        /// Handler for the device's status events; it updates the graphic first and then the status
        /// readouts.
        /// </summary>
        private void StatusUpdate(object sender, PositionAlignerStatusEventArgs e) {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// When the device is connected but its settings did not load within the timeout, settings
        /// for this serial number are loaded and sent to the device without being persisted.
        /// </summary>
        protected override void RefreshConfiguration() {
            if (_positionAlignerModel.IsConnected && !_positionAlignerModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout)) {
                _positionAlignerModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        private void IdentifyDevice() {
            _positionAlignerModel?.IdentifyDevice();
        }

        private void EnableDevice() {
            _positionAlignerModel?.EnableDevice();
        }

        private void DisableDevice() {
            _positionAlignerModel?.DisableDevice();
        }

        /// <summary>
        /// Applies the current configuration's settings to the device
        /// </summary>
        /// <param name="persist">Persist the settings</param>
        private void ImplementSettings(bool persist) {
            var settings = ThorlabsPositionAlignerSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Position aligner configuration
        /// </summary>
        public PositionAlignerConfiguration DeviceConfiguration {
            get { return _deviceConfiguration; }
        }

        /// <summary>
        /// Closed loop parameters view model
        /// </summary>
        public PositionAlignerLoopParametersViewModel FeedbackLoopParameters {
            get { return _loopParameters; }
        }

        /// <summary>
        /// Demand position parameters view model
        /// </summary>
        public PositionAlignerPosDemandParamsViewModel PosDemandParameters {
            get { return _posDemandParams; }
        }

        /// <summary>
        /// Set from IsBusy on every status update and raises a change notification each time.
        /// </summary>
        public bool IsReady {
            get { return _isReady; }
            set {
                _isReady = value;
                RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Device settings page title
        /// </summary>
        public string DeviceSettingsTitle {
            // Reads the configuration set by Initialize.
            get { return _deviceConfiguration.DeviceSettingsGenericName; }
        }

        public PositionAlignerStatusViewModel DeviceStatus {
            get { return _status; }
        }

        public PositionGraphicViewModel PositionGraphic {
            get { return _positionGraphic; }
        }

        /// <summary>
        /// Filter tuning is offered for firmware major version 2 and above.
        /// </summary>
        public bool CanTuneFilters {
            get { return _version.Major >= 2; }
        }
        #endregion

        #region Implementing IDeviceViewModel

        /// <summary>
        /// The explicit interface members below forward to the inherited base class members of the
        /// same names.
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

        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return DisplayType; } set { DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => DeviceReference;

        void IDeviceViewModel.PopulateHidInputs() {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs() {
            RemoveHidInputs();
        }

        #endregion
    }
}
