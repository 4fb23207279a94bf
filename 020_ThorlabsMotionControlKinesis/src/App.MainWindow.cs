using System;
using System.Threading.Tasks;
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels;
using Thorlabs.MotionControl.Kinesis.Views;

namespace Thorlabs.MotionControl.Kinesis
{
    /// <summary>
    /// The main window's part of the start: its view model loads the settings and the logger,
    /// then Initialize (on a worker thread) starts the device manager and the simulations,
    /// registers the device libraries and connects the devices.
    /// </summary>
    public partial class App
    {
        private MainWindowViewModel _mainWindowViewModel;

        partial void StartMainWindow(SplashScreenViewModel splashScreenViewModel)
        {
            _mainWindowViewModel = new MainWindowViewModel();
            if (IsLoadCancelRequested())
            {
                return;
            }

            // The splash screen's option makes the devices load their saved settings this time.
            splashScreenViewModel.SetStartupAction(() => _mainWindowViewModel.DeviceCollection.OverrideStartupSettings = true);

            // Hidden until Initialize sets AppVisibility.
            MainWindow = new MainWindow(_mainWindowViewModel);

            Task.Run(() =>
            {
                try
                {
                    _mainWindowViewModel.Initialize();
                }
                catch (Exception ex)
                {
                    ReportFatalException(ex);
                    RequestLoadCancel();
                }
            });
        }

        partial void PostInitializeMainWindow()
        {
            _mainWindowViewModel?.PostInitialize(MainWindow);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _mainWindowViewModel?.Dispose();
            base.OnExit(e);
        }
    }
}
