/*
 * Signed 32-bit parameter whose text form is built from its bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public class MessageParameterInt32 : MessageParameterBaseT<int>
    {
        public MessageParameterInt32() : base(MessageParameterDataTypes.Int32)
        {
        }

        public MessageParameterInt32(MessageParameterInt32 source) : base(source)
        {
        }

        public override MessageParameterBase CloneParameter()
        {
            return new MessageParameterInt32(this);
        }

        /// <summary>
        /// For example, 3000000000 becomes 852516352 and -3000000000 becomes -852516352, because
        /// the remainder keeps the sign of the input. Any result fits an int, so the conversion
        /// never throws.
        /// </summary>
        public override void SetLongValue(long longValue)
        {
            // The modulus is 2^31, so values outside the Int32 range wrap before Convert.ToInt32
            // is applied.
            Data = Convert.ToInt32(longValue % (Int32.MaxValue + 1L));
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
