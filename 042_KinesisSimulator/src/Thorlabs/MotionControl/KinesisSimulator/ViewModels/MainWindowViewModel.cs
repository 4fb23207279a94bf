/*
 * Top-level view model for the simulator window. The constructor sets up the default event logger
 * from user settings, logs application and operating system details, and builds the event log
 * display, the device manager and its server. It then starts and initializes the server.
 * WindowLoaded later updates the XML settings file and initializes the device manager. ShutDown
 * clears the simulations and stops the server. CanShutDown prevents closing while simulations are
 * running or IsProcessing is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.KinesisSimulator.ViewModels
{
    public class MainWindowViewModel : BaseViewModel, IDisposable
    {
        #region Field Declarations

        private bool _isProcessing;
        private string _windowTitle;
        private ICommand _getAboutRelayCommand;
        private ICommand _getHelpRelayCommand;
        private readonly DeviceManagerViewModel _deviceManagerViewModel;
        private bool disposed;
        private bool _showSimulatorManager;

        #endregion

        #region Dependencies

        /// <summary>
        /// Gets or sets the about box factory.
        /// </summary>
        /// <value>The about box factory.</value>
        public IAboutBoxFactory AboutBoxFactory { get; set; }

        #endregion

        #region construction
        /// <summary>
        /// The logger is shut down on the Dispose path only, never from the finalizer thread; the
        /// disposed flag keeps it from running twice.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose of managed resources
                    _eventLogDisplayViewModel.Uninitialize();

                    // Runs only on the explicit Dispose path, after the log display has been
                    // uninitialized.
                    EventLogManager.ShutDown();
                }

                disposed = true;

                // The finalizer is suppressed only when Dispose was called explicitly. A finalizer
                // run does not need to suppress itself.
                if (disposing)
                {
                    // Prevent Finalize being called after Dispose has been called
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Dispose(true) also suppresses finalization, so the finalizer does not run after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Passes false, so a finalizer run only sets the disposed flag. The log display and the
        /// logger are not touched.
        /// </summary>
        ~MainWindowViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Writes two info entries under event group 9999: one with application details and one
        /// with operating system details.
        /// </summary>
        private void LogSystem()
        {
            var eventDetails = new Dictionary<String, Object>();
            eventDetails["Application"] = App.ApplicationName;
            eventDetails["Platform"] = Environment.Is64BitProcess ? "64 bit" : "32 bit";
            eventDetails["Version"] = Assembly.GetExecutingAssembly().GetName().Version;
            eventDetails["Path"] = App.ApplicationPath;
            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(9999), "Application Details", eventDetails);

            var operatingSystem = Environment.OSVersion;
            eventDetails = new Dictionary<String, Object>();
            eventDetails["Operating System"] = operatingSystem.Platform.ToString();
            eventDetails["Service Pack"] = operatingSystem.ServicePack;
            eventDetails["Platform"] = Environment.Is64BitOperatingSystem ? "64 bit" : "32 bit";
            eventDetails["Version"] = operatingSystem.VersionString;
            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(9999), "Operating System", eventDetails);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this path is ready when the
        /// logger is initialized below.
        /// </summary>
        private readonly String _defaultLogPath = App.DefaultLogPath(App.ApplicationName + ".Log");

        public MainWindowViewModel()
        {
            // Initialize default logger
            var logBufferLimit = UserSettings.ReadUserSetting<int>(SettingsNames.LogBufferLimit, 1000);
            var errorBufferLimit = UserSettings.ReadUserSetting<int>(SettingsNames.ErrorBufferLimit, 100);
            var logFileLimit = UserSettings.ReadUserSetting<int>(SettingsNames.LogFileLimit, 10);
            EventLogManager.InitializeDefaultLogger(_defaultLogPath, logFileLimit, logBufferLimit, errorBufferLimit);
            // LogSystem records through EventLogManager.DefaultLogger, so it must come after the
            // initialization above.
            LogSystem();
            CommonUserSettings.LogPreInitializationEntries();

            _eventLogDisplayViewModel = new ExtendedEventLogDisplayViewModel(EventLogManager.DefaultLogger, true)
            {
                
                ShowFilter = true
            };
            
            WindowTitle = "Kinesis Simulator";
            // Feature lock is on unless all comms logging levels are enabled.
            _eventLogDisplayViewModel.FeatureLock = !AccessLevels.EnableAllCommsLoggingLevels;

            var settingsFilepath = App.SettingsPath;
            _logManager = new LogManager(settingsFilepath);

            // The filter and feature lock are set on the log display before it is initialized.
            _eventLogDisplayViewModel.Initialize(true);
            _deviceManagerViewModel = new DeviceManagerViewModel();
            // The server is built on the device manager's Model.
            DeviceManagerServer = new DeviceManagerServerViewModel(_deviceManagerViewModel.Model);
            ShowSimulatorManager = true;

            // The server is started before it is initialized.
            DeviceManagerServer.StartServer();

            DeviceManagerServer.Initialize();
        }
        #endregion

        /// <summary>
        /// Device manager initialization waits for the window to load and runs after the settings
        /// file has been checked.
        /// </summary>
        public void WindowLoaded()
        {
            XmlSettingsFile.CheckAndUpdateFile();
            DeviceManager.Initialize();
        }

        public void Initialize()
        {
        }

        public void ShutDown()
        {
            // Simulations are cleared before the server is shut down and ended.
            DeviceManager.ClearSimulations();
            DeviceManagerServer.ShutDown();
            DeviceManagerServer.EndServer();
        }

        public ICommand ClickAboutCommand
        {
            get { return _getAboutRelayCommand ?? (_getAboutRelayCommand = new RelayCommand(About)); }
        }

        public ICommand ClickHelpCommand
        {
            get { return _getHelpRelayCommand ?? (_getHelpRelayCommand = new RelayCommand(Help)); }
        }

        /// <summary>
        /// CanShutDown refuses to close while this is true. Nothing in this class sets it.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value; 
                RaisePropertyChanged(() => IsProcessing);
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                _windowTitle = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        /// <summary>
        /// Set to true in the constructor.
        /// </summary>
        public bool ShowSimulatorManager
        {
            get { return _showSimulatorManager; }
            set
            {
                _showSimulatorManager = value;
                RaisePropertyChanged(() => ShowSimulatorManager);
            }
        }

        public ExtendedEventLogDisplayViewModel EventLogDisplayViewModel
        {
            get { return _eventLogDisplayViewModel; }
        }

        public DeviceManagerViewModel DeviceManager
        {
            get { return _deviceManagerViewModel; }
        }

        public DeviceManagerServerViewModel DeviceManagerServer { get; }

        private readonly ExtendedEventLogDisplayViewModel _eventLogDisplayViewModel;
        private readonly LogManager _logManager;

        private void About()
        {
            // AboutBoxFactory is a settable dependency that this class never assigns, so it must
            // be set before the About command is used.
            AboutBoxFactory.ShowAboutBox();
        }

        private void Help()
        {
            // The compiled help file is expected in the application folder and is opened by
            // starting a process with that file name.
            var helpPath = Path.Combine(App.ApplicationPath, "Thorlabs.MotionControl.KinesisSimulator.chm");
            var startInfo = new ProcessStartInfo() {FileName = helpPath};
            var containerProcess = new Process() {StartInfo = startInfo};
            containerProcess.Start();
        }

        public bool CanShutDown()
        {
            // Running simulations are checked first. If both conditions hold, only that message is
            // shown. Each refusal shows a message box and returns false.
            if (_deviceManagerViewModel.AreAnySimulationsRunning())
            {
                MessageBox.Show("Cannot close Simulator whilst simulations are running", "Closing Down");
                return false;
            }

            if (IsProcessing)
            {
                MessageBox.Show("Cannot close Simulator whilst busy", "Closing Down");
                return false;
            }

            return true;
        }
    }
}
