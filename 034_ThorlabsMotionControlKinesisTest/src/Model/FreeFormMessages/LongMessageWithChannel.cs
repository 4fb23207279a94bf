/*
 * Long message that sends its Channel byte as the 16-bit prefix after the header. The byte is
 * widened to a short, so channel 3 appears as bytes 03 00 on a little-endian host and adds 2 to
 * the length field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class LongMessageWithChannel : LongMessageBase
    {

        public LongMessageWithChannel():base(MessageTypes.ChannelData)
        {
            // New messages reuse the channel held in RefIDCache.
            Channel = RefIDCache;
        }

        protected LongMessageWithChannel(LongMessageWithChannel source):base(source)
        {
            Channel = source.Channel;
        }

        public override MessageBase CloneMessage()
        {
            return new LongMessageWithChannel(this);
        }

        [XmlAttribute]
        public byte Channel { get; set; }

        public override string ToString()
        {
            return BuildDisplayString(Channel);
        }

        public override List<byte> OutputBytes()
        {
            return BuildBytesList(Channel);
        }
    }
}
