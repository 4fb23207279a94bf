namespace Thorlabs.MotionControl.KinesisSimulator.Views
{
    using Factories;

    using MotionControl.DeviceManagerUI.Views;

    using Thorlabs.MotionControl.KinesisSimulator.ViewModels;
    using Thorlabs.MotionControl.Tools.WPF;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
    {

        #region Private Fields

        private readonly MainWindowViewModel _viewModel;

        #endregion Private Fields

        #region Public Constructors

        public MainWindow(MainWindowViewModel viewModel)
        {
            // The designer supplies no view model, so only the XAML is built and every handler
            // below returns early in design mode.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.InitializeComponent();
                return;
            }

            // A failure while building the XAML is swallowed, so construction still goes on to
            // wire the view models.
            try
            {
                this.InitializeComponent();
            }
            catch (System.Exception)
            {
                // I really don't care about these exceptions. They are consistent between LCP/PKSD startup
            }

            this._viewModel = viewModel;
            this.DataContext = this._viewModel;
            // The device manager and event log panes bind to their own sub-view-models, not to the
            // window's data context.
            this._deviceManagerView.DataContext = this._viewModel.DeviceManager;
            this._logDisplayView.DataContext = viewModel.EventLogDisplayViewModel;

            // Note, it may be prefereable for the ViewModel to just do things in a 'standard mode' if none of the factories are supplied... but for the moment this is satisfactory
            viewModel.AboutBoxFactory = new AboutBoxFactory(this);
            // Note, it may be prefereable for the ViewModel to just do things in a 'standard mode' if none of the factories are supplied... but for the moment this is satisfactory
            viewModel.DeviceManager.CreateSimulationFactory = new CreateSimulationFactory(this);

            // Placement is stored under the "MainWindow" key; WindowClosing saves under the same
            // key, so the two must stay in step.
            this.LoadPosition("MainWindow");
        }

        #endregion Public Constructors

        #region Private Methods

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // The view model can veto closing, but the position is saved either way.
            if (!this._viewModel.CanShutDown())
            {
                e.Cancel = true;
            }

            this.SavePosition("MainWindow");
        }
        private void WindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            this.LoadWindowState("MainWindow", System.Windows.WindowState.Maximized);

            this._viewModel.WindowLoaded();
        }

        #endregion Private Methods

        void MainWindow_OnClosed(object sender, System.EventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // This runs only after the window has actually closed, so ShutDown follows a
            // successful CanShutDown check.
            this._viewModel.ShutDown();
        }

        private void _logDisplayView_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only height changes made while visible are passed on, so hiding the window does not
            // overwrite the log pane height.
            if (e.HeightChanged && this.Visibility == System.Windows.Visibility.Visible)
            {
                this._viewModel.EventLogDisplayViewModel.SetCurrentHeight(e.NewSize.Height);
            }
        }
    }
}
