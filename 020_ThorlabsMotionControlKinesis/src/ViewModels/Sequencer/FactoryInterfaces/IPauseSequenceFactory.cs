/*
 * Is called when a sequence run pauses, receives the pause data and returns a boolean.
 */
namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.FactoryInterfaces
{
    using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

    public interface IPauseSequenceFactory
    {
        bool SequencePaused(SequencePausedData pauseEvent);
    }
}
