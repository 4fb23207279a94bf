/*
 * A sequence step that pauses the run with a message and a sound, defaulting to "Sequence Paused"
 * and "[None]". It can be built from its XML form or copied from another instance, and it converts
 * back through SequencePauseEventXML. It adds its message and sound to the base log detail, and
 * packs both into a new SequencePausedData on each read of PauseData.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequencePauseEvent : SequenceEventBase
    {
        #region Constructors

        public SequencePauseEvent() : base("Pause")
        {
            Message = "Sequence Paused";
            Sound = "[None]";
        }

        public SequencePauseEvent(SequencePauseEventXML sequenceEvent) : base(sequenceEvent)
        {
            Message = sequenceEvent.Message;
            Sound = sequenceEvent.Sound;
        }

        public SequencePauseEvent(SequencePauseEvent sequenceEvent) : base(sequenceEvent)
        {
            Message = sequenceEvent.Message;
            Sound = sequenceEvent.Sound;
        }

        #endregion

        #region Public Methods

        public override SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices)
        {
            return new SequencePauseEventXML(this);
        }

        #endregion

        #region Properties

        public string Message { get; set; }
        public string Sound { get; set; }

        public override List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
            List<BaseLogEvent> logList = base.LogDetail(source, indexStr);
            logList.Add(new SimpleLogEvent("Pause", Message));
            logList.Add(new SimpleLogEvent("Sound", Sound));
            return logList;
        }

        /// <summary>
        /// Copies through the copy constructor, which passes the base fields to SequenceEventBase
        /// and copies Message and Sound.
        /// </summary>
        public override SequenceEventBase Clone()
        {
            return new SequencePauseEvent(this);
        }
        public SequencePausedData PauseData
        {
            get { return new SequencePausedData(Message, Sound); }
        }

        #endregion
    }
}
