/*
 * Shows a view model in a new modal log window owned by a given window, passing the title in as
 * the view model's Message.
 */
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Views.Factories
{
    public class DisplayErrorLoggerFactory : IDisplayErrorLoggerFactory
    {
        private readonly Window _window;

        public DisplayErrorLoggerFactory(Window window)
        {
            _window = window;
        }

        public void DisplayErrorLogger(CommonEventLogDisplayViewModel viewModel, string title = null)
        {
            viewModel.Message = title;
            var view = new CommonEventLogDisplayView(viewModel) {Owner = _window};
            // ShowDialog blocks until the window closes, so the caller's next steps run after the
            // user dismisses it.
            view.ShowDialog();
        }
    }
}
