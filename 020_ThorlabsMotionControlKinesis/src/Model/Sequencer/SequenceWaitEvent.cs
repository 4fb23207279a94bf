/*
 * Represents a step that only waits, for ten seconds by default. Its duration is the wait time
 * itself, and its log detail adds the wait time after the base entries. It converts to and from
 * SequenceWaitEventXML, and Clone goes through the copy constructor, so the copy keeps the wait
 * time.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceWaitEvent : SequenceEventBase
    {
        public SequenceWaitEvent() : base("Wait Step")
        {
            WaitTime = new TimeSpan(0,0,10);
        }

        public SequenceWaitEvent(SequenceWaitEventXML sequenceEvent) : base(sequenceEvent)
        {
            WaitTime = sequenceEvent.WaitTime;
        }

        public SequenceWaitEvent(SequenceWaitEvent sequenceEvent) : base(sequenceEvent)
        {
            WaitTime = sequenceEvent.WaitTime;
        }

        public override SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices)
        {
            return new SequenceWaitEventXML(this);
        }

        public TimeSpan WaitTime { get; set; }

        public override TimeSpan GetEventDuration()
        {
            return WaitTime;
        }

        public override List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
            var output = base.LogDetail(source, indexStr);
            output.Add(new SimpleLogEvent("Wait Time", WaitTime.ToString()));
            return output;
        }

        public override SequenceEventBase Clone()
        {
            return new SequenceWaitEvent(this);
        }
    }
}
