/*
 * Base WPF control that sets a supplied view model as its data context and exposes it. It can also
 * move keyboard focus to the next element in tab order, and by default reports that focus may
 * change.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI
{
    public class CustomDeviceUserControl : UserControl
    {
        private readonly ObservableObject _viewModel;
        /// <summary>
        /// The parameterless constructor leaves the view model null and does not make the control
        /// focusable.
        /// </summary>
        public CustomDeviceUserControl()
        {
        }

        public CustomDeviceUserControl(ObservableObject viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            Focusable = true;
        }

        public virtual bool CanChangeFocus()
        {
            return true;
        }

        public ObservableObject ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        public void SetInputTarget()
        {
            var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
            MoveFocus(traversalRequest);
        }
    }
}
