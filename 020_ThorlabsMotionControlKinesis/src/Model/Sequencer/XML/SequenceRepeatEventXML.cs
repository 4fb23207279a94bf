/*
 * Stores the name tag and repeat count as plain properties that XmlSerializer writes, and converts
 * to and from SequenceRepeatEvent. A new instance defaults to the tag "Tag" and a count of 1.
 * CreateSequenceEvent needs only this object and ignores the device collection and definitions it
 * is passed.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    /// <summary>
    /// Holds the information to determine whether the sequence should repeat or not. 
    /// </summary>
    [Serializable]
    [XmlType("Repeat")]
    public class SequenceRepeatEventXML : SequenceEventBaseXML
    {
        public SequenceRepeatEventXML()
        {
            this.Name = "Repeat";
            this.Description = string.Empty;
            this.NameTag = "Tag";
            this.RepeatCount = 1;
        }

        public SequenceRepeatEventXML(SequenceRepeatEvent sequenceEvent)
        {
            this.Name = sequenceEvent.Name;
            this.Description = sequenceEvent.Description;
            this.NameTag = sequenceEvent.NameTag;
            this.RepeatCount = sequenceEvent.RepeatCount;
        }

        public string NameTag { get; set; }

        public int RepeatCount { get; set; }

        public override SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDevice> deviceCollection, List<DeviceDefinition> devices)
        {
            return new SequenceRepeatEvent(this);
        }
    }
}
