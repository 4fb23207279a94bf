/*
 * Signed 16-bit parameter whose text form is built from its bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterInt16 : MessageParameterBaseT<short>
    {
        public MessageParameterInt16() : base(MessageParameterDataTypes.Int16)
        {
        }

        public MessageParameterInt16(MessageParameterInt16 source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterInt16(this);
        }

        public override void SetLongValue(long longValue)
        {
            // The remainder by 32768 keeps the sign of the input, so 40000 gives 7232, -40000
            // gives -7232 and 65535 gives 32767. The result always fits a short, so
            // Convert.ToInt16 does not throw.
            Data = Convert.ToInt16(longValue % (Int16.MaxValue + 1));
        }

        public override string ToString()
        {
            return BytesToString(GetBytes());
        }

        public override List<byte> GetBytes()
        {
            return BitConverter.GetBytes(Data).ToList();
        }
    }
}
