/*
 * Base WPF control for a device view. It uses the device view model as its data context and passes
 * key-down and key-up events to that view model, with true for pressed and false for released.
 * When the mouse is released and no element inside the control has keyboard focus, it moves focus
 * to the next element, provided CanChangeFocus allows it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public class DeviceUserControl : UserControl
    {
        private readonly IDeviceViewModel _deviceViewModel;
        /// <summary>
        /// The parameterless constructor attaches no handlers, so key and mouse events are not
        /// acted on.
        /// </summary>
        public DeviceUserControl()
        {
        }

        public DeviceUserControl(IDeviceViewModel deviceViewModel)
        {
            _deviceViewModel = deviceViewModel;
            DataContext = _deviceViewModel;
            Focusable = true;
            MouseUp += DeviceUserControl_MouseUp;
            KeyDown += DeviceUserControl_KeyDown;
            KeyUp += DeviceUserControl_KeyUp;
        }

        private void DeviceUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            _deviceViewModel?.HandleKeyboardEvents(e, true);
        }

        private void DeviceUserControl_KeyUp(object sender, KeyEventArgs e)
        {
            _deviceViewModel?.HandleKeyboardEvents(e, false);
        }

        private void DeviceUserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Skipping this when focus is already inside keeps focus on a child the user just
            // clicked.
            if (IsKeyboardFocusWithin == false && IsKeyboardFocused == false && CanChangeFocus())
            {
                var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
                MoveFocus(traversalRequest);
            }
        }

        public virtual bool CanChangeFocus()
        {
            return true;
        }

        public IDeviceViewModel DeviceViewModel
        {
            get
            {
                return _deviceViewModel;
            }
        }

        public void SetInputTarget()
        {
            var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
            MoveFocus(traversalRequest);
        }
    }
}
