/*
 * Code-behind for a bar whose popup opens and closes after a mouse-driven delay, and whose
 * accordion-style toggles report their vertical position. Mouse handlers attached on load call
 * UpdateTimer, which either sets MoreBarViewModel.IsOpen at once or starts a one-shot timer that
 * later calls UpdateTimer again through the dispatcher. Each call first cancels any pending timer,
 * so only the newest request can take effect. A left click on anything other than an open
 * extension item clears the view model's extension, and checking a toggle stores its offset in
 * SelectedPosition.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.DeviceManagerUI.Views
{
    /// <summary>
    /// Interaction logic for MoreBarView.xaml
    /// </summary>
    public partial class MoreBarView
    {
        private readonly ViewModelDispatcher _dispatcher;
        private PopupState _popupState;

        public static readonly DependencyProperty SelectedPositionProperty =
            DependencyProperty.Register("SelectedPosition", typeof(Double), typeof(MoreBarView),
                new PropertyMetadata(0.0));


        private Timer _timer;

        private MoreBarViewModel _viewModel;

        /// <summary>
        /// Serializes UpdateTimer so that disposing the old timer and storing a new one happen as
        /// one step.
        /// </summary>
        private readonly object _lockObject = new object();

        public MoreBarView()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                InitializeComponent();
                return;
            }
            
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }

            _dispatcher = new ViewModelDispatcher();
            Loaded += MoreBarView_Loaded;
        }

        /// <summary>
        /// The view model is taken from DataContext at load time, and the mouse handlers are
        /// attached only then, because all of them read _viewModel.
        /// </summary>
        private void MoreBarView_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as MoreBarViewModel;
            MouseLeave += OnMouseLeave;
            MouseEnter += OnMouseEnter;
            moreBarToggle.MouseEnter += ToggleBarOnMouseEnter;
        }


        /// <summary>
        /// This function is used to manage the behaviour of the popup with timers.
        /// </summary>
        private void UpdateTimer(PopupState popupState)
        {
            lock (_lockObject)
            {
                // Cancelling first means a pending open or close cannot fire after a newer state
                // has been requested.
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                switch (popupState)
                {
                    case PopupState.closed:
                        _viewModel.IsOpen = false;
                        break;
                    case PopupState.open:
                        _viewModel.IsOpen = true;
                        break;
                    case PopupState.waitingToOpen:
                        // A one-shot timer fires once after 250 ms, since a period of -1 disables
                        // repeats. The callback runs on a thread-pool thread, so it goes through
                        // the dispatcher before touching the view model. The state argument passed
                        // here is not read by the callback.
                        _timer = new Timer(e => _dispatcher.BeginInvoke(() => UpdateTimer(PopupState.open)),
                            PopupState.open, 250, -1
                        );
                        break;
                    case PopupState.waitingToClose:
                        // Closing waits 500 ms. For example, if the pointer leaves the open bar
                        // and returns after 300 ms, OnMouseEnter calls UpdateTimer(open), which
                        // disposes this timer, so the popup never closes.
                        _timer = new Timer(e => _dispatcher.BeginInvoke(() => UpdateTimer(PopupState.closed)),
                            PopupState.closed, 500, -1
                        );
                        break;
                }

                _popupState = popupState;
            }
        }

        /// <summary>
        /// Hovering the toggle schedules an open only while the popup is closed; hovering again
        /// while the open timer is pending restarts the 250 ms wait.
        /// </summary>
        private void ToggleBarOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            if (_viewModel.IsOpen == false)
                UpdateTimer(PopupState.waitingToOpen);
        }

        private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            if (_viewModel.IsOpen)
                UpdateTimer(PopupState.waitingToClose);
        }

        /// <summary>
        /// Re-entering the bar while it is open cancels a pending close.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            if (_viewModel.IsOpen)
                UpdateTimer(PopupState.open);
        }

        /// <summary>
        /// A click is ignored when its source's DataContext is an open ExtMoreItemBase; any other
        /// FrameworkElement source clears the current extension.
        /// </summary>
        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var fe = e.Source as FrameworkElement;

            if (fe == null)
                return;

            var extension = fe.DataContext as ExtMoreItemBase;

            if (extension?.IsOpen == true)
                return;

            _viewModel.SetExtension(null);
        }



        /// <summary>
        /// Gets or sets the position of the selected accordion item.
        /// </summary>
        public double SelectedPosition
        {
            get { return (double) GetValue(SelectedPositionProperty); }
            set { SetValue(SelectedPositionProperty, value); }
        }

        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            if (!(sender is Control))
            {
                SelectedPosition = 0;
            }
            // Converts the point (0,1) in the toggle's coordinates into _target's space and keeps
            // its Y value, which is the toggle's vertical offset within _target plus one.
            var position = control.TranslatePoint(new Point(0,1), _target);
            SelectedPosition = position.Y;
        }
        /// <summary>
        /// waitingToOpen and waitingToClose cover the time while a one-shot timer is pending;
        /// closed and open set IsOpen directly.
        /// </summary>
        private enum PopupState
        {
            closed,
            open,
            waitingToOpen,
            waitingToClose
        }
    }
}
