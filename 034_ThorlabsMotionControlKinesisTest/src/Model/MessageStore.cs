using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model
{
    /// <summary>
    /// XML-serialised container for the stored free-form messages, with a version attribute and an
    /// in-memory Dirty flag that is never written.
    /// </summary>
    [XmlType("Messages")]
    [System.Serializable]
    public class MessageStore
    {
        public MessageStore()
        {
            Messages = new List<MessageBase> ();
            Version = 1;
        }

        public List<MessageBase> Messages { get; set; }

        [XmlIgnore]
        public bool Dirty { get; set; }

        /// <summary>
        /// The constructor and DefaultValue both use 1, so XmlSerializer omits the attribute when
        /// it is 1, and a missing attribute reads back as 1.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(1)]
        public int Version
        { 
            get; 
            set; 
        }
    }
}
