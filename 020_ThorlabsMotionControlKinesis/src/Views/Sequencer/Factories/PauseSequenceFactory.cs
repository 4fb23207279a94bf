/*
 * Builds a pause alert for a paused sequence and shows it modally over the window given at
 * construction. The alert's view model runs only while the dialog is open: it is started just
 * before ShowDialog and stopped once it returns.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    /// <summary>
    /// Shows the pause alert owned by the window passed in; true when the user chose Resume.
    /// </summary>
    public class PauseSequenceFactory : IPauseSequenceFactory
    {
        private readonly Window _window;

        public PauseSequenceFactory(Window window)
        {
            _window = window;
        }

        public bool SequencePaused(SequencePausedData pauseEvent)
        {
            var viewModel = new PauseSequenceEventViewModel(pauseEvent);
            var view = new PauseSequenceView(_window, viewModel);
            viewModel.Start();
            // A dialog closed without a result counts as not resumed.
            bool result = view.ShowDialog().GetValueOrDefault(false);
            viewModel.Stop();
            return result;
        }
    }
}
