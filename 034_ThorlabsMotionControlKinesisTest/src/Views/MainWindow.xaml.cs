/*
 * Code-behind for the main window, which hands most of its work to MainWindowViewModel. The
 * constructor sets the data context, gives the view model dialog factories that use this window as
 * owner, binds the log display to the event-log view model, and restores the saved position. On
 * load, it restores the window state, notifies the view model, and only then sets _loaded. Until
 * then, the three size-change handlers forward nothing. On closing, the view model can cancel the
 * close. After the window closes, the view model is told.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.Views.Factories;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Keyboard = System.Windows.Input.Keyboard;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;
        /// <summary>
        /// Stays false until WindowLoaded has finished, so size changes from the first layout pass
        /// are not passed to the view model.
        /// </summary>
        private bool _loaded = false;

        public MainWindow(MainWindowViewModel viewModel)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }

            // ReSharper disable once EmptyGeneralCatchClause
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }

            _viewModel = viewModel;
            DataContext = _viewModel;
            // Each factory gets this window so the dialogs it opens are owned by, and centred
            // over, the main window.
            viewModel.ShowDeviceSettingsFactory = new ShowDeviceSettingsFactory(this);
            viewModel.AboutBoxFactory = new AboutBoxFactory(this);
            viewModel.ShowHistoryFactory = new ShowHistoryFactory(this);
            _logDisplayView.DataContext = viewModel.EventLogDisplayViewModel;

            // Position is restored here, but window state is restored later in WindowLoaded; both
            // use the "MainWindow" key that WindowClosing saves under.
            this.LoadPosition("MainWindow");
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _viewModel.Closed();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            
            // If the view model refuses to shut down, the close is cancelled.
            if (!_viewModel.CanShutDown())
                e.Cancel = true;

            // The position is saved even when the close was cancelled above.
            this.SavePosition("MainWindow");
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Window state is restored under the same key as the position, with Maximized passed
            // in.
            this.LoadWindowState("MainWindow", WindowState.Maximized);
            // The view model is notified before _loaded is set, so size events raised during this
            // call are still ignored.
            _viewModel.WindowLoaded();
            _loaded = true;
        }

        private void AvailableDevice_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection changes only when the sender is a MenuItem whose Tag holds a
            // DeviceReferenceViewModel; any other click leaves it as it was.
            if (DataContext is MainWindowViewModel mwvm)
            {
                if ((sender as System.Windows.Controls.MenuItem)?.Tag is DeviceReferenceViewModel device)
                {
                    mwvm.SelectedDevice = device;
                }
            }
            // The available-devices list closes after every click, whether or not a device was
            // selected.
            _availableDevices.IsOpen = false;
        }

        private void _logDisplayView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height changes are forwarded; width-only resizes of the log display are
            // ignored.
            if (_loaded && e.HeightChanged && Visibility == Visibility.Visible)
            {
                _viewModel.EventLogDisplayViewModel.SetCurrentHeight(e.NewSize.Height);
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_loaded && e.HeightChanged && Visibility == Visibility.Visible)
            {
                // The new grid height is forwarded as the device window height.
                _viewModel.SetDeviceWindowHeight(e.NewSize.Height);
            }
        }

        private void OutputView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For the output view only width changes count, the opposite of the two height
            // handlers above.
            if (_loaded && e.WidthChanged && Visibility == Visibility.Visible)
            {
                _viewModel.OutputViewModel.SetDeviceOutputWidth(e.NewSize.Width);
            }
        }
    }
}
