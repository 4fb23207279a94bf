/*
 * Acts as the WPF view model for a quad cube device: it wraps a TCubeQuadModel, loads its settings
 * and configuration in Initialize, and drives a position graphic and a status view model from the
 * device's status events. Initialize has to run before most other members, because it sets
 * _version and _deviceConfiguration, which later code reads without checks. While connected,
 * status events become graphic points, and drags on the graphic become demanded positions sent to
 * the device. Settings changes from the settings dialog or actuator selection go through
 * ImplementSettings and ApplySettings, which push them to the device and rescale the graphic to
 * the new demand limits. Uninitialize detaches the handlers and then disconnects, which clears the
 * model reference.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Thorlabs.MotionControl.TCube.QuadUI.Model;
using System.Timers;
using Thorlabs.MotionControl.TCube.QuadCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.TCube.QuadUI.ViewModels.Graphics;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Joystick;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels
{
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel
    {
        #region Variables...
        /// <summary>
        /// Set in the constructor and cleared to null by Disconnect, so the handlers that test it
        /// for null do nothing once the view model is uninitialized.
        /// </summary>
        private TCubeQuadModel _quadModel;

        /// <summary>
        /// Firmware version read in Initialize; it chooses the generic settings name in
        /// InitDeviceConfig, gates CanTuneFilters, and is passed to the settings dialog.
        /// </summary>
        private Version _version;

        private readonly QuadStatusViewModel _status;

        /// <summary>
        /// Assigned only in Initialize, after the null check, and exposed through
        /// DeviceConfiguration and DeviceSettingsTitle.
        /// </summary>
        private QuadConfiguration _deviceConfiguration;

        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private ICommand _getFilterTunerCommand;

        private bool _isReady;

        /// <summary>
        /// Static caches, so all instances share one loaded bitmap for each size.
        /// </summary>
        private static BitmapImage _getImageLarge;
        private static BitmapImage _getImageSmall;

        /// <summary>
        /// These three child view models are created with the instance and never replaced, so
        /// bindings to them stay valid for its whole life.
        /// </summary>
        private readonly QuadLoopParametersViewModel _loopParameters = new QuadLoopParametersViewModel();
        private readonly QuadPosDemandParamsViewModel _posDemandParams = new QuadPosDemandParamsViewModel();
        private readonly PositionGraphicViewModel _positionGraphic = new PositionGraphicViewModel();
        #endregion

        #region Commands...
        /// <summary>
        /// Gets the settings command. This is called when clicking the settings indicator
        /// </summary>
        /// <value>The click settings command.</value>
        public ICommand ClickSettingsCommand
        { get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); } }

        /// <summary>
        /// Gets the identify command. This should light the LED on the hardware device
        /// </summary>
        /// <value>The click identify command.</value>
        public ICommand ClickIdentifyCommand
        { get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); } }

        /// <summary>
        /// Gets the enable command.
        /// </summary>
        /// <value>The click enable command.</value>
        public ICommand ClickEnableCommand
        { get { return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice)); } }

        /// <summary>
        /// Gets the disable command.
        /// </summary>
        /// <value>The click disable command.</value>
        public ICommand ClickDisableCommand
        { get { return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice)); } }

        /// <summary>
        /// Gets the filter tuner command.
        /// </summary>
        /// <value>The click filter command.</value>
        public ICommand ClickFilterTunerCommand
        { get { return _getFilterTunerCommand ?? (_getFilterTunerCommand = new RelayCommand(ShowFilterTuner)); } } 
        #endregion

        /// <summary>
        /// When this is null, ShowFilterTuner does nothing.
        /// </summary>
        public IFilterTunerFactory FilterTunerFactory { get; set; }

        /// <summary>
        /// When this is null, ShowSettings and the two settings-check methods do nothing.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// When this is null, ShowDeviceInfo does nothing.
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #region Constructor...
        /// <summary>
        /// The base class receives a new ConnectionState, a quad settings factory and the device
        /// ID. The status view model starts out disconnected until Initialize finds the device
        /// connected.
        /// </summary>
        public DisplayViewModel(TCubeQuadModel quadModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsQuadSettingsFactory(), 
                    quadModel, displayType, quadModel.Quad.DeviceID, null)
        {
            _quadModel = quadModel;

            _status = new QuadStatusViewModel(_quadModel) {Connected = false};
            DisplayType = displayType;
        } 
        #endregion

        #region Methods...
        /// <summary>
        /// Loads each image on first request and caches it in a static field, so later calls from
        /// any instance return the same object.
        /// </summary>
        public static BitmapImage GetImage(bool large)
        {
            return large ? 
                _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.QuadUI;component/Images/QuadLarge.png"))) :
                _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.QuadUI;component/Images/Quad.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }
        public BitmapImage DeviceImage { get { return GetImage(true); } }
        
        /// <summary>
        /// The order matters. Firmware info is fetched before the null check, so _version is valid
        /// for later calls. _deviceConfiguration is stored before InitializeBase and before any
        /// code reads DeviceConfiguration. If settings or configuration are null, the method logs a
        /// warning and throws, and the later subscriptions and polling never start.
        /// </summary>
        public void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            _quadModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            _quadModel.Quad.PollingRateEvent += Cube_PollingRateEvent;

            QuadConfiguration deviceConfiguration = _quadModel.GetQuadConfiguration(SerialNumber, startupSettingsMode);

            _quadModel.FetchDeviceInfo();
            _version = _quadModel.DeviceInfo.FirmwareVersion;
                        
            ThorlabsQuadSettings settings = _quadModel.QuadDeviceSettings;
            if(settings == null || deviceConfiguration == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            // Scales the graphic from the demand limits before the handlers are attached, so the
            // graphic's own property changes here are not copied back into settings.
            SetPositionGraphicScales(settings);

            _deviceConfiguration = deviceConfiguration;

            ConnectionText = _quadModel.IsConnected ? "Yes" : "No";

            InitializeBase(_deviceConfiguration);

            _quadModel.Device.StatusUpdate += StatusUpdate;

            PositionGraphic.OutputChanged += PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged += PositionGraphic_PropertyChanged;

            // set the initial connection state
            ConnectionState.SetState(_quadModel.GetConnectionState());

            UpdateSettings(settings);

            UpdateStatusBitsDisplay(_quadModel.Status);

            // Polling and the initial output point are set up only for a connected device. A
            // disconnected one keeps its status view model marked as not connected.
            if (_quadModel.IsConnected)
            {
                _quadModel.FetchDeviceInfo();
                _quadModel.StartPolling(100);

                _status.Connected = true;

                var demandPos = _quadModel.GetDemandedPosition();
                // Puts the draggable output point at the position the device is already demanding,
                // so the graphic opens on the current demand rather than the origin.
                PositionGraphic.OutputPoint.Position = new Point(demandPos.X, demandPos.Y);
            }
        }

        /// <summary>
        /// Reloads the PID and position-demand view models from the device. It copies the detector
        /// and normalization flags only when settings are given, so a failed cast in ApplySettings
        /// still refreshes the loop values.
        /// </summary>
        private void UpdateSettings(ThorlabsQuadSettings settings)
        {
            RefreshDisplay();

            _loopParameters.Update(_quadModel.GetLoopPIDparams());
            _posDemandParams.Update(_quadModel.GetPosDemandParams());

            if (settings != null)
            {
                _posDemandParams.Detector = settings.GUI.Detector;
                _status.Detector = settings.GUI.Detector;
                _status.Normalized = settings.GUI.NormalizeXYToSum;
            }   
        }

		/// <summary>
		/// For the controls we need to disconnect from the hardware to ensure no cross-threading problems
		/// </summary>
		public override void Uninitialize()
		{
            // Handlers are detached before Disconnect nulls _quadModel, so no status or graphic
            // event arrives that would need the model.
            base.Uninitialize();
            PositionGraphic.OutputChanged -= PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged -= PositionGraphic_PropertyChanged;

            _quadModel.Quad.PollingRateEvent -= Cube_PollingRateEvent;

            _quadModel.Device.StatusUpdate -= StatusUpdate;

            _status.Connected = false;
            Disconnect();
		}

        /// <summary>
        /// Each settings section refreshes only what depends on it. The GUI section rescales the
        /// graphic. The position-demanding section reloads demand parameters from the device and
        /// then rescales. The feedback-loop section reloads the PID view model. Any other section
        /// is ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.QuadGUISettings:
                    var guiSettings = currentSettings as ThorlabsQuadSettings;
                    if(guiSettings != null)
                        SetPositionGraphicScales(guiSettings);
                    break;
                case DeviceSettingsSectionIDs.QuadPositionDemandingSettings:
                    PosDemandParameters.Update(_quadModel.GetPosDemandParams());
                    var pdSettings = currentSettings as ThorlabsQuadSettings;
                    if (pdSettings != null)
                        SetPositionGraphicScales(pdSettings);
                    break;
                case DeviceSettingsSectionIDs.QuadFeedbackLoopSettings:
                    FeedbackLoopParameters.Update(_quadModel.GetLoopPIDparams());
                    break;
            }
        }

        /// <summary>
        /// Stops polling, blocks the calling thread for one second, and then disconnects. Afterward
        /// _quadModel is null, so every method that dereferences it without a check must not run
        /// after this.
        /// </summary>
        private void Disconnect()
        {
            _quadModel.StopPolling();
            System.Threading.Thread.Sleep(1000);
            _quadModel.Disconnect(true);
            _status.Connected = false;
            _quadModel = null;
        }

        /// <summary>
        /// apply the new settings to the device, update the graphics and send any new position
        /// </summary>
        /// <param name="settings">new settings</param>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _quadModel.SetSettings(settings, persist);

            var quadSettings = settings as ThorlabsQuadSettings;

            UpdateSettings(quadSettings);

            SetSettingsUpdated();

            if (quadSettings != null)
            {
                var sentPos = new QuadPosition(_status.XDemandPosition, _status.YDemandPosition);
                var limitedPos = new QuadPosition
                {
                    X = Math.Max(Math.Min(sentPos.X, quadSettings.PositionDemanding.MaxXDemand), quadSettings.PositionDemanding.MinXDemand),
                    Y = Math.Max(Math.Min(sentPos.Y, quadSettings.PositionDemanding.MaxYDemand), quadSettings.PositionDemanding.MinYDemand)
                };

                // The device only gets a new position when the clamp actually moved the point.
                // Otherwise the graphic is just rescaled and keeps its current output point.
                if (sentPos != limitedPos)
                {
                    _quadModel.SetPosition(limitedPos);
                    SetPositionGraphicScales(quadSettings, limitedPos);
                }
                else
                    SetPositionGraphicScales(quadSettings);
            }
        }

        /// <summary>
        /// Copies the graphic's display toggles into the GUI section of the settings found through
        /// DeviceConfiguration. Only the three named properties are handled, and any other property
        /// change is ignored. Normalization is also copied to the status view model.
        /// </summary>
        private void PositionGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "NormalizeXYToSum":
                    var normSettings = ThorlabsQuadSettings.GetSettings(DeviceConfiguration);
                    if (normSettings != null)
                    {
                        normSettings.GUI.NormalizeXYToSum = _positionGraphic.NormalizeXYToSum;
                        _status.Normalized = normSettings.GUI.NormalizeXYToSum;
                    }    
                    break;
                case "DisplayLabels":
                    var labelSettings = ThorlabsQuadSettings.GetSettings(DeviceConfiguration);
                    if( labelSettings != null )
                    {
                        labelSettings.GUI.DisplayLabels = _positionGraphic.DisplayLabels;
                    }
                    break;
                case "OverlaySumMask":
                    var maskSettings = ThorlabsQuadSettings.GetSettings(DeviceConfiguration);
                    if (maskSettings != null)
                    {
                        maskSettings.GUI.OverlaySumMask = _positionGraphic.OverlaySumMask;
                    } 
                    break;
            }
        }

        /// <summary>
        /// The scale is the span of the demand limits, with Y negated, and the intercept is the
        /// (MinX, MaxY) corner. For example, limits of -10..10 on both axes give XYScale (20,-20)
        /// and XYIntercept (-10,10). The sum axis is fixed at intercept 0 and scale 10, which
        /// matches the radius of 10 used for normalized display.
        /// </summary>
        private void SetPositionGraphicScales(ThorlabsQuadSettings quadSettings, QuadPosition? newQuadPosition = null)
        {
            if (quadSettings == null) return;

            _positionGraphic.DisplayDiffPoint = true;
            _positionGraphic.XYScale = new Point(quadSettings.PositionDemanding.MaxXDemand - quadSettings.PositionDemanding.MinXDemand,
                                  -(quadSettings.PositionDemanding.MaxYDemand - quadSettings.PositionDemanding.MinYDemand));
            _positionGraphic.XYIntercept = new Point(quadSettings.PositionDemanding.MinXDemand,
                                             quadSettings.PositionDemanding.MaxYDemand);
            _positionGraphic.OverlaySumMask = quadSettings.GUI.OverlaySumMask;
            _positionGraphic.NormalizeXYToSum = quadSettings.GUI.NormalizeXYToSum;
            _positionGraphic.DisplayLabels = quadSettings.GUI.DisplayLabels;
            PositionGraphic.SumIntercept = 0;
            PositionGraphic.SumScale = 10;
            PositionGraphic.RefreshAxisLabels();

            // The output point moves only when a clamped position is passed in. A plain rescale
            // leaves it where it is.
            if (newQuadPosition != null)
                PositionGraphic.OutputPoint.Position = newQuadPosition.Value.ToPoint();
        }

        /// <summary>
        /// Builds a fresh QuadConfiguration from the SerialNumber property and returns the settings
        /// resolved for it. RefreshConfiguration uses this as a fallback.
        /// </summary>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            var config = new QuadConfiguration(SerialNumber);

            return ThorlabsQuadSettings.GetSettings(config);
        }

        /// <summary>
        /// Loads a new large image for each call rather than the cached one, and shows it only when
        /// a factory and device info are both available.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _quadModel != null && _quadModel.DeviceInfo != null)
            {
                BitmapImage showImage = new BitmapImage();
                showImage.BeginInit();
                showImage.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.TCube.QuadUI;component/Images/QuadLarge.png");
                showImage.EndInit();

                DeviceInfoViewModel.DeviceInfoData deviceData = new DeviceInfoViewModel.DeviceInfoData { Image = showImage };
                ShowDeviceInfoFactory.ShowDeviceInfo(_quadModel.DeviceInfo, deviceData);
            }
        }

        /// <summary>
        /// Firmware major version 3 or higher picks the DefaultTPAName generic name, and lower
        /// versions pick DefaultTQDName. For example, firmware 3.1 yields the TPA name. If no
        /// settings exist yet under that name for this device type, the current settings are cloned
        /// under it, so the name returned always refers to a stored settings set.
        /// </summary>
        private String InitDeviceConfig()
        {
            ThorlabsQuadSettings device = ThorlabsQuadSettings.GetSettings(DeviceConfiguration);

            string tqdGenericName = _version.Major >= 3 ? QuadConfiguration.DefaultTPAName : QuadConfiguration.DefaultTQDName;
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(tqdGenericName, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(device, tqdGenericName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return tqdGenericName;
        }

        /// <summary>
        /// Returns null when settings are already known or automatic selection settles them.
        /// Otherwise it returns an action that shows the user selection dialog over the given
        /// parent window and applies the settings only if the user confirms. This lets the caller
        /// defer the dialog until a window exists.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            if (!_quadModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _quadModel != null)
                {
                    var deviceConfigName = InitDeviceConfig();

                    var selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, deviceConfigName, DeviceTitle, DeviceReference.Device.Fullname);
                    if (selectSettingsViewModel == null)
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                    else
                    {
                        return
                            parent =>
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
            return null;
        }

        /// <summary>
        /// Same check as CheckAndDeferDeviceSettings, but it shows the selection dialog right away
        /// and applies the settings on success.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (!_quadModel.IsSettingsKnown)
            {
                if (SettingsFactory != null && _quadModel != null)
                {
                    var deviceConfigName = InitDeviceConfig();

                    if (SettingsFactory.SelectActuator(DeviceConfiguration, deviceConfigName, DeviceTitle, DeviceReference.Device.Fullname))
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();
                        ImplementSettings(false);
                    }
                        
                }
            }
        }

        /// <summary>
        /// After the tuner returns true, the notch centre frequency on the device is compared with
        /// the one in settings as truncated integers. For example, 1000.4 and 1000.9 both become
        /// 1000, so no prompt appears. The short-circuit means the message box opens only when they
        /// differ, and settings change only on Yes.
        /// </summary>
        public void ShowFilterTuner()
        {
            if (FilterTunerFactory != null && _quadModel != null)
            {
                if (FilterTunerFactory.ShowTuner(_quadModel))
                {
                    var notchParams = _quadModel.GetNotchFilterparams();
                    var quadSettings = _quadModel.QuadDeviceSettings;
                    if (quadSettings != null &&
                        (int) quadSettings.FeedbackLoop.NotchFilterCenterFrequency !=
                        (int) notchParams.NotchFilterCenterFrequency &&
                        MessageBox.Show("Update current settings with new Notch Filter Center Frequency",
                        "Settings Update", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                        MessageBoxResult.Yes)
                    {
                        quadSettings.FeedbackLoop.NotchFilterCenterFrequency =
                            notchParams.NotchFilterCenterFrequency;
                    }
                }
            }
        }

        public void ShowSettings()
        {
            ShowSettings(_version);
        }

        /// <summary>
        /// The persist flag from the dialog is passed through ImplementSettings to SetSettings on
        /// the model.
        /// </summary>
        public void ShowSettings(Version version)
        {
            if (SettingsFactory != null && _quadModel != null)
            {
                bool persist;
                if (SettingsFactory.ShowSettings(DeviceConfiguration, version, out persist))
                {
                    ImplementSettings(persist);                    
                }
            }
        }

        /// <summary>
        /// Forwards the device's polling rate to the status view model.
        /// </summary>
        private void Cube_PollingRateEvent(object sender, PollingRateChangedEventArgs e)
        {
            DeviceStatus.SetPollingRate(e.PollingRate);
        }

        /// <summary>
        /// Runs when the user moves the output point on the graphic, and sends that target as the
        /// new demanded position. It does nothing once the model has been cleared.
        /// </summary>
        private void PositionGraphicOutputChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e)
        {
            if (_quadModel != null)
            {
                _quadModel.SetPosition(new QuadPosition(e.TargetPosition.X, e.TargetPosition.Y));
            }
        }

        /// <summary>
        /// Shows "Unplugged" when the USB state is USBPowerConnected, and otherwise the base
        /// connection text. Reset is visible only while disconnected.
        /// </summary>
        protected override void UpdateStatusDisplay()
        {
	        ResetVisibility = !ConnectionState.Connected;
            ConnectionText = _quadModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.USBPowerConnected ? "Unplugged" : ConnectionState.ConnectedText;
            StatusText = "IsReady";
            _status.Connected = ConnectionState.Connected;
        }

        protected override void RefreshDisplay()
        {
	    }

        /// <summary>
        /// Draws the sum circle at the origin. Dragging is allowed only when the status reports the
        /// loop is open.
        /// </summary>
        private void UpdateStatusBitsDisplay(QuadStatus status)
        {
            DeviceStatus.UpdateStatus(status);

            _positionGraphic.Sum = status.Sum;

            _positionGraphic.SumPoint.Position = new Point(0, 0);
            _positionGraphic.CanDrag = !status.ClosedLoop;

            if (_positionGraphic.NormalizeXYToSum)
            {
                // if it's normalized, we need to rescale the circle to match the showing values
                var scale = (Math.Abs(status.Sum) > 1e-10) ? 10/status.Sum : 0;
                _positionGraphic.DiffPoint.Position = new Point(status.PositionDifference.X*scale, status.PositionDifference.Y*scale);
                _positionGraphic.SumPoint.Radius = new Point(10, -10);
            }
            else
            {
                //if it's not normalized, just display the position offset
                _positionGraphic.DiffPoint.Position = status.PositionDifference.ToPoint();
                _positionGraphic.SumPoint.Radius = new Point(status.Sum, -status.Sum);
            }

            // Leaves the output point alone while the user drags it, so polled status does not
            // fight the drag.
            if (!_positionGraphic.IsDragging)
            {
                _positionGraphic.OutputPoint.Position = status.DemandedPosition.ToPoint();
            }

            IsReady = !IsBusy;
        }

        /// <summary>
        /// Raised by the device on each status update. It feeds the graphic first and then the
        /// status view model.
        /// </summary>
        private void StatusUpdate(object sender, QuadStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);

            _status.UpdateStatus(e.Status);
        }

        /// <summary>
        /// When connected and settings fail to initialize within the load timeout, settings
        /// resolved from a fresh configuration are pushed to the device without persisting.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            if(_quadModel.IsConnected && !_quadModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
            {
                _quadModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        private void IdentifyDevice()
        {
            _quadModel?.IdentifyDevice();
        }

        private void EnableDevice()
        {
            _quadModel?.EnableDevice();
        }

        private void DisableDevice()
        {
            _quadModel.DisableDevice();
        }

        /// <summary>
        /// Reads the current settings from DeviceConfiguration and applies them, so callers must
        /// have updated that configuration first.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            var settings = ThorlabsQuadSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }

        #endregion

        #region Properties...
        public QuadConfiguration DeviceConfiguration { get { return _deviceConfiguration; } }

        public QuadLoopParametersViewModel FeedbackLoopParameters
        { get { return _loopParameters; } }

        public QuadPosDemandParamsViewModel PosDemandParameters
        { get { return _posDemandParams; } }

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
        /// Gets the name of the device settings.
        /// </summary>
        /// <value>The name of the device settings.</value>
        public string DeviceSettingsTitle
        { get { return _deviceConfiguration.DeviceSettingsGenericName; } }

        public QuadStatusViewModel DeviceStatus
        { get { return _status; } }

        public PositionGraphicViewModel PositionGraphic
        { get { return _positionGraphic; } }

        /// <summary>
        /// True for firmware major version 2 or higher. Reading it before Initialize has set
        /// _version is not valid.
        /// </summary>
        public bool CanTuneFilters
        {
            get { return _version.Major >= 2; }
        }
        #endregion

        #region IDeviceViewModel Members...

        /// <summary>
        /// The explicit IDeviceViewModel members below only forward to the matching base class
        /// members.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value;  }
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
            get { return base.IsSimulation; }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return base.DisplayType; }
            set { base.DisplayType = value; }
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference
        {
            get { return base.DeviceReference; }
        }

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
