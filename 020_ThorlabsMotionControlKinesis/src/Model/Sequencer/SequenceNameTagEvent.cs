/*
 * A marker step that carries only a NameTag. SequenceEventTree closes a repeat loop at the first
 * later tag whose NameTag equals that repeat's tag. It has no duration of its own, and it logs its
 * tag after the common Step, Name and Description entries.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceNameTagEvent:SequenceEventBase
    {
        public SequenceNameTagEvent() : base("Name Tag")
        {
            // New tags default to "Tag", so two new tags match each other until one is renamed.
            NameTag = "Tag";
        }

        public SequenceNameTagEvent(SequenceNameTagEventXML sequenceEvent) : base(sequenceEvent)
        {
            NameTag = sequenceEvent.NameTag;
        }

        public SequenceNameTagEvent(SequenceNameTagEvent sequenceEvent)
            : base(sequenceEvent)
        {
            NameTag = sequenceEvent.NameTag;
        }

        public override SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices)
        {
            return new SequenceNameTagEventXML(this);
        }

        public string NameTag
        {
            get;set;
        }

        public override List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
            var log = base.LogDetail(source, indexStr);

            log.Add(new SimpleLogEvent("Name Tag", NameTag));
            
            return log;
        }

        public override SequenceEventBase Clone()
        {
            return new SequenceNameTagEvent(this);
        }
    }
}
