namespace Thorlabs.MotionControl.Kinesis.TestClient.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using DeviceManagerCLI;
    using DeviceManagerUI;
    using DeviceManagerUI.ViewModels;
    using GenericMotorUI.Models;
    using GenericMotorUI.Models.Settings;
    using Tools.WPF;
    using MotionControl.TestClient;
    using Model.FreeFormMessages;
    using Tools.Common;
    using Tools.Logging;
    using Tools.WPF.UI.ViewModels;
    using FreeFormMessages;

    using Model;

    /// <summary>
    /// The main window.
    /// </summary>
    /// <seealso cref="T:Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.BaseViewModel" />
    /// <seealso cref="T:Thorlabs.MotionControl.DeviceManagerUI.IDeviceHolderOwner" />
    /// <seealso cref="T:System.IDisposable" />
    public class MainWindowViewModel : BaseViewModel, IDeviceHolderOwner, IDisposable
    {
        // Backing Fields.
        private readonly OutputViewModel _outputViewModel = new OutputViewModel();
        private bool _isProcessing;
        private bool _isRunning;
        private bool _isIdle;
        private bool _isStopping;
        private bool _isUIEnabled;
        private double _deviceWindowHeight;
        private bool _isInitializingDevice;
        private readonly LogManager _logManager;

        /// <summary>
        /// The event log display view model.
        /// </summary>
        private readonly ExtendedEventLogDisplayViewModel _eventLogDisplayViewModel;

        /// <summary>
        /// The ClickAboutCommand.
        /// </summary>
        private ICommand _getAboutRelayCommand;

        /// <summary>
        /// The ClickHistoryCommand.
        /// </summary>
        private ICommand _getHistoryRelayCommand;

        /// <summary>
        /// The ClickHelpCommand.
        /// </summary>
        private ICommand _getHelpRelayCommand;

        /// <summary>
        /// The ClickInitializeCommand.
        /// </summary>
        private ICommand _getInitializeRelayCommand;

        /// <summary>
        /// The ClickViewDeviceSettingsCommand.
        /// </summary>
        private ICommand _getViewDeviceSettingsRelayCommand;

        /// <summary>
        /// The reconnect device timer.
        /// </summary>
        private Timer _reconnectTimer;

        /// <summary>
        /// The device holder.
        /// </summary>
        private DeviceHolderViewModel _deviceHolderViewModel;

        private IGenericDeviceCLI _genericDevice;
        private IGenericCoreDeviceCLI _coreDevice;

        /// <summary>
        /// The device functions.
        /// </summary>
        private ViewModels.DeviceFunctions.DeviceViewModel _deviceFunctions;

        /// <summary>
        /// The free message manager.
        /// </summary>
        private FreeFormMessages.FreeMessageManagerViewModel _freeMessageManager;

        /// <summary>
        /// The available devices.
        /// </summary>
        private ObservableCollection<DeviceReferenceViewModel> _availableDevices;

        /// <summary>
        /// The selected device.
        /// </summary>
        private DeviceReferenceViewModel _selectedDevice;

        private Timer _checkConnectionTimer;

        private bool _disposed;

        private bool _applyStartupSettings;

        /// <summary>
        /// Gets or sets the background worker.
        /// </summary>
        /// <value>The background worker.</value>
        private BackgroundWorker BackgroundWorker { get; set; }

        /// <summary>
        /// Gets or sets the do work event handler.
        /// </summary>
        /// <value>The do work event handler.</value>
        private DoWorkEventHandler DoWorkEventHandler { get; set; }

        /// <summary>
        /// Gets or sets the post work event.
        /// </summary>
        /// <value>The post work event.</value>
        private PostWorkEventDelegate PostWorkEvent { get; set; }
        
        /// <summary>
        /// Logs the system.
        /// </summary>
        private void LogSystem()
        {
            // Log Application Details
            var appSettings = new Dictionary<string, object>
            {
                {"Application", App.ApplicationName},
                {"Platform", Environment.Is64BitProcess ? "64 bit" : "32 bit"},
                {"Version", Assembly.GetExecutingAssembly().GetName().Version},
                {"Path", App.ApplicationPath}
            };
            // Both entries use event ID 9999 and are written just after the default logger is
            // initialised.
            EventLogManager.DefaultLogger.RecordInfo(9999, "Application Details", appSettings);

            // Log OS Details
            var osVersion = Environment.OSVersion;
            appSettings = new Dictionary<string, object>
            {
                {"Operating System", osVersion.Platform.ToString()},
                {"Service Pack", osVersion.ServicePack},
                {"Platform", Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit"},
                {"Version", osVersion.VersionString}
            };
            EventLogManager.DefaultLogger.RecordInfo(9999, "Operating System", appSettings);
        }

        private Dictionary<string, StaticDeviceInfo> _allDevices = new Dictionary<string, StaticDeviceInfo>();

        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();

        private readonly string _settingsPath = App.SettingPath("ThorlabsDefaultSettings.xml");

        private readonly string _defaultLogPath = App.DefaultLogPath($"{App.ApplicationName}.Log");

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        public MainWindowViewModel()
        {
            var logBufferSize = UserSettings.ReadUserSetting(SettingsNames.LogBufferLimit, 1000);
            var errorBufferSize = UserSettings.ReadUserSetting(SettingsNames.ErrorBufferLimit, 100);
            var logFileSize = UserSettings.ReadUserSetting(SettingsNames.LogFileLimit, 10);
            var startDeviceWindowHeight = UserSettings.ReadUserSetting(SettingsNames.DeviceWindowHeight, 250);
            var startDeviceOutputWidth = UserSettings.ReadUserSetting(SettingsNames.DeviceOutputWidth, 500);

            // A stored height below 100 falls back to the default 250 rather than to the minimum,
            // and anything else is clamped to 100..500; e.g. 80 gives 250, 120 stays 120, 900
            // gives 500.
            DeviceWindowHeight = startDeviceWindowHeight < 100 ? 250 : Math.Min(Math.Max(startDeviceWindowHeight, 100), 500);
            // Same rule for the output width: below 200 falls back to 500, otherwise clamped to
            // 200..800; e.g. 150 gives 500, 1000 gives 800.
            _outputViewModel.DeviceOutputWidth = startDeviceOutputWidth < 200 ? 500 : Math.Min(Math.Max(startDeviceOutputWidth, 200), 800);
            _outputViewModel.HideStatusStateChanged += OutputViewModel_HideStatusStateChanged;

            EventLogManager.InitializeDefaultLogger(_defaultLogPath, logFileSize, logBufferSize, errorBufferSize);

            // Log the system.
            LogSystem();

            // Log setting values.
            CommonUserSettings.LogPreInitializationEntries();

            // Log display view model.
            var eventLogDisplayViewModel = new ExtendedEventLogDisplayViewModel(EventLogManager.DefaultLogger, true)
            {
                ShowFilter = true
            };
            _eventLogDisplayViewModel = eventLogDisplayViewModel;

            // Create the background worker.
            BackgroundWorker = new BackgroundWorker();

            // Hook up the events.
            BackgroundWorker.RunWorkerCompleted += ProcessingComplete;

            // Initialize the settings.
            BackgroundWorker.WorkerReportsProgress = false;
            BackgroundWorker.WorkerSupportsCancellation = false;
            
            IsRunning = false;
            IsIdle = true;
            IsStopping = false;

            // Comms logging levels are locked unless the access level enables all of them.
            _eventLogDisplayViewModel.FeatureLock = !AccessLevels.EnableAllCommsLoggingLevels;

            var settingsFolder = App.SettingsPath;
            _logManager = new LogManager(settingsFolder);

            // Initialize the event log.
            _eventLogDisplayViewModel.Initialize(true);

            // Initialize normal and custom units.
            UnitsManager.Instance().LoadCollection(App.SettingPath(App.ApplicationName + ".Units.xml", App.ApplicationName));

            // Initialize the default directory for the settings. 
            CalibrationSettingsModel.DefaultFilePath = App.UserPath;

            // Set the folder path for creating device logs.
            DeviceDataManager.SetSettingsFolder(settingsFolder);
            DeviceConfigurationManager.SetSettingsFolder(settingsFolder);
            DeviceSettingsManager.SetSettingsFolder(settingsFolder);

            IsInitializingDevice = false;
            IsUIEnabled = true;
        }

        /// <summary>
        /// Hiding status in the output panel turns off the device's status listening, and showing
        /// it turns listening back on. This has no effect when no device is open.
        /// </summary>
        private void OutputViewModel_HideStatusStateChanged(object sender, bool hideStatus)
        {
            if (_genericDevice != null)
            {
                _genericDevice.SetListenToStatus(!hideStatus);
            }
        }

        /// <summary>
        /// Called when the background processing has completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ProcessingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            IsProcessing = false;
            // The post-work action is called only once and then cleared, so a later job without
            // one does not call it again.
            if (PostWorkEvent != null)
            {
                PostWorkEvent(e.Result);
                PostWorkEvent = null;
            }
        }

        /// <summary>
        /// Runs a function on the background worker.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="postWorkAction">The action to perform once the task is complete.</param>
        /// <param name="param">The task parameter.</param>
        private void RunBackgroundFunction(DoWorkEventHandler task, PostWorkEventDelegate postWorkAction = null, object param = null)
        {
            // Only one job runs at a time. A request made while processing is dropped silently,
            // and its post-work action is never called.
            if (IsProcessing)
            {
                return;
            }

            PostWorkEvent = postWorkAction;
            DoWorkEventHandler = task;
            // The handler is added for each run and never removed, so DoWork handlers build up
            // across calls.
            BackgroundWorker.DoWork += DoWorkEventHandler;
            // A null param starts the worker without an argument, so the task sees a null
            // e.Argument in either case.
            if (param == null)
            {
                BackgroundWorker.RunWorkerAsync();
                return;
            }

            BackgroundWorker.RunWorkerAsync(param);
        }

        /// <summary>
        /// Gets the event log display view model.
        /// </summary>
        /// <value>The event log display view model.</value>
        public ExtendedEventLogDisplayViewModel EventLogDisplayViewModel => _eventLogDisplayViewModel;

        /// <summary>
        /// Gets the output view model.
        /// </summary>
        /// <value>The output view model.</value>
        public OutputViewModel OutputViewModel => _outputViewModel;

        /// <summary>
        /// Gets or sets a value indicating whether application UI is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is UI enabled; otherwise, <c>false</c>.</value>
        public bool IsUIEnabled
        {
            get => _isUIEnabled;

            set
            {
                _isUIEnabled = value;
                RaisePropertyChanged(() => IsUIEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is processing.
        /// </summary>
        public bool IsProcessing
        {
            get => _isProcessing;

            set
            {
                _isProcessing = value;
                RaisePropertyChanged(() => IsProcessing);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is running.
        /// </summary>
        public bool IsRunning
        {
            get => _isRunning;

            set
            {
                _isRunning = value;
                RaisePropertyChanged(() => IsRunning);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is idle.
        /// </summary>
        public bool IsIdle
        {
            get => _isIdle;

            set
            {
                _isIdle = value;
                RaisePropertyChanged(() => IsIdle);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is stopping.
        /// </summary>
        public bool IsStopping
        {
            get => _isStopping;

            set
            {
                _isStopping = value;
                RaisePropertyChanged(() => IsStopping);
            }
        }

        /// <summary>
        /// Gets the available devices.
        /// </summary>
        public ObservableCollection<DeviceReferenceViewModel> AvailableDevices
        {
            get => _availableDevices;

            private set
            {
                _availableDevices = value;
                RaisePropertyChanged(() => AvailableDevices);
            }
        }

        /// <summary>
        /// Gets or sets the selected device.
        /// </summary>
        public DeviceReferenceViewModel SelectedDevice
        {
            get => _selectedDevice;

            set
            {
                _selectedDevice = value;
                RaisePropertyChanged(() => SelectedDevice);
            }
        }

        #region Device Functions Related
        /// <summary>
        /// Gets or sets the device holder.
        /// </summary>
        /// <value>The device holder.</value>
        public DeviceHolderViewModel DeviceHolderViewModel
        {
            get => _deviceHolderViewModel;

            set
            {
                _deviceHolderViewModel = value;
                RaisePropertyChanged(() => DeviceHolderViewModel);
            }
        }

        /// <summary>
        /// Gets the device functions.
        /// </summary>
        public ViewModels.DeviceFunctions.DeviceViewModel DeviceFunctions
        {
            get => _deviceFunctions;

            private set
            {
                _deviceFunctions = value;
                RaisePropertyChanged(() => DeviceFunctions);
            }
        }

        /// <summary>
        /// Gets or sets if startup settings should be applied.
        /// </summary>
        public bool ApplyStartupSettings
        {
            get => _applyStartupSettings;

            set
            {
                _applyStartupSettings = value;
                RaisePropertyChanged(() => ApplyStartupSettings);
            }
        }

        /// <summary>
        /// Gets the free message manager.
        /// </summary>
        public FreeFormMessages.FreeMessageManagerViewModel FreeMessageManager
        {
            get => _freeMessageManager;

            private set
            {
                _freeMessageManager = value;
                RaisePropertyChanged(() => FreeMessageManager);
            }
        }
        #endregion

        /// <summary>
        /// Gets the application title.
        /// </summary>
        /// <value>The application title.</value>
        public string ApplicationTitle => AccessLevels.AccessLevelString("Kinesis Development TestClient");

        /// <summary>
        /// Gets or sets the show device settings factory
        /// </summary>
        public ViewModels.FactoryInterfaces.IShowDeviceSettingsFactory ShowDeviceSettingsFactory { get; set; }

        /// <summary>
        /// Gets or sets the about box factory
        /// </summary>
        public ViewModels.FactoryInterfaces.IAboutBoxFactory AboutBoxFactory { get; set; }

        /// <summary>
        /// Gets or sets the show history factory
        /// </summary>
        public ViewModels.FactoryInterfaces.IShowHistoryFactory ShowHistoryFactory { get; set; }

        /// <summary>
        /// Gets the ClickAboutCommand
        /// </summary>
        public ICommand ClickAboutCommand => _getAboutRelayCommand ?? (
                    _getAboutRelayCommand = new RelayCommand(About));

        /// <summary>
        /// Gets the ClickHelpCommand
        /// </summary>
        public ICommand ClickHelpCommand => _getHelpRelayCommand ?? (
            _getHelpRelayCommand = new RelayCommand(Help));

        /// <summary>
        /// Gets the ClickHistoryCommand
        /// </summary>
        public ICommand ClickHistoryCommand => _getHistoryRelayCommand ?? (
            _getHistoryRelayCommand = new RelayCommand(ShowHistory));

        /// <summary>
        /// Gets the ClickInitializeCommand.
        /// </summary>
        public ICommand ClickInitializeCommand => _getInitializeRelayCommand ?? (
                    _getInitializeRelayCommand = new RelayCommand(InitializeDevice));

        /// <summary>
        /// Gets the viewDeviceSettings.
        /// </summary>
        public ICommand ClickViewDeviceSettingsCommand => _getViewDeviceSettingsRelayCommand ?? (
                    _getViewDeviceSettingsRelayCommand = new RelayCommand(ViewDeviceSettings));

        /// <summary>
        /// Gets or sets if the device is initializing
        /// </summary>
        public bool IsInitializingDevice
        {
            get => _isInitializingDevice;
            set
            {
                _isInitializingDevice = value;
                RaisePropertyChanged(() => IsInitializingDevice);
            }
        }

        /// <summary>
        /// Gets or sets the height to show for the device window
        /// </summary>
        public double DeviceWindowHeight
        {
            get => _deviceWindowHeight;
            set
            {
                _deviceWindowHeight = value;
                RaisePropertyChanged(() => DeviceWindowHeight);
            }
        }
        /// <summary>
        /// Sets the size of the device window without causing resizing.
        /// </summary>
        /// <param name="height">The height.</param>
        public void SetDeviceWindowHeight(double height)
        {
            // The field is written directly, with no change notification, so the bound view does
            // not resize in response.
            _deviceWindowHeight = height;
        }

        /// <summary>
        /// Views the device settings.
        /// </summary>
        public void ViewDeviceSettings()
        {
            ShowDeviceSettingsFactory.ShowDeviceSettings();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Load the settings.
            XmlSettingsFile.CheckAndUpdateFile(Path.Combine(App.ApplicationPath, "ThorlabsDefaultSettings.xml"), _settingsPath, Assembly.GetExecutingAssembly().GetName().Version);

            UpdateDeviceList();
        }

        /// <summary>
        /// Updates the device list.
        /// </summary>
        private void UpdateDeviceList()
        {
            // Update and get the list of supported devices.
            var devices = TestDevice.Instance.GetDeviceList();

            // Build a list of all the devices.
            _allDevices = devices.ToDictionary(item => item, DeviceFactory.GetDeviceInfo);

            RebuildDeviceListCollection();
        }

        /// <summary>
        /// Rebuild the available device collection based on the device list.
        /// </summary>
        private void RebuildDeviceListCollection()
        {
            var items = new List<DeviceReferenceViewModel>();

            // Build a new device list.
            foreach (string serialNo in _allDevices.Keys)
            {
                var deviceInfo = _allDevices[serialNo];
                if (deviceInfo.IsRack())
                {
                    //Rack units.
                    for (short channel = 1; channel <= deviceInfo.MaxChannels(); channel++)
                    {
                        items.Add(DeviceReferenceViewModel.GetDeviceReferenceViewModel(new DeviceReference((ushort)deviceInfo.GetTypeID(), serialNo, channel),
                            deviceInfo.GetStdDeviceName()));
                    }
                }
                else
                {
                    // Non rack units.
                    items.Add(
                        DeviceReferenceViewModel.GetDeviceReferenceViewModel(new DeviceReference((ushort)deviceInfo.GetTypeID(), serialNo),
                        deviceInfo.GetStdDeviceName()));
                }
            }

            // Set the values.
            AvailableDevices = new ObservableCollection<DeviceReferenceViewModel>(items);
            // Selection resets to the first entry, or to null when the list is empty, each time
            // the list is rebuilt, including after a hotplug addition.
            SelectedDevice = AvailableDevices.FirstOrDefault();
        }
        
        /// <summary>
        /// Called when the window has loaded.
        /// </summary>
        public void WindowLoaded()
        {
        }

        /// <summary>
        /// Shuts down the viewModel/window.
        /// </summary>
        public void Closed()
        {
            // Data is saved before the device is closed.
            DeviceDataManager.Instance.SaveData();
            
            // We are about to close down. 
            // Sort out and allocated devices and user settings.
            CloseDevice();

            // Sizes are stored as whole numbers, which truncates any fractional part, and the
            // constructor clamps them again when they are read back.
            UserSettings.WriteUserSetting(SettingsNames.DeviceWindowHeight, (int)_deviceWindowHeight);
            UserSettings.WriteUserSetting(SettingsNames.DeviceOutputWidth, (int)_outputViewModel.DeviceOutputWidth);

            SimulationManager.Instance.UninitializeSimulations();
        }

        /// <summary>
        /// Checks the connection timer.
        /// </summary>
        /// <param name="state">The state.</param>
        private void CheckConnectionTimer(object state)
        {
            var changes = DeviceManagerCLI.CheckForConnectionChanges();
            if (changes.Count == 0)
            {
                return;
            }

            // A change value of true means the device was connected and false means it was
            // removed. Both groups are handled on the UI thread, because they change
            // AvailableDevices and _allDevices.
            var newDevices = changes.Where(item => item.Value).Select(item => item.Key).ToList();
            if (newDevices.Count > 0)
            {
                _dispatcher.BeginInvoke(
                    new Action(
                    () =>
                    {
                        CheckNewDevices(newDevices);
                    }));
            }

            var removedDevices = changes.Where(item => item.Value == false).Select(item => item.Key).ToList();
            if (removedDevices.Count > 0)
            {
                _dispatcher.BeginInvoke(
                    new Action(
                    () =>
                    {
                        CheckRemovedDevices(removedDevices);
                    }));
            }
        }

        /// <summary>
        /// Checks for new devices.
        /// </summary>
        /// <param name="newDevices">The new devices.</param>
        private void CheckNewDevices(List<string> newDevices)
        {
            // Only serial numbers not already known are added, so a duplicate report does nothing.
            var missing = newDevices.AsEnumerable().Where(s => !_allDevices.ContainsKey(s)).ToList();
            foreach (var item in missing)
            {
                //Add the new device to the currently available devices.
                _allDevices.Add(item, DeviceFactory.GetDeviceInfo(item));

                // Rebuild device collection.
                RebuildDeviceListCollection();

                //Notify the USB device manager of a device addition.
                USBDeviceManager.Instance().AddActiveDevice(item);

                //Reset the core device connection.
                if (_coreDevice.DeviceID == item)
                {
                    _coreDevice.SetUSBConnectionState(ThorlabsConnectionManager.ConnectionStates.Connecting, 0);
                    // This blocks the dispatcher thread for one second before the connection is
                    // reset.
                    System.Threading.Thread.Sleep(1000);
                    _coreDevice.ResetConnection(item);
                }
            }
        }

        /// <summary>
        /// Checks for removed devices.
        /// </summary>
        /// <param name="removedDevices">The removed devices.</param>
        private void CheckRemovedDevices(List<string> removedDevices)
        {
            foreach (var removableItem in removedDevices)
            {
                _allDevices.Remove(removableItem);

                // Remove hardware units.
                foreach (var item in AvailableDevices.Where(x => x.Device.SerialNo == removableItem).ToList())
                {
                    AvailableDevices.Remove(item);
                }

                // Update if unavailable.
                if (_coreDevice.DeviceID == removableItem)
                {
                    _coreDevice.Disconnect(false);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can shut down.
        /// </summary>
        /// <returns><c>true</c> if this instance can shut down; otherwise, <c>false</c>.</returns>
        public bool CanShutDown()
        {
            // A busy background job blocks shutdown silently, while a running test blocks it with
            // a message.
            if (IsProcessing)
            {
                return false;
            }

            if (!IsIdle)
            {
                MessageBox.Show("Cannot close device whilst running");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the ClickAboutCommand event of the AboutCommand control.
        /// </summary>
        private void About()
        {
            AboutBoxFactory.ShowAboutBox();
        }

        /// <summary>
        /// Handles the help event of the help control.
        /// </summary>
        private void Help()
        {
            Process readMeProcess = new Process();
            readMeProcess.StartInfo.FileName = Path.Combine(App.ApplicationPath, "Thorlabs.MotionControl.KinesisHelp.chm");
            readMeProcess.Start();
        }
        
        /// <summary>
        /// Handles the ClickHistoryCommand event of the AboutCommand control.
        /// </summary>
        private void ShowHistory()
        {
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Thorlabs.MotionControl.Kinesis.TestClient.History.txt");
            if (stream != null)
            {
                var reader = new StreamReader(stream);
                string historyText = reader.ReadToEnd();
                ShowHistoryFactory.ShowHistory(historyText);
            }
            else
            {
                MessageBox.Show("Error accessing resources!");
            }
        }

        #region Connect Device Related
        /// <summary>
        /// Initializes the device.
        /// </summary>
        private void InitializeDevice()
        {
            var serialNo = SelectedDevice?.Device.SerialNo;
            if (string.IsNullOrEmpty(serialNo))
            {
                MessageBox.Show("No device selected");
                return;
            }

            if (!IsIdle)
            {
                MessageBox.Show("Cannot change device whilst running");
                return;
            }

            // Reopening the device that is already loaded is refused, so a switch only happens
            // when the serial number differs.
            if (DeviceHolderViewModel != null && DeviceHolderViewModel.Device.SerialNo == SelectedDevice.Device.SerialNo)
            {
                MessageBox.Show("Device already loaded");
                return;
            }

            // The old function and message panels are cleared before the switch so that they
            // cannot act on the device being closed.
            DeviceFunctions = null;
            FreeMessageManager = null;

            IsInitializingDevice = true;
            IsUIEnabled = false;
            // Each initialisation creates a new timer that first fires after 10 seconds and then
            // every 2 seconds. CheckConnectionTimer runs on a thread-pool thread, so UI work it
            // finds is marshalled through the dispatcher.
            _checkConnectionTimer = new Timer(CheckConnectionTimer, this, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(2));

            // Any device already held, or an existing connection for the selected serial number,
            // is closed first. CloseDevice also disposes the connection timer, so this runs after
            // the timer is assigned and disposes the one just created.
            if (DeviceHolderViewModel != null || TestDevice.Instance.DeviceExists(serialNo))
            {
                CloseDevice(serialNo);
            }
            
            try
            {
                IsProcessing = true;
                EventLogManager.DefaultLogger.RecordDiagnostic(14, $"Opening Device: {SelectedDevice}");

                // Connect to the device.
                GenericDeviceHolder deviceHolder = TestDevice.Instance.ConnectDevice(serialNo);
                GenericDeviceHolder.GenericDevice genericDeviceHolder = deviceHolder?[SelectedDevice.Device.Channel];
                if (genericDeviceHolder == null)
                {
                    throw new ConnectionFailedException($"Failed to connect to device {SelectedDevice}");
                }

                // The null test repeats the one above, so only the availability check can fail
                // here.
                if (genericDeviceHolder == null || !genericDeviceHolder.IsDeviceAvailable)
                {
                    throw new ConnectionFailedException($"Device {SelectedDevice} not available");
                }

                // Device UI.
                var uiFactory = DeviceManager.GetUIFactory(genericDeviceHolder.CoreDevice.DeviceID);
                if (uiFactory == null)
                {
                    throw new ConnectionFailedException($"Failed to create device UI {SelectedDevice}");
                }

                var deviceViewModel = uiFactory.CreateViewModel(DisplayTypeEnum.Full, genericDeviceHolder);
                deviceViewModel.DeviceErrorUpdate += OnDeviceErrorUpdate;
                deviceViewModel.Initialize(ApplyStartupSettings ? DeviceConfiguration.DeviceSettingsUseOptionType.UseConfiguredSettings : DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                var type = uiFactory.CreateView(DisplayTypeEnum.Full, deviceViewModel);

                // WPF control Holder.
                var deviceViewModelHolder = new DeviceHolderViewModel(this, type);

                // The device and core device are read back from TestDevice through the holder's
                // reference, and these fields are what the hotplug handlers and CloseDevice later
                // use.
                _genericDevice = TestDevice.Instance[deviceViewModelHolder.Device].Device;
                _coreDevice = TestDevice.Instance[deviceViewModelHolder.Device].CoreDevice;

                if (_genericDevice == null)
                {
                    throw new ConnectionFailedException($"Device {SelectedDevice} is not valid");
                }

                // Log the connection status.
                EventLogManager.DefaultLogger.RecordDiagnostic(15, $"Opened  Device {SelectedDevice}");

                // Store the device holder.
                DeviceHolderViewModel = deviceViewModelHolder;

                deviceViewModel.CheckDeviceSettings(false);

                // Build up the device functions.
                DeviceFunctions = new ViewModels.DeviceFunctions.DeviceViewModel(_genericDevice, _outputViewModel);
                DeviceFunctions.InitializeTests();

                // Build up the free format messages.
                FreeMessageManager = new FreeFormMessages.FreeMessageManagerViewModel(_genericDevice, _outputViewModel);
                FreeMessageManager.FreeMessage.Initialize();

                // Status messages start muted, and the output panel's hide-status flag is then
                // synced from the device so that the panel and the device agree.
                _genericDevice.SetListenToStatus(false);
                _genericDevice.EnableCommsListener(true);
                _genericDevice.CommsListener += GenericDeviceOnCommsListener;
                _outputViewModel.UpdateHideStatus(!_genericDevice.GetListenToStatus());
            }
            catch (ConnectionFailedException outer)
            {
                // A ConnectionFailedException carries a user-readable message and is shown in a
                // message box. Any other exception is only logged. Both paths close the device so
                // that no half-open connection is left behind.
                EventLogManager.DefaultLogger.RecordError(16, $"Error Opening  Device ", outer.Message);
                CloseDevice(serialNo);
                MessageBox.Show(outer.Message);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(16, $"Error Opening  Device {SelectedDevice}", ex);
                CloseDevice(serialNo);
            }
            finally
            {
                // Runs on every path so the UI is re-enabled even when opening fails.
                IsProcessing = false;
                IsInitializingDevice = false;
                IsUIEnabled = true;
            }
        }
        private void GenericDeviceOnCommsListener(object sender, CommsListenerEventArgs commsListenerEventArgs)
        {
            _outputViewModel.AddItem((OutputViewModel.OutputTypes)(int)commsListenerEventArgs.Mode, commsListenerEventArgs.SettingsID);
        }

        private void OnDeviceErrorUpdate(object sender, ErrorUpdateBaseEventArgs e)
        {
            EventLogManager.DefaultLogger.RecordError(16, "Motor Error", e.Message);
        }


        /// <summary>
        /// Closes the device.
        /// </summary>
        public void CloseDevice()
        {
            if (_deviceHolderViewModel != null)
            {
                CloseDevice(_deviceHolderViewModel.Device.SerialNo);
            }
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        private void CloseDevice(string serialNo)
        {
            IsProcessing = true;
            try
            {
                // The comms listener is detached before the references are cleared so that no
                // further traffic reaches the output panel.
                if (_genericDevice != null)
                {
                    _genericDevice.EnableCommsListener(false);
                    _genericDevice.CommsListener -= GenericDeviceOnCommsListener;
                    
                }
                _coreDevice = null;
                _genericDevice = null;

                // Record the disconnection.
                if (DeviceHolderViewModel != null)
                {
                    // The serial number of the device actually held takes precedence over the
                    // argument, so the right hardware is closed when switching devices.
                    serialNo = DeviceHolderViewModel.Device.SerialNo;
                    EventLogManager.DefaultLogger.RecordInfo(10, $"Closing {_deviceHolderViewModel}");

                    var control = DeviceHolderViewModel.DeviceUserControl;
                    if (control != null)
                    {
                        var deviceViewModel = control.DeviceViewModel;
                        deviceViewModel.DeviceErrorUpdate -= OnDeviceErrorUpdate;
                        deviceViewModel.Uninitialize();
                    }

                    DeviceHolderViewModel = null;
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(12, "Error during CloseDevice", ex);
            }

            // This is separate from the try block above, so the TestDevice connection is still
            // closed even when UI teardown throws.
            try
            {
                // This assumes the timer exists. Calling it before any InitializeDevice throws,
                // and the exception is caught and logged.
                _checkConnectionTimer.Dispose();
                TestDevice.Instance.CloseDevice(serialNo);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(12, "Error during CloseDevice", ex);
            }
            finally
            {
                IsProcessing = false;
            }
        }
        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Dispose of MainWindowViewModel
        /// </summary>
        /// <param name="disposing">Should Dispose be called</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Runs on both the Dispose and finaliser paths. On the finaliser path, the managed
                // objects it touches may already have been finalised.
                if (_reconnectTimer != null)
                {
                    _reconnectTimer.Dispose();
                    _reconnectTimer = null;
                }

                // Unsaved free-form messages are written before logging shuts down.
                if (MessageStoreManager.Instance.IsDirty)
                {
                    MessageStoreManager.Instance.SaveMessageStore();
                }
                _logManager.Dispose();
                _eventLogDisplayViewModel.Uninitialize();
                // Logging shuts down last, after everything that may still record entries has
                // finished.
                EventLogManager.ShutDown();
                _disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Dispose of MainWindowViewModel
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Finalises an instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        ~MainWindowViewModel()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// An Error occured during connections
        /// </summary>
        /// <seealso cref="System.Exception" />
        [Serializable]
        public class ConnectionFailedException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ConnectionFailedException"/> class.
            /// </summary>
            public ConnectionFailedException()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ConnectionFailedException"/> class.
            /// </summary>
            /// <param name="message">A message that describes the error.</param>
            public ConnectionFailedException(string message) : base(message)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ConnectionFailedException"/> class. 
            /// </summary>
            /// <param name="message">A message that describes the error.</param>
            /// <param name="inner">The inner exception.</param>
            public ConnectionFailedException(string message, System.Exception inner) : base(message, inner)
            {
            }
        }

        /// <summary>
        /// Delegate called once background work has completed.
        /// </summary>
        /// <param name="result">The result of the work.</param>
        private delegate bool PostWorkEventDelegate(object result);
    }
}
