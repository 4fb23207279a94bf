/*
 * Backs the simulator's main window. The constructor sets up logging from user settings, builds
 * the event log display, creates the device manager and a server around its model, and starts that
 * server. WindowLoaded then refreshes the XML settings file and fills the device manager.
 * CanShutDown blocks closing while simulations run or work is in progress, and ShutDown clears
 * simulations before stopping the server. Dispose tears down the log display and shuts down the
 * event log manager once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ThorLabs.MotionControl.KinesisSimulator.ViewModels.FactoryInterfaces;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;
using Thorlabs.MotionControl.KinesisSimulator;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace ThorLabs.MotionControl.KinesisSimulator.ViewModels
{
    public class MainWindowViewModel : BaseViewModel, IDisposable
    {
        private bool _isProcessing;
        private string _windowTitle;
        private ICommand _getAboutRelayCommand;
        private ICommand _getHelpRelayCommand;
        private readonly DeviceManagerViewModel _deviceManagerViewModel;
        private bool disposed;
        private bool _showSimulatorManager = false;
        private readonly LogManager _logManager;
        private readonly ExtendedEventLogDisplayViewModel _eventLogDisplayViewModel;

        /// <summary>
        /// Must be assigned before the About command runs, because About calls it without a null
        /// check.
        /// </summary>
        public IAboutBoxFactory AboutBoxFactory { get; set; }

        /// <summary>
        /// Logging shuts down only once, guarded by disposed, and only when the call comes from
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _eventLogDisplayViewModel.Uninitialize();
                    EventLogManager.ShutDown();
                }
                disposed = true;
                if (disposing)
                {
                    // After an explicit dispose the finalizer has nothing left to do, so it is
                    // suppressed.
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// The finalizer leaves the log display and the event log alone: it runs on its own thread,
        /// possibly after a constructor that threw before the display existed.
        /// </summary>
        ~MainWindowViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// As a field initializer this runs before the constructor body, so the path is ready when
        /// the logger is set up.
        /// </summary>
        private readonly string _defaultLogPath = App.DefaultLogPath(App.ApplicationName + ".Log");

        public MainWindowViewModel()
        {
            // The second argument is the default handed to ReadUserSetting: 1000 for the log
            // buffer, 100 for the error buffer and 10 for log files.
            var logBufferLimit = CommonUserSettings.ReadUserSetting("LogBufferLimit", 1000);

            var errorBufferLimit = CommonUserSettings.ReadUserSetting("ErrorBufferLimit", 100);
            var fileLimit = CommonUserSettings.ReadUserSetting("LogFileLimit", 10);

            // The default logger must exist before the display view model below reads
            // EventLogManager.DefaultLogger.
            EventLogManager.InitializeDefaultLogger(_defaultLogPath, fileLimit, logBufferLimit, errorBufferLimit);

            // Initialize EventLogDisplayViewModel
            _eventLogDisplayViewModel = new ExtendedEventLogDisplayViewModel(EventLogManager.DefaultLogger, true) { ShowFilter = true };

            WindowTitle = "Kinesis Simulator";

            // The feature lock is on exactly when AccessLevels does not enable all comms logging
            // levels.
            _eventLogDisplayViewModel.FeatureLock = !AccessLevels.EnableAllCommsLoggingLevels;


            var iniLogSettingsPath = App.SettingsPath;
            _logManager = new LogManager(iniLogSettingsPath);
            _eventLogDisplayViewModel.Initialize(true);

            // Load the Device Manager - and register devices
            _deviceManagerViewModel = new DeviceManagerViewModel();

            // The server is given the device manager view model's own model, so both work on that
            // one model.
            DeviceManagerServer = new DeviceManagerServerViewModel(_deviceManagerViewModel.Model);

            ShowSimulatorManager = true;

            // The server is started before it is initialized; ShutDown undoes this with ShutDown
            // followed by EndServer.
            DeviceManagerServer.StartServer();
            DeviceManagerServer.Initialize();
        }

        #region PROPERTIES

        public void WindowLoaded()
        {
            // The settings file is checked and updated before the device manager fills its devices
            // and servers.
            XmlSettingsFile.CheckAndUpdateFile();

            // Fill Devices and Servers
            DeviceManager.Initialize();
        }

        public void Initialize()
        {
        }

        public void ShutDown()
        {
            // Simulations are cleared first, then the server is shut down and ended, the reverse
            // of the start-up order.
            DeviceManager.ClearSimulations();
            DeviceManagerServer.ShutDown();
            DeviceManagerServer.EndServer();
        }

        #endregion PROPERTIES
        #region ACTION HANDLERS

        public ICommand ClickAboutCommand => _getAboutRelayCommand ?? (_getAboutRelayCommand = new RelayCommand(About));

        public ICommand ClickHelpCommand => _getHelpRelayCommand ?? (_getHelpRelayCommand = new RelayCommand(Help));

        #endregion ACTION HANDLERS

        #region PUBLIC PROPERTIES

        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {
                _isProcessing = value;
                RaisePropertyChanged(() => IsProcessing);
            }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }

            set
            {
                _windowTitle = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        public bool ShowSimulatorManager
        {
            get
            {
                return _showSimulatorManager;
            }

            set
            {
                _showSimulatorManager = value;
                RaisePropertyChanged(() => ShowSimulatorManager);
            }
        }

        public ExtendedEventLogDisplayViewModel EventLogDisplayViewModel => _eventLogDisplayViewModel;



        public DeviceManagerViewModel DeviceManager => _deviceManagerViewModel;
        public DeviceManagerServerViewModel DeviceManagerServer { get; }

        #endregion PUBLIC PROPERTIES
        #region PRIVATE METHODS

        private void About()
        {
            AboutBoxFactory.ShowAboutBox();
        }

        private void Help()
        {
            // Starts a process for the help file found in the application folder.
            var help = new Process { StartInfo = { FileName = Path.Combine(App.ApplicationPath, "Thorlabs.MotionControl.KinesisSimulator.chm") } };
            help.Start();
        }


        public bool CanShutDown()
        {
            // Running simulations are checked before the busy flag, so when both hold only the
            // simulations message is shown.
            if (_deviceManagerViewModel.AreAnySimulationsRunning())
            {
                MessageBox.Show(@"Cannot close Simulator whilst simulations are running", @"Closing Down");
                return false;
            }

            if (IsProcessing)
            {
                MessageBox.Show(@"Cannot close Simulator whilst busy", @"Closing Down");
                return false;
            }

            return true;
        }
        #endregion PRIVATE METHODS

    }
}
