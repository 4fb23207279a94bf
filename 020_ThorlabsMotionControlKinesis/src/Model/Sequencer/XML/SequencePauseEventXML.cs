/*
 * Holds the XML form, written as a "Pause" element, of a pause event with its message and sound.
 * By default the message is "Tag" and the sound is the literal "[None]". The copy constructor
 * takes all four values from a runtime pause event. CreateSequenceEvent rebuilds that event from
 * this object alone, without using the device arguments.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    [Serializable]
    [XmlType("Pause")]
    public class SequencePauseEventXML : SequenceEventBaseXML
    {
        public SequencePauseEventXML()
        {
            this.Name = "Pause";
            this.Description = string.Empty;
            this.Message = "Tag";
            this.Sound = "[None]";
        }

        public SequencePauseEventXML(SequencePauseEvent sequenceEvent)
        {
            this.Name = sequenceEvent.Name;
            this.Description = sequenceEvent.Description;
            this.Message = sequenceEvent.Message;
            this.Sound = sequenceEvent.Sound;
        }

        /// <summary>
        /// Message to display on pause
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Sound to play on pause
        /// </summary>
        public string Sound { get; set; }



        public override SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDevice> deviceCollection, List<DeviceDefinition> devices)
        {
            return new SequencePauseEvent(this);
        }
    }
}
