/*
 * Wires the main window to its view model at construction. The view model gets this window as its
 * parent plus factories that open dialogs built against it, and two child views get their data
 * contexts from it. Position is restored in the constructor and window state on Loaded, both under
 * the key "MainWindow", and position is saved on Closing when PersistState is set. Closing asks
 * the view model whether shutdown may go ahead, and Closed tells it the window is gone. Ctrl with
 * the mouse wheel sets the device zoom level, and log panel height changes are passed back.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.Views;
using Thorlabs.MotionControl.Kinesis.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

#endregion // Using directives

namespace Thorlabs.MotionControl.Kinesis.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Fields

        private readonly MainWindowViewModel _viewModel;

        #endregion // Fields

        #region Constructors

        public MainWindow(MainWindowViewModel viewModel )
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
            }
            else
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception)
                {
                    //Carry On
                }

                // PersistState starts as true here. Setting it to false later stops WindowClosing
                // from saving the position.
                PersistState = true;
                _viewModel = viewModel;
                DataContext = _viewModel;
                viewModel.MainWindowParent = this;
                // Each factory receives this window, so every dialog it opens is built with the
                // main window as its parent.
                viewModel.AboutBoxFactory = new Factories.AboutBoxFactory(this);
                viewModel.ShowHistoryFactory = new Factories.ShowHistoryFactory(this);
                viewModel.ShowSettingsFactory = new Factories.ShowSettingsFactory(this);
                viewModel.ShowHidConfigurationFactory = new Thorlabs.MotionControl.Joystick.Views.Factories.ShowHidConfigurationFactory(this);

                viewModel.SequencerCollectionViewModel.ShowSequenceValidationResultsFactory = new Sequencer.Factories.ShowSequenceValidationResultsFactory(this);
                viewModel.SequencerCollectionViewModel.ShowSequenceManagerFactory = new Sequencer.Factories.SequenceManagerFactory(this);
                viewModel.SequencerCollectionViewModel.EditSequenceFactory = new Sequencer.Factories.EditSequenceFactory(this);
                _logDisplayView.DataContext = viewModel.EventLogDisplayViewModel;
                _sequenceManager.DataContext = viewModel.SequencerCollectionViewModel;

                this.LoadPosition("MainWindow");
            }
        } 
        #endregion // Constructors

        #region Event Handlers

        /// <summary>
        /// Hides the toolbar's overflow area and removes the main panel border margin by finding
        /// named parts in its template. If the sender is not a ToolBar, or a part is missing from
        /// the template, that step is skipped.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
          var toolBar = sender as ToolBar;
          if (toolBar == null)
            return;

          var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
          if (overflowGrid != null)
            overflowGrid.Visibility = Visibility.Collapsed;

          var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
          if (mainPanelBorder != null)
            mainPanelBorder.Margin = new Thickness();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _viewModel.Closed();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Cancelling does not skip the position save below, so the position is stored even
            // when the window stays open.
            if (_viewModel.CanShutDown() == false)
            {
                e.Cancel = true;
            }

            if (PersistState)
            {
                this.SavePosition("MainWindow");
            }
        }

        public bool PersistState { get; set; }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            this.LoadWindowState("MainWindow", WindowState.Maximized);
        }


        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // One standard wheel notch gives a Delta of 120, so each notch moves the zoom by
                // one SmallChange. With Value 1.0 and SmallChange 0.1, one notch forward gives 1.1
                // and two notches back (Delta -240) give 0.8. Marking the event handled keeps the
                // same wheel turn from also scrolling.
                _viewModel.DeviceCollection.SetZoomLevel((decimal)(_zoomer.Value + _zoomer.SmallChange * e.Delta / 120));
                e.Handled = true;
            } 
        }
        private void _logDisplayView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Heights are reported only while the window is visible, so size changes that happen
            // while it is hidden never reach the log view model.
            if (e.HeightChanged && this.Visibility == Visibility.Visible)
            {
                _viewModel.EventLogDisplayViewModel.SetCurrentHeight(e.NewSize.Height);
            }
        }
        #endregion // Event Handlers

    }
}
