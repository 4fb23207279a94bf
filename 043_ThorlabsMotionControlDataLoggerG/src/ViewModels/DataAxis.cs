/*
 * Holds one graph axis's bounds and derives the major and minor gridline spacing from its span.
 * SetSpecificValues takes the bounds as given, while SetLogicalRange first snaps them outward onto
 * steps of one tenth of the range's power of ten. Either path repairs an empty or inverted range
 * with VerifyAxis and then recomputes the intervals with CalculateGridLines, but only when the
 * bounds actually change. Both return whether anything changed.
 */
using System;
using System.Linq;
using System.Windows;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class DataAxis
    {
        #region Consturctor

        public DataAxis()
        {
            MaxAxis = 1.0;
            MinAxis = -1;
            MajorInterval = 0.2;
            MinorInterval = 0.05;
        }

        #endregion

        #region Public Properties

        public double MaxAxis { get; private set; }
        
        public double MinAxis { get; private set; }

        public double MajorInterval { get; private set; }
        
        public double MinorInterval { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Uses exact comparison, so identical bounds return false and leave the intervals
        /// untouched. Any difference stores the bounds, repairs them if inverted, and recomputes
        /// the intervals.
        /// </summary>
        public bool SetSpecificValues(double minAxis, double maxAxis)
        {
            if (minAxis.CompareTo(MinAxis) == 0 && maxAxis.CompareTo(MaxAxis) == 0)
            {
                return false;
            }
            MinAxis = minAxis;
            MaxAxis = maxAxis;
            VerifyAxis();
            CalculateGridLines();
            return true;
        }

        public bool SetLogicalRange(double minAxis, double maxAxis, bool reset = false)
        {
            VerifyAxis(ref minAxis, ref maxAxis);
            
            // The cast truncates toward zero. A range of 35 gives log10 1.54, so power is 1 and
            // smallStep is 1. A range of 0.5 gives -0.30, so power is 0 and smallStep is 0.1.
            var power = (int)Math.Log10(maxAxis - minAxis);
            
            var smallStep = Math.Pow(10, power - 1);

            var newMax = 0.0;
            var newMin = 0.0;

            //find the range that ensures that the smallest value is within the range
            if (maxAxis >= 0.0)
            {
                // Counts up from zero to the first step at or above the maximum. For example, a
                // max of 3.7 with step 1 becomes 4. Repeated addition can carry floating-point
                // rounding into newMax.
                while (newMax < maxAxis)
                {
                    newMax += smallStep;
                }
            }
            else
            {
                // Counts down while the next step still stays at or above the maximum, ending on
                // the smallest step not below it. For example, -2.5 with step 1 becomes -2.
                while (newMax - smallStep >= maxAxis)
                {
                    newMax -= smallStep;
                }
            }


            // Mirrors the maximum logic. A non-positive minimum steps down until at or below it,
            // and a positive minimum steps up to the largest step not above it. So the snapped
            // range always contains the requested one.
            if (minAxis <= 0.0)
            {
                while (newMin > minAxis)
                {
                    newMin -= smallStep;
                }
            }
            else
            {
                while (newMin + smallStep <= minAxis)
                {
                    newMin += smallStep;
                }
            }


            if (newMax.CompareTo(MaxAxis) != 0 || newMin.CompareTo(MinAxis) != 0)
            {
                MaxAxis = newMax;
                MinAxis = newMin;
                VerifyAxis();
                CalculateGridLines();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Repairs a range whose minimum is not below its maximum by widening it around the
        /// maximum. The half-width is a tenth of |max|, or 0.5 when max is zero. Max is capped at
        /// 10, and min is floored at -10 unless max is already at or below -10. For example, 5..5
        /// becomes 4.5..5.5, and 0..0 becomes -0.5..0.5.
        /// </summary>
        private void VerifyAxis(ref double minAxis, ref double maxAxis)
        {
            if (minAxis >= maxAxis)
            {
                var axisInterval = maxAxis.CompareTo(0.0) == 0 ? 0.5 : Math.Abs(maxAxis/10);
                maxAxis = Math.Min(maxAxis + axisInterval, 10);
                minAxis = maxAxis > -10 ? Math.Max(maxAxis - 2 * axisInterval, -10) : maxAxis - 2 * axisInterval;
            }
        }

        /// <summary>
        /// Applies the same repair as the ref overload to the stored bounds, after they have been
        /// assigned.
        /// </summary>
        private void VerifyAxis()
        {
            
            if ( MinAxis >= MaxAxis)
            {
                var axisInterval = MaxAxis.CompareTo(0.0) == 0 ? 0.5 : Math.Abs(MaxAxis / 10);
                MaxAxis = Math.Min(MaxAxis + axisInterval, 10);
                MinAxis = MaxAxis > -10 ? Math.Max(MaxAxis - 2*axisInterval, -10) : MaxAxis - 2*axisInterval;
            }
        }

        /// <summary>
        /// Scales the span into the range [1,10) by powers of ten, then picks spacing from its
        /// integer leading digit. For example, a span of 35 gives power 10 and scale 3.5, which
        /// selects case 3: major 5, minor 1.
        /// </summary>
        private void CalculateGridLines()
        {
            var scale = MaxAxis - MinAxis;

            if (scale.CompareTo(0.0) == 0)
            {
                MajorInterval = 0.2;
                MinorInterval = 0.04;
            }

            //normalize to between 1 and 10
            var power = 1.0;
            while (scale >= 10)
            {
                power *= 10;
                scale /= 10;
            }
            while (scale < 1)
            {
                power /= 10;
                scale *= 10;
            }

            // After normalisation, the integer part can only be 1 through 9, and every one of
            // those values sets both intervals.
            switch ((int)scale)
            {
                case 1:
                    MajorInterval = 0.2 * power;
                    MinorInterval = 0.04 * power;
                    break;

                case 2:
                    MajorInterval = 0.4 * power;
                    MinorInterval = 0.1 * power;
                    break;
                case 4:
                case 3:
                    MajorInterval = 0.5 * power;
                    MinorInterval = 0.1 * power;
                    break;

                case 5:
                case 6:
                case 7:
                case 8:
                    MajorInterval = 1.0 * power;
                    MinorInterval = 0.2 * power;
                    break;
                
                case 9:
                    MajorInterval = 2.0 * power;
                    MinorInterval = 0.4 * power;
                    break;

            }
        }

        /// <summary>
        /// Returns the current span, max minus min, not the normalised scale used for the
        /// gridlines.
        /// </summary>
        public double Scale { get { return MaxAxis - MinAxis; } }

        #endregion
    }
}
