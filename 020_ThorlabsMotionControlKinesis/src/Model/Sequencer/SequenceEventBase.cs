using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    /// <summary>
    /// Base for all sequence steps; a step gives its own XML form, copy, duration and log lines.
    /// </summary>
    public abstract class SequenceEventBase : ICloneable
    {
        public abstract SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices);
        public abstract SequenceEventBase Clone();

        protected SequenceEventBase(string name)
        {
            Name = name;
            Description = "";
        }
        protected SequenceEventBase(SequenceEventBaseXML sequenceEvent)
        {
            Name = sequenceEvent.Name;
            Description = sequenceEvent.Description;
        }
        protected SequenceEventBase(SequenceEventBase sequenceEvent)
        {
            Name = sequenceEvent.Name;
            Description = sequenceEvent.Description;
        }

        public string Name
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        /// <summary>
        /// Name and Description are joined with no separator, e.g. "Event" and " A" give "Event A".
        /// </summary>
        public string FullDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(Description)) return Name + Description;
                else return Name;
            }
        }

        /// <summary>
        /// Defines how the class is logged
        /// </summary>
        /// <param name="source">The data source of the logging. This includes context like the position.</param>
        /// <param name="indexStr">The index as used in the display.</param>
        /// <returns></returns>
        public virtual List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
            // Every step log starts with these three entries; overrides append to this list.
            return new List<BaseLogEvent>() { new SimpleLogEvent("Step", indexStr), new SimpleLogEvent("Name", Name), new SimpleLogEvent("Description", Description) };            
        }

        /// <summary>
        /// Gets the duration of this event. Note the call to the device needs to be optimized as this is called many many times
        /// if used with a sequence.
        /// </summary>
        /// <returns>The duration of the event.</returns>
        public virtual System.TimeSpan GetEventDuration()
        {
            // Steps without device actions take no time.
            return System.TimeSpan.Zero;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The base class used to provide log details to the sequence.
        /// </summary>
        public abstract class BaseLogEvent
        {
            protected BaseLogEvent(object eventDetail)
            {
                EventDetail = eventDetail;
            }
            public abstract string EventName
            {
                get;
            }

            public object EventDetail
            {
                get;
            }
        }
        
        /// <summary>
        /// A legacy Log item that simple consists of a Title and a Detail. Primarily used for Comments.
        /// </summary>
        public class SimpleLogEvent : BaseLogEvent
        {
            public SimpleLogEvent(string eventName, Object eventDetail) : base(eventDetail)
            {
                EventName = eventName;
            }
            public override string EventName { get; }
        }

    }
}
