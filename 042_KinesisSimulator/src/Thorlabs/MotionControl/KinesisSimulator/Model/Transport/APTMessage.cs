using Thorlabs.MotionControl.DeviceManagerCLI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    /// <summary>
    /// Class to represent an APT message (command or response).
    /// </summary>
    internal class APTMessage
    {
        /// <summary>
        /// Returns a string representation of a byte array.
        /// </summary>
        /// <param name="bytes">The bytes to convert.</param>
        /// <returns>"DATA(xx,xx,xx..)"</returns>
        public static string BytesToString(byte[] bytes)
        {
            // Five characters per byte covers two hex digits and a comma.
            var s = new StringBuilder(bytes.Length * 5);
            s.Append("DATA(");

            foreach (var b in bytes)
            {
                s.AppendFormat("{0:X2},", b);
            }

            var ss = s.ToString();

            // Drops the trailing comma; for an empty array the result is "DATA()".
            if (ss.EndsWith(","))
                ss = ss.Remove(ss.Length - 1, 1);

            ss += ")";
            return ss;
        }
    }
}
