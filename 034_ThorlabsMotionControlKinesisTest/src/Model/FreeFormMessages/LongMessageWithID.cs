using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    /// <summary>
    /// A data message whose payload starts with the ID as a 2-byte short, counted in the length
    /// field.
    /// </summary>
    [Serializable()]
    public class LongMessageWithID : LongMessageBase
    {

        public LongMessageWithID() : base(MessageTypes.IDData)
        {
            ID = RefIDCache;    // Ensures all new messages use the last ID for child message else user would have to do a change of message type then set id
        }

        protected LongMessageWithID(LongMessageWithID source) : base(source)
        {
            ID = source.ID;
        }

        public override MessageBase CloneMessage()
        {
            return new LongMessageWithID(this);
        }

        [XmlAttribute]
        public byte ID { get; set; }

        public override string ToString()
        {
            // ID widens to short, giving a two-byte prefix that adds 2 to the length field.
            return BuildDisplayString(ID);
        }

        public override List<byte> OutputBytes()
        {
            return BuildBytesList(ID);
        }
    }
}
