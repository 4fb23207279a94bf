namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Picks a rounded step size for a range so that the range divides into at least roughly the
    /// requested number of steps.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Example: range 0 to 250 with 100 steps gives 2.5, and the result is 2 with mid steps
        /// allowed or 1 without. A negative span is made positive, so the result is never negative;
        /// a minSteps of zero throws DivideByZeroException from the decimal division.
        /// </summary>
        public static decimal GetBestStep(decimal minimum, decimal maximum, int minSteps, [MarshalAs(UnmanagedType.I1)] bool allowMidSteps)
        {
            decimal num = (maximum - minimum) / (decimal) minSteps;
            decimal d = num;
            if (num == (decimal) 0)
            {
                // An empty range, where minimum equals maximum, returns a step of 1.
                return (decimal) 1;
            }
            if (num < (decimal) 0)
            {
                d = -num;
            }
            int exponent = 0;
            // Scaling up into [1, 10) counts positive exponents; for example, 0.01 becomes 1 with
            // exponent 2.
            if (d < (decimal) 1)
            {
                do
                {
                    exponent++;
                    d = d * 10M;
                }
                while (d < (decimal) 1);
            }
            // Scaling down counts negative exponents; for example, 50 becomes 5 with exponent -1.
            while (d >= (decimal) 10)
            {
                exponent--;
                d = d / 10M;
            }
            // The mantissa is rounded down to 5, 2 or 1, or always to 1 when mid steps are not
            // allowed.
            if (allowMidSteps)
            {
                if (d >= (decimal) 5)
                {
                    d = (decimal) 5;
                }
                else if (d >= (decimal) 2)
                {
                    d = (decimal) 2;
                }
                else
                {
                    d = (decimal) 1;
                }
            }
            else
            {
                d = (decimal) 1;
            }
            // Example: exponent -1 with mantissa 5 gives a step of 50.
            if (exponent < 0)
            {
                // Setting exponent to zero here means the divide-down branch below is skipped.
                uint shifts = (uint) -exponent;
                exponent += (int) shifts;
                do
                {
                    d = d * 10M;
                    shifts--;
                }
                while (shifts > 0);
            }
            // Example: exponent 2 with mantissa 1 gives a step of 0.01.
            if (exponent > 0)
            {
                do
                {
                    exponent--;
                    d = d / 10M;
                }
                while (exponent > 0);
            }
            return d;
        }

        public static decimal GetBestStep(decimal minimum, decimal maximum, int minSteps)
        {
            // Uses whole-decade steps only.
            return GetBestStep(minimum, maximum, minSteps, false);
        }

        public static decimal GetBestStep(decimal minimum, decimal maximum)
        {
            // Uses 100 steps and whole-decade steps.
            return GetBestStep(minimum, maximum, 100, false);
        }
    }
}
