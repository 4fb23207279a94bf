using System;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Conversions between real values and the device's integer counts.
    /// </summary>
    public static class NumericExtensions
    {
        /// <summary>
        /// Rounds half away from zero: 16383.5 gives 16384.
        /// </summary>
        public static int ToInt(this decimal value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// value times scale, rounded and held within min..max: 1.8 at scale 10 gives 18.
        /// </summary>
        public static int ToInt(this decimal value, decimal scale, int min, int max)
        {
            decimal scaled = Math.Round(value * scale, MidpointRounding.AwayFromZero);
            return (int)Math.Min(Math.Max(scaled, min), max);
        }

        /// <summary>
        /// The same value without trailing zeros: 1.500 gives 1.5.
        /// </summary>
        public static decimal Normalize(this decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }

        public static int ToIntScale(this decimal value, decimal scale, int min, int max)
        {
            return value.ToInt(scale, min, max);
        }

        /// <summary>
        /// The count held within min..max, divided by scale: 18 at scale 10 gives 1.8.
        /// </summary>
        public static decimal FromIntScale(this int value, decimal scale, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max) / scale;
        }
    }
}
