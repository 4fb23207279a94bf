/*
 * View model for a polarizer with two or three paddles. It wraps a PolarizerModel and keeps one
 * PaddleViewModel per paddle, plus a preset manager and the saved preset data. Initialize has to
 * run first: it builds the paddles, loads presets and settings, subscribes to device events and
 * starts polling when connected. Device status and state events then update the busy, error and
 * ready flags, and a busy-to-idle change schedules a short timer that passes the latest positions
 * to the preset manager. Multi-paddle moves and homing share one BackgroundWorker. Uninitialize
 * saves presets, unsubscribes from the device and disconnects, which nulls the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.DeviceManagerUI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.PolarizerUI.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.PolarizerCLI;
using System.ComponentModel;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.Common;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using System.Threading;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    /// <summary>
    /// Serves as the polarizer device view model and also implements IPolarizer, so the preset
    /// manager built in Initialize can ask it for positions and the paddle count.
    /// </summary>
    public class DisplayViewModel : CommonDisplayViewModel, IDeviceViewModel, IPolarizer
    {
        #region Class members
        /// <summary>
        /// Runs after background work with the worker's e.Result; ProcessingComplete ignores the
        /// bool it returns.
        /// </summary>
        private delegate bool PostWorkEventDelegate(object result);
        PolarizerModel _polarizerModel = null;
        /// <summary>
        /// Keyed by paddle; holds only the paddles the device reports. It is null until Initialize
        /// runs, so SmallDeviceImage, DeviceImage, Paddles and PaddleCount throw if read before
        /// then.
        /// </summary>
        private Dictionary<PolarizerPaddles, PaddleViewModel> _paddles;
        PolarizerData _polarizerData = new PolarizerData();
        
        #region fields
        
        private PolarizerConfiguration _deviceConfiguration;
        string _connectionStr = "";
        string _maxTravelStr;
        bool _isReady;
        bool _isError;
        /// <summary>
        /// Guards the read-compare-write of IsBusy in StateUpdate and UpdateStatusBitsDisplay,
        /// which can run on device event threads as well as the UI thread.
        /// </summary>
        private object _lockObject = new object();
        /// <summary>
        /// Holds the most recent one-shot position timer, and this reference keeps it from being
        /// garbage collected before it fires; each busy-to-idle change replaces it.
        /// </summary>
        private System.Threading.Timer _updatePositionsTimer;

        ICommand _getSettingsCommand;
        ICommand _getIdentifyCommand;
        ICommand _getStopCommand;
        PresetManagerViewModel _presetManager;

        #endregion fields

        #region Background Thread Members
        /// <summary>
        /// A background thread used to allow this window to continue to respond to the GUI during reading and writing operations
        /// </summary>
        private System.ComponentModel.BackgroundWorker BackgroundWorker { get; }

        /// <summary>
        /// The event to run on the background thread
        /// </summary>
        private DoWorkEventHandler DoWorkEventHandler { get; set; }

        /// <summary>
        /// The event to run after background work is complete.
        /// </summary>
        private PostWorkEventDelegate PostWorkEvent { get; set; }

        #endregion

        /// <summary>
        /// Each command is created on first read and then cached in its backing field.
        /// </summary>
        public ICommand ClickSettingsCommand { get { return _getSettingsCommand ?? (_getSettingsCommand = new RelayCommand(ShowSettings)); } }
        public ICommand ClickStopCommand { get { return _getStopCommand ?? (_getStopCommand = new RelayCommand(Stop)); } }
        public ICommand ClickIdentifyCommand { get { return _getIdentifyCommand ?? (_getIdentifyCommand = new RelayCommand(IdentifyDevice)); } }

        /// <summary>
        /// Instance of the settings factory. 
        /// </summary>
        public ISettingsFactory SettingsFactory { get; set; }

        /// <summary>
        /// Instance of the device info factory. 
        /// </summary>
        public IDeviceInfoFactory ShowDeviceInfoFactory { get; set; }

        #endregion Class members

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayViewModel"/> class.
        /// </summary>
        /// <param name="polarizerModel">The polarizer model.</param>
        /// <param name="displayType">Type of the display. Currently only supports default.</param>
        public DisplayViewModel(PolarizerModel polarizerModel, DisplayTypeEnum displayType)
            : base(new DeviceManagerUI.Models.ConnectionState(), new ThorlabsPolarizerSettingsFactory(), polarizerModel, displayType, polarizerModel.Polarizer.DeviceID)
        {
            // Initialize Background thread and members used for asynchronous operations
            BackgroundWorker = new System.ComponentModel.BackgroundWorker
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = false
            };
            // The completion handler is attached once here; DoWork handlers are attached for each
            // run by RunBackgroundFunction.
            BackgroundWorker.RunWorkerCompleted += this.ProcessingComplete;
            _polarizerModel = polarizerModel;
        }

        #region Base overrides

        /// <summary>
        /// Attaches the settings.
        /// </summary>
        /// <returns></returns>
        protected virtual DeviceSettings AttachToSettings(string serialNo)
        {
            // Settings are looked up from a configuration built for this view model's
            // SerialNumber.
            return ThorlabsPolarizerSettings.GetSettings(new PolarizerConfiguration(this.SerialNumber));
        }

        /// <summary>
        /// A channelCount of 2 selects the MPC220 images and any other count selects the MPC320
        /// images. Each of the four images is loaded on first request and cached in a static field
        /// that all instances share.
        /// </summary>
        public static BitmapImage GetImage(bool large, int channelCount)
        {
            if (channelCount == 2)
            {
                return large ? _getImage2Large ?? (_getImage2Large = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC220Large.png")))
                             : _getImage2Small ?? (_getImage2Small = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC220.png")));
            }
            else
            {
                return large ? _getImage3Large ?? (_getImage3Large = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC320Large.png")))
                             : _getImage3Small ?? (_getImage3Small = new BitmapImage(new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC320.png")));
            }
        }

        static BitmapImage _getImage2Large = null;
        static BitmapImage _getImage3Large = null;
        static BitmapImage _getImage2Small = null;
        static BitmapImage _getImage3Small = null;

        // Small version of the device image.
        public BitmapImage SmallDeviceImage
        {
            get
            {
                // Reads the paddle count, so this is only valid after Initialize has filled
                // _paddles.
                return GetImage(false, _paddles.Count);
            }
        }

        // Large version of the device image
        public BitmapImage DeviceImage
        {
            get
            {
                return GetImage(true, _paddles.Count);
            }
        }
        
        /// <summary>
        /// The steps run in a fixed order: paddle count, settings wait, preset data, configuration,
        /// paddles, then the settings check, base initialization, event handlers and polling. Later
        /// steps read values set by earlier ones.
        /// </summary>
        public void Initialize(DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            //update the device subtype
            var paddleCount = _polarizerModel.Polarizer.GetPaddleCount();
            // Registers the device's sub-type with the device manager, using the number of paddles
            // as the sub-ID.
            DeviceManager.UpdateTypeSubID(base.SerialNumber, paddleCount);

            // Blocks until settings are loaded or the timeout passes. The result is not checked
            // here; the null check further down stops initialization if settings are missing.
            _polarizerModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout);

            _polarizerData.Initialize(paddleCount, _polarizerModel.DeviceID); // This also builds a default preset list.
            _polarizerData.Load();

            // The paddle count is passed as a string to pick the configuration for this device
            // variant.
            _deviceConfiguration = _polarizerModel.GetDeviceConfiguration(base.SerialNumber, paddleCount.ToString(), startupSettingsMode);

            _presetManager = new PresetManagerViewModel(this, _polarizerData.Presets);

            Dictionary<PolarizerPaddles, PaddleViewModel> paddles = new Dictionary<PolarizerPaddles, PaddleViewModel>();
            decimal stepsPerDegree = _polarizerModel.Polarizer.GetStepsPerDegree();

            // A maximum travel of 170 gives the text "170" followed by the degree sign.
            this.MaxTravelStr = $"{_polarizerModel.Polarizer.GetMaxTravel()}{UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.Degrees)}";
            // The preset manager's midpoint is half the maximum travel, so 170 gives 85.
            _presetManager.UpdateMidPoint(_polarizerModel.Polarizer.GetMaxTravel() / 2);

            // Walks Paddle1 through Paddle3 by incrementing the enum's underlying int value.
            for (var paddleIndex = PolarizerPaddles.Paddle1; paddleIndex <= PolarizerPaddles.Paddle3; 
                paddleIndex = (PolarizerPaddles)((int)paddleIndex + 1))
            {
                // A paddle is created only when its enum value does not exceed paddleCount, so the
                // enum values must line up with the count the device reports.
                if ((int)paddleIndex <= paddleCount)
                {
                    var p = new PaddleViewModel(base.ConnectionState, _polarizerModel, paddleIndex, base.DisplayType);
                    paddles[paddleIndex] = p;
                    // Initialize runs before UpdateStepsPerDegree, so each paddle is configured
                    // before it gets the device's step scale.
                    p.Initialize(_deviceConfiguration);
                    p.UpdateStepsPerDegree(stepsPerDegree);
                }
            }

            // Going through the property setter raises change notifications for PaddleCollection,
            // Paddles and PaddleCount together.
            PaddleCollection = paddles;

            //New Code To Load and setup our settings file
            var newPolarizerDeviceSettings = _polarizerModel.PolarizerDeviceSettings;
            // This check runs after the paddles are built. Throwing here leaves them in place but
            // skips base initialization, handler registration and polling.
            if (null == newPolarizerDeviceSettings || null == _deviceConfiguration)
            {
                EventLogManager.DefaultLogger.RecordWarning(base.SerialNumber, nameof(Initialize), "Settings not available", null);
                throw new NullReferenceException("Current Device Settings Null");
            }
            else
            {
                _presetManager.UpdateHomePositions(newPolarizerDeviceSettings.Parameters.HomePosition);
            }

            // Only a first value: UpdateStatusDisplay later replaces it with the connection
            // state's text or "Unplugged".
            ConnectionText = this._polarizerModel.IsConnected ? "Yes" : "No";
            
            InitializeBase(_deviceConfiguration);

            // register a few handlers
            this._polarizerModel.Polarizer.MotorSettingsUpdate += OnSettingsUpdate;
            this._polarizerModel.Polarizer.MotorStateUpdate += MotorStateUpdate;
            this._polarizerModel.Polarizer.StatusChanged += StatusChanged;

            // Track display state changes
            ConnectionState.SetState(_polarizerModel.GetConnectionState());

            // RefreshDisplay sets ConnectionStr from the connection state, and StateUpdate
            // computes the first busy, error and ready flags.
            RefreshDisplay();
            StateUpdate();
            if (_polarizerModel.IsConnected)
            {
                // Device info is fetched and polling started only for a connected device; a
                // disconnected one gets no status updates from polling.
                this._polarizerModel.FetchDeviceInfo();

                // start polling
                this._polarizerModel.StartPolling(DeviceSettingsDefaults.DefaultPollingTime);

            }
        }
        
        /// <summary>
        /// The model is nulled at the end through Disconnect. After this, members that use
        /// _polarizerModel without a null check will throw.
        /// </summary>
        public override void Uninitialize()
        {
            // Presets are saved first, while the preset data is still fully intact.
            _polarizerData.Save(); // Save the presets

            this._polarizerModel.Polarizer.MotorSettingsUpdate -= OnSettingsUpdate;
            this._polarizerModel.Polarizer.MotorStateUpdate -= MotorStateUpdate;
            this._polarizerModel.Polarizer.StatusChanged -= StatusChanged;
            base.Uninitialize();

            // Each paddle view model is torn down before the shared model is disconnected.
            foreach (var p in _paddles)
            {
                p.Value.Uninitialize();
            }
            Disconnect();
        }
       
        /// <summary>
        /// Gets a value indicating whether a background thread is processing.
        /// </summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Runs a background function to allow the GUI to continue to function normally.
        /// </summary>
        /// <param name="task">The task to perform on another thread.</param>
        /// <param name="postWorkAction">The post work action to perform on the GUI thread after the background thread completes.</param>
        /// <param name="param">The parameter to pass to the background task</param>
        private void RunBackgroundFunction(DoWorkEventHandler task, PostWorkEventDelegate postWorkAction = null, object param = null)
        {
            // There is only one worker. A request made while it is busy is dropped, not queued.
            if (BackgroundWorker.IsBusy)
            {
                return;
            }
            IsProcessing = true;
            // Stored so ProcessingComplete can run it on completion and then clear it.
            PostWorkEvent = postWorkAction;

            DoWorkEventHandler = task;
            // A handler is added for each run and must be removed by the post-work step, as
            // RunBackgroundTask does. If it stays, later runs would execute earlier tasks as well.
            BackgroundWorker.DoWork += this.DoWorkEventHandler;

            // A null param starts the worker with no argument; anything else reaches the handler
            // as e.Argument.
            if (param == null)
            {
                BackgroundWorker.RunWorkerAsync();
            }
            else
            {
                BackgroundWorker.RunWorkerAsync(param);
            }
        }
        /// <summary>
        /// Called when [processing complete].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ProcessingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises RunWorkerCompleted through the starting thread's
            // synchronization context, so when the worker is started from the UI thread this runs
            // there.
            IsProcessing = false;
            BackgroundProcessing.DisplayState = BackgroundProcessStates.None;
            if (PostWorkEvent != null)
            {
                PostWorkEvent(e.Result);
                // Cleared after the call so a delegate runs at most once per background job.
                PostWorkEvent = null;
            }
        }
        /// <summary>
        /// Performs UI update after a change in the device. Override for device specific behaviour. In aspect UI be careful of causing endless loops 
        /// </summary>
        /// <param name="currentSettings">The current settings for the device.</param>
        /// <param name="settingsID">The setting that was updated.</param>
        protected override void UpdateUI(DeviceSettings currentSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Only changes to the polarizer settings section refresh the display; other sections
            // are ignored.
            if (settingsID == DeviceSettingsSectionIDs.PolarizerSettings)
            {
                RefreshDisplay();
            }

        }

        private void Disconnect()
        {
            // The field is nulled after disconnecting so the null guards elsewhere see the view
            // model as detached.
            _polarizerModel.Disconnect(true);
            _polarizerModel = null;
        }

        public void ShowDeviceInfo()
        {
            // Shows nothing unless the factory, the model and its device info are all present.
            if (this.ShowDeviceInfoFactory != null && _polarizerModel != null && _polarizerModel.DeviceInfo != null)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();

                // Uses the same two-paddle versus other choice as GetImage, but builds a new image
                // on each call instead of using the static cache.
                if (_paddles.Count == 2)
                {
                    image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC220Large.png");
                }
                else
                {
                    image.UriSource = new Uri("pack://application:,,,/Thorlabs.MotionControl.PolarizerUI;component/Images/MPC320Large.png");
                }

                image.EndInit();

                DeviceInfoViewModel.DeviceInfoData diVMData = new DeviceInfoViewModel.DeviceInfoData
                {
                    Image = image
                };

                this.ShowDeviceInfoFactory.ShowDeviceInfo(_polarizerModel.DeviceInfo, diVMData);
            }
        }

        #endregion // Base overrides

        #region Event and method implementations

        private void MotorStateUpdate(object sender, StateChangedEventArgs e)
        {
            // State values of 32 or more are ignored; lower values trigger a full state refresh.
            if (e.State < 32)
            {
                StateUpdate();
            }
        }

        public void UpdateStatus(PolarizerStatus status)
        {
            // A status for a paddle this device lacks skips the per-paddle update, but the overall
            // busy, error and ready flags are still recomputed.
            if (_paddles.ContainsKey(status.paddle))
            {
                _paddles[status.paddle].UpdateDisplay(null, status);
            }
            UpdateStatusBitsDisplay();
        }

        /// <summary>
        /// Status changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The <see cref="StatusEventArgs"/> instance containing the event data.</param>
        private void StatusChanged(object sender, StatusEventArgs e)
        {
            // UpdateStatus expects a PolarizerStatus; the as-cast passes null for any other status
            // type.
            UpdateStatus(e.Status as PolarizerStatus);
        }

        /// <summary>
        /// Refreshes the configuration and settings for the device.
        /// </summary>
        protected override void RefreshConfiguration()
        {
            // Does nothing while disconnected or when settings do not load within the timeout.
            if (_polarizerModel.IsConnected)
            {
                if (_polarizerModel.WaitForSettingsInitialized(DeviceSettingsDefaults.LoadSettingsTimeout)) // Returns true or false, 
                {
                    // Get the current settings.
                    _polarizerModel.SetSettings(AttachToSettings(this.SerialNumber), false);
                }
            }
        }

        /// <summary>
        /// Refreshes the display.
        /// </summary>
        protected override void RefreshDisplay()
        {
            // Update the Display
            switch (ConnectionState.CurrentState)
            {
                // Disconnected clears the text; the connected, partially connected and fault
                // states show the connection state's text. Any other state leaves the text
                // unchanged.
                case ThorlabsConnectionManager.ConnectionStates.Disconnected:
                    {
                        ConnectionStr = "";
                        break;
                    }
                case ThorlabsConnectionManager.ConnectionStates.Connected:
                case ThorlabsConnectionManager.ConnectionStates.PartiallyConnected:
                    {
                        ConnectionStr = ConnectionState.ConnectionText;
                        break;
                    }
                case ThorlabsConnectionManager.ConnectionStates.ConnectionFault:
                    {
                        ConnectionStr = ConnectionState.ConnectionText;
                        break;
                    }

            }
        }

        /// <summary>
        /// System.Threading.Timer calls this on a thread-pool thread, not the UI thread.
        /// </summary>
        private void OnUpdatePositionsTimerElapsed(object obj)
        {
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            // Copies the field to a local first, so a Disconnect on another thread between the
            // null check and the reads cannot cause a null dereference.
            var model = _polarizerModel;
            if (model == null)
            {
                return;
            }
            // Reads all three paddle positions whatever the paddle count and passes them together
            // to the preset manager.
            decimal pa = model.Polarizer.Position(PolarizerPaddles.Paddle1);
            decimal pb = model.Polarizer.Position(PolarizerPaddles.Paddle2);
            decimal pc = model.Polarizer.Position(PolarizerPaddles.Paddle3);
             _presetManager.UpdateLastPositions(pa, pb, pc);
        }

        /// <summary>
        /// Derives busy from the device's own busy flag, while UpdateStatusBitsDisplay derives it
        /// from the paddles' motion bits.
        /// </summary>
        private void StateUpdate()
        {
            if (null != _polarizerModel)
            {
                bool busyBefore;
                lock (_lockObject)
                {
                    bool busy = _polarizerModel.IsDeviceBusy;
                    // True only on a busy-to-idle change: IsBusy was true and the device now
                    // reports not busy. Example: IsBusy true, IsDeviceBusy false gives busyBefore
                    // true and IsBusy false.
                    busyBefore = !busy && IsBusy;
                    IsBusy = busy;
                }
                // UpdateStatusDisplay calls UpdateStatusBitsDisplay, which recomputes IsBusy from
                // the paddle motion bits. The device-level value set just above can therefore be
                // replaced.
                UpdateStatusDisplay();
                if (busyBefore)
                {
                    // Fires once after 500 ms (period Infinite), so positions are read after the
                    // device has settled.
                    _updatePositionsTimer = new System.Threading.Timer(OnUpdatePositionsTimerElapsed, null, 500, Timeout.Infinite);
                }
            }
        }

        private void UpdateStatusBitsDisplay()
        {
            bool busyBefore;
            lock (_lockObject)
            { 
                // Busy when any paddle reports motion; with no paddles, Any returns false and the
                // device counts as idle.
                bool busy = Paddles.Any(item => item.DeviceStatus.IsInMotion);
                busyBefore = !busy && IsBusy;
                IsBusy = busy; 
            }

            IsError = Paddles.Any(item => item.DeviceStatus.IsInError);
            // Ready is always the inverse of busy, and every paddle's CanMove follows it, so no
            // paddle can start a move while another is moving.
            this.IsReady = !IsBusy;
            foreach (PaddleViewModel paddle in Paddles)
            {
                paddle.CanMove = this.IsReady;
            }
            if (busyBefore)
            {
                // Same delayed one-shot position refresh as in StateUpdate, started when paddle
                // motion ends.
                _updatePositionsTimer = new System.Threading.Timer(OnUpdatePositionsTimerElapsed, null, 500, Timeout.Infinite);
            }
        }

        protected override void UpdateStatusDisplay()
        {
            // The reset control is shown only while the connection state is not connected.
            this.ResetVisibility = !(this.ConnectionState.Connected);
            // USB power without a full connection is shown as "Unplugged"; otherwise the
            // connection state's own text is used.
            this.ConnectionText = (this._polarizerModel.USBConnected == ThorlabsConnectionManager.ConnectionStates.USBPowerConnected) ? "Unplugged" : this.ConnectionState.ConnectedText;

            this.StatusText = _polarizerModel.State.ToString();
            UpdateStatusBitsDisplay();
        }


        private void IdentifyDevice()
        {
            // The null-conditional call makes this a no-op after Disconnect.
            this._polarizerModel?.IdentifyDevice();
        }

        private void Stop()
        {
            // The model's stop is issued first, then each paddle's, then the base class handles
            // the stop button.
            _polarizerModel.Stop();
            foreach (var paddle in Paddles)
            {
                paddle.Stop();
            }
            base.StopButtonPressed();
        }

        #endregion // Event and method implementations

        #region Properties

        public PresetManagerViewModel PresetManager
        {
            get { return _presetManager; }
        }
        public PolarizerConfiguration DeviceConfiguration
        {
            get { return _deviceConfiguration; }
        }
        public string DeviceSettingsTitle
        {
            get
            {
                // Throws if read before Initialize has set _deviceConfiguration.
                return _deviceConfiguration.DeviceSettingsGenericName;
            }
        }
        public string MaxTravelStr
        {
            get { return _maxTravelStr; }
            set { _maxTravelStr = value; RaisePropertyChanged(() => MaxTravelStr); }
        }
            

        #region Status Bit Variables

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

        public bool IsError
        {
            get
            {
                return _isError;
            }

            set
            {
                _isError = value;
                RaisePropertyChanged(() => IsError);
            }
        }
        #endregion
        #region Configuration Methods

        private void ImplementSettings(bool persist)
        {
            // Builds the settings from the current DeviceConfiguration, so the configuration must
            // be updated before this is called.
            ApplySettings(ThorlabsPolarizerSettings.GetSettings(DeviceConfiguration), persist);
        }
        protected void ApplySettings(DeviceSettings settings, bool persist)
        {
            _polarizerModel.SetSettings(settings, persist);
            // UpdateDisplay accepts a null here, but the last line reads Parameters from it, so
            // settings passed in must be ThorlabsPolarizerSettings.
            ThorlabsPolarizerSettings polarizerMotorSettings = settings as ThorlabsPolarizerSettings;
            // With updateJogParams true, every paddle refreshes itself from the polarizer settings
            // section.
            UpdateDisplay(polarizerMotorSettings, true);
            base.SetSettingsUpdated();
            // Home positions are copied to the preset manager after applying, matching what
            // Initialize did with the loaded settings.
            _presetManager.UpdateHomePositions(polarizerMotorSettings.Parameters.HomePosition);
        }

        private void UpdateDisplay(ThorlabsPolarizerSettings polarizerMotorSettings, bool updateJogParams)
        {
            if (polarizerMotorSettings != null)
            {
                if (updateJogParams)
                {
                    foreach (var paddle in this.Paddles)
                    {
                        paddle.UpdatePaddle(DeviceSettingsSectionIDs.PolarizerSettings);
                    }
                }
            }
        }


        string InitDeviceConfig()
        {
            ThorlabsPolarizerSettings settings = ThorlabsPolarizerSettings.GetSettings(DeviceConfiguration);
            // Always returns the default configuration name; the settings are used only to seed
            // that entry.
            string preferredSettings = PolarizerConfiguration.DefaultName;

            // For now use the default settings instead of vendor specific settings - might change in the future
            if (!DeviceSettingsManager.Instance.IsDeviceSettingsKnown(preferredSettings, this.DeviceConfiguration.DeviceTypeID))
            {
                //clone the default settings for a generic device to a vendor specific devices
                DeviceSettingsManager.Instance.CloneSettings(settings,
                                                     preferredSettings,
                                                     this.SerialNumber,
                                                     this.DeviceConfiguration.DeviceTypeID,
                                                     "Default");
                 }
            return preferredSettings;
        }
        /// <summary>
        /// Returns null when there is nothing to do or settings were chosen without asking.
        /// Otherwise it returns an action that prompts the user with a parent window later and
        /// applies the choice if confirmed.
        /// </summary>
        public Action<System.Windows.Window> CheckAndDeferDeviceSettings(bool reset)
        {
            Action<System.Windows.Window> result = null;
            if (_polarizerModel != null && !_polarizerModel.IsSettingsKnown && SettingsFactory != null)
            {
                string pref = InitDeviceConfig();
                SelectDeviceSettingsViewModel selectSettingsViewModel = SettingsFactory.AutoSelectActuator(DeviceConfiguration, pref , DeviceTitle, DeviceReference.Device.Fullname);

                // A null view model means the factory chose settings without asking, so they are
                // applied at once.
                if (selectSettingsViewModel == null)
                {
                    this.DeviceConfiguration.UpdateCurrentConfiguration();
                    this.ImplementSettings(false);
                }
                else
                {
                    result = new Action<System.Windows.Window>((parent) =>
                    {
                        // Runs only when the returned action is invoked; the configuration is
                        // updated before settings are applied because ImplementSettings reads it.
                        if (SettingsFactory.UserSelectActuator(selectSettingsViewModel, parent))
                        {
                            this.DeviceConfiguration.UpdateCurrentConfiguration();
                            this.ImplementSettings(false);
                        }
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the device settings against what is known and sets actuator type parameters to device 
        /// </summary>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        public void CheckDeviceSettings(bool reset)
        {
            // Does the same checks as CheckAndDeferDeviceSettings, but the selection happens here
            // and now instead of through a returned action.
            if (_polarizerModel != null && !_polarizerModel.IsSettingsKnown && SettingsFactory != null)
            {
                string pref = InitDeviceConfig();
                if (SettingsFactory.SelectActuator(DeviceConfiguration, pref, DeviceTitle, this.DeviceReference.Device.Fullname))
                {
                    this.DeviceConfiguration.UpdateCurrentConfiguration();
                    this.ImplementSettings(false);
                }
            }
        }

        /// <summary>
        /// Shows the current settings page and updates the settings
        /// </summary>
        public void ShowSettings()
        {
            if (SettingsFactory != null && _polarizerModel != null)
            {
                // The paddle count and maximum travel come from the device so the settings dialog
                // matches this hardware.
                var paddleCount = (short) _polarizerModel.Polarizer.GetPaddleCount();
                var maxTravel = _polarizerModel.Polarizer.GetMaxTravel();
                bool persist;
                // Settings are applied only when the dialog returns true, and persist comes from
                // the dialog.
                if (SettingsFactory.ShowSettings(DeviceConfiguration, paddleCount, maxTravel,out persist))
                    this.ImplementSettings(persist);
            }
        }
        #endregion Configuration Methods

        public string ConnectionStr
        {
            get { return _connectionStr; }
            set { _connectionStr = value; RaisePropertyChanged(()=>ConnectionStr); }
        }

        /// <summary>
        /// Paddles and PaddleCount are both derived from _paddles, so the setter raises
        /// notifications for all three.
        /// </summary>
        public Dictionary<PolarizerPaddles, PaddleViewModel> PaddleCollection
        {
            get
            {
                return _paddles;

            }
            set
            {
                _paddles = value;
                RaisePropertyChanged(() => PaddleCollection);
                RaisePropertyChanged(() => Paddles);
                RaisePropertyChanged(() => PaddleCount);
            }
        }

        public List<PaddleViewModel> Paddles
        {
            get
            {
                // Builds a new list on every read, in the dictionary's enumeration order.
                return (_paddles.Select(item => item.Value)).ToList();
            }
        }

        public int PaddleCount
        {
            get
            {
                 return _paddles.Count;
            }
        }

        #endregion properties
        /// <summary>
        /// Runs the action on the shared worker; the post-work step refreshes positions and removes
        /// the DoWork handler this run added.
        /// </summary>
        private void RunBackgroundTask(Func<string> action)
        {
            IsProcessing = true;

            PostWorkEventDelegate ppd = (object result) =>
            {
                UpdatePositions();
                // Removing the handler here is what keeps only one task attached to DoWork for the
                // next run.
                BackgroundWorker.DoWork -= this.DoWorkEventHandler;
                IsProcessing = false;
                return true;
            };
            RunBackgroundFunction((s, e) =>
            {
                try
                {
                    
                    // The action's string result goes into e.Result, and the post-work step does
                    // not read it.
                    e.Result = action();
                }
                catch (Exception)
                {
                    // Exceptions are swallowed into an empty result, so the worker still completes
                    // and the post-work cleanup still runs.
                    e.Result = string.Empty;
                }
            }, ppd, null);
        }

        public void MoveToPositions(Dictionary<PolarizerPaddles, decimal> positions)
        {
            // The model call runs on the worker thread; positions are read back only once the job
            // finishes.
            RunBackgroundTask(() => { return _polarizerModel.SetPositions(positions); });
        }

        public void HomeAll(List<PolarizerPaddles> paddles)
        {
            // Homes only the paddles in the list, on the worker thread.
            RunBackgroundTask(() => { return _polarizerModel.HomeAll(paddles); });
        }

        #region IPolarizer

        public Decimal Position(PolarizerPaddles paddle)
        {
            // Reads the position through the model, not the cached paddle view models.
            return _polarizerModel.GetPosition(paddle);
        }

        public int GetPaddleCount()
        {
            return _polarizerModel.Polarizer.GetPaddleCount();
        }
        #endregion IPolarizer

        #region IDeviceViewModel

        public bool IsModelBusy
        {
            get
            {
                // A detached view model reports busy, so callers treat it as unavailable.
                if (null == this._polarizerModel)
                {
                    return true;
                }
                return this._polarizerModel.IsModelBusy;
            }
        }

        public event Action<PolarizerModel> IsModelBusyChanged
        {
            add
            {
                // With no model, the handler is dropped and is not attached later.
                if (null == this._polarizerModel)
                {
                    return;
                }
                // Subscribers attach straight to the model's event, so they receive the model as
                // the argument.
                this._polarizerModel.IsModelBusyChanged += value;
            }
            remove
            {
                if (null == this._polarizerModel)
                {
                    return;
                }
                this._polarizerModel.IsModelBusyChanged -= value;
            }
        }

        #endregion //IDeviceViewModel

        #region IDeviceViewModel methods

        /// <summary>
        /// Explicit interface members forward to the base class, so the interface and base behave
        /// the same.
        /// </summary>
        void IDeviceViewModel.PopulateHidInputs()
        {
            base.PopulateHidInputs();
        }

        void IDeviceViewModel.RemoveHidInputs()
        {
            base.RemoveHidInputs();
        }
        #endregion

        #region IDeviceViewModel properties

        /// <summary>
        /// Interface subscribers attach straight to the base class event.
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

        DeviceInfo IDeviceViewModel.DeviceInfo { get { return base.DeviceInfo; } }

        string IDeviceViewModel.DeviceTitle { get { return base.DeviceTitle; } }

        bool IDeviceViewModel.IsSimulation { get { return base.IsSimulation; } }

        /// <summary>
        /// Setting through the interface writes the base DisplayType directly.
        /// </summary>
        DisplayTypeEnum IDeviceViewModel.DisplayType { get { return base.DisplayType; } set { base.DisplayType = value; } }

        DeviceReferenceViewModel IDeviceViewModel.DeviceReference { get { return base.DeviceReference; } }

        #endregion // IDeviceViewModel
    }
}
