using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.Benchtop.NanoTrakCLI;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.Model;
using Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerUI.Models;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakUI.Model;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels;
using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using static Thorlabs.MotionControl.DeviceManagerUI.ViewModels.DeviceInfoViewModel;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakUI.ViewModels
{
    /// <summary>
    /// The instrument DisplayViewModel. This is an interface between GUI and instrument model.
    /// </summary>
    public class DisplayViewModel :  CommonDisplayViewModel, IDeviceViewModel, GenericNanoTrakUI.ViewModels.IDisplayViewModel
    {
        #region Fields

        //The instrument model associated with this view model
        private BenchtopNanoTrakModel _nanoTrakModel;

        //Store the last requested firmware version, retained for availability in settings activity
        private DeviceManagerCLI.Version _version;

        //The view model for the viewing the device status
        private readonly NanoTrakStatusViewModel _status;

        //Configuration type used to connect a device 
        private NanoTrakConfiguration _deviceConfiguration;

        private ICommand _getIdentifyCommand;
        private ICommand _getEnableCommand;
        private ICommand _getDisableCommand;
        private ICommand _getSettingsCommand;
        private bool _isReady;

        //icons
        private static BitmapImage _getImageLarge = null;
        private static BitmapImage _getImageSmall = null;

        #endregion

        #region Commands

        /// <summary>
        /// Gets the set settings command.
        /// </summary>
        /// <value>The Command.</value>
        public ICommand ClickSettingsCommand
        {
            get
            {
                return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings));
            }
        }

        /// <summary>
        /// Gets the identify command.
        /// </summary>
        /// <value>The Command.</value>
        public ICommand ClickIdentifyCommand
        {
            get
            {
                return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice));
            }
        }

        /// <summary>
        /// Gets the enables command.
        /// </summary>
        /// <value>The Command.</value>
        public ICommand ClickEnableCommand
        {
            get
            {
                return _getEnableCommand ?? (_getEnableCommand = new RelayCommand(EnableDevice));
            }
        }

        /// <summary>
        /// Gets the disables command.
        /// </summary>
        /// <value>The Command.</value>
        public ICommand ClickDisableCommand
        {
            get
            {
                return _getDisableCommand ?? (_getDisableCommand = new RelayCommand(DisableDevice));
            }
        }

        public ISettingsFactory SettingsFactory { get; set; }

        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #endregion

        #region Constructor, Startup, Close

        //The device specific view model, which is able to draw the position graphic 
        //which is not part of the common element set drawn by WPFElementHost
        private readonly PositionGraphicViewModel _positionGraphic = new PositionGraphicViewModel();

        //Store the settings values for viewing (they will be changed live) internal to  the settings form
        private readonly BenchtopNanoTrakDispSettingsViewModel _settingsDisplay = new BenchtopNanoTrakDispSettingsViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="nanoTrakModel">The NanoTrak Model interface to use.</param>
        /// <param name="displayType">Type of the display.</param>
        public DisplayViewModel(BenchtopNanoTrakModel nanoTrakModel, DisplayTypeEnum displayType)
            : base(new ConnectionState(), new ThorlabsNanoTrakSettingsFactory(), 
                  nanoTrakModel, displayType, nanoTrakModel.NanoTrak.DeviceID)
        {
            _nanoTrakModel = nanoTrakModel;

            // The range view model starts at the 3 nA range.
            RangeViewModel range = new RangeViewModel(GenericNanoTrakCLI.TIARangeParameters.TIARange.Range3nA);
            _status = new NanoTrakStatusViewModel(ConnectionState, _nanoTrakModel, range);

            DisplayType = displayType;
        }

        /// <summary>
        /// Get the images that will be used for Device pictures
        /// </summary>
        /// <param name="large">if set to <c>true</c> get the large image, else small image.</param>
        /// <returns>BitmapImage.</returns>
        public static BitmapImage GetImage(bool large)
        {
            if(large)
                return _getImageLarge ?? (_getImageLarge = new BitmapImage(new Uri($"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Images/NanoTrakLarge.png")));

            return _getImageSmall ?? (_getImageSmall = new BitmapImage(new Uri($"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Images/NanoTrak.png"))); 
        }

        //Device pitures that are 'vended' to any list views
        public BitmapImage SmallDeviceImage => GetImage(false);

        public BitmapImage DeviceImage => GetImage(true);

        /// <summary>
        /// Initialize the instrument's display view model with device specific options.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Waits up to 5000 ms for the device settings. The result is ignored here, so a
            // timeout does not stop start-up; the null check below is what catches settings that
            // are still missing.
            _nanoTrakModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            NanoTrakConfiguration config = _nanoTrakModel.GetNanoTrakConfiguration(SerialNumber, startupSettingsMode);

            _nanoTrakModel.FetchDeviceInfo();
            _version = _nanoTrakModel.DeviceInfo.FirmwareVersion;

            var nanoTrakSettings = _nanoTrakModel.NanoTrakDeviceSettings;

            // Both the live device settings and the stored configuration are needed by everything
            // below. Initialization stops with an exception rather than leaving the view half set
            // up.
            if ((nanoTrakSettings == null) || (config == null) )
            {
                EventLogManager.DefaultLogger.RecordWarning(SerialNumber, nameof(Initialize), "Settings not available");
                throw new NullReferenceException("Current Device Settings Null");
            }

            SetPositionGraphicScales(nanoTrakSettings as ThorlabsNanoTrakSettings);

            _deviceConfiguration = config;

            ConnectionText = _nanoTrakModel.IsConnected ? "Yes" : "No";

            //Initialize the CommonDisplayBaseViewModel
            InitializeBase(_deviceConfiguration);

            // These subscriptions are undone one for one in Uninitialize. Any handler added here
            // must also be removed there, or the model and status objects keep this view model
            // alive.
            _nanoTrakModel.NanoTrak.StatusUpdate += StatusUpdate;
            DeviceStatus.CircleDefUpdate += DeviceStatus_CircleDefUpdate;
            DeviceStatus.CircleDiameterChanged += DeviceStatus_CircleDiameterChanged;
            PositionGraphic.OutputChanged += PositionGraphicOutputChanged;

            PositionGraphic.PropertyChanged += PositionGraphic_PropertyChanged;
            //Set the connection state
            ConnectionState.SetState(_nanoTrakModel.GetConnectionState());

            RefreshDisplay();
            UpdateStatusBitsDisplay(_nanoTrakModel.Status);

            UpdateStatusDisplay(nanoTrakSettings as ThorlabsNanoTrakSettings);

            _settingsDisplay.UpdateValues( nanoTrakSettings as ThorlabsNanoTrakSettings);

            _positionGraphic.NudgeX = nanoTrakSettings.GUI.RelativeCircleHorizontalIncrements;
            _positionGraphic.NudgeY = nanoTrakSettings.GUI.RelativeCircleVerticalIncrements;


            // Polling starts only when the device is connected. The first circle position is read
            // directly so the graphic is placed right away, before the first 100 ms status update
            // arrives.
            if (_nanoTrakModel.IsConnected)
            {
                _nanoTrakModel.FetchDeviceInfo();
                _nanoTrakModel.StartPolling(100);
                var p = _nanoTrakModel.GetCirclePosition();
                PositionGraphic.OutputPoint.SetPosition(p.ToPoint(), true);
            }
        }

        private void DeviceStatus_CircleDefUpdate(object sender, NanoTrakStatusBaseViewModel<NanoTrakModel, NanoTrakStatus>.CircleDefUpdateEventArgs e)
        {
            PositionGraphic.OutputPoint.Diameter = e.Diameter;
            PositionGraphic.OutputPoint.Radius = new Point(e.XRadius, e.YRadius);
        }

        /// <summary>
        /// actions to perform on closing or cleaning up
        /// </summary>
        public override void Uninitialize()
        {
            DeviceStatus.CircleDefUpdate -= DeviceStatus_CircleDefUpdate;
            DeviceStatus.CircleDiameterChanged -= DeviceStatus_CircleDiameterChanged;
            PositionGraphic.OutputChanged -= PositionGraphicOutputChanged;

            PositionGraphic.PropertyChanged -= PositionGraphic_PropertyChanged;


            _nanoTrakModel.NanoTrak.StatusUpdate -= StatusUpdate;
 
            base.Uninitialize();

            // Disconnect runs last because it sets the model to null. The handler removals and the
            // base clean-up above still need the model.
            Disconnect();   
        }

        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            switch (settingsID)
            {
                case DeviceSettingsSectionIDs.NanoTrakGUISettings:

                    // A change to the GUI section only affects how the position graphic is scaled
                    // and labelled.
                    ThorlabsNanoTrakSettings settings = currentSettings as ThorlabsNanoTrakSettings;
                    if (settings != null)
                         SetPositionGraphicScales(settings);
                    break;

                // The IO, Output and Display sections only refresh the settings form values. Any
                // other section is ignored.
                case DeviceSettingsSectionIDs.NanoTrakIOSettings:
                case DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings:
                case DeviceSettingsSectionIDs.NanoTrakDisplaySettings:

                    ThorlabsNanoTrakSettings nanoTrakSettings = currentSettings as ThorlabsNanoTrakSettings;
                    if (nanoTrakSettings != null)
                    {  
                        _settingsDisplay.UpdateValues(nanoTrakSettings);
                    }
                    break;

                default:
                    break;
            }
        }

        private void Disconnect()
        {
            _nanoTrakModel.StopPolling();

            // Polling is stopped, then this pause gives time for any poll or status update already
            // under way to finish before the connection is closed underneath it.
            Thread.Sleep(1000);

            //Shut down communications
            _nanoTrakModel.Disconnect(true);

            //Release the model
            _nanoTrakModel = null;
        }

        #endregion

        #region Event Handlers


        private void DeviceStatus_CircleDiameterChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            if (e.Name == "CircleDiameter")
            {
                // A diameter change made from the status view switches the stored tracking mode to
                // UserDefined and records the new diameter. The settings form shows the same
                // value.
                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if(settings!= null)
                {
                    settings.Tracking.DiameterMode =  CircleParameters.CircleDiameterModes.UserDefined;
                    settings.Tracking.UserDiameter = e.NewValue;
                }
                _settingsDisplay.UpdateCircleDiameter(e.NewValue);
            }
        }

        private void PositionGraphic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to label visibility on the graphic is written back to the GUI settings so
            // that it is saved with them.
            if (e.PropertyName == nameof(PositionGraphicViewModel.DisplayLabels))
            {
                ThorlabsNanoTrakSettings settings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
                if (settings != null)
                {
                   settings.GUI.DisplayLabels = _positionGraphic.DisplayLabels;
                }
            }
        }


        private void UpdateStatusDisplay(ThorlabsNanoTrakSettings nanoTrakSettings)   
        {
            if (nanoTrakSettings != null)
            {
                _status.SetAWCalibration(nanoTrakSettings.IOSettings.OutputCalibration);  

                SetPositionGraphicScales(nanoTrakSettings);

                // The status diameter is set only in UserDefined mode. In any other mode the
                // diameter the status view already has is left unchanged.
                if (nanoTrakSettings.Tracking.DiameterMode == CircleParameters.CircleDiameterModes.UserDefined)
                    _status.SetCircleDiameter(nanoTrakSettings.Tracking.UserDiameter, true); 

                _status.SetDisplayModes(nanoTrakSettings.IOSettings.InputSource,
                                        nanoTrakSettings.IOSettings.PowerInputUnit,
                                        nanoTrakSettings.IOSettings.SMAUnit,
                                        nanoTrakSettings.IOSettings.VoltageCalibration);
            }
        }


        /// <summary>
        /// This updates the instrument for the given settings
        /// </summary>
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            // apply these new settings
            _nanoTrakModel.SetSettings(settings,persist);

            // refresh the display
            RefreshDisplay();

            // Raise the Setting Update event
            SetSettingsUpdated();

            // This may be null if the settings are of another type. UpdateStatusDisplay and the
            // nudge update guard against that, but the settings display receives the value as is.
            ThorlabsNanoTrakSettings nanoTrakSettings = settings as ThorlabsNanoTrakSettings;

            UpdateStatusDisplay(nanoTrakSettings);

            _settingsDisplay.UpdateValues(nanoTrakSettings);

            if (nanoTrakSettings != null)
            {
                _positionGraphic.NudgeX = nanoTrakSettings.GUI.RelativeCircleHorizontalIncrements;
                _positionGraphic.NudgeY = nanoTrakSettings.GUI.RelativeCircleVerticalIncrements;
            }
        }

        private void SetPositionGraphicScales(ThorlabsNanoTrakSettings nanoTrakSettings)
        {
            if (nanoTrakSettings == null)
                return;

            //Initialise position graphics graph scales
            _positionGraphic.XYScale = new Point(10, -10);
            _positionGraphic.XYIntercept = new Point(0,10);

            _positionGraphic.DisplayLabels = nanoTrakSettings.GUI.DisplayLabels;

            // Units and calibration come from the GUI settings section, so this needs to run again
            // whenever that section changes (see UpdateUI).
            _positionGraphic.UpdateUnits(nanoTrakSettings.GUI.GetDisplayUnits(false), nanoTrakSettings.GUI.RelativeCircleCalibrationByMode);
        }

        /// <summary>
        /// This attaches to an existing instrument's settings
        /// </summary>
        protected DeviceSettings AttachToSettings(string serialNo)
        {
            // The configuration is built from the base SerialNumber. The serialNo argument is not
            // used.
            return ThorlabsNanoTrakSettings.GetSettings(new BenchtopNanoTrakConfiguration(base.SerialNumber));
        }

        /// <summary>
        /// Shows the device information.
        /// </summary>
        public void ShowDeviceInfo()
        {

            if (ShowDeviceInfoFactory != null && _nanoTrakModel != null && _nanoTrakModel.DeviceInfo != null)
            {
                BitmapImage logo = new BitmapImage();

                logo.BeginInit();
                logo.UriSource =
                new Uri($"pack://application:,,,/{System.Reflection.Assembly.GetExecutingAssembly().GetName().Name};component/Images/NanoTrakLarge.png");
                logo.EndInit();

                var data = new DeviceInfoData
                {
                    Image = logo
                };

                ShowDeviceInfoFactory.ShowDeviceInfo(_nanoTrakModel.DeviceInfo, data);
            }
        }


        private string InitDeviceConfig()
        {
            ThorlabsNanoTrakSettings thisSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
            string defaultName = GenericNanoTrakCLI.NanoTrakConfiguration.DefaultBenchtopName;

            // The default benchtop settings entry is created once, as a clone of this unit's
            // current settings. Later calls reuse whatever is already stored under that name.
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(defaultName, DeviceConfiguration.DeviceTypeID))
            {
                // Initialv settings are to be the clone of this unit
                DeviceSettingsManager.Instance.CloneSettings(thisSettings, defaultName, SerialNumber, DeviceConfiguration.DeviceTypeID, "Default");
            }

            return defaultName;
        }

        /// <summary>
        /// Hook to allow run-time settings selection from the user.
        /// </summary>
        /// <remarks>
        /// This hook allps the user to select another settings for this engine when it is being activated or selected.
        /// </remarks>
        public Action<Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<Window> deferer = null;

            // Selection runs only while the model reports the settings as unknown. If they are
            // already known, null is returned and nothing is deferred.
            if (!_nanoTrakModel.IsSettingsKnown)
            {
                SelectDeviceSettingsViewModel model;

                if (SettingsFactory != null && _nanoTrakModel != null)
                {
                    // the following will cause the settings in currentconfiguration to be updated with a possibly new settingsName 
                    string defaultName = InitDeviceConfig();

                    // A null result means nothing needs choosing, and the current configuration is
                    // applied right away. Otherwise the choice is wrapped in an action for the
                    // caller to run later against a parent window.
                    model = SettingsFactory.AutoSelectActuator(DeviceConfiguration, defaultName, DeviceTitle, DeviceReference.Device.Fullname);

                    if (model == null)
                    {
                        // There were no known settings for this unit so selected the device configuration which was the same as currentconfiguration
                        DeviceConfiguration.UpdateCurrentConfiguration();

                        ImplementSettings(false);
                    }
                    else
                    {
                        // There were multiple setting for this unit type so let the user select one.
                        deferer = parent =>
                        {
                            // The configuration is updated and applied only when the user confirms
                            // a selection. If the dialog is cancelled, the current settings are
                            // kept.
                            if (SettingsFactory.UserSelectActuator(model, parent))
                            {
                                DeviceConfiguration.UpdateCurrentConfiguration();

                                ImplementSettings(false);
                            }
                        };
                    }
                }
            }

            return deferer;
        }

        public void CheckDeviceSettings(bool reset)
        {
            if(!_nanoTrakModel.IsSettingsKnown)
            { 
                if (SettingsFactory != null && _nanoTrakModel != null)
                {
                    // the following will cause the settings in currentconfiguration to be updated with a possibly new settingsName 
                    string defaultName = InitDeviceConfig();
                    if (SettingsFactory.SelectActuator(DeviceConfiguration, defaultName, DeviceTitle, DeviceReference.Device.Fullname))
                    {
                        DeviceConfiguration.UpdateCurrentConfiguration();

                        ImplementSettings(false);
                    }
                }
            }
        }

        public void ShowSettings()
        {
            ShowSettings(_version);
        }

        public void ShowSettings(DeviceManagerCLI.Version version)
        {
            bool persist = false;

            if (SettingsFactory != null && _nanoTrakModel != null)
            {
                ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);

                if (nanoTrakSettings != null)
                {
                    // The unit fields are copied from the live status first, so the dialog opens
                    // with the display modes the status view already shows.
                    nanoTrakSettings.IOSettings.PowerInputUnit = _status.DisplayMode;  // ensure settings of the display mode match the device status already gotten
                    nanoTrakSettings.IOSettings.SMAUnit = _status.SMAMode;
                }

                Pair<double, double> maxTravel = _nanoTrakModel.GetMaxTravel();

                // The first maximum-travel value is divided by 10 before it is passed to the
                // settings dialog. For example, a travel of 10.0 becomes a limit of 1.0. Settings
                // are implemented only when the dialog returns true.
                if(SettingsFactory.ShowSettings(DeviceConfiguration, version, maxTravel.V1 / 10.0, out persist ))
                    ImplementSettings(persist);
               
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the device configuration.
        /// </summary>
        /// <value>The device configuration.</value>
        public NanoTrakConfiguration DeviceConfiguration => _deviceConfiguration;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ready.
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get { return _isReady; }
            set{ _isReady = value;
                RaisePropertyChanged(() => IsReady);
            }
        }

        /// <summary>
        /// Gets the device settings title.
        /// </summary>
        /// <value>The device settings title.</value>
        public string DeviceSettingsTitle => _deviceConfiguration.DeviceSettingsGenericName;

        /// <summary>
        /// Gets the settings display.
        /// </summary>
        public BenchtopNanoTrakDispSettingsViewModel SettingsDisplay => _settingsDisplay;

        /// <summary>
        /// Gets the device status.
        /// </summary>
        public NanoTrakStatusViewModel DeviceStatus => _status;

        /// <summary>
        /// Gets the position graphic.
        /// </summary>
        /// <value>The position graphic.</value>
        public PositionGraphicViewModel PositionGraphic => _positionGraphic;

        #endregion

        #region CommonDisplayViewModel overrides

        private void PositionGraphicOutputChanged(object sender, PositionGraphicViewModel.OutputChangeEventArgs e)
        {
            if(_nanoTrakModel!=null)
            {
                // The target chosen on the graphic becomes the circle home position, and the
                // device is then sent there. The order matters because HomeCircle moves to
                // whatever home is currently set.
                _nanoTrakModel.SetCircleHomePosition(new HVPosition(e.TargetPosition.X,e.TargetPosition.Y));

                _nanoTrakModel.HomeCircle();
            }
        }
 
        protected override void UpdateStatusDisplay()
        {
            // Strings that will appear on controls

            // ResetVisibility will contro the Reset button
            ResetVisibility = !ConnectionState.Connected;
            // A USB state other than Connected shows "Unplugged" in place of the normal connected text.
            ConnectionText = _nanoTrakModel.USBConnected != ThorlabsConnectionManager.ConnectionStates.Connected ? "Unplugged" : ConnectionState.ConnectedText;

            // Status will be served up through the StatusTextChanged event
            StatusText = "IsReady";
        }

        protected override void RefreshDisplay()
        {
            _status.UpdateDisplay();
        }


        private void UpdateStatusBitsDisplay(NanoTrakStatus status)
        {
            DeviceStatus.UpdateStatus(status);

            // While the user is positioning the output point in the control, status updates do not
            // move it, so the user's drag is not overwritten.
            if (!_positionGraphic.OutputPoint.DisplayInControl)
            {
                _positionGraphic.OutputPoint.SetPosition(status.CirclePosition.ToPoint(), true);
                _positionGraphic.UpdateXYLabelWithRealPoint(status.CirclePosition.ToPoint());
            }

            // Readiness is refreshed on every status update, from the base class busy state.
            IsReady = !IsBusy;
            

        }


        /// <summary>
        /// The status goes to DeviceStatus twice: once inside UpdateStatusBitsDisplay and again
        /// here through the same object.
        /// </summary>
        private void StatusUpdate(object sender, NanoTrakStatusEventArgs e)
        {
            UpdateStatusBitsDisplay(e.Status);
            _status.UpdateStatus(e.Status);
        }



        protected override void RefreshConfiguration()
        {
            if (_nanoTrakModel.IsConnected)
            {
                // If the settings do not initialize within 5000 ms, the refresh is skipped and the
                // current settings stay in place.
                if (!_nanoTrakModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout))
                    return;

                _nanoTrakModel.SetSettings(AttachToSettings(SerialNumber), false);
            }
        }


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

        private void ImplementSettings(bool persist)
        {
            ThorlabsNanoTrakSettings nanoTrakSettings = ThorlabsNanoTrakSettings.GetSettings(DeviceConfiguration);
            ApplySettings(nanoTrakSettings, persist);
        }

        #endregion

        #region IDeviceViewModel



        event EventHandler IDeviceViewModel.SettingsUpdated
        {
            add { base.SettingsUpdated += value; }
            remove { base.SettingsUpdated -= value; }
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


        DeviceInfo IDeviceViewModel.DeviceInfo => DeviceInfo;

        string IDeviceViewModel.DeviceTitle => DeviceTitle;

        bool IDeviceViewModel.IsSimulation => IsSimulation;

        DisplayTypeEnum IDeviceViewModel.DisplayType
        {
            get { return DisplayType; }
            set { DisplayType = value; }
        }

        void IDeviceViewModel.PopulateHidInputs()
        {
            PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            RemoveHidInputs();
        }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference => DeviceReference;

        #endregion

    }
}
