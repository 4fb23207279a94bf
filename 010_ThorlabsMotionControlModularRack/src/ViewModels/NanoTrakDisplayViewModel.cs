/*
 * Drives the display for one NanoTrak channel of a modular rack. It wraps a
 * ModularRackNanoTrakModel and ties it to a status view model, a position graphic and a settings
 * summary. Initialize must run first: it waits for settings, reads the configuration and firmware
 * version, subscribes to device status and graphic events, and starts polling if the channel is
 * already connected. Device status events move the circle point on the graphic, and drags on the
 * graphic are sent back as a new circle home position. Settings flow through ApplySettings, which
 * pushes them to the model and refreshes every display. Uninitialize detaches the handlers, stops
 * polling, disconnects and clears the model, after which the device commands do nothing.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using static Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfiguration;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;
using Thorlabs.MotionControl.ModularRackCLI.NanoTrak;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using static Thorlabs.MotionControl.ModularRackCLI.Rack.ChannelDefinitions;
using Thorlabs.MotionControl.ModularRackUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Version = Thorlabs.MotionControl.DeviceManagerCLI.Version;

namespace Thorlabs.MotionControl.ModularRackUI.ViewModels
{
    public class NanoTrakDisplayViewModel : CommonDisplayViewModel, IDeviceViewModel, IDisplayViewModel, IModularRackDevice
    {
        #region Fields

        /// <summary>
        /// Circle-position graphic, exposed through PositionGraphic; Initialize hooks its
        /// OutputChanged and PropertyChanged events and Uninitialize unhooks them.
        /// </summary>
        private readonly PositionGraphicViewModel _positionGraphic = new PositionGraphicViewModel();
        /// <summary>
        /// Settings summary, refreshed in Initialize, when IO or tracking settings change in
        /// UpdateUI, and in ApplySettings.
        /// </summary>
        private readonly BenchtopNanoTrakDispSettingsViewModel _settingsDisplay = new BenchtopNanoTrakDispSettingsViewModel();

        /// <summary>
        /// Not readonly because Disconnect sets it to null; the command handlers and the graphic
        /// handler check for null before using it.
        /// </summary>
        private ModularRackNanoTrakModel _nanoTrakModel;
        /// <summary>
        /// Firmware version read during Initialize and handed to the settings dialog by the
        /// parameterless ShowSettings.
        /// </summary>
        private Version _version;

        private readonly NanoTrakStatusViewModel _status;

        /// <summary>
        /// Assigned in Initialize only after the null check there, so DeviceConfiguration is null
        /// until then.
        /// </summary>
        private NanoTrakConfiguration _deviceConfiguration;

        /// <summary>
        /// Command backing fields, each filled on the first read of its property.
        /// </summary>
        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;

        private ICommand _getSettingsCommand;
        /// <summary>
        /// Backing field for IsReady, recomputed from IsBusy on every status update.
        /// </summary>
        private bool _isReady;

        public ICommand ClickSettingsCommand
        {
            // Creates the RelayCommand on first read and returns the same instance afterwards, so
            // every binding shares one command.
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
        /// Assigned from outside; while it is null, the settings dialog and both settings checks
        /// are skipped.
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }
        /// <summary>
        /// While null, ShowDeviceInfo does nothing.
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }
        #endregion Fields
        #region Constructors

        /// <summary>
        /// nanoTrakModel must not be null, because the base constructor call reads
        /// nanoTrakModel.Channel.DeviceID before this body runs.
        /// </summary>
        public NanoTrakDisplayViewModel(DeviceSettingsFactory deviceSettingsFactory, ModularRackNanoTrakModel nanoTrakModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), deviceSettingsFactory, nanoTrakModel, displayType, nanoTrakModel.Channel.DeviceID)
        {
            _nanoTrakModel = nanoTrakModel;

            // The status display starts with the 3 nA range.
            var dispRange = new RangeViewModel(TIARangeParameters.TIARange.Range3nA);
            // The status view model gets the ConnectionState instance that was passed to the base,
            // so both see the same state.
            _status = new NanoTrakStatusViewModel(ConnectionState, _nanoTrakModel, dispRange);
            DisplayType = displayType;
        }
        #endregion Constructors

        #region Initialization

        /// <summary>
        /// Static caches shared by all instances; each image is created on the first request for
        /// its size and reused afterwards.
        /// </summary>
        static BitmapImage _getImageLarge;

        static BitmapImage _getImageSmall;

        public static BitmapImage GetImage(bool large)
        {
            if (!large)
            {
                return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/Rack.png")));
            }
            return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.ModularRackUI;component/Images/RackLarge.png")));
        }

        public BitmapImage SmallDeviceImage { get { return GetImage(false); } }
        public BitmapImage DeviceImage { get { return GetImage(true); } }

        public void Initialize(DeviceSettingsUseOptionType startupSettingsMode)
        {
            // We want to ensure that the settings have been updates fully before we initialized the display 
            _nanoTrakModel.WaitForSettingsInitialized(20000);

            // The configuration can be null; it is checked together with the current settings
            // below.
            var configuration = _nanoTrakModel.GetNanoTrakConfiguration(SerialNumber, startupSettingsMode);

            // Get version information for firmware settings compatibility
            _nanoTrakModel.FetchDeviceInfo();
            // Kept for ShowSettings(), which passes it to the dialog for firmware compatibility.
            _version = _nanoTrakModel.DeviceInfo.FirmwareVersion;

            
            var currentSettings = _nanoTrakModel.NanoTrakDeviceSettings;
            // If either is missing, a warning is logged and the method throws before any event is
            // subscribed or polling started.
            if ((currentSettings == null) || (configuration == null))
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available");
                throw new System.NullReferenceException("Current Device Settings Null");
            }

            // The as-cast yields null for any other settings type, and SetPositionGraphicScales
            // then returns without changing the graphic.
            SetPositionGraphicScales(currentSettings as ThorlabsNanoTrakSettings);

            _deviceConfiguration = configuration;

            // Initial text only; the UpdateStatusDisplay override later replaces it with
            // "Unplugged" or the connection state's text.
            ConnectionText = _nanoTrakModel.IsConnected ? "Yes" : "No";

            InitializeBase(_deviceConfiguration);

            // Note: Once we start getting the StatusUpdate callback we want to be only using that to update the status bits.
            _nanoTrakModel.Device.StatusUpdate += StatusUpdate;
            // Attach to circle diameter update 
            _status.CircleDefUpdate += DeviceStatus_CircleDefUpdate;
            _status.CircleDiameterChanged += DeviceStatus_CircleDiameterChanged;

            // A drag on the graphic is sent to the device as a circle home position, and label
            // toggles are written back into the GUI settings.
            PositionGraphic.OutputChanged += PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged += PositionGraphic_PropertyChanged;
            // Syncs the shared connection state with the model before the first display refresh.
            ConnectionState.SetState(_nanoTrakModel.GetConnectionState());

            // Paints the displays from current values so they are filled before the first
            // StatusUpdate event arrives.
            RefreshDisplay();
            UpdateStatusBitsDisplay(_nanoTrakModel.Status);
            UpdateStatusDisplay(currentSettings as ThorlabsNanoTrakSettings);

            _settingsDisplay.UpdateValues(currentSettings as ThorlabsNanoTrakSettings);

            // Nudge steps come from the GUI settings; ApplySettings copies them again whenever
            // settings change.
            _positionGraphic.NudgeX = currentSettings.GUI.RelativeCircleHorizontalIncrements;
            _positionGraphic.NudgeY = currentSettings.GUI.RelativeCircleVerticalIncrements;

            if (_nanoTrakModel.IsConnected)
            {
                // if we are already connected then we should start polling this device,
                // otherwise we are waiting for the Device Info Control to request that we 
                // display the Control.  
                _nanoTrakModel.FetchDeviceInfo();
                // Polling starts only on this connected path, with 100 passed as the polling
                // period.
                _nanoTrakModel.StartPolling(100);
                HVPosition offsetPosition = _nanoTrakModel.GetCirclePosition();
                // Places the output point at the circle position read from the device, so the
                // graphic matches it from the start.
                PositionGraphic.OutputPoint.SetPosition(offsetPosition.ToPoint(), true);
            }
        }

        /// <summary>
        /// Gets the type of the modular rack device.
        /// </summary>
        /// <value>The type of the modular rack device.</value>
        public ModularRackDevices ModularRackDeviceType => ModularRackDevices.ModularRackNanoTrak;

        /// <summary>
        /// Copies the circle diameter and both radii published by the status view model onto the
        /// graphic's output point.
        /// </summary>
        private void DeviceStatus_CircleDefUpdate(object sender, NanoTrakStatusViewModel.CircleDefUpdateEventArgs e)
        {
            PositionGraphic.OutputPoint.Diameter = e.Diameter;
            PositionGraphic.OutputPoint.Radius = new Point(e.XRadius, e.YRadius);
        }


        /// <summary>
        /// Undoes Initialize in reverse: the base first, then each handler attached there, then the
        /// connection state is set to Disconnected and the channel is disconnected. Because
        /// Disconnect clears _nanoTrakModel, this runs once per Initialize; a second call would
        /// dereference a null model.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            // Detach from circle diameter update 
            _status.CircleDefUpdate -= DeviceStatus_CircleDefUpdate;
            _status.CircleDiameterChanged -= DeviceStatus_CircleDiameterChanged;

            PositionGraphic.OutputChanged -= PositionGraphicOutputChanged;
            PositionGraphic.PropertyChanged -= PositionGraphic_PropertyChanged;

            _nanoTrakModel.Device.StatusUpdate -= StatusUpdate;
            ConnectionState.SetState(ThorlabsConnectionManager.ConnectionStates.Disconnected);
            Disconnect();
        }
        #endregion Initialization
        #region Settings

        /// <summary>
        /// Only two groups of sections matter: the GUI section rescales the graphic, IO and
        /// tracking sections refresh the settings summary, and every other section is ignored.
        /// </summary>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // regardless of which basic setting has been updated, those associated with the GUI 
            // won't change, but specific device settings might have..
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.NanoTrakGUISettings:
                    if (currentSettings is ThorlabsNanoTrakSettings nanoTrakSettingsGUI)
                    {
                        SetPositionGraphicScales(nanoTrakSettingsGUI);
                    }
                    break;

                case DeviceSettingsSectionIDs.NanoTrakIOSettings:
                case DeviceSettingsSectionIDs.NanoTrakTrackingSettings:
                    if (currentSettings is ThorlabsNanoTrakSettings nanoTrakSettings)
                    {
                        _settingsDisplay.UpdateValues(nanoTrakSettings);
                    }
                    break;
            }
        }

        /// <summary>
        /// Polling is stopped before the disconnect. Thread.Sleep blocks the calling thread for
        /// 1000 ms between the two steps. The model reference is then cleared, which turns the
        /// null-checked command handlers into no-ops.
        /// </summary>
        private void Disconnect()
        {
            _nanoTrakModel.StopPolling();
            Thread.Sleep(1000);
            _nanoTrakModel.Disconnect(true);
            _nanoTrakModel = null;
        }

        /// <summary>
        /// When the user edits the circle diameter, the in-memory tracking settings switch to User
        /// mode with that value, and the summary shows it. This handler itself makes no call to the
        /// model.
        /// </summary>
        private void DeviceStatus_CircleDiameterChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (e.Name == "CircleDiameter")
            {
                ThorlabsNanoTrakSettings set = ThorlabsNanoTrakSettings.GetSettings((DeviceConfiguration)DeviceConfiguration);
                if (set != null)
                {
                    set.Tracking.DiameterMode = CircleParameters.CircleDiameterModes.User;
                    set.Tracking.UserDiameter = e.NewValue;
                }
                _settingsDisplay.UpdateCircleDiameter(e.NewValue);
            }
        }

        /// <summary>
        /// Mirrors the graphic's DisplayLabels flag into the GUI settings so it is kept with the
        /// rest of the configuration.
        /// </summary>
        private void PositionGraphic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DisplayLabels")
            {
                ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings((DeviceConfiguration)DeviceConfiguration);
                if (nanoTrakSettings != null)
                {
                    nanoTrakSettings.GUI.DisplayLabels = _positionGraphic.DisplayLabels;
                }
            }
        }

        /// <summary>
        /// Null settings are ignored. Otherwise it sets output calibration and graphic scales,
        /// applies the user diameter only in User mode, and always sets the display units.
        /// </summary>
        private void UpdateStatusDisplay(ThorlabsNanoTrakSettings nanoTrakSettings)
        {
            if (nanoTrakSettings != null)
            {
                _status.SetAWCalibration(nanoTrakSettings.IOSettings.OutputCalibration);
                SetPositionGraphicScales(nanoTrakSettings);


                if (nanoTrakSettings.Tracking.DiameterMode == CircleParameters.CircleDiameterModes.User)
                {
                    // User defined circle diameter
                    _status.SetCircleDiameter(nanoTrakSettings.Tracking.UserDiameter, true);
                }


                // Always update since these set the units used to display values
                _status.SetDisplayModes(nanoTrakSettings.IOSettings.InputSource, nanoTrakSettings.IOSettings.PowerInputUnit, nanoTrakSettings.IOSettings.SMAUnit, nanoTrakSettings.IOSettings.VoltageCalibration);
            }
        }

        /// <summary>
        /// The model receives the settings first, with persist passed through, and the displays are
        /// refreshed from the same object afterwards. If settings is not ThorlabsNanoTrakSettings,
        /// the cast yields null: UpdateStatusDisplay ignores it, and nudge steps and units stay
        /// unchanged.
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _nanoTrakModel.SetSettings(settings, persist);
            RefreshDisplay();
            SetSettingsUpdated();
            ThorlabsNanoTrakSettings nanoTrakSettings = settings as ThorlabsNanoTrakSettings;
            UpdateStatusDisplay(nanoTrakSettings);
            _settingsDisplay.UpdateValues(nanoTrakSettings);
            if (nanoTrakSettings != null)
            {
                _positionGraphic.NudgeX = nanoTrakSettings.GUI.RelativeCircleHorizontalIncrements;
                _positionGraphic.NudgeY = nanoTrakSettings.GUI.RelativeCircleVerticalIncrements;
                // Units and relative-circle calibration are taken from the GUI settings so the
                // graphic's labels match the newly applied settings.
                _positionGraphic.UpdateUnits(nanoTrakSettings.GUI.GetDisplayUnits(false), nanoTrakSettings.GUI.RelativeCircleCalibrationByMode);
            }
        }

        /// <summary>
        /// The scale and intercept are fixed at (10, -10) and (0, 10) whatever the settings hold;
        /// only DisplayLabels is read from them.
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
        /// Builds settings from a new modular configuration for this view model's SerialNumber;
        /// RefreshConfiguration pushes the result to the model.
        /// </summary>
        protected DeviceSettings AttachToSettings(string SerialNo)
        {
            return ThorlabsNanoTrakSettings.GetSettings(new ModularNanoTrakConfiguration(SerialNumber));
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        public void ShowDeviceInfo()
        {
            // Shows nothing unless the factory, the model and its device info are all present, so
            // it is inert after Disconnect.
            if (ShowDeviceInfoFactory != null && _nanoTrakModel != null && _nanoTrakModel.DeviceInfo != null)
            {
                // Unlike GetImage, this loads a fresh image from the benchtop NanoTrak UI assembly
                // on every call.
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.Benchtop.NanoTrakUI;component/Images/NanoTrakLarge.png");
                bi.EndInit();

                var info = new DeviceInfoViewModel.DeviceInfoData { Image = bi };
                ShowDeviceInfoFactory.ShowDeviceInfo(_nanoTrakModel.DeviceInfo, info);
            }
        }

        /// <summary>
        /// Makes sure settings under the default modular name exist for this device type, cloning
        /// the current settings under "Default" only when that name is unknown, and returns the
        /// name.
        /// </summary>
        private string InitDeviceConfig()
        {
            var settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
            string defaultname = NanoTrakConfiguration.DefaultModularName;
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(defaultname, DeviceConfiguration.DeviceTypeID))
                DeviceSettingsManager.Instance.CloneSettings(settings, defaultname, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");

            return defaultname;
        }

        /// <summary>
        /// Returns null when nothing needs choosing or when the factory picks settings without
        /// asking. Otherwise it returns an action that shows the choice to the user with a parent
        /// window the caller supplies later.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            if (_nanoTrakModel != null && !_nanoTrakModel.IsSettingsKnown && SettingsFactory != null)
            {
                string defaultname = InitDeviceConfig();
                SelectDeviceSettingsViewModel vm = SettingsFactory.AutoSelectActuator(DeviceConfiguration, defaultname, DeviceTitle, DeviceReference.Device.Fullname);

                if (vm == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    // The closure captures vm; settings are applied only if the user confirms the
                    // selection.
                    return (Window parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(vm, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Same check as CheckAndDeferDeviceSettings, but the selection dialog is shown straight
        /// away, and settings are applied only when it returns true.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            if (_nanoTrakModel != null && !_nanoTrakModel.IsSettingsKnown && SettingsFactory != null)
            {
                string defaultname = InitDeviceConfig();
                if (SettingsFactory.SelectActuator(DeviceConfiguration, defaultname, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public void ShowSettings()
        {
            ShowSettings(_version);
        }

        /// <summary>
        /// Does nothing without a factory or a model.
        /// </summary>
        public void ShowSettings(Version version)
        {
            if (SettingsFactory != null && _nanoTrakModel != null)
            {
                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if (settings != null)
                {
                    // Copies the units currently shown in the status display into the settings, so
                    // the dialog opens with them.
                    settings.IOSettings.PowerInputUnit = _status.DisplayMode;
                    settings.IOSettings.SMAUnit = _status.SMAMode;
                }

                var maxTravel = _nanoTrakModel.GetMaxTravel();
                bool persist;
                // The dialog receives a tenth of the V1 maximum travel; for V1 = 200 it gets 20.
                // Settings are applied only when the dialog returns true, and the dialog's persist
                // choice is passed on.
                if (SettingsFactory.ShowSettings(DeviceConfiguration, version, maxTravel.V1 / 10, out persist))
                {
                    ImplementSettings(persist);
                }
            }
        }

        #endregion Settings

        #region PositionGraphics
        /// <summary>
        /// Moves the circle home to the dragged target and homes the circle; ignored once the model
        /// has been cleared.
        /// </summary>
        private void PositionGraphicOutputChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e)
        {
            if (_nanoTrakModel != null)
            {
                _nanoTrakModel.SetCircleHomePosition(new HVPosition(e.TargetPosition.X, e.TargetPosition.Y));
                _nanoTrakModel.HomeCircle();
            }
        }
        #endregion PositionGraphics

        #region StatusDisplay

        protected override void UpdateStatusDisplay()
        {
            // The reset control is visible whenever the shared connection state is not connected.
            ResetVisibility = !ConnectionState.Connected;
            // Any USB state other than Connected shows "Unplugged"; a connected channel shows the
            // connection state's own text.
            ConnectionText = _nanoTrakModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;

            // Status text is always the fixed string shown, whatever the device state.
            StatusText = "IsReady";
        }

        protected override void RefreshDisplay()
        {
            _status.UpdateDisplay();
        }

        /// <summary>
        /// The status view model always gets the new bits. The output point follows the device
        /// position only while its DisplayInControl flag is false. IsReady is recomputed as the
        /// inverse of IsBusy.
        /// </summary>
        private void UpdateStatusBitsDisplay(NanoTrakStatus status)
        {
            _status.UpdateStatus(status);
            if (!_positionGraphic.OutputPoint.DisplayInControl)
            {
                _positionGraphic.OutputPoint.SetPosition(status.CirclePosition.ToPoint(), true);
                _positionGraphic.UpdateXYLabelWithRealPoint(status.CirclePosition.ToPoint());
            }
            IsReady = !IsBusy;
        }

        /// <summary>
        /// Handles each device StatusUpdate event through the same path Initialize uses for the
        /// first status.
        /// </summary>
        private void StatusUpdate(object sender, NanoTrakStatusEventArgs<NanoTrakStatus> e)
        {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }
        #endregion StatusDisplay

        /// <summary>
        /// If a connected device has not finished initializing its settings within the 30000 wait,
        /// the default modular settings are pushed to the model without persisting them.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            // The connection may have occurred since we last checked the settings state
            if (_nanoTrakModel.IsConnected && !_nanoTrakModel.WaitForSettingsInitialized(30000))
            {
                // If we only have the default settings, then we should push those to the model so that the actuator type is right
                _nanoTrakModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }

        #region Device Commands

        /// <summary>
        /// The null-conditional calls make these commands no-ops after Disconnect.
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
            _nanoTrakModel?.DisableDevice();
        }
        #endregion Device Commands

        #region Settings

        /// <summary>
        /// Reads the current settings from DeviceConfiguration and applies them through
        /// ApplySettings.
        /// </summary>
        private void ImplementSettings(bool persist)
        {
            var settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);
        }
        #endregion Settings

        #region Properties

        public NanoTrakConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including one that does not
        /// change the value.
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
        /// Dereferences the configuration, so it must not be read before Initialize has assigned
        /// it.
        /// </summary>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

        public BenchtopNanoTrakDispSettingsViewModel SettingsDisplay => _settingsDisplay;

        public NanoTrakStatusViewModel DeviceStatus => _status;

        public PositionGraphicViewModel PositionGraphic => _positionGraphic;

        #endregion Properties

        #region Events

        /// <summary>
        /// Explicit interface events forward each subscription to the matching inherited event.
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

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => DeviceReference;

        /// <summary>
        /// Explicit interface members forward to the base implementations.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }

        #endregion Events
    }
}
