/*
 * Drives the main window of a desktop motion-control application. The constructor reads logging
 * limits from user settings and starts the event logger, then points the settings managers at the
 * settings folder, builds the device collection, and registers and starts the HID controller.
 * Initialize then starts the device manager, simulations and devices, and its completion callback
 * makes the window visible. Lazily created relay commands route menu clicks to private actions
 * that open dialogs, package logs on a background worker or apply edited device options. At exit,
 * CanShutDown decides whether closing may go on, Closed saves layout, units, sequences and device
 * data, and Dispose tears down HID, simulations, devices and logging.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using Microsoft.Win32;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.GenericMotorUI;
    using Thorlabs.MotionControl.GenericMotorUI.Models;
    using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
    using Thorlabs.MotionControl.Joystick.Model;
    using Thorlabs.MotionControl.Joystick.Model.ActionManager;
    using Thorlabs.MotionControl.Joystick.ViewModels;
    using Thorlabs.MotionControl.Joystick.ViewModels.FactoryInterfaces;
    using Thorlabs.MotionControl.Kinesis.Model;
    using Thorlabs.MotionControl.Kinesis.ViewModels.FactoryInterfaces;
    using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
    using Thorlabs.MotionControl.Kinesis.Views;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.Tools.WPF;
    using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
    using DeviceConfigurationManager = Thorlabs.MotionControl.DeviceManagerCLI.DeviceConfigurationManager;

    /// <summary>An Implementation of the MainWindow View Model.</summary>
    public class MainWindowViewModel : BaseViewModel, IDisposable, IHIDSelectionOwner
    {
        /// <summary>
        /// Built on the settings path in the constructor and released in Dispose.
        /// </summary>
        private readonly LogManager _logManager;

        /// <summary>
        /// Event log viewer bound to the default logger; its FeatureLock is set at construction and
        /// recalculated whenever edited settings are applied.
        /// </summary>
        private readonly ExtendedEventLogDisplayViewModel _eventLogDisplayViewModel;

        /// <summary>
        /// Shared with the device collection and used by PackageLogs; its PropertyChanged is
        /// relayed as IsProcessing, and CanShutDown reads it directly to refuse closing while work
        /// runs.
        /// </summary>
        private readonly BackgroundProcessing _backgroundProcessing = new BackgroundProcessing();

        /// <summary>
        /// Loaded in the constructor and handed to the device collection; supplies per-device XML
        /// opening options to the settings dialog and is written back by SaveDeviceLayout.
        /// </summary>
        private readonly AppConfig _appConfig;

        /// <summary>
        /// Starts Hidden; the device initialization callback sets it Visible, and PostInitialize
        /// does nothing while it is still Hidden.
        /// </summary>
        private Visibility _appVisibility = Visibility.Hidden;

        private MainWindow _mainWindowParent;

        /// <summary>
        /// Only ever derived from the full name in the HidControllerFullName setter.
        /// </summary>
        private string _hidControllerShortName;

        private string _hidControllerFullName;

        /// <summary>
        /// True when the HID manager reports devices; refreshed by UpdateHIDDisplays.
        /// </summary>
        private bool _hidActive1;

        /// <summary>
        /// True only when the HID controller is running and the HID display has mappings.
        /// </summary>
        private bool _hidActive2;

        /// <summary>
        /// Backing fields for the relay commands below; each is created on the first read of its
        /// property, and that same instance is returned afterwards.
        /// </summary>
        private ICommand _getAboutRelayCommand;

        private ICommand _getConnectRelayCommand;

        private ICommand _getDisconnectRelayCommand;

        private ICommand _getHelpRelayCommand;

        private ICommand _getHistoryRelayCommand;

        private ICommand _getConfigRelayCommand;

        private ICommand _getPackageLogsCommand;

        private ICommand _getHidConfigurationCommand;

        private ICommand _getLoadSequenceLogEventCommand;

        /// <summary>
        /// Used by the HID actions to post their work under a per-action key instead of calling
        /// device collection methods directly.
        /// </summary>
        private readonly ViewModelDispatcher _dispatcher = new ViewModelDispatcher();

        /// <summary>
        /// Log file path built from the application name; assigned before the try block, so it is
        /// set even when later construction fails.
        /// </summary>
        private readonly string _defaultLogPath;

        /// <summary>Gets or sets the About Box Factory.</summary>
        /// <value>The About Box Factory.</value>
        public IAboutBoxFactory AboutBoxFactory { get; set; }

        /// <summary>Gets or sets the Settings Factory.</summary>
        /// <value>The Settings Factory.</value>
        public IShowSettingsFactory ShowSettingsFactory { get; set; }

        /// <summary>Gets or sets the HID configuration Factory.</summary>
        /// <value>The HID configuration Factory.</value>
        public IShowHidConfiguration ShowHidConfigurationFactory { get; set; }

        /// <summary>Gets or sets the History Window Factory.</summary>
        /// <value>The History Factory.</value>
        public IShowHistoryFactory ShowHistoryFactory { get; set; }

        /// <summary>Gets the Package Logs command.</summary>
        /// <value>The Package Logs command.</value>
        public ICommand ClickPackageLogsCommand
        {
            get
            {
                return _getPackageLogsCommand ?? (_getPackageLogsCommand = new RelayCommand(PackageLogs));
            }
        }

        /// <summary>Gets the HID configuration command.</summary>
        /// <value>The HID configuration command.</value>
        public ICommand ClickHidConfigurationCommand
        {
            get
            {
                return _getHidConfigurationCommand ?? (_getHidConfigurationCommand = new RelayCommand(ShowHidConfiguration));
            }
        }

        /// <summary>Gets the about command.</summary>
        /// <value>The about command.</value>
        public ICommand ClickAboutCommand
        {
            get
            {
                return _getAboutRelayCommand ?? (_getAboutRelayCommand = new RelayCommand(About));
            }
        }

        /// <summary>Gets the connect command.</summary>
        /// <value>The connect command.</value>
        public ICommand ClickConnectCommand
        {
            get
            {
                // The connect and disconnect windows receive MainWindowParent, which stays null
                // until something assigns it.
                return _getConnectRelayCommand ?? (_getConnectRelayCommand = new RelayCommand(OnShowDeviceConnectWindow));
            }
        }

        /// <summary>Gets the disconnect command.</summary>
        /// <value>The disconnect command.</value>
        public ICommand ClickDisconnectCommand
        {
            get
            {
                return _getDisconnectRelayCommand ?? (_getDisconnectRelayCommand = new RelayCommand(OnShowDeviceDisconnectWindow));
            }
        }


        /// <summary>Gets the help command.</summary>
        /// <value>The help command.</value>
        public ICommand ClickHelpCommand
        {
            get
            {
                return _getHelpRelayCommand ?? (_getHelpRelayCommand = new RelayCommand(Help));
            }
        }

        /// <summary>Gets the history command.</summary>
        /// <value>The history command.</value>
        public ICommand ClickHistoryCommand
        {
            get
            {
                return _getHistoryRelayCommand ?? (_getHistoryRelayCommand = new RelayCommand(ShowHistory));
            }
        }

        /// <summary>Gets the configuration command.</summary>
        /// <value>The configuration command.</value>
        public ICommand ClickSettingsCommand
        {
            get
            {
                return _getConfigRelayCommand ?? (_getConfigRelayCommand = new RelayCommand(ShowSettings));
            }
        }

        /// <summary>Gets the Load Sequence command.</summary>
        /// <value>The Load Sequence command.</value>
        public ICommand ClickLoadSequenceLogEventCommand
        {
            get
            {
                return _getLoadSequenceLogEventCommand ?? (_getLoadSequenceLogEventCommand = new RelayCommand(LoadSequenceLog));
            }
        }


        /// <summary>
        /// Returns the view model collection for display of devices accessible to controller
        /// </summary>
        public DevicesCollectionViewModel DeviceCollection { get; }

        /// <summary>
        /// Log system information.
        /// </summary>
        private void LogSystem()
        {
            // Records process details first; "Platform" here reflects the bitness of the process,
            // not of the operating system.
            Dictionary<string, object> properties = new Dictionary<string, object>
                {
                    { "Application", App.ApplicationName },
                    { "Platform", Environment.Is64BitProcess ? "64 bit" : "32 bit" },
                    { "Version", Assembly.GetExecutingAssembly().GetName().Version },
                    { "Path", App.ApplicationPath }
                };

            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(9999), "Application Details", properties);

            OperatingSystem operatingSystem = Environment.OSVersion;

            // The second record describes the operating system; a 32-bit process on a 64-bit OS
            // logs "32 bit" above and "64 bit" here.
            properties = new Dictionary<string, object>
                {
                    { "Operating System", operatingSystem.Platform.ToString() },
                    { "Service Pack", operatingSystem.ServicePack },
                    { "Platform", Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit" },
                    { "Version", operatingSystem.VersionString }
                };

            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(9999), "Operating System", properties);
        }

        /// <summary>
        /// Constructs the Main window viwer model.
        /// </summary>
        public MainWindowViewModel()
        {
            _defaultLogPath = App.DefaultLogPath(App.ApplicationName + ".Log");
            try
            {
                // IsProcessing has no setter and reads straight from the worker, so every worker
                // change is re-raised as an IsProcessing change for bindings.
                _backgroundProcessing.PropertyChanged += (o, args) => RaisePropertyChanged(() => IsProcessing);

                // Defaults are 1000 log entries, 100 error entries and 10 log files when no user
                // setting exists; they must be read before the default logger starts, because it
                // takes them as arguments.
                int logBufferLimit = UserSettings.ReadUserSetting<int>(SettingsNames.LogBufferLimit, 1000);
                int errorBufferLimit = UserSettings.ReadUserSetting<int>(SettingsNames.ErrorBufferLimit, 100);
                int logFileLimit = UserSettings.ReadUserSetting<int>(SettingsNames.LogFileLimit, 10);
                _appConfig = new AppConfig();
                _appConfig.Load();

                // The default logger is started before LogSystem, the pre-initialization entries
                // and the event log viewer, all of which use EventLogManager.DefaultLogger.
                EventLogManager.InitializeDefaultLogger(_defaultLogPath, logFileLimit, logBufferLimit, errorBufferLimit);

                LogSystem();
                CommonUserSettings.LogPreInitializationEntries();
                App.DisplayInitStatusMessage("Loading Settings...");

                // The viewer is locked unless all comms logging levels are enabled; UpdateSettings
                // later also takes AppConfig.FeatureEnable into account.
                _eventLogDisplayViewModel = new ExtendedEventLogDisplayViewModel(EventLogManager.DefaultLogger, true)
                {
                    ShowFilter = true,
                    FeatureLock = !AccessLevels.EnableAllCommsLoggingLevels
                };

                string settingsPath = App.SettingsPath;
                _logManager = new LogManager(settingsPath);

                LogCollector.StartLogging(0x1F, 0x7);
                _eventLogDisplayViewModel.Initialize();

                // Units are loaded from the per-application units XML; Closed saves the same file
                // when loading was not cancelled.
                UnitsManager.Instance().LoadCollection(App.SettingPath(App.ApplicationName + ".Units.xml", App.ApplicationName));

                // All settings managers are pointed at their folders before the device collection
                // is built.
                CalibrationSettingsModel.DefaultFilePath = App.UserPath;
                XmlSettingsFile.CheckAndUpdateFile();
                DeviceDataManager.SetSettingsFolder(settingsPath);
                DeviceConfigurationManager.SetSettingsFolder(settingsPath);
                DeviceSettingsManager.SetSettingsFolder(settingsPath);

                App.DisplayInitStatusMessage("Loading HID Controllers...");
                // The device collection shares the app config and the background worker; its
                // selection changes refresh the HID mappings for the newly selected device.
                DeviceCollection = new DevicesCollectionViewModel(_appConfig, _backgroundProcessing);
                DeviceCollection.SelectedChanged += DeviceCollection_SelectedChanged;

                // HID actions are registered and this instance is set as selection owner before
                // the controller starts and the HID displays are first refreshed.
                PopulateHidInputs();
                StartHidDevice();

                SettingsCollectionViewModel.TestFriendLink();
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as fatal; when the current application is an
                // App, it is asked to cancel loading, which Initialize and Closed both check.
                App theApp = Application.Current as App;
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(7), "Unhandled exception", ex);
                App.ReportFatalException(ex);
                if (theApp != null)
                {
                    theApp.RequestLoadCancel();
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the event log display view model instance
        /// </summary>
        /// <value>The event log display view model.</value>
        public ExtendedEventLogDisplayViewModel EventLogDisplayViewModel => _eventLogDisplayViewModel;

        /// <summary>Gets the sequence collection view model.</summary>
        /// <value>The sequence collection view model.</value>
        public SequenceCollectionViewModel SequencerCollectionViewModel => DeviceCollection.SequenceCollection;

        /// <summary>Gets the Hid dispay viewmodel.</summary>
        /// <value>The HID display view model.</value>
        public HidDisplayViewModel HidDisplay => HidDisplayViewModel.Instance;

        /// <summary>Gets or sets the main window parent.</summary>
        /// <value>The main window parent.</value>
        public MainWindow MainWindowParent
        {
            get
            {
                return _mainWindowParent;
            }

            set
            {
                _mainWindowParent = value;
                RaisePropertyChanged(() => MainWindowParent);
            }
        }

        /// <summary>Gets or sets the app visibility.</summary>
        /// <value>The app visibility.</value>
        public Visibility AppVisibility
        {
            get
            {
                return _appVisibility;
            }

            set
            {
                _appVisibility = value;
                RaisePropertyChanged(() => AppVisibility);
            }
        }

        /// <summary>Gets or sets the HID active1.</summary>
        /// <value>The HID active1.</value>
        public bool HidActive1
        {
            get
            {
                return _hidActive1;
            }

            set
            {
                _hidActive1 = value;
                RaisePropertyChanged(() => HidActive1);
            }
        }

        /// <summary>Gets or sets the HID active2.</summary>
        /// <value>The HID active2.</value>
        public bool HidActive2
        {
            get
            {
                return _hidActive2;
            }

            set
            {
                _hidActive2 = value;
                RaisePropertyChanged(() => HidActive2);
            }
        }

        /// <summary>Gets the short name of the HID controller.</summary>
        /// <value>The short name of the HID controller.</value>
        public string HidControllerShortName => _hidControllerShortName;

        /// <summary>Gets or sets the full name of the HID controller.</summary>
        /// <value>The full name of the HID controller.</value>
        public string HidControllerFullName
        {
            get
            {
                return _hidControllerFullName;
            }

            set
            {
                // Setting the full name also recomputes the short name, and both notifications are
                // raised because HidControllerShortName has no setter of its own.
                _hidControllerFullName = value;
                _hidControllerShortName = HidDeviceManager.MakeShortName(_hidControllerFullName);
                RaisePropertyChanged(() => HidControllerFullName);
                RaisePropertyChanged(() => HidControllerShortName);
            }
        }

        private void DeviceCollection_SelectedChanged(object sender, EventArgs e)
        {
            // Keeps the HID display's mappings in step with the device selection; the name passed
            // is null when nothing is selected.
            HidDisplay.UpdateMappings(GetSelectedHIDDevice());
        }

        /// <summary>Gets a value indicating whether this instance is processing.</summary>
        /// <value><c>true</c> if background processing is active.</value>
        public bool IsProcessing => _backgroundProcessing.IsProcessing;

        /// <summary>
        /// Guards Dispose so the teardown runs at most once, whether it starts from Dispose() or
        /// from the finalizer.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Virtual Dispose method specific to function required by active class.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Teardown order is HID, simulations, device disconnect and uninitialize, log viewer,
            // log manager, and last the event log manager, so logging stays up while everything
            // else closes.
            if (disposed == false)
            {
                StopHidDevice();
                SimulationManager.Instance.UninitializeSimulations();

                if (DeviceCollection != null)
                {
                    DeviceCollection.Disconnect();
                    DeviceCollection.Uninitialize();
                }

                _eventLogDisplayViewModel?.Uninitialize();

                _logManager?.Dispose();

                // Shut down the event log manager
                EventLogManager.ShutDown();

                // When called from the finalizer (disposing false), the same teardown runs but
                // SuppressFinalize is skipped.
                disposed = true;

                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// This dispose method merely calls the dispose method
        /// </summary>
        public void Dispose()
        {
            if (disposed == false)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="MainWindowViewModel"/> is reclaimed by garbage collection.
        /// </summary>
        ~MainWindowViewModel()
        {
            Dispose(false);
        }

        /// <summary>Packages the logs.</summary>
        private void PackageLogs()
        {
            try
            {
                // create File Path
                string savePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), App.Company, App.ApplicationName);

                if (!Directory.Exists(savePath))
                {
                    try
                    {
                        Directory.CreateDirectory(savePath);
                    }
                    catch (FileNotFoundException)
                    {
                        MessageBox.Show(
                                        "Unable to create directory \"" + savePath + "\" - Access is restricted",
                                        "Save Logs Error");
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                                        "Unable to create directory \"" + savePath + "\" - " + ex.Message,
                                        "Save Logs Error");
                        return;
                    }

                    // The folder must exist before the save dialog opens in it, so its presence is
                    // checked again after CreateDirectory.
                    if (!Directory.Exists(savePath))
                    {
                        MessageBox.Show("Unable to create directory \"" + savePath + "\"", "Save Logs Error");
                        return;
                    }
                }

                // The user picks the zip file name; only an explicit true result continues, while
                // false or null (dialog dismissed) stops here.
                SaveFileDialog dialog = new SaveFileDialog
                {
                    CheckPathExists = true,
                    CheckFileExists = false,
                    FileName = "Contoso_MotionControl_Logs.zip",
                    DefaultExt = ".zip",
                    Filter = "Compressed file|*.zip",
                    InitialDirectory = savePath
                };

                bool? result = dialog.ShowDialog();

                if (result != true)
                {
                    return;
                }

                // Both local functions capture outputPath: DoWork assigns it on the background
                // worker and UpdateGui reads it in the post-work step.
                string outputPath = null;
                BackgroundProcessing.PostWorkEventDelegate postAction = UpdateGui;

                // The zip is built off the UI thread; while it runs, IsProcessing is true and
                // CanShutDown refuses to close.
                _backgroundProcessing.RunBackgroundFunction(DoWork, postAction);

                bool UpdateGui(object e)
                {
                    var res = MessageBox.Show(
                        "Settings and Logs save to " + outputPath,
                        "Save Logs",
                        MessageBoxButton.OK);

                    // True when the user acknowledges the message with OK.
                    return res == MessageBoxResult.OK;
                }

                void DoWork(object s, DoWorkEventArgs e)
                {
                    try
                    {
                        // CreateZipFile receives the chosen file name, the settings folder and the
                        // application name; errors are logged here and not propagated, leaving
                        // outputPath unassigned.
                        outputPath = EMailLogReportManager.CreateZipFile(dialog.FileName, App.SettingsPath, App.ApplicationName);
                    }
                    catch (Exception ex)
                    {
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9999), "Error packaging logs", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the worker, such as those from the dialog, and logs
                // them under the same group.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(9999), "Error packaging logs", ex);
            }
        }

        /// <summary>Initializes this instance.</summary>
        public void Initialize()
        {
            App.DisplayInitStatusMessage("Initializing Device Manager...");
            // Load cancellation is checked after the device manager starts and again after
            // simulations start; either check returns early and leaves the window hidden.
            DeviceManagerCLI.Initialize();
            var app = Application.Current as App;

            if (app?.IsLoadCancelRequested() == true)
            {
                return;
            }

            App.DisplayInitStatusMessage("Registering Devices...");
            var deviceModel = DeviceModel.Instance;

            App.DisplayInitStatusMessage("Initializing Simulations...");
            SimulationManager.Instance.InitializeSimulations();

            if (app?.IsLoadCancelRequested() == true)
            {
                return;
            }

            try
            {
                // Initializes all Device Collection
                App.DisplayInitStatusMessage("Initializing Devices...");
                // The first callback runs when devices finish initializing: it makes the window
                // visible, then either fades the splash screen or, when there is none, calls
                // PostInitialize with the main window on the UI dispatcher. The other two
                // delegates forward status messages and the enabling of startup options to the
                // App.
                DeviceCollection.Initialize(
                    () =>
                        {
                            AppVisibility = Visibility.Visible;

                            if (App.SplashScreenView != null)
                            {
                                App.SplashScreenView.FadeAndClose();
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() => { PostInitialize(Application.Current.MainWindow); });
                            }
                        },
                    App.DisplayInitStatusMessage,
                    App.SetStartupOptionsEnable);
            }
            catch (Exception ex)
            {
                // Initialization errors are logged and shown instead of rethrown, so the
                // application keeps running after this message.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "Error during InitializeDevices", ex);
                MessageBox.Show(
                    $"Kinesis has experienced an unrecoverable error during device initialization.\nError: {ex.Message}",
                    "Unrecoverable Error");
            }
        }

        /// <summary>Posts the initialize.</summary>
        public void PostInitialize(Window window)
        {
            // Does nothing until the window is visible and a window is given; a call made before
            // the initialization callback sets AppVisibility to Visible is ignored.
            if (AppVisibility != Visibility.Hidden && window != null)
            {
                DeviceCollection.PostInitialize(window);
            }
        }

        /// <summary>Gets the application title.</summary>
        /// <value>The application title.</value>
        public string ApplicationTitle => AccessLevels.AccessLevelString("Kinesis");

        /// <summary>Closeds this instance.</summary>
        public void Closed()
        {
            // Save xml file with sizing and position information.
            SaveDeviceLayout();
            // HID input is stopped and the HID indicators refreshed before the device collection
            // is uninitialized.
            StopHidDevice();

            App app = Application.Current as App;

            // Devices, units and sequences are handled only when loading was not cancelled; if
            // Application.Current is not an App, the null-conditional yields null, which is not
            // false, so this block is skipped too. Device data and simulations are handled either
            // way.
            if (app?.IsLoadCancelRequested() == false)
            {
                DeviceCollection.Uninitialize();

                UnitsManager.Instance().SaveCollection(App.SettingPath(App.ApplicationName + ".Units.xml", App.ApplicationName));

                // Save Sequences.
                Model.Sequencer.SequenceDataStore.Instance.Save();
            }

            // Save Device Data
            DeviceDataManager.Instance.SaveData();

            SimulationManager.Instance.UninitializeSimulations();
        }


        /// <summary>
        /// Checks if the shut down process can continue
        /// </summary>
        /// <returns>True if shut down can progress, false otherwise</returns>
        public bool CanShutDown()
        {
            // don't allow close while background action is working
            if (_backgroundProcessing.IsProcessing)
            {
                // Refuses without any prompt, so a close request is silently ignored while
                // packaging or other background work runs.
                return false;
            }

            // if we have a sequence running then confirm halting the sequence with the user
            if (DeviceCollection.SequenceCollection.IsRunning)
            {
                // With a sequence running, No refuses the close; Yes may first offer to save
                // modified sequences and then stops each running one.
                MessageBoxResult result = MessageBox.Show(
                        "Cannot close application whilst Sequence is in operation." + Environment.NewLine
                        + "Do you wish to stop all sequences to close application?",
                        "Shutdown Request",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Asterisk);

                if (result == MessageBoxResult.Yes)
                {
                    if (DeviceCollection.SequenceCollection.SequenceViewModels.Any(item => item.SequenceViewModel.IsModified))
                    {
                        var resultq = MessageBox.Show(
                            "Some sequences have unsaved modifications." + Environment.NewLine
                            + "Do you wish to save changes before closing?",
                            "Shutdown Request",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Asterisk);

                        // This prompt offers only Yes or No, so there is no way back to cancel at
                        // this point. Choosing Yes saves first and, when every save succeeds,
                        // continues to the sequence stop loop below.
                        switch (resultq)
                        {
                            case MessageBoxResult.No:
                                break;
                            case MessageBoxResult.Yes:
                                // Where(...).All(SaveSequence) stops at the first save that fails,
                                // so later modified sequences are not saved and the close is
                                // refused.
                                if (!DeviceCollection.SequenceCollection.SequenceViewModels.Where(
                                    viewModel =>
                                    viewModel.SequenceViewModel.IsModified).All(
                                        viewModel => viewModel.SaveSequence()))
                                {
                                    return false;
                                }

                                break;
                        }
                    }

                    // Only sequences whose running view model reports Running are stopped. This is
                    // reached after the user answers No to saving, after all saves succeed, or
                    // when nothing is modified.
                    foreach (var item in DeviceCollection.SequenceCollection.SequenceViewModels)
                    {
                        if (item.RunningSequenceViewModel.Running)
                        {
                            item.StopSequence();
                        }
                    }

                    // Closing may continue once the running sequences have been told to stop; the
                    // modified-sequence check below is not reached on this path.
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // With no sequence running, modified sequences get a three-way prompt: No closes
            // without saving, Cancel refuses, and Yes closes only if every save succeeds.
            if (DeviceCollection.SequenceCollection.SequenceViewModels.Any(item => item.SequenceViewModel.IsModified))
            {
                MessageBoxResult resultq = MessageBox.Show(
                    "Some sequences have unsaved modifications." + Environment.NewLine
                    + "Do you wish to save changes before closing?",
                    "Shutdown Request",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Asterisk);

                switch (resultq)
                {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        // As above, All stops saving at the first failure and returns false.
                        return DeviceCollection.SequenceCollection.SequenceViewModels.Where(
                            viewModel =>
                            viewModel.SequenceViewModel.IsModified).All(viewModel => viewModel.SaveSequence());
                }
            }

            // Reached when nothing is modified or the user chose No.
            return true;
        }

        private void OnBackgroundProcessingPropertyChanged(object o, PropertyChangedEventArgs args)
        {
            RaisePropertyChanged(() => IsProcessing);
        }

        #region Action Functions

        /// <summary>Shows About Box.</summary>
        private void About()
        {
            // Relies on AboutBoxFactory having been assigned from outside, as with the other
            // factory properties.
            AboutBoxFactory.ShowAboutBox();
        }

        private void UpdateHIDDisplays(HidDeviceManager manager)
        {
            // Refreshes the name, mappings and both activity flags from the manager; a connected
            // but stopped controller, for example, gives HidActive1 true and HidActive2 false.
            HidControllerFullName = manager.SelectedDeviceName;

            HidDisplay.UpdateMappings(GetSelectedHIDDevice());

            HidActive1 = manager.HasDevices();
            HidActive2 = manager.IsRunning && HidDisplay.HasItems;
        }

        private void StartHidDevice()
        {
            HidDeviceManager hidDevice = HidDeviceManager.Instance();

            // The controller starts before the displays are refreshed, so IsRunning is read after
            // the start.
            hidDevice.StartController();

            UpdateHIDDisplays(hidDevice);
        }

        private void StopHidDevice()
        {
            HidDeviceManager hidDevice = HidDeviceManager.Instance();

            // It is stopped before the refresh, so HidActive2 turns false once IsRunning reports
            // false.
            hidDevice.StopController();

            UpdateHIDDisplays(hidDevice);
        }

        /// <summary>Shows hid configuration window.</summary>
        private void ShowHidConfiguration()
        {
            // Once the configuration dialog returns, the displays are refreshed, because the
            // selected controller or its mappings may have changed.
            ShowHidConfigurationFactory.ShowHidConfiguration();

            HidDeviceManager hidDevice = HidDeviceManager.Instance();

            UpdateHIDDisplays(hidDevice);
        }

        private void CollectSettings(OptionsModel optionsModel)
        {
            // Builds one options row per editable configuration, skipping references whose
            // DeviceType is zero or negative.
            Dictionary<string, IDeviceConfiguration> config = DeviceConfigurationManager.Instance.GetEditableDeviceConfigurations();

            foreach (KeyValuePair<string, IDeviceConfiguration> item in config)
            {
                DeviceReference reference = item.Value.GetDeviceReference();

                if (reference.DeviceType <= 0)
                {
                    continue;
                }

                GenericDeviceHolder.GenericDevice activeDevice = DeviceModel.Instance[reference];

                // A connected device supplies its own name; otherwise the standard default name
                // for the device type is used, and the last constructor argument records whether
                // the device is connected.
                string deviceName = activeDevice != null
                                        ? activeDevice.CoreDevice.DeviceName
                                        : StaticDeviceInfo.GetStandardDefaultName((int)reference.DeviceType);

                OptionsModel.DeviceOptionsItem deviceItem = new OptionsModel.DeviceOptionsItem(
                    reference,
                    deviceName,
                    item.Value.DeviceSettingsName,
                    activeDevice != null)
                    {
                        DebugModes = item.Value.OutputDebugMask,
                        LoggingModes = item.Value.OutputLoggingMask,
                        DeviceAlias = item.Value.DeviceAlias,
                        SettingsUseOption = item.Value.LoadSettingsOption
                    };

                XMLDevice xmlDevice = _appConfig.DeviceSettings(reference);

                if (xmlDevice != null)
                {
                    // Maps two XML flags to one opening mode: Load false gives DoNotOpen, Load
                    // true with DisplayFull true gives OpenMaximized, and Load true with
                    // DisplayFull false gives OpenMinimized. Without an XML entry, the row keeps
                    // its default mode and grouping.
                    deviceItem.OpeningMode = xmlDevice.Load
                                                 ? xmlDevice.DisplayFull
                                                       ? OptionsModel.DeviceOptionsItem.OpeningModes.OpenMaximized
                                                       : OptionsModel.DeviceOptionsItem.OpeningModes.OpenMinimized
                                                 : OptionsModel.DeviceOptionsItem.OpeningModes.DoNotOpen;

                    deviceItem.GroupChannels = xmlDevice.GroupChannels;
                }

                optionsModel.AddDeviceOptions(deviceItem);
            }
        }

        private void UpdateSettings(OptionsModel optionsModel)
        {
            // Each edited row is applied to the live device, if it is connected, and then to its
            // configuration and XML entry when one exists under the reference's full name. After
            // all rows, the configuration file is saved once and the viewer lock is recomputed:
            // locked only when AppConfig.FeatureEnable and EnableAllCommsLoggingLevels are both
            // false.
            Dictionary<string, IDeviceConfiguration> config = DeviceConfigurationManager.Instance.GetEditableDeviceConfigurations();

            foreach (KeyValuePair<DeviceReference, OptionsModel.DeviceOptionsItem> settingsOption in optionsModel.DeviceOptionsCollection)
            {
                GenericDeviceHolder.GenericDevice activeDevice = DeviceModel.Instance[settingsOption.Value.DeviceId];

                try
                {
                    // A failure to set masks on the live device is swallowed, so the configuration
                    // and XML updates for the row still happen.
                    activeDevice?.Device.SetMasks(settingsOption.Value.LoggingModes, settingsOption.Value.DebugModes);
                }
                catch (Exception)
                {
                }

                if (config.ContainsKey(settingsOption.Key.Fullname))
                {
                    // Update Configuration
                    IDeviceConfiguration deviceConfiguration = config[settingsOption.Key.Fullname];
                    deviceConfiguration.OutputDebugMask = settingsOption.Value.DebugModes;
                    deviceConfiguration.OutputLoggingMask = settingsOption.Value.LoggingModes;
                    deviceConfiguration.DeviceAlias = settingsOption.Value.DeviceAlias;
                    deviceConfiguration.LoadSettingsOption = settingsOption.Value.SettingsUseOption;

                    DeviceCollection.UpdateAliases(settingsOption.Value);

                    // Update XML
                    XMLDevice xmlDevice = _appConfig.DeviceSettings(settingsOption.Key);
                    
                    if (xmlDevice != null)
                    {
                        // Reverses the mapping in CollectSettings: OpenMinimized gives Load true
                        // and DisplayFull false, and DoNotOpen gives Load false and DisplayFull
                        // false.
                        xmlDevice.Load = settingsOption.Value.OpeningMode != OptionsModel.DeviceOptionsItem.OpeningModes.DoNotOpen;
                        xmlDevice.DisplayFull = settingsOption.Value.OpeningMode == OptionsModel.DeviceOptionsItem.OpeningModes.OpenMaximized;
                        xmlDevice.GroupChannels = settingsOption.Value.GroupChannels;
                    }
                }

            }

            // Update the saved file.
            DeviceConfigurationManager.Instance.SaveDeviceConfiguration();

            // Update the log monitor lock
            _eventLogDisplayViewModel.FeatureLock = !AppConfig.FeatureEnable && !AccessLevels.EnableAllCommsLoggingLevels;
        }

        /// <summary>Shows history.</summary>
        private void ShowHistory()
        {
            // The history text is an embedded resource; a missing resource yields a null stream
            // and an error message instead of the history window.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Thorlabs.MotionControl.Kinesis.History.txt");

            if (stream != null)
            {
                string history = new StreamReader(stream).ReadToEnd();

                ShowHistoryFactory.ShowHistory(history);
            }
            else
            {
                MessageBox.Show("Error accessing resources!");
            }
        }

        /// <summary>Helps this instance.</summary>
        private void Help()
        {
            // Opens the help file from the application folder by starting it as a process.
            Process process = new Process { StartInfo = { FileName = Path.Combine(App.ApplicationPath, "Thorlabs.MotionControl.KinesisHelp.chm") } };
            process.Start();
        }

        /// <summary>
        /// Gets the selected HID device.
        /// </summary>
        /// <returns>String name of the selected device</returns>
        public string GetSelectedHIDDevice()
        {
            // Returns null when there is no device collection or no selected device; this instance
            // is passed to the HID selected-device manager as its selection owner.
            return DeviceCollection?.SelectedDevice?.DeviceReference.Device.Fullname;
        }

        /// <summary>
        /// Collect settings and save
        /// </summary>
        private void SaveDeviceLayout()
        {
            // Collect Device Locations
            DeviceCollection.GetDeviceLayout(_appConfig);
            // Layout is collected into the app config and then written to disk; Closed calls this
            // before devices are uninitialized.
            _appConfig.Save();           // Save File
        }

        /// <summary>Loads the sequence log.</summary>
        private void LoadSequenceLog()
        {
            DeviceCollection.SequenceCollection.SequenceLogManagerViewModels.LoadSequence();
        }

        /// <summary>Creates HID inputs.</summary>
        private void PopulateHidInputs()
        {
            HidActionManager manager = HidActionManager.Instance();

            // Each action posts its device collection method through BeginInvokeOnce, keyed by the
            // action's own name, so HID callbacks never call the collection directly.
            manager.AddAction(new FireAction("Kinesis", "Select First", () => _dispatcher.BeginInvokeOnce("Select First", DeviceCollection.FirstSelected)));
            manager.AddAction(new FireAction("Kinesis", "Select Last", () => _dispatcher.BeginInvokeOnce("Select Last", DeviceCollection.LastSelected)));
            manager.AddAction(new FireAction("Kinesis", "Select Next", () => _dispatcher.BeginInvokeOnce("Select Next", DeviceCollection.NextSelected)));
            manager.AddAction(new FireAction("Kinesis", "Select Prev", () => _dispatcher.BeginInvokeOnce("Select Prev", DeviceCollection.PrevSelected)));
            manager.AddAction(new FireAction("Kinesis", "Enlarge Selected", () => _dispatcher.BeginInvokeOnce("Enlarge Selected", DeviceCollection.EnlargeSelected)));
            manager.AddAction(new FireAction("Kinesis", "Reduce Selected", () => _dispatcher.BeginInvokeOnce("Reduce Selected", DeviceCollection.ReduceSelected)));
            manager.AddAction(new FireAction("Kinesis", "Zoom In", () => _dispatcher.BeginInvokeOnce("Zoom In", DeviceCollection.ZoomIn)));
            manager.AddAction(new FireAction("Kinesis", "Zoom Out", () => _dispatcher.BeginInvokeOnce("Zoom Out", DeviceCollection.ZoomOut)));
            manager.AddAction(new RepeatValueAction("Kinesis", "Zoom In/Out", (value) => _dispatcher.BeginInvokeOnce("Zoom Out", () => DeviceCollection.ZoomInOut(value)), 250));

            // Registers this view model as the selection owner once the actions are added.
            manager.SelectedDeviceManager.Initialize(this);
        }

        #endregion Action Functions

        private void ShowSettings()
        {
            OptionsModel optionsModel = new OptionsModel();

            CollectSettings(optionsModel);

            // Changes are applied only when the settings dialog returns true; otherwise the filled
            // OptionsModel is discarded.
            if (ShowSettingsFactory.ShowSettings(_appConfig, optionsModel))
            {
                UpdateSettings(optionsModel);

                // UseDeviceOptionsAtStart selects file settings; otherwise device settings are
                // used.
                DeviceConfiguration.ApplicationSettingsLoadOption = _appConfig.UseDeviceOptionsAtStart
                    ? DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings
                    : DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings;
            }
        }

        private void OnShowDeviceConnectWindow()
        {
            // Does nothing when there is no device collection; the owner passed is whatever
            // MainWindowParent holds, which may be null.
            DeviceCollection?.ShowDeviceConnectWindow(_mainWindowParent);
        }

        private void OnShowDeviceDisconnectWindow()
        {
            DeviceCollection?.ShowDeviceDisconnectWindow(_mainWindowParent);
        }
    }
}
