/*
 * Generic base for a parameter holding one value of type T. Size comes from Marshal.SizeOf of T,
 * for example 2 for short and 4 for int or float. DataType is the CLR type name, such as "Int32",
 * and LongValue widens the value with Convert.ToInt64. Subclasses supply the byte and text forms.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{
    [Serializable()]
    public abstract class MessageParameterBaseT<T> : MessageParameterBase where T : IConvertible
    {
        protected MessageParameterBaseT(MessageParameterDataTypes parameterDataType) : base(
            parameterDataType)
        {

        }

        protected MessageParameterBaseT(MessageParameterBaseT<T> source) : base(source)
        {
            Data = source.Data;
        }

        public override int Size()
        {
            return Marshal.SizeOf(typeof (T));
        }

        public override string DataType()
        {
            return typeof(T).Name;
        }

        public T Data { get; set; }

        public override long LongValue()
        {
            return Convert.ToInt64(Data);
        }

        public override string ToString()
        {
            return "base parameter";
        }
    }
}
