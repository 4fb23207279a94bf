/*
 * Closes a given window with a dialog result: true from CloseDialog, false from CancelDialog.
 */
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories
{
    public class DialogCloseFactory : IDialogCloseFactory
    {
        private readonly Window _window;

        public DialogCloseFactory(Window window)
        {
            _window = window;
        }

        public void CloseDialog()
        {
            // WPF allows DialogResult only on a window shown with ShowDialog; setting it otherwise
            // throws.
            _window.DialogResult = true;
            _window.Close();
        }

        public void CancelDialog()
        {
            _window.DialogResult = false;
            _window.Close();
        }
    }
}
