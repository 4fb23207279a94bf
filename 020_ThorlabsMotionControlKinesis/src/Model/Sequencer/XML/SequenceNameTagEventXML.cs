/*
 * Holds the XML form, written as a "NameTag" element, of an event that only carries a tag string.
 * By default the name is "Name Tag", the description is empty and the tag is "Tag".
 * CreateSequenceEvent rebuilds the runtime event from this object alone and ignores the device
 * collection and definitions it is passed.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    [Serializable]
    [XmlType("NameTag")]
    public class SequenceNameTagEventXML : SequenceEventBaseXML
    {
        public SequenceNameTagEventXML()
        {
            this.Name = "Name Tag";
            this.Description = string.Empty;
            this.NameTag = "Tag";
        }

        public SequenceNameTagEventXML(SequenceNameTagEvent sequenceEvent)
        {
            this.Name = sequenceEvent.Name;
            this.Description = sequenceEvent.Description;
            this.NameTag = sequenceEvent.NameTag;
        }

        public string NameTag { get; set; }

        public override SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDevice> deviceCollection, List<DeviceDefinition> devices)
        {
            return new SequenceNameTagEvent(this);
        }
    }
}
