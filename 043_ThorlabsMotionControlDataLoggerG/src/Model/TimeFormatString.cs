namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;

    /// <summary>
    /// Text Item Formatter that chagnes the double precision timing value into a string, using the format string set (0:0.1 s).
    /// Values are specified in seconds and converted to timespans for generating the string - couuld be slow if there are a large number of string operations 
    /// required to be performed at the same time.
    /// </summary>
    public class TimeFormatString : ITextItemFormatter
    {
        private readonly string _formatString;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFormatString"/> class.
        /// </summary>
        /// <param name="formatString">(Optional) Default timespan format = g.</param>
        public TimeFormatString(string formatString = "g")
        {
            _formatString = formatString;
        }

        /// <summary>
        /// Converts a double precison number representing the number of seconds to a time representation string.
        /// </summary>
        /// <param name="value">Double Percision Number To Convert To String Representation (in seconds).</param>
        /// <param name="axis">Unused - string format string only used for standard representation here (fixed formatting string - no unique for Axis).</param>
        /// <returns>Timespan string formatted using user defined format, with negative times noted with a - sign at the front.</returns>
        public string FormatString(double value, bool axis)
        {
            // The value is in seconds. For example, 1.5 becomes 1500 ms.
            TimeSpan ts = TimeSpan.FromMilliseconds(value * 1000);
            // The sign is written separately and the absolute duration is formatted, because the
            // custom TimeSpan formats do not show a minus sign. For example, -1.5 with "g" gives
            // "-0:00:01.5".
            string negative = ts < TimeSpan.Zero ? "-" : "";
            return negative + ts.Duration().ToString(_formatString);
        }
    }
}
