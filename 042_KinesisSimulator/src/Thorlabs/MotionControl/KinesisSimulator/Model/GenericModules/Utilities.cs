using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// Message payload helpers: values to and from their marshalled bytes, and byte array joins.
    /// </summary>
    public static class Utilities
    {
        public static byte[] SerializeMessage<T>(this T data) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf(typeof(T))];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(data, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        /// <summary>
        /// Reads a T from data at offset; bytes missing past the end of data read as zero.
        /// </summary>
        public static T DeserializeMsg<T>(this byte[] data, int offset = 0) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf(typeof(T))];
            Array.Copy(data, offset, bytes, 0, Math.Max(0, Math.Min(bytes.Length, data.Length - offset)));
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// first followed by second.
        /// </summary>
        public static byte[] JoinWith(this byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        /// <summary>
        /// data placed after prefix, e.g. a stored value after its channel bytes.
        /// </summary>
        public static byte[] JoinTo(this byte[] data, byte[] prefix)
        {
            return prefix.JoinWith(data);
        }

        /// <summary>
        /// length bytes from start; a length of -1 takes the rest of the array.
        /// </summary>
        public static byte[] Subset(this byte[] data, int start, int length)
        {
            if (length < 0)
            {
                length = data.Length - start;
            }
            var result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// The text as ASCII in a fixed-size field, cut or zero-padded to length.
        /// </summary>
        public static byte[] ToBytes(this string text, int length)
        {
            var result = new byte[length];
            var bytes = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(bytes, result, Math.Min(length, bytes.Length));
            return result;
        }
    }
}
