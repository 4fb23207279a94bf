/*
 * Opens the sequence editor or the start-run options box, and each call returns a boolean outcome.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    public interface IEditSequenceFactory
    {
        bool EditSequence(SequencerEditViewModel sequenceViewModel);

        bool ShowStartRunBox(SequenceRunOptionsViewModel viewModel);
    }
}
