/*
 * Presents one channel of a benchtop piezo controller: it shows the output display, target
 * controls and status, and runs the settings dialogs. The constructor gives the base class a
 * settings factory and new status and target sub-view-models, and creates the display output
 * itself. Initialize must run before device events matter. It builds Identity, waits for settings
 * and loads the configuration, then subscribes three device events and pushes settings, travel
 * range and control mode into the sub-view-models. Uninitialize removes those handlers, and
 * Disconnect disposes the model and clears the field. The three settings entry points
 * (CheckDeviceSettings, CheckAndDeferDeviceSettings, ShowSettings) all finish in
 * ImplementSettings.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.PiezoCLI;
using Thorlabs.MotionControl.Benchtop.PiezoUI.Model;
using Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using static Thorlabs.MotionControl.GenericPiezoCLI.DeviceUnits;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoUI.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Benchtop.PiezoUI.ViewModels
{
    public class DisplayViewModel : AdvancedPiezoDisplayViewModel, IChannelDeviceViewModel, IDeviceViewModel
    {
        /// <summary>
        /// Model for the whole benchtop unit; Disconnect disposes it and sets it to null.
        /// </summary>
        private BenchtopPiezoModel _benchtopPiezoModel;
        /// <summary>
        /// Backing field for Identity, which is assigned in Initialize.
        /// </summary>
        private string _identityString;
        private readonly short _channel;
        private ICommand _getSettingsCommand;
        private bool _isDeviceValid;
        /// <summary>
        /// Travel text built by UpdateMaxTravel, e.g. 20 gives "20.0µm".
        /// </summary>
        private string _maxTravel;
        private bool _showChannel;
        /// <summary>
        /// Static image cache shared by every instance, filled on first request by GetImage; 71 and
        /// 41 fields pair with the two branches there.
        /// </summary>
        private static BitmapImage _getImageLarge71;
        private static BitmapImage _getImageSmall71;
        private static BitmapImage _getImageLarge41;
        private static BitmapImage _getImageSmall41;

        public ICommand ClickSettingsCommand
        {
            // Created on first read and then reused, so bindings always get the same command
            // instance.
            get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        public int Channel
        {
            get { return _channel; }
        }

        public bool ShowChannel
        {
            get { return _showChannel; }
            set
            {
                _showChannel = value;
                RaisePropertyChanged(() => ShowChannel);
            }
        }


        /// <summary>
        /// The base receives a new settings factory, status view model and target view model on
        /// each construction; the channel is passed on as well as kept locally.
        /// </summary>
        public DisplayViewModel(BenchtopPiezoModel benchtopPiezoModel, DisplayTypeEnum displayType, short channel)
            : base(new ThorlabsBenchtopPiezoSettingsFactory(),
                benchtopPiezoModel,
                displayType,
                new BenchtopPiezoStatusViewModel(benchtopPiezoModel),
                new TargetControlViewModel(),
                benchtopPiezoModel.DeviceID,
                channel)
        {
            _benchtopPiezoModel = benchtopPiezoModel;
            _channel = channel;
            // Set here so the DisplayOutput cast below yields a DisplayOutputViewModel instead of
            // null.
            DisplayOutputBase = new DisplayOutputViewModel(ConnectionState);
        }

        protected override DeviceSettings AttachToSettings(string serialNo)
        {
            // Uses Identity, which only Initialize assigns here, together with the model's device
            // type number.
            return ThorlabsBenchtopPiezoSettings.GetSettings(new BenchtopPiezoConfiguration(Identity, (uint)_benchtopPiezoModel.DeviceTypeNo));
        }

        /// <summary>
        /// A deviceID equal to DevicePrefix41 picks one image pair, and any other value picks the
        /// other; each image is loaded once and then served from the static fields.
        /// </summary>
        public static BitmapImage GetImage(bool large, int deviceID)
        {
            if (deviceID == Thorlabs.MotionControl.Benchtop.PiezoCLI.BenchtopPiezo.DevicePrefix41)
            {
                if (!large)
                    return _getImageSmall41 ?? (_getImageSmall41 = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/Piezo1.png")));
                else
                    return _getImageLarge41 ?? (_getImageLarge41 = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/Piezo1Large.png")));
            }
            else
            {
                if (!large)
                    return _getImageSmall71 ?? (_getImageSmall71 = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/Piezo.png")));
                else
                    return _getImageLarge71 ?? (_getImageLarge71 = new BitmapImage(new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/PiezoLarge.png")));
            }
        }

        public BitmapImage SmallDeviceImage
        {
            // The model's DeviceTypeNo is passed as deviceID, so the image follows the device
            // type.
            get { return DisplayViewModel.GetImage(false, _benchtopPiezoModel.DeviceTypeNo); }
        }

        public BitmapImage DeviceImage
        {
            get { return DisplayViewModel.GetImage(true, _benchtopPiezoModel.DeviceTypeNo); }
        }

        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Identity starts as the serial number; on a multi-device unit the channel is
            // appended, e.g. serial "S" on channel 2 gives "S-2".
            Identity = SerialNumber;
            if (_benchtopPiezoModel.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDevice)
            {
                Identity = Identity + "-" + _channel;
            }

            _benchtopPiezoModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);///Waits for the device settings to be initialized from the settings file
            // The configuration is looked up by Identity, so a multi-device channel reads its own
            // entry.
            PiezoConfiguration piezoConfig = _benchtopPiezoModel.GetPiezoConfiguration(Identity, startupSettingsMode);
            PiezoDeviceSettings piezoSettings = _benchtopPiezoModel.PiezoDeviceSettings;

            // Logs and throws before any event is subscribed, so a failed Initialize leaves no
            // handlers to remove.
            if (piezoSettings == null || piezoConfig == null)
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, "Initialize", "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }

            _benchtopPiezoModel.FetchDeviceInfo();

            _benchtopPiezoModel.Device.ControlModeUpdate += ControlModeUpdate;//Single event handler for benchtop devices to watch all channels

            _benchtopPiezoModel.Channel.MaxTravelChanged += DeviceOnMaxTravelChanged;

            _benchtopPiezoModel.Channel.StatusChanged += StatusChanged;

            // The base is initialized with the configuration before settings, travel and mode are
            // applied to the sub-view-models below.
            base.InitializeBase(piezoConfig);

            UpdateSettings(piezoSettings);

            UpdateMaxTravel(_benchtopPiezoModel.GetMaxTravel());

            // Only the Position display mode is permitted here.
            DisplayOutput.SetPermittedModes(ControlDisplayModes.Position);

            // Closed loop shows Position and open loop shows Voltage, via the overload that maps
            // control modes.
            UpdateControlMode(_benchtopPiezoModel.Status.IsClosedLoop ? PiezoControlModeTypes.CloseLoop : PiezoControlModeTypes.OpenLoop);

            // Shown only for multi-device units, the same case that gives Identity its channel
            // suffix.
            ShowChannel = (_benchtopPiezoModel.DeviceType == ThorlabsConnectionManager.DeviceTypes.MultiDevice);
        }

        /// <summary>
        /// Unsubscribes the same three handlers Initialize added; it reads _benchtopPiezoModel, so
        /// it has to run before Disconnect clears that field.
        /// </summary>
        public override void Uninitialize()
        {
            _benchtopPiezoModel.Channel.MaxTravelChanged -= DeviceOnMaxTravelChanged;

            _benchtopPiezoModel.Device.ControlModeUpdate -= ControlModeUpdate;

            _benchtopPiezoModel.Channel.StatusChanged -= StatusChanged;

            base.Uninitialize();
        }

        /// <summary>
        /// The base disconnects first, then the model is disposed; the null check makes a second
        /// call do nothing.
        /// </summary>
        protected override void Disconnect()
        {
            base.Disconnect();

            if (_benchtopPiezoModel != null)
            {
                _benchtopPiezoModel.Dispose();
                _benchtopPiezoModel = null;
            }
        }

        protected override void SetZero()
        {
            // When force can be displayed, zero applies to the force reading instead of the base
            // zero.
            if (DisplayOutput.CanShowForce)
                DisplayOutput.ZeroForce();
            else
                base.SetZero();
        }

        public ChannelDeviceInfo ChannelInfo
        {
            get { return _benchtopPiezoModel.ChannelInfo; }
        }

        public RackDeviceInfo RackInfo
        {
            // The as-cast gives null when the device info is not rack info.
            get { return _benchtopPiezoModel.DeviceInfo as RackDeviceInfo; }
        }

        /// <summary>
        /// Builds a fresh large image on each call, using the same prefix test as GetImage rather
        /// than the cache, and shows it at 0.35 opacity.
        /// </summary>
        public void ShowDeviceInfo()
        {
            if (ShowDeviceInfoFactory != null && _benchtopPiezoModel != null && _benchtopPiezoModel.ChannelInfo != null)
            {
                var deviceImage = new BitmapImage();
                deviceImage.BeginInit();
                deviceImage.UriSource = _benchtopPiezoModel.DeviceTypeNo == BenchtopPiezo.DevicePrefix41 ?
                new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/Piezo1Large.png") :
                new Uri(@"pack://application:,,,/Thorlabs.MotionControl.Benchtop.PiezoUI;component/Images/PiezoLarge.png");
                deviceImage.EndInit();
                var availableData = new DeviceInfoViewModel.DeviceInfoData() { Image = deviceImage, Opacity = (decimal)0.35 };

                // Single-device info uses the one-argument overload; any other info goes to the
                // rack overload together with the channel info.
                if (_benchtopPiezoModel.DeviceInfo is SingleDeviceInfo)
                {
                    ShowDeviceInfoFactory.ShowDeviceInfo(_benchtopPiezoModel.DeviceInfo as SingleDeviceInfo, availableData);
                }
                else
                {
                    ShowDeviceInfoFactory.ShowDeviceInfo(_benchtopPiezoModel.DeviceInfo as RackDeviceInfo, _benchtopPiezoModel.ChannelInfo, availableData);
                }
            }
        }

        /// <summary>
        /// Reads settings from the current configuration and applies them, with persist passed on;
        /// if force calibration is on while the device is closed loop, the device is switched to
        /// open loop.
        /// </summary>
        protected void ImplementSettings(bool persist)
        {
            ThorlabsBenchtopPiezoSettings settings = ThorlabsBenchtopPiezoSettings.GetSettings(DeviceConfiguration);
            ApplySettings(settings, persist);

            if (settings.ForceCalibration.ForceEnabled && DeviceStatus.IsClosedLoop)
            {
                _benchtopPiezoModel.SetOpenLoopMode();
            }
        }

        /// <summary>
        /// Picks the settings name from the device type, ".3" for DevicePrefix71 and ".1"
        /// otherwise, and, if that name is not known yet, clones the current settings under it as
        /// "Default" so later lookups find it.
        /// </summary>
        private string InitDeviceConfig()
        {
            ThorlabsBenchtopPiezoSettings settings = ThorlabsBenchtopPiezoSettings.GetSettings(DeviceConfiguration);
            var settingsName = "Benchtop.Piezo" + (DeviceConfiguration.DeviceTypeID == BenchtopPiezo.DevicePrefix71 ? ".3" : ".1");
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(settingsName, DeviceConfiguration.DeviceTypeID))
            {
                DeviceSettingsManager.Instance.CloneSettings(settings, settingsName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }
            return settingsName;
        }

        /// <summary>
        /// Returns null when settings are known, when there is no factory, or when automatic
        /// actuator selection succeeds (settings are then applied at once). Otherwise it returns an
        /// action for the caller to run with a parent window, which prompts the user and applies
        /// the settings only if the user confirms.
        /// </summary>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            SelectDeviceSettingsViewModel selectSettingsViewModel;
            Action<Window> returnAction = null;

            if (!_benchtopPiezoModel.IsSettingsKnown && SettingsFactory != null && _benchtopPiezoModel != null)
            {
                var settingsName = InitDeviceConfig();

                selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname);
                if (selectSettingsViewModel == null)
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
                else
                {
                    returnAction = (parent) =>
                    {
                        if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            DeviceConfiguration.UpdateCurrentConfiguration();
                            ImplementSettings(false);
                        }
                    };
                }
            }

            return returnAction;
        }

        /// <summary>
        /// Same check as CheckAndDeferDeviceSettings, but the selection dialog is shown at once
        /// instead of being deferred.
        /// </summary>
        public void CheckDeviceSettings(bool reset)
        {
            // Check the settings of the device, and that the settings are known. If not, then show the dialog box to select the settings.
            if (!_benchtopPiezoModel.IsSettingsKnown && SettingsFactory != null && _benchtopPiezoModel != null)
            {
                var settingsName = InitDeviceConfig();

                if (SettingsFactory.SelectActuator(DeviceConfiguration, settingsName, DeviceTitle, DeviceReference.Device.Fullname))
                {
                    DeviceConfiguration.UpdateCurrentConfiguration();
                    ImplementSettings(false);
                }
            }
        }

        public void ShowSettings()
        {
            bool update;
            // Settings are applied only when the dialog returns true; its update output decides
            // whether they persist.
            if (SettingsFactory != null &&
                _benchtopPiezoModel != null &&
                SettingsFactory.ShowSettings(DeviceConfiguration, SettingsOptions, out update))
            {
                ImplementSettings(update);
            }
        }

        protected override void UpdateSettings(DeviceSettings settings)
        {
            // The argument is not used; values come from the model's current settings, and only a
            // ThorlabsBenchtopPiezoSettings instance changes anything.
            if (_benchtopPiezoModel.PiezoDeviceSettings is ThorlabsBenchtopPiezoSettings piezoSettings)
            {
                // Maximum output voltage limits the target controller, and the force calibration
                // flag and value go to the display.
                TargetController.SetVoltageRange(piezoSettings.OutputVoltageRange.MaxOutputVoltage);
                DisplayOutput.SetForceCalibrationMode(piezoSettings.ForceCalibration.ForceEnabled, piezoSettings.ForceCalibration.ForceCalib);
            }
        }

        /// <summary>
        /// Each voltage flag resets the range only when it differs from the current maximum; if
        /// several flags were set, the later checks run last, so 150 would win.
        /// </summary>
        protected override void UpdateStatusBitsDisplay(IPiezoStatus status)
        {
            base.UpdateStatusBitsDisplay(status);
            var benchTopStatus = status as BenchtopPiezoStatus;

            if (benchTopStatus != null)
            {
                if (benchTopStatus.Is75VoltMax && TargetController.MaxVoltage != 75m)
                {
                    TargetController.SetVoltageRange(75m);
                }

                if (benchTopStatus.Is100VoltMax && TargetController.MaxVoltage != 100m)
                {
                    TargetController.SetVoltageRange(100m);
                }

                if (benchTopStatus.Is150VoltMax && TargetController.MaxVoltage != 150m)
                {
                    TargetController.SetVoltageRange(150m);
                }
            }
        }

        public BenchtopPiezoStatusViewModel BenchtopDeviceStatus
        {
            get { return DeviceStatus as BenchtopPiezoStatusViewModel; }
        }

        public bool IsDeviceValid
        {
            get { return _isDeviceValid; }
            set
            {
                _isDeviceValid = value; RaisePropertyChanged(() => IsDeviceValid);
            }
        }

        public string Identity
        {
            get
            {
                return _identityString;
            }
            set
            {
                _identityString = value;
                RaisePropertyChanged(() => Identity);
            }
        }

        public string MaxTravel
        {
            get
            {
                return _maxTravel;
            }
            set
            {
                _maxTravel = value;
                RaisePropertyChanged(() => MaxTravel);
            }
        }

        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.PiezoControlSettings:
                    JogParameters.Update();
                    break;
            }
        }

        /// <summary>
        /// Status bits are handled first because they can change the voltage range; then voltage
        /// and position are stored and the display is redrawn.
        /// </summary>
        private void StatusChanged(object sender, PiezoStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
            var display = DisplayOutput;
            var target = TargetController;
            display.SetModeData(ControlDisplayModes.Voltage, e.Status.Voltage);
            display.SetModeData(ControlDisplayModes.Position, e.Status.Position);
            display.UpdateDisplay();
        }

        /// <summary>
        /// One handler serves all channels of a benchtop unit. The update is posted to the GUI
        /// thread so the device event thread is not blocked; with no Application it runs on the
        /// calling thread.
        /// </summary>
        private void ControlModeUpdate(object sender, ControlModeEventArgs controlModeEventArgs)
        {
            if (Application.Current == null)
            {
                UpdateControlMode(controlModeEventArgs.ControlMode);
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateControlMode(controlModeEventArgs.ControlMode);
            }));
        }


        /// <summary>
        /// Both closed-loop modes map to the Position display, and every other mode, open loop
        /// included, maps to Voltage.
        /// </summary>
        protected override void UpdateControlMode(PiezoControlModeTypes mode)
        {
            switch (mode)
            {
                case PiezoControlModeTypes.CloseLoop:
                case PiezoControlModeTypes.CloseLoopSmooth:
                    UpdateControlMode(ControlDisplayModes.Position);
                    break;
                default:
                    UpdateControlMode(ControlDisplayModes.Voltage);
                    break;
            }
        }

        /// <summary>
        /// Display, target controller and jog parameters are switched to the same mode together.
        /// </summary>
        private void UpdateControlMode(ControlDisplayModes selected)
        {
            DisplayOutput.Mode = selected;
            TargetController.SetMode(selected);
            JogParameters.RefreshParameters(selected);
        }

        private void DeviceOnMaxTravelChanged(object sender, MaxTravelEventArgs maxTravelEventArgs)
        {
            UpdateMaxTravel(maxTravelEventArgs.MaxTravel);
        }

        /// <summary>
        /// The new travel sets both the target position range and the display; the text uses the
        /// current culture, e.g. 12.345 gives "12.3µm".
        /// </summary>
        private void UpdateMaxTravel(decimal maxTravel)
        {
            TargetController.SetPositionRange(maxTravel);
            DisplayOutput.UpdateMaxTravel(maxTravel);
            MaxTravel = string.Format("{0:0.0}µm", maxTravel);
        }

        public TargetControlViewModel TargetController
        {
            // The as-casts below return null if the base holds a different type.
            get { return TargetControllerBase as TargetControlViewModel; }
        }

        public DisplayOutputViewModel DisplayOutput
        {
            get { return DisplayOutputBase as DisplayOutputViewModel; }
        }

        /// <summary>
        /// Explicit interface members from here on simply forward to the base class.
        /// </summary>
        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add
            {
                base.SettingsUpdated += value;
            }
            remove
            {
                base.SettingsUpdated -= value;
            }
        }

        event EventHandler<ErrorUpdateBaseEventArgs> IDeviceViewModel.DeviceErrorUpdate
        {
            add
            {
                base.DeviceErrorUpdate += value;
            }
            remove
            {
                base.DeviceErrorUpdate -= value;
            }
        }

        event EventHandler IDeviceViewModel.DeviceStopActivated
        {
            add
            {
                base.DeviceStopActivated += value;
            }
            remove
            {
                base.DeviceStopActivated -= value;
            }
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

        string IDeviceViewModel.DeviceSettingsTitle
        {
            get { return base.DeviceSettingsTitle; }
        }

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get
            {
                return base.DisplayType;

            }
            set
            {
                base.DisplayType = value;
            }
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
    }
}
