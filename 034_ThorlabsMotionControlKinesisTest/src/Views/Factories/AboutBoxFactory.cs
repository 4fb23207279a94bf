/*
 * Implements the about-box factory by building a new about-box view model and view each time, with
 * the window passed at construction as owner, and showing it modally.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views.Factories
{
    public class AboutBoxFactory : IAboutBoxFactory
    {
        private readonly Window _window;


        public AboutBoxFactory(Window window)
        {
            _window = window;
        }


        public void ShowAboutBox()
        {
            var aboutBoxViewModel = new ViewModels.AboutBoxViewModel();
            var aboutBoxView = new Views.AboutBoxView(_window, aboutBoxViewModel);
            // ShowDialog blocks until the about box is closed.
            aboutBoxView.ShowDialog();
        }
    }
}
