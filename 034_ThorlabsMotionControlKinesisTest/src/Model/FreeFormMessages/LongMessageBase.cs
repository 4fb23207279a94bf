/*
 * Base for variable-length messages whose body is an ordered list of typed parameters, followed by
 * ReservedFields zero-filled 16-bit words and optionally preceded by a 16-bit prefix that a
 * subclass passes in. BuildBytesList and BuildDisplayString produce the same layout: MessageID, a
 * 16-bit body length, Destination with bit 0x80 set, a constant 1, then the prefix, the parameters
 * and the reserved words. The list-editing methods reject out-of-range indexes by returning false
 * or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write the three derived message types when they are
    /// held as this base type.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(LongMessage))]
    [XmlInclude(typeof(LongMessageWithID))]
    [XmlInclude(typeof(LongMessageWithChannel))]
    public abstract class LongMessageBase : MessageBase
    {
        protected LongMessageBase(MessageTypes messageType) : base(messageType)
        {
            Data = new List<MessageParameterBase>();
        }

        protected LongMessageBase(LongMessageBase source) : base(source)
        {
            // Each parameter is cloned, so editing a cloned message's parameters leaves the
            // source's list untouched.
            Data = source.Data.Select(item => item.CloneParameter()).ToList();
            ReservedFields = source.ReservedFields;
        }

        /// <summary>
        /// Maps each parameter data type to a constructor for a fresh parameter; a type missing
        /// from this table makes CreateMessageParameter return null.
        /// </summary>
        private readonly static Dictionary<MessageParameterBase.MessageParameterDataTypes, Func<MessageParameterBase>> _factory = new Dictionary<MessageParameterBase.MessageParameterDataTypes, Func<MessageParameterBase>>
        {
            {MessageParameterBase.MessageParameterDataTypes.Byte, () => new MessageParameterByte()},
            {MessageParameterBase.MessageParameterDataTypes.Int16, () => new MessageParameterInt16()},
            {MessageParameterBase.MessageParameterDataTypes.Int32, () => new MessageParameterInt32()},
            {MessageParameterBase.MessageParameterDataTypes.UInt16, () => new MessageParameterUInt16()},
            {MessageParameterBase.MessageParameterDataTypes.UInt32, () => new MessageParameterUInt32()},
            {MessageParameterBase.MessageParameterDataTypes.Float, () => new MessageParameterFloat()}
            
        };

        public List<MessageParameterBase> Data { get; set; }

        public int ReservedFields { get; set; }

        private static MessageParameterBase CreateMessageParameter(MessageParameterBase.MessageParameterDataTypes dataType)
        {
            if (_factory.ContainsKey(dataType))
            {
                return _factory[dataType]();
            }

            return null;
        }

        protected string BuildDisplayString(short? x = null)
        {
            // The body length is 2 for a prefix, plus 2 per reserved word, plus each parameter's
            // Size(). For example, a prefix, one reserved word, an Int32 and a UInt16 give 2 + 2 +
            // 4 + 2 = 10, shown as "0A00" on a little-endian host. The sum is kept in a short.
            short size = (short)(((x.HasValue) ? 2: 0) + (ReservedFields)*2);
            short dataSize = Data.Aggregate(size, (current, item) => (short) (current + item.Size()));

            StringBuilder sb = new StringBuilder();
            // Destination is OR-ed with 0x80 and cut to one byte, so its top bit is always set in
            // the long-message header.
            sb.AppendFormat("[{0}][{1}][{2}][01]", MessageID.ToByteStr(), dataSize.ToByteStr(), ((byte) (Destination| 0x80)).ToByteStr());

            if(x != null)
                sb.AppendFormat("[{0}]", x.Value.ToByteStr());

            foreach (MessageParameterBase item in Data)
            {
                sb.Append(item);
            }

            for (int i = 0; i < ReservedFields; i++)
            {
                sb.Append("[0000]");
            }
            
            return sb.ToString();
        }

        protected List<byte> BuildBytesList(short? x = null)
        {
            List<byte> bytes = MessageID.Bytes();

            short size = (short)(((x.HasValue) ? 2 : 0) + (ReservedFields) * 2);
            short dataSize = Data.Aggregate(size, (current, item) => (short)(current + item.Size()));

            bytes.AddRange(dataSize.Bytes());
            // Uses the same high-bit destination byte and constant 1 as the display string, so the
            // bytes and the text stay aligned.
            bytes.AddRange(((byte)(Destination | 0x80)).Bytes());
            bytes.Add(1);

            if (x != null)
                bytes.AddRange(x.Value.Bytes());

            foreach (MessageParameterBase item in Data)
            {
                bytes.AddRange(item.GetBytes());
            }

            for (int i = 0; i < ReservedFields; i++)
            {
                bytes.AddRange(new byte[]{0,0});
            }

            return bytes;
        }

        public bool RemoveAt(int index)
        {
            if (index >= 0 && index < Data.Count)
            {
                Data.RemoveAt(index);

                return true;
            }

            return false;
        }

        public bool AddItem(MessageParameterBase item, int? index)
        {
            if (item == null)
                return false;

            // A null index, or one at or past the end, appends the item; a negative index adds
            // nothing and returns false.
            if ((index == null) || (index>=Data.Count))
            {
                Data.Add(item);
                return true;
            }

            if (index >= 0)
            {
                Data.Insert(index.Value, item);
                return true;
            }

            return false;
        }

        public MessageParameterBase AddItem(MessageParameterBase.MessageParameterDataTypes dataType, int? index)
        {
            // The parameter is built before the index is checked, so a negative index discards it
            // and returns null. On success the new parameter is returned so the caller can set its
            // value.
            MessageParameterBase item = CreateMessageParameter(dataType);

            if (item==null)
                return null;

            if ((index == null) || (index >= Data.Count))
            {
                Data.Add(item);
                return item;
            }

            if (index >= 0)
            {
                Data.Insert(index.Value, item);
                return item;
            }

            return null;
        }

        public bool MoveItemDown(int index)
        {
            // The last item cannot move down; any other item trades places with its successor.
            if (index >=0 && index < (Data.Count - 1))
            {
                MessageParameterBase item = Data[index];
                Data.RemoveAt(index);
                Data.Insert(index+1, item);

                return true;
            }

            return false;
        }

        public bool MoveItemUp(int index)
        {
            if (index >= 1 && index < Data.Count)
            {
                MessageParameterBase item=Data[index];
                Data.RemoveAt(index);
                Data.Insert(index- 1, item);

                return true;
            }

            return false;
        }
    }
}
