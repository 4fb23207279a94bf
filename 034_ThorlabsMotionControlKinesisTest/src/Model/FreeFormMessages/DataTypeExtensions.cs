/*
 * Turns the numeric types used in messages into byte lists with BitConverter, so bytes come in the
 * machine's byte order (least significant first on little-endian hosts), and renders those lists
 * as hex strings. Each ToByteStr overload goes through the matching Bytes overload, so the text
 * always lists bytes in the same order that Bytes produces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model.FreeFormMessages
{

    public static class DataTypeExtensions
    {
        public static List<byte> Bytes(this byte b)
        {
            return new List<byte> { b };
        }

        public static List<byte> Bytes(this short i)
        {
            return BitConverter.GetBytes(i).ToList();
        }

        public static List<byte> Bytes(this ushort i)
        {
            return BitConverter.GetBytes(i).ToList();
        }

        public static List<byte> Bytes(this int i)
        {
            return BitConverter.GetBytes(i).ToList();
        }

        public static List<byte> Bytes(this uint i)
        {
            return BitConverter.GetBytes(i).ToList();
        }

        public static List<byte> Bytes(this float f)
        {
            return BitConverter.GetBytes(f).ToList();
        }

        public static string ToByteStr(this List<byte> bytes)
        {
            // Each byte becomes two upper-case hex digits with no separator. For example, ushort
            // 0x0102 on a little-endian host gives bytes 02 01 and the string "0201". An empty
            // list gives an empty string.
            return bytes.Aggregate("", (current, item) => current + string.Format("{0:X2}", item));
        }

        public static string ToByteStr(this byte b)
        {
            return Bytes(b).ToByteStr();
        }

        public static string ToByteStr(this short i)
        {
            return Bytes(i).ToByteStr();
        }

        public static string ToByteStr(this ushort i)
        {
            return Bytes(i).ToByteStr();
        }

        public static string ToByteStr(this int i)
        {
            return Bytes(i).ToByteStr();
        }

        public static string ToByteStr(this uint i)
        {
            return Bytes(i).ToByteStr();
        }

        public static string ToByteStr(this float f)
        {
            return Bytes(f).ToByteStr();
        }
    }
}
