/*
 * Asks the user how to resolve a clash between two device sequences, using one shared view model
 * instance. Once UseForAllSubsequent is set on that instance, later calls skip the dialog and
 * return the stored resolution. Reset passes through to the instance's own Reset.
 */
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using System.Windows;

namespace Thorlabs.MotionControl.Kinesis.Views.Sequencer.Factories
{
    public class MergeDeviceSequenceFactory : IMergeDeviceSequenceFactory
    {
        private readonly Window _window;
        public MergeDeviceSequenceFactory(Window window)
        {
            _window = window;
        }

        public MergeConfictResult ResolveMergeIssues(DeviceSequenceXML first, DeviceSequenceXML second)
        {
            MergeDeviceSequenceViewModel viewModel = MergeDeviceSequenceViewModel.Instance;
            // The dialog opens only while no earlier answer has been marked for reuse.
            if (viewModel.UseForAllSubsequent == false)
            {
                viewModel.SetData(new MergeDeviceSequenceViewModel.Data(first, second));
                var mergeDeviceSequenceView = new MergeDeviceSequenceView(_window, viewModel);
                mergeDeviceSequenceView.ShowDialog();
            }
            // Read after the dialog closes, or taken directly from the earlier answer when the
            // dialog was skipped.
            return viewModel.MergeResolution;
        }

        public void Reset()
        {
            MergeDeviceSequenceViewModel viewModel = MergeDeviceSequenceViewModel.Instance;
            viewModel.Reset();
        }
    }
}
