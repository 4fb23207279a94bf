/*
 * Holds the XML form, written as a "Wait" element, of a timed wait event, which defaults to 10
 * seconds. The TimeSpan itself is excluded from XML, and WaitTimeString writes it under the
 * "WaitTime" element as an ISO 8601 duration through XmlConvert. CreateSequenceEvent rebuilds the
 * runtime wait event from this object alone.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Serialization;
    using Thorlabs.MotionControl.DeviceManagerCLI;
    using static Thorlabs.MotionControl.DeviceManagerCLI.GenericDeviceHolder;

    [Serializable]
    [XmlType("Wait")]
    public class SequenceWaitEventXML : SequenceEventBaseXML
    {
        public SequenceWaitEventXML()
        {
            this.Name = "Wait Step";
            this.Description = string.Empty;
            this.WaitTime = new TimeSpan(0, 0, 10);
        }

        public SequenceWaitEventXML(SequenceWaitEvent sequenceEvent)
        {
            this.Name = sequenceEvent.Name;
            this.Description = sequenceEvent.Description;
            this.WaitTime = sequenceEvent.WaitTime;
        }

        /// <summary>
        /// Time to wait for.
        /// </summary>
        [XmlIgnore]
        public TimeSpan WaitTime { get; set; }
        
        /// <summary>
        /// Time to wait for.
        /// </summary>
        [Browsable(false)]
        [XmlElement("WaitTime")]
        public string WaitTimeString
        {
            get
            {
                // XmlConvert writes the duration in ISO 8601 form, so the 10-second default is
                // stored as "PT10S".
                return XmlConvert.ToString(this.WaitTime);
            }
            set
            {
                // A missing or empty element gives a zero wait. Text that is not a valid duration
                // makes XmlConvert.ToTimeSpan throw a FormatException during loading.
                this.WaitTime = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value);
            }
        }

        public override SequenceEventBase CreateSequenceEvent(Dictionary<DeviceReference, GenericDevice> deviceCollection, List<DeviceDefinition> devices)
        {
            return new SequenceWaitEvent(this);
        }
    }


}
