/*
 * Byte-sized parameter, shown as two hex digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterByte : MessageParameterBaseT<byte>
    {
        public MessageParameterByte() : base(MessageParameterDataTypes.Byte)
        {
        }

        public MessageParameterByte(MessageParameterByte source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterByte(this);
        }

        public override string ToString()
        {
            return $"[{Data:X2}]";
        }

        public override List<byte> GetBytes()
        {
            // Data is widened to a short before conversion, so two bytes are emitted; for example,
            // 0x7F gives 7F 00 on a little-endian host.
            return BitConverter.GetBytes((short)Data).ToList();
        }

        public override void SetLongValue(long longValue)
        {
            
            // Only the low 8 bits are kept: 0x1234 becomes 0x34 and -1 becomes 0xFF.
            Data = Convert.ToByte(longValue & 0xFF);
        }
    }
}
