using System;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// A fixed size array indexed by the values of an enum.
    /// </summary>
    public class ArrayByEnum<T, TEnum> where TEnum : struct, IConvertible
    {
        private readonly T[] _array;

        public ArrayByEnum(int size)
        {
            _array = new T[size];
        }

        public T this[TEnum index]
        {
            get { return _array[index.ToInt32(null)]; }
            set { _array[index.ToInt32(null)] = value; }
        }
    }
}
