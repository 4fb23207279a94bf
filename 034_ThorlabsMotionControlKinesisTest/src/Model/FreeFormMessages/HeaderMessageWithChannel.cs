/*
 * Header message with a channel byte and a data byte. Both OutputBytes and the bracketed hex of
 * ToString lay them out as MessageID, Channel, Data, Destination and a constant 1. The copy
 * constructor behind CloneMessage carries Channel and Data over, and Channel is written as an XML
 * attribute when serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class HeaderMessageWithChannel : MessageBase
    {

        public HeaderMessageWithChannel() : base(MessageTypes.ChannelHeader)
        {
            // A new message starts with the channel held in RefIDCache rather than zero.
            Channel = RefIDCache;
        }

        protected HeaderMessageWithChannel(HeaderMessageWithChannel source) : base(source)
        {
            Data = source.Data;
            Channel = source.Channel;
        }

        public override MessageBase CloneMessage()
        {
            return new HeaderMessageWithChannel(this);
        }

        [XmlAttribute]
        public byte Channel { get; set; }

        public byte Data { get; set; }

        public override string ToString()
        {
            return $"[{MessageID.ToByteStr()}][{Channel.ToByteStr()}][{Data.ToByteStr()}][{Destination.ToByteStr()}][01]";
        }

        public override List<byte> OutputBytes()
        {
            List<byte> bytes = MessageID.Bytes ();
            bytes.AddRange(Channel.Bytes());
            bytes.AddRange(Data.Bytes());
            bytes.AddRange(Destination.Bytes());
            bytes.Add(1);

            return bytes;
        }
    }
}
