using System;
using System.Reflection;
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels;
using Thorlabs.MotionControl.Kinesis.Views;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis
{
    /// <summary>
    /// Interaction logic for App.xaml: the program's folders, the splash screen while loading, and
    /// a cancelled load.
    /// </summary>
    public partial class App
    {
        private volatile bool _loadCancelRequested;

        public static string ApplicationPath
        {
            get { return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        public static string ApplicationName
        {
            get { return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false)).Title; }
        }

        public static string Company
        {
            get { return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company; }
        }

        /// <summary>
        /// Shared machine-wide folder: CommonApplicationData\Company\MotionControl.
        /// </summary>
        public static string SettingsPath
        {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, "MotionControl"); }
        }

        /// <summary>
        /// Per-user documents folder: Personal\Company\ApplicationName.
        /// </summary>
        public static string UserPath
        {
            get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Company, ApplicationName); }
        }

        public static string DefaultLogPath(string filename)
        {
            return System.IO.Path.Combine(SettingsPath, "Logs", filename);
        }

        public static string SettingPath(string filename, string subDirectory)
        {
            return String.IsNullOrEmpty(subDirectory) ? System.IO.Path.Combine(SettingsPath, filename) : System.IO.Path.Combine(SettingsPath, subDirectory, filename);
        }

        /// <summary>
        /// The splash screen while the program loads; null once it has closed.
        /// </summary>
        public static SplashScreenView SplashScreenView { get; private set; }

        public static void DisplayInitStatusMessage(string message)
        {
            SplashScreenView?.SetInitStatusMessage(message);
        }

        public static void SetStartupOptionsEnable(bool enable)
        {
            SplashScreenView?.SetEnableStartupOptions(enable);
        }

        public static void ReportFatalException(Exception ex)
        {
            MessageBox.Show("Kinesis has experienced an unrecoverable error and will close.\nError: " + ex.Message, "Unrecoverable Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Stops the load: the steps still to come see IsLoadCancelRequested and return, and the
        /// program shuts down.
        /// </summary>
        public void RequestLoadCancel()
        {
            _loadCancelRequested = true;
            Dispatcher.BeginInvoke(new Action(Shutdown));
        }

        public bool IsLoadCancelRequested()
        {
            return _loadCancelRequested;
        }

        /// <summary>
        /// Shows the splash screen, then starts the main window behind it; the main window comes
        /// up when loading is done and the splash screen has faded.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            foreach (string arg in e.Args)
            {
                AccessLevels.SetLevel(arg);
            }
            UserSettings.InitializeSettings(ApplicationName);

            var splashScreenViewModel = new SplashScreenViewModel();
            SplashScreenView = new SplashScreenView(splashScreenViewModel);
            SplashScreenView.Closed += OnSplashScreenViewClosed;
            SplashScreenView.Show();

            StartMainWindow(splashScreenViewModel);
        }

        private void OnSplashScreenViewClosed(object sender, EventArgs e)
        {
            SplashScreenView.Dispose();
            SplashScreenView = null;
            PostInitializeMainWindow();
        }

        partial void StartMainWindow(SplashScreenViewModel splashScreenViewModel);

        partial void PostInitializeMainWindow();
    }
}
