/*
 * Unsigned 32-bit parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterUInt32 : MessageParameterBaseT<UInt32>
    {
        public MessageParameterUInt32() : base(MessageParameterDataTypes.UInt32)
        {
        }

        public MessageParameterUInt32(MessageParameterUInt32 source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterUInt32(this);
        }

        public override void SetLongValue(long longValue)
        {
            // The mask keeps the low 32 bits, so -1 becomes 4294967295.
            Data=Convert.ToUInt32(longValue & 0xFFFFFFFF);
        }

        public override string ToString()
        {
            // The text shows the numeric value with the most significant digit first, padded to at
            // least four hex digits: 5 shows as "[0005]" and 0x12345678 as "[12345678]". GetBytes,
            // by contrast, gives 78 56 34 12 on a little-endian host.
            return $"[{Data:X4}]";
        }

        public override List<byte> GetBytes()
        {
            return BitConverter.GetBytes(Data).ToList();
        }
    }
}
