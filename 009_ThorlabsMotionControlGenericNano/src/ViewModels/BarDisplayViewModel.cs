/*
 * Drives a bar display whose geometry is normalised: the x axis uses the same units as the value
 * and the limits, and every drawn rectangle has height 1. Callers set a value or a pair of limits.
 * Each call recomputes three rectangles and three visibility flags in one pass, so the bound view
 * shows one of three states: a plain bar, a bar with an over-limit segment, or only an under-limit
 * segment. Every property setter raises change notification, so the view follows each
 * recomputation.
 */
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    public class BarDisplayViewModel : ObservableObject
    {
        private Rect _barRect;
        private Rect _lowerLimitRect;
        private Rect _upperLimitRect;
        private bool _showUpperLimitRect;
        private bool _showLowerLimitRect;
        private bool _showBar;

        /// <summary>
        /// The defaults give a 0.1–0.9 band with the bar at 0.5. UpdateDisplay runs here so the
        /// rectangles and flags are set before any binding reads them.
        /// </summary>
        public BarDisplayViewModel()
        {
            LowerLimit = .1;
            UpperLimit = .9;
            BarValue = .5;
            UpdateDisplay();
        }

        public double LowerLimit { get; private set; }
        public double UpperLimit { get; private set; }
        public double BarValue { get; private set; }

        /// <summary>
        /// The limits are stored as given, with no ordering or range check. Because UpdateDisplay
        /// tests the lower limit first, with lower 0.8 and upper 0.2 a value of 0.5 is drawn as
        /// below the lower limit.
        /// </summary>
        public void SetLimits(double lowerLimit, double uperLimit)
        {
            LowerLimit = lowerLimit;
            UpperLimit = uperLimit;
            UpdateDisplay();
        }

        public void SetBarValue(double barValue)
        {
            BarValue = barValue;
            UpdateDisplay();
        }

        /// <summary>
        /// Picks exactly one of three cases. With limits 0.1 and 0.9, a value of 0.05 hides the bar
        /// and shows a lower-limit rectangle from 0 to 0.05. A value of 0.95 draws the bar from 0
        /// to 0.9 and the upper-limit rectangle from 0.9 to 0.95. A value of 0.5 draws only the
        /// bar, from 0 to 0.5.
        /// </summary>
        private void UpdateDisplay()
        {
            // Both comparisons are strict, so a value exactly on either limit is drawn as a plain
            // bar.
            if (BarValue < LowerLimit)
            {
                ShowBar = false;
                ShowLowerLimitRect = true;
                ShowUpperLimitRect = false;
                // Rectangles the current case does not use are reset to an empty Rect, so no
                // geometry from the previous case remains.
                BarRect = new Rect();
                LowerLimitRect = new Rect(new Point(), new Point(BarValue, 1));
                UpperLimitRect = new Rect();
            }
            else if (BarValue > UpperLimit)
            {
                ShowBar = true;
                ShowLowerLimitRect = false;
                ShowUpperLimitRect = true;
                // The bar stops at the upper limit and the excess is drawn separately, so the two
                // rectangles meet at UpperLimit without overlapping.
                BarRect = new Rect(new Point(), new Point(UpperLimit, 1));
                LowerLimitRect = new Rect();
                UpperLimitRect = new Rect(new Point(UpperLimit, 0), new Point(BarValue, 1));
            }
            else
            {
                ShowBar = true;
                ShowLowerLimitRect = false;
                ShowUpperLimitRect = false;
                BarRect = new Rect(new Point(), new Point(BarValue, 1));
                LowerLimitRect = new Rect();
                UpperLimitRect = new Rect();
            }
        }

        public Rect BarRect
        {
            get { return _barRect; }
            set
            {
                _barRect = value;
                RaisePropertyChanged(() => BarRect);
            }
        }

        public Rect LowerLimitRect
        {
            get { return _lowerLimitRect; }
            set
            {
                _lowerLimitRect = value;
                RaisePropertyChanged(() => LowerLimitRect);
            }
        }

        public Rect UpperLimitRect
        {
            get { return _upperLimitRect; }
            set
            {
                _upperLimitRect = value;
                RaisePropertyChanged(() => UpperLimitRect);
            }
        }

        public bool ShowUpperLimitRect
        {
            get { return _showUpperLimitRect; }
            set
            {
                _showUpperLimitRect = value;
                RaisePropertyChanged(() => ShowUpperLimitRect);
            }
        }
        public bool ShowLowerLimitRect
        {
            get { return _showLowerLimitRect; }
            set
            {
                _showLowerLimitRect = value;
                RaisePropertyChanged(() => ShowLowerLimitRect);
            }
        }
        public bool ShowBar
        {
            get { return _showBar; }
            set
            {
                _showBar = value;
                RaisePropertyChanged(() => ShowBar);
            }
        }
    }
}
