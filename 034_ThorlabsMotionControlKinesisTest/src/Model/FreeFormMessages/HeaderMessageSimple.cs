/*
 * Header-only message carrying a single 16-bit Data value. OutputBytes emits MessageID, Data,
 * Destination and a constant byte 1, and ToString shows the same fields in the same order as
 * bracketed hex, so the display matches the bytes. CloneMessage copies Data through the protected
 * copy constructor.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable]
    public class HeaderMessageSimple : MessageBase
    {
        public HeaderMessageSimple() : base(MessageTypes.SimpleHeader)
        {
        }

        protected HeaderMessageSimple(HeaderMessageSimple source) : base(source)
        {
            Data = source.Data;
        }

        public override MessageBase CloneMessage()
        {
            return new HeaderMessageSimple(this);
        }

        public ushort Data { get; set; }

        public override string ToString()
        {
            return $"[{MessageID.ToByteStr()}][{Data.ToByteStr()}][{Destination.ToByteStr()}][01]";
        }

        public override List<byte> OutputBytes()
        {
            List<byte> bytes = MessageID.Bytes();
            bytes.AddRange(Data.Bytes());
            bytes.AddRange(Destination.Bytes());
            bytes.Add(1);

            return bytes;
        }
    }
}
