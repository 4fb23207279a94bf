namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;

    /// <summary>
    /// Reformat a number using a fixed string as a template.
    /// </summary>
    public class NumberFormatString : ITextItemFormatter
    {
        private readonly string _formatString1;
        private readonly string _formatString2;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberFormatString"/> class.
        /// </summary>
        /// <param name="formatString1">Format string to use on the axes.</param>
        /// <param name="formatString2">(optional) Format string to use elsewhere - defaults to the first.</param>
        public NumberFormatString(string formatString1 = "F0", string formatString2 = null)
        {
            _formatString1 = formatString1;
            // A null or empty second format falls back to the first, so both kinds of text then
            // look the same.
            _formatString2 = string.IsNullOrEmpty(formatString2) ? _formatString1 : formatString2;
        }

        /// <summary>
        /// Format the number according to the template string and gievn axis template.
        /// </summary>
        /// <param name="value">Double Percision Number To Convert To String Representation</param>
        /// <param name="axis">Whether it appears on an axis, which uses the first format string.</param>
        /// <returns>String representation of the number.</returns>
        public string FormatString(double value, bool axis)
        {
            // ToString uses the current culture, so decimal separators follow the machine
            // settings.
            return axis ? value.ToString(_formatString1) : value.ToString(_formatString2);
        }
    }
}
