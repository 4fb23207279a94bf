/*
 * Passes the stored window and a fresh view model to the about box view and shows it as a modal
 * dialog, so ShowAboutBox blocks until it closes.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Views.Factories
{
    using System.Windows;

    using ViewModels;
    using ViewModels.FactoryInterfaces;

    public class AboutBoxFactory : IAboutBoxFactory
    {
        private readonly Window _window;

        public AboutBoxFactory(Window window)
        {
            this._window = window;
        }

        public void ShowAboutBox()
        {
            var vm = new AboutBoxViewModel();
            var view = new AboutBoxView(this._window, vm);
            view.ShowDialog();
        }
    }
}
