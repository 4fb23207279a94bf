/*
 * Shows the given history text in a modal history window, owned by the window supplied at
 * construction, with a new view model built for each call.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Views.Factories
{
    public class ShowHistoryFactory : IShowHistoryFactory
    {
        private readonly Window _window;


        public ShowHistoryFactory(Window window)
        {
            _window = window;
        }


        public void ShowHistory(string historyText)
        {
            var viewModel = new ViewModels.HistoryViewModel(historyText);
            var historyView = new HistoryView(_window, viewModel);
            historyView.ShowDialog();
        }
    }
}
