/*
 * Hosts the WPF application that starts this test client and supplies static path and metadata
 * helpers. ApplicationStartup registers a handler for unhandled exceptions on other threads and
 * sets the UI language to the current culture. It then applies each startup argument as an access
 * level, loads user settings, and stops early on a "reset" option. Otherwise it reads the override
 * file, builds and initialises the main view model, and shows the main window. The settings, log
 * and user paths are built from the assembly's company and title attributes. ApplicationExit
 * disposes the view model through Dispose.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.Views;
using Thorlabs.MotionControl.TestClient;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.Kinesis.TestClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : IDisposable
    {


        /// <summary>
        /// Both are created only in ApplicationStartup, so they stay null if startup stops early or
        /// throws before reaching them; Dispose checks for this.
        /// </summary>
        MainWindow      _mainWindow;
        MainWindowViewModel _mainWindowViewModel;

        #region Dispose
        /// <summary>
        /// The view model is disposed at most once, because the flag is set after the first pass.
        /// When called with true, the finalizer is also suppressed, so ~App never repeats the work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (_mainWindowViewModel != null)
                {
                    _mainWindowViewModel.Dispose();
                }

                this.disposed = true;
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Called from ApplicationExit; the flag check makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~App()
        {
            // Passes false so GC.SuppressFinalize is skipped, since the object is already being
            // finalized.
            this.Dispose(false);

        }

        /// <summary>
        /// Becomes true after the first Dispose(bool) pass and stays true.
        /// </summary>
        private bool disposed;

        #endregion

        #region Properties and Consts
        /// <summary>
        /// Reads through Application.Current.MainWindow and its DataContext rather than the
        /// instance field, so static callers can reach it. The getter returns false, and the setter
        /// does nothing, when the main window is not a MainWindow or its DataContext is not a
        /// MainWindowViewModel.
        /// </summary>
        public static bool ApplicationBusy
        {
            get
            {
                MainWindow window = Application.Current.MainWindow as MainWindow;
                if (window != null)
                {
                    var vm = window.DataContext as MainWindowViewModel;

                    if (vm != null) return vm.IsProcessing;
                }
                return false;
            }
            set
            {

                MainWindow window = Application.Current.MainWindow as MainWindow;
                if (window != null)
                {
                    var vm = window.DataContext as MainWindowViewModel;
                    if (vm != null)
                    {
                        vm.IsProcessing = value;
                    }
                }
            }

        }

        public static string      ApplicationPath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
        /// <summary>
        /// Requires an AssemblyTitleAttribute on the executing assembly; without one the as-cast
        /// gives null and reading Title throws. UserPath depends on this value.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                var attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                        typeof(AssemblyTitleAttribute), false) as AssemblyTitleAttribute;

                return attribute.Title;
            }
        }

        /// <summary>
        /// Same precondition, for AssemblyCompanyAttribute; SettingsPath and UserPath both use this
        /// value.
        /// </summary>
        public static string Company
        {
            get
            {
                var attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                        typeof(AssemblyCompanyAttribute), false) as AssemblyCompanyAttribute;

                return attribute.Company;
            }
        }

        /// <summary>
        /// Gives the same result as LogPath, e.g. "a.log" becomes
        /// CommonApplicationData/Company/MotionControl/Logs/a.log.
        /// </summary>
        public static string DefaultLogPath(string filename)
        {
            return System.IO.Path.Combine(SettingsPath, "Logs", filename);
        }

        /// <summary>
        /// Returns the full path of the specified subDirectory/filename using the current SpecialFolder.CommonApplicationData directory and current 
        /// Company\MotionControl directory
        /// </summary>
        /// <param name="filename">File or Foldername</param>
        /// <param name="subDirectory">subDirectory ie. Log or Images</param>
        /// <returns>Full Path of relative filename</returns>
        public static string SettingPath(string filename, string subDirectory)
        {
            // A null or empty subDirectory falls back to the two-part combine, so SettingPath("x",
            // "") equals SettingPath("x").
            if (String.IsNullOrEmpty(subDirectory))
                return System.IO.Path.Combine(SettingsPath, filename);
            else
                return System.IO.Path.Combine(SettingsPath, subDirectory, filename);
        }

        public static string SettingPath(string filename)
        {
            return System.IO.Path.Combine(SettingsPath, filename);
        }

        /// <summary>
        /// Machine-wide folder ending in the fixed segment "MotionControl", not ApplicationName as
        /// in UserPath; it is recomputed on each access.
        /// </summary>
        public static string SettingsPath
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, "MotionControl");

            }
        }

        public static string LogPath(string filename)
        {
            return System.IO.Path.Combine(SettingsPath, "Logs", filename);
        }


        /// <summary>
        /// Returns the full path of the specified subDirectory/filename using the current  
        /// Company\ApplicationName\subDirectory directory
        /// </summary>
        /// <param name="filename">File or Foldername</param>
        /// <param name="subDirectory">subDirectory ie. Log or Images</param>
        /// <returns>Full Path of relative filename</returns>
        public static string UserFolder(string filename, string subDirectory)
        {
            if (String.IsNullOrEmpty(subDirectory))
                return System.IO.Path.Combine(UserPath, filename);
            else
                return System.IO.Path.Combine(UserPath, subDirectory, filename);
        }

        public static string UserFolder(string filename)
        {
            return System.IO.Path.Combine(UserPath, filename);
        }

        /// <summary>
        /// Per-user documents folder, then Company, then ApplicationName.
        /// </summary>
        public static string UserPath
        {
            get
            {
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Company, ApplicationName);

            }
        }


        #endregion

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {

            // Set first, so dispatcher exceptions raised during startup are logged and shown in
            // the event log rather than closing the app.
            DoHandleUnexpectedExceptions = true;
            try
            {
                // Catches exceptions from threads other than the UI dispatcher, which
                // ApplicationDispatcherUnhandledException does not see.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

                // Without this override, WPF elements format numbers and dates as en-US regardless
                // of the user's culture.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

                foreach (var arg in e.Args)
                {
                    AccessLevels.SetLevel(arg);
                }

                // Must run before the reset check and before the view model is created, since both
                // rely on initialised settings.
                UserSettings.InitializeSettings(ApplicationName);
                Console.WriteLine("Finished initialising user settings");

                // Environment.GetCommandLineArgs includes the program path as its first entry,
                // unlike e.Args. A true result shuts down before any window exists, so Dispose
                // finds no view model.
                if ( ProcessCommandLineOptions(Environment.GetCommandLineArgs()) )
                {
                    Shutdown();
                    return;
                }


                // Read after the command-line levels have been applied, from
                // SettingsPath/UserOverride.config.
                AccessLevels.ReadUserLevel(App.SettingPath("UserOverride.config"));

                // The view model must be initialised before the window receives it.
                _mainWindowViewModel = new MainWindowViewModel();
                _mainWindowViewModel.Initialize();
                _mainWindow = new MainWindow(_mainWindowViewModel);

                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(3), "Application Started", null);
                _mainWindow.Show();

            }
            catch (Exception ex)
            {
                // Any startup failure leaves the window unshown; Shutdown is not called here.
                MessageBox.Show("Caught exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {

            Dispose();
        }



        /// <summary>
        /// Count &gt; 1 means at least one option follows the program path. Only the "reset" key is
        /// acted on, and true tells the caller to shut down.
        /// </summary>
        static bool ProcessCommandLineOptions(System.Collections.Generic.IList<string> args)
        {

            if (args.Count > 1)
            {

                var arguments = new Arguments(args);

                if (arguments.ContainsKey("reset"))
                {
                    CommonUserSettings.ResetConfig();

                    return true;
                }

            }
            return false;
        }


        /// <summary>
        /// Decides whether dispatcher exceptions are swallowed (true) or allowed to end the
        /// application (false).
        /// </summary>
        public bool DoHandleUnexpectedExceptions { get; set; }

        /// <summary>
        /// Every exception is recorded as "$100005". When Handled is true, the dispatcher
        /// continues; when it is false, WPF treats the exception as unhandled.
        /// </summary>
        private void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(5), "Unhandled exception", e.Exception, null, null);

            if (DoHandleUnexpectedExceptions)
            {
                EventLogManager.DefaultLogger.DisplayEventLog("Unhandled Error Detected");
                e.Handled = true;
            }
            else
            {
                MessageBox.Show("Application is going to close!\r\nPlease revied error log", "Uncaught Exception");
                e.Handled = false;
            }
        }


        /// <summary>
        /// ExceptionObject need not be an Exception, so that case logs e.ToString() instead. The
        /// two cases use ids "$100007" and "$100008".
        /// </summary>
        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(7),"Unhandled exception",ex,null,null);
                MessageBox.Show(ex.Message, "Uncaught Thread Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(8), "Unhandled exception", e.ToString(), null, null);

                MessageBox.Show(e.ToString(), "Uncaught Thread Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

    }

    /// <summary>
    /// Builds the event id strings used by App's logging calls.
    /// </summary>
    internal class Logging
    {
        public static int EventGroup = 100000;

        /// <summary>
        /// Adds the offset and prefixes "$": EventGroupId(3) gives "$100003". Because EventGroup is
        /// a mutable static, changing it shifts every id produced after that.
        /// </summary>
        public static string EventGroupId(int eventId)
        {
            return string.Format("${0}", eventId + EventGroup);
        }
    }
}
