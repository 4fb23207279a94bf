/*
 * Single-precision parameter that exposes its value through LongValue as raw IEEE 754 bits rather
 * than as a numeric conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterFloat : MessageParameterBaseT<float>
    {
        public MessageParameterFloat() : base(MessageParameterDataTypes.Float)
        {
        }

        public MessageParameterFloat(MessageParameterFloat source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterFloat(this);
        }

        public override string ToString()
        {
            return BytesToString(GetBytes());
        }

        public override long LongValue()
        {
            // For example, 1.0f has the bit pattern 0x3F800000, so this returns 1065353216.
            return BitConverter.ToUInt32(BitConverter.GetBytes(Data), 0);
        }

        public override void SetLongValue(long longValue)
        {
            // The inverse of LongValue: the low 32 bits are reinterpreted as a float, so
            // 0x3F800000 gives 1.0f. ToSingle reads the first four of the eight bytes, which are
            // the low ones on a little-endian host.
            Data = BitConverter.ToSingle(BitConverter.GetBytes(longValue & 0xFFFFFFFF), 0);
        }

        public override List<byte> GetBytes()
        {
            return BitConverter.GetBytes(Data).ToList();
        }
    }
}
