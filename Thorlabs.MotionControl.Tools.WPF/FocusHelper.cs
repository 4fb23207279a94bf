using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// Moves the keyboard focus to an element once the dispatcher has laid it out.
    /// </summary>
    public static class FocusHelper
    {
        public static void Focus(IInputElement element)
        {
            var dispatcherObject = element as DispatcherObject;
            if (dispatcherObject == null)
            {
                return;
            }
            dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                element.Focus();
                Keyboard.Focus(element);
            }));
        }
    }
}
