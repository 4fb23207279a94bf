/*
 * Defines a sequence step that marks a repeat point with a name tag and a repeat count. It can be
 * built with defaults, from its XML form, or as a copy of another instance. It converts back to
 * XML and adds both values to the base log details.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceRepeatEvent : SequenceEventBase
    {
        /// <summary>
        /// A new repeat event starts with the tag "End" and a count of 1.
        /// </summary>
        public SequenceRepeatEvent() : base("Repeat")
        {
            NameTag = "End";
            RepeatCount = 1;
        }

        public SequenceRepeatEvent(SequenceRepeatEventXML sequenceEvent) : base(sequenceEvent)
        {
            NameTag = sequenceEvent.NameTag;
            RepeatCount = sequenceEvent.RepeatCount;
        }
        /// <summary>
        /// Copy constructor used by Clone; both members are a string and an int, so the copy shares
        /// nothing that can be mutated.
        /// </summary>
        public SequenceRepeatEvent(SequenceRepeatEvent sequenceEvent) : base(sequenceEvent)
        {
            NameTag = sequenceEvent.NameTag;
            RepeatCount = sequenceEvent.RepeatCount;
        }
        public override SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices)
        {
            return new SequenceRepeatEventXML(this);
        }


        public string NameTag { get; set; }
        public int RepeatCount { get; set; }

        /// <summary>
        /// Appends the repeat count and name tag after the entries the base class produces.
        /// </summary>
        public override List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
            var retVal= base.LogDetail(source, indexStr);
            retVal.Add(new SimpleLogEvent("Repeat Count", RepeatCount));
            retVal.Add(new SimpleLogEvent("Name Tag", NameTag));
            return retVal;
        }

        public override SequenceEventBase Clone()
        {
            return new SequenceRepeatEvent(this);
        }
    }
}
