/*
 * Presents sequence validation outcomes to the user, either as a modal results dialog or as a
 * warning message box. Each form reports whether to carry on.
 */
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using System.Collections.Generic;
using System.Windows;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    public class ShowSequenceValidationResultsFactory : IShowSequenceValidationResultsFactory
    {
        private readonly Window _window;
        public ShowSequenceValidationResultsFactory(Window window)
        {
            _window = window;
        }
        /// <summary>
        /// Returns true only when the results dialog is accepted; a null or false result gives
        /// false.
        /// </summary>
        public bool ShowResults(List<ValidationResultsCollectionViewModel> results, string message, bool canCancel)
        {
            var viewModel = new SequenceValidationResultsViewModel(results, message, canCancel);
            var sequenceValidationResultsView = new SequenceValidationResultsView(_window, viewModel);
            return sequenceValidationResultsView.ShowDialog().GetValueOrDefault(false);
        }
        public bool ShowResults(string message, string title, bool canCancel)
        {
            MessageBoxResult result = MessageBox.Show(_window, message, title, canCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK, MessageBoxImage.Warning);
            // Only Cancel returns false. When canCancel is false the box shows just OK, so the
            // result is true.
            return result != MessageBoxResult.Cancel;
        }
    }
}
