/*
 * Holds an integer target position for a position-control view and keeps bound views up to date
 * through property-change notifications. The constructor sets the allowed bounds and step first,
 * because the Target setter clamps every assignment to those bounds. The Target setter then
 * refreshes Display and rebuilds the tooltip from the clamped value and RangeStr. Subclasses can
 * call UpdateProperties to re-raise notifications for the target and its enable and validity flags
 * together.
 */
using System;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using System.Globalization;

namespace Thorlabs.MotionControl.TCube.InertialMotorUI.ViewModels
{
    public class PositionControlViewModel : SetTargetViewModel
    {
        #region Fields

        private int _targetValue;
        private int _minimumValue;
        private int _maximumValue;
        private int _stepValue;
        private string _maxValueStr;
        private string _minValueStr;
        private string _rangeStr;
        private string _tooltipStr;
        private bool _isOpen;
        #endregion //Fields

        public PositionControlViewModel()
        {
            // The bounds must be in place before any Target assignment, since the clamp reads the
            // backing fields. For example, Target = 1500000000 is stored as 1000000000.
            MinValue = -1000000000;
            MaxValue = 1000000000;
            StepValue = 1000;

            // This text is fixed and is not derived from MinValue or MaxValue, so changing the
            // bounds leaves it unchanged.
            RangeStr = "+/- 1000 MSteps";
        }

        protected bool _connected = false;
        protected virtual void UpdateProperties()
        {
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => IsTargetInvalid);
            RaisePropertyChanged(() => TargetEnabled);
            RaisePropertyChanged(() => CanApplyTarget);
        }

        #region Interface Properties
        public int Target
        {
            get { return _targetValue; }
            set
            {
                // This clamps the value into the bounds. For example, for -2000000000, Math.Min
                // gives -2000000000 and Math.Max(-1000000000, that) gives -1000000000. If the
                // minimum ever exceeded the maximum, the minimum would win.
                _targetValue = Math.Max(_minimumValue, Math.Min(value, _maximumValue));
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => Display);

                // The tooltip is built after the assignment, so it shows the clamped value. It
                // stays null until Target is first set.
                TargetToolTip = "Target: " + Display + Environment.NewLine +
                                "Range: " + RangeStr;
            }
        }

        public bool Connected
        {
            get { return _connected; }
            set
            {
                _connected = value;
                RaisePropertyChanged(() => Connected);
            }
        }

        public int MinValue
        {
            get { return _minimumValue; }
            private set
            {
                _minimumValue = value;
                RaisePropertyChanged(() => MinValue);
                // The "G" format with no culture uses the current culture, while Display formats
                // with the invariant culture.
                MinValueStr = value.ToString("G");
            }
        }
        public int MaxValue
        {
            get { return _maximumValue; }
            private set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);
                MaxValueStr = value.ToString("G");
            }
        }
        public int StepValue
        {
            get { return _stepValue; }
            private set
            {
                _stepValue = value;
                RaisePropertyChanged(() => StepValue);
            }
        }
        public string Display
        {
            // Display is derived from Target and has no setter, so the Target setter and
            // UpdateProperties raise its notification themselves.
            get { return Target.ToString(CultureInfo.InvariantCulture); }
        }
        public string TargetToolTip
        {
            get
            {
                return _tooltipStr;
            }
            private set
            {
                _tooltipStr = value;
                RaisePropertyChanged(() => TargetToolTip);
            }
        }

        public string MaxValueStr
        {
            get
            {
                return _maxValueStr;
            }
            set
            {
                _maxValueStr = value;
                RaisePropertyChanged(() => MaxValueStr);
            }
        }

        public string MinValueStr
        {
            get
            {
                return _minValueStr;
            }
            set
            {
                _minValueStr = value;
                RaisePropertyChanged(() => MinValueStr);
            }
        }

        public string RangeStr
        {
            get
            {
                return _rangeStr;
            }
            set
            {
                _rangeStr = value;
                RaisePropertyChanged(() => RangeStr);
            }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        #endregion //Interface Properties
    }
}
