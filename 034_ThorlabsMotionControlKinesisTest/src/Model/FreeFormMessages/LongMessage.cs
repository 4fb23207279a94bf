/*
 * Long message with no prefix value. It passes nothing to the base builders, so its length field
 * counts only the parameters and reserved words, and ToString and OutputBytes describe the same
 * layout.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class LongMessage : LongMessageBase
    {
        public LongMessage() : base(MessageTypes.SimpleData)
        {

        }

        protected LongMessage(LongMessage source) : base(source)
        {

        }

        public override MessageBase CloneMessage()
        {
            return new LongMessage(this);
        }

        public override string ToString()
        {
            return BuildDisplayString();
        }

        public override List<byte> OutputBytes()
        {
            return BuildBytesList();
        }
 
    }
}
