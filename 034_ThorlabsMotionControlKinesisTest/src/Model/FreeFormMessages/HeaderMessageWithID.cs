/*
 * Header message with an ID byte and a data byte. Both OutputBytes and the bracketed hex of
 * ToString lay them out as MessageID, ID, Data, Destination and a constant 1. CloneMessage copies
 * ID and Data, and ID is written as an XML attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class HeaderMessageWithID : MessageBase
    {

        public HeaderMessageWithID() : base(MessageTypes.IDHeader)
        {
            // New messages take their ID from RefIDCache rather than starting at zero.
            ID = RefIDCache;
        }

        protected HeaderMessageWithID(HeaderMessageWithID source) : base(source)
        {
            Data = source.Data;
            ID = source.ID;
        }

        public override MessageBase CloneMessage()
        {
            return new HeaderMessageWithID(this);
        }

        [XmlAttribute]
        public byte ID { get; set; }

        public byte Data { get; set; }

        public override string ToString()
        {
            return $"[{MessageID.ToByteStr()}][{ID.ToByteStr()}][{Data.ToByteStr()}][{Destination.ToByteStr()}][01]";
        }

        public override List<byte> OutputBytes()
        {
            List<byte> bytes = MessageID.Bytes();
            bytes.AddRange(ID.Bytes());
            bytes.AddRange(Data.Bytes());
            bytes.AddRange(Destination.Bytes());
            bytes.Add(1);

            return bytes;
        }
    }
}
