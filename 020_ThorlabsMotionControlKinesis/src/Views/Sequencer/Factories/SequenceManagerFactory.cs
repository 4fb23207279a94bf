/*
 * Shows the sequence manager as a modal dialog over the collection passed in, limited to the
 * functions allowed by the mask.
 */
using System.Windows;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    public class SequenceManagerFactory : ISequenceManagerFactory
    {
        private readonly Window _window;

        public SequenceManagerFactory(Window window)
        {
            _window = window;
        }
        /// <summary>
        /// If no mask is given, all functions are enabled.
        /// </summary>
        public void Show(SequenceCollectionViewModel sequenceCollection, SequenceManagerViewModel.FunctionMask functionMask = SequenceManagerViewModel.FunctionMask.AllFunctions)
        {
            var viewModel = new SequenceManagerViewModel(sequenceCollection, functionMask);
            // Gives the manager a merge factory tied to the same owner window, so its
            // merge-conflict dialogs are owned by that window.
            viewModel.MergeDeviceSequenceFactory = new MergeDeviceSequenceFactory(_window);
            var sequencerManagerView = new SequenceManagerView(_window, viewModel);
            sequencerManagerView.ShowDialog();
        }
    }
}
