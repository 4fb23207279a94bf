/*
 * Turns a simple logged event into a sequence step whose header is the event name and whose detail
 * is the event detail.
 */
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;

namespace Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer
{
    public class SequenceSimpleStepViewModel : SequenceStepViewModel
    {
        public SequenceSimpleStepViewModel(SequenceEventBase.SimpleLogEvent logEvent) : base(logEvent.EventDetail) { Header = logEvent.EventName; }

        public string Header { get; }
    }
}
