/*
 * Holds the message and sound passed along when a running sequence pauses; both are fixed at
 * construction.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequencePausedData
    {
        public SequencePausedData(string message, string sound)
        {
            Message = message;
            Sound = sound;
        }

        public string Message { get; }

        public string Sound { get; }
    }
}
