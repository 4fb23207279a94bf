/*
 * Unsigned 16-bit parameter whose text form is built from its bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterUInt16 : MessageParameterBaseT<UInt16>
    {
        public MessageParameterUInt16() : base(MessageParameterDataTypes.UInt16)
        {
        }

        public MessageParameterUInt16(MessageParameterUInt16 source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterUInt16(this);
        }

        public override void SetLongValue(long longValue)
        {
            // Only the low 16 bits are kept, so 70000 becomes 4464 and -1 becomes 65535; the
            // masked value always fits a ushort.
            Data = Convert.ToUInt16(longValue & 0xFFFF);
        }

        public override string ToString()
        {
            return BytesToString(GetBytes());
        }

        /// <summary>
        /// BitConverter writes the two bytes in host byte order.
        /// </summary>
        public override List<byte> GetBytes()
        {
            return BitConverter.GetBytes(Data).ToList();
        }
    }
}
