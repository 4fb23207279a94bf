using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
using Thorlabs.MotionControl.KinesisSimulator.Views;

namespace Thorlabs.MotionControl.KinesisSimulator
{
    using System.Threading;
    using System.Windows.Markup;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IDisposable
    {
        #region Fields

        /// <summary>
        /// Main window
        /// </summary>
        private MainWindow _mainWindow;

        /// <summary>
        /// Main window view model
        /// </summary>
        private MainWindowViewModel _mainWindowViewModel;

        /// <summary>
        /// The _simulator mutex
        /// </summary>
        private Mutex _simulatorMutex;

        /// <summary>
        /// Shared with any other running copy; changing this string lets a second copy start
        /// alongside an older one.
        /// </summary>
        private const string _simulatorAppName = "KinesisSimulatorMutexName";

        /// <summary>
        /// Flag for object disposed
        /// </summary>
        private bool disposed;

        #endregion

        #region Methods

        #region IDisposable

        /// <summary>
        /// Called when [dispose].
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                    // Only the view model is released here; the mutex and window are left as they
                    // are.
                    if (_mainWindowViewModel != null)
                    {
                        _mainWindowViewModel.Dispose();
                        _mainWindowViewModel = null;
                    }
                    // Note disposing has been done.
                    disposed = true;
                    // Note disposing was executed by consumer through dispose call
                    if (disposing)
                        GC.SuppressFinalize(this);
                }
            }

        /// <summary>
        /// Kills instance.
        /// </summary>
        public void Dispose()
        {
            // Guard makes repeated Dispose calls a no-op.
            if (!disposed) Dispose(true);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="App"/> class. This is not meant to be over-ridden.
        /// </summary>
        ~App()
        {
            // Runs on the finalizer thread with disposing false, so finalization is not suppressed
            // on this path.
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the application is busy
        /// </summary>
        /// <value><c>true</c> if the application is busy; otherwise, <c>false</c>.</value>
        public static bool ApplicationBusy
        {
            get
            {
                // Returns false whenever the main window is not yet a MainWindow or has no
                // MainWindowViewModel as its data context.
                var simulatorWindow = Current.MainWindow as MainWindow;
                if (simulatorWindow != null)
                {
                    var model = simulatorWindow.DataContext as MainWindowViewModel;
                    if (model != null)
                        return model.IsProcessing;
                }
                return false;
            }
            set
            {
                // Setting before the main window exists is silently ignored.
                var simulatorWindow = Current.MainWindow as MainWindow;
                if (simulatorWindow != null)
                {
                    var model = simulatorWindow.DataContext as MainWindowViewModel;
                    if (model != null)
                        model.IsProcessing = value;

                }
            }
        }

        /// <summary>
        /// Handles the Startup event of the application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="StartupEventArgs"/> instance containing the event data.</param>
        // ReSharper disable once UnusedMember.Local
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // With this false, any exception reaching the dispatcher shows a message box and then
            // closes the application.
            DoHandleUnexpectedExceptions = false;

            try
            {
                _simulatorMutex = null;
                // Makes WPF bindings and formatting use the current culture instead of the default
                // en-US language; this may only be applied once per process.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

                try
                {
                    // Succeeds only if another copy already created the named mutex; the failure
                    // when it does not exist is expected and swallowed.
                    _simulatorMutex = Mutex.OpenExisting(_simulatorAppName);

                }
                catch (Exception)
                {
                    // nop
                }

                // Runs before the single-instance check, so even a rejected second copy
                // initializes user settings.
                UserSettings.InitializeSettings(ApplicationName);
                Console.WriteLine("Finished initialising user settings");
                //Look for existing running instances of the simulator and shut down if found
                if (_simulatorMutex != null)
                {
                    // Closes only this copy's handle; the other copy still holds the mutex.
                    _simulatorMutex.Close();
                    MessageBox.Show("Only one instance of the simulator can be run", "Kinesis Simulator");
                    Shutdown();
                    return;
                }
                // Created with initial ownership; the handle is held for the life of the process
                // so later copies find it.
                _simulatorMutex = new Mutex(true, _simulatorAppName);
                // Subscribed only after the single-instance check, so a rejected copy never
                // installs it.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

                // A handled option such as reset ends the run before any window is created.
                if (ProcessCommandLineOptions(Environment.GetCommandLineArgs()))
                {
                    Shutdown();
                    return;
                }

                // Access levels are read from the shared settings folder before the view model is
                // built.
                AccessLevels.ReadUserLevel(SettingPath("UserOverride.config"));

                //Note: DM must be started up first as when this application starts up it identifies simulation settings files in the DM folder
                _mainWindowViewModel = new MainWindowViewModel();
                // Initialize must run before the window is constructed with this view model.
                _mainWindowViewModel.Initialize();
                _mainWindow = new MainWindow(_mainWindowViewModel);
                _mainWindow.Show();
            }
            catch (Exception exception)
            {
                // Any startup failure is reported and the application is shut down.
                MessageBox.Show("Caught exception: " + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }

        }

        /// <summary>
        /// Applications the dispatcher on exit.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExitEventArgs"/> instance containing the event data.</param>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // The exit path releases the view model and clears the reference so a later Dispose
            // does not release it twice.
            _mainWindow = null;
            if (_mainWindowViewModel != null)
            {
                _mainWindowViewModel.Dispose();
                _mainWindowViewModel = null;
            }
        }

        /// <summary>
        /// Processes the command line options.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static bool ProcessCommandLineOptions(IList<string> args)
        {
            // first parameter is the path to the executable
            if (args.Count > 1)
            {
                // Option names are matched without the leading switch character, as "reset" is
                // looked up directly.
                Arguments parsedArguments = new Arguments(args);
                if (parsedArguments.ContainsKey("reset"))
                {
                    // Returns true so startup shuts down right after the reset without opening the
                    // main window.
                    CommonUserSettings.ResetConfig();
                    return true;
                }
            }
            // With only the executable path, or no known option, normal startup continues.
            return false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to handle all exceptions raised in the message loop.
        /// <value><c>true</c> if handle all unhandled exceptions otherwise, <c>false</c>.</value>
        /// </summary>
        public bool DoHandleUnexpectedExceptions { get; set; }

        /// <summary>
        /// Handles the DispatcherUnhandledException event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Threading.DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void ApplicationDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (DoHandleUnexpectedExceptions)
            {
                // Marking the exception handled keeps the message loop running.
                e.Handled = true;
            }
            else
            {
                MessageBox.Show("Application is going to close!\r\nPlease review error log", "Uncaught Exception");
                // Left unhandled, so WPF ends the application after the message.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not derive from Exception; that case is shown rather than
            // rethrown.
            Exception ex = e.ExceptionObject as Exception;
            if (ex == null)
            {
                // Shows the event arguments' type name, not the exception details.
                MessageBox.Show(e.ToString(), "Uncaught Thread Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // I don't think console apps have an exception handler therefore we have to throw it out ourselves
                throw ex;
            }
        }

        /// <summary>
        /// Gets an application location.
        /// </summary>
        /// <value>The application path.</value>
        public static string ApplicationPath
        {
            // Directory of this assembly, not of the process working directory.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// Name application was built with
        /// </summary>
        /// <value>The name of the application.</value>
        public static string ApplicationName
        {
            get
            {
                var asm = Assembly.GetExecutingAssembly();
                AssemblyTitleAttribute atts = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute), false);
                // Throws NullReferenceException if the assembly has no AssemblyTitle attribute.
                return atts.Title;
            }
        }

        /// <summary>
        /// Company application was built with
        /// </summary>
        /// <value>The company.</value>
        // ReSharper disable once UnusedMember.Global
        public static string Company
        {
            get
            {
                var asm = Assembly.GetExecutingAssembly();
                AssemblyCompanyAttribute atts = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyCompanyAttribute), false);
                // Throws NullReferenceException if the assembly has no AssemblyCompany attribute.
                return atts.Company;
            }
        }

        /// <summary>
        /// The file path, based on the group policy raw directory object and standard output folder defined in ApplicationConstants 
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static string DefaultLogPath(string filename)
        {
            // For example, "sim.log" maps to <SettingsPath>\Logs\sim.log.
            return Path.Combine(SettingsPath, "Logs", filename);
        }

        /// <summary>
        /// Builds a file path under SettingsPath, with an optional sub-folder between them.
        /// </summary>
        public static string SettingPath(string filename, string subDirectory)
        {
            // A null or empty sub-folder is treated as none.
            if (string.IsNullOrEmpty(subDirectory))
            {
                return Path.Combine(SettingsPath, filename); // nothing in the subdirectory, ignore it.
            }
            return Path.Combine(SettingsPath, subDirectory, filename); // The sub-directory is in the path.
        }

        /// <summary>
        /// File path directly under SettingsPath.
        /// </summary>
        public static string SettingPath(string filename)
        {
            return Path.Combine(SettingsPath, filename);
        }

        public static string SettingsPath
        {
            // Machine-wide data folder, then the company name, then "MotionControl"; depends on
            // Company, so it throws if that attribute is missing.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, "MotionControl"); }
        }
        #endregion
    }
}
