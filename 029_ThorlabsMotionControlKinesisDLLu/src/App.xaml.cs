using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Thorlabs.MotionControl.Kinesis.DLLutility.ViewModels;
using Thorlabs.MotionControl.Kinesis.DLLutility.Views;

namespace Thorlabs.MotionControl.Kinesis.DLLutility
{
    /// <summary>
    /// This App is not fully initialized until InitializeComponent() is called.
    /// </summary>
    public class App : Application
    {
        private MainWindow _mainWindow;
        private MainWindowViewModel _mainWindowViewModel;
        private bool _contentLoaded;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            try
            {
                DoHandleUnexpectedExceptions = false;

                // Sets the language for every control to be the same as the specified System.Globalization.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                // Registers a handler for unhandled exceptions
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

                _mainWindowViewModel = new MainWindowViewModel();
                _mainWindowViewModel.Initialize();

                _mainWindow = new MainWindow(_mainWindowViewModel);
                _mainWindow.Show();
            }
            catch (Exception ex)
            {
                // If we are here it will be too late for this App to exist.
                // All we can do is tell the user.
                MessageBox.Show("Caught exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            _mainWindow = null;

            if (_mainWindowViewModel != null) _mainWindowViewModel = null;
        }

        public bool DoHandleUnexpectedExceptions { get; set; }

        private void ApplicationDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (DoHandleUnexpectedExceptions)
            {
                e.Handled = true; // if needed we can add logging or visualization of unhandled exceptions to be able to run without VS debugger doing e.g. release tests
            }
            else
            {
                MessageBox.Show("Application is going to close!\r\nPlease review error log", "Uncaught Exception");
                e.Handled = false;
            }
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                throw ex;
            }
            MessageBox.Show(e.ToString(), "Uncaught Thread Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public static string ApplicationPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        #region WPF anonymous code to provide environment to instance of our Application

        // InitializeComponent
        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            this.Startup += this.ApplicationStartup;
            this.Exit += this.ApplicationExit;
            this.DispatcherUnhandledException += this.ApplicationDispatcherUnhandledException;

            System.Uri resourceLocater = new Uri("/Thorlabs.MotionControl.Kinesis.DLLutility;component/app.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);	
        }

        // Entry point
        [STAThread()]
        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            App app = new App();

            app.InitializeComponent();

            app.Run();
        } 
        #endregion        
    }
}
