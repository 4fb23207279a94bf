/*
 * Holds the target angle entered for a polarizer move, along with its allowed range and the texts
 * shown for them. The constructor sets a default range of 0 to 180 degrees in steps of 0.1.
 * Initialize replaces the upper bound with the device's maximum travel and rebuilds the range
 * text. Setting Target raises Target and Display and rebuilds the tooltip from Display and
 * RangeStr.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public class PositionControlViewModel : SetTargetViewModel
    {
        #region Fields

        private decimal _targetValue;

        private decimal _minimumValue;

        private decimal _maximumValue;

        private decimal _stepValue;

        private string _maxValueStr;
        
        private string _minValueStr;

        private string _rangeStr;

        private string _tooltipStr;

        private bool _isOpen;

        protected bool _connected;

        #endregion

        #region Constructor

        public PositionControlViewModel()
        {
            MinValue = (decimal)0;
            MaxValue = (decimal)180;
            StepValue = (decimal)0.1;
            RangeStr = string.Concat("0 to 180", UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString());
        }

        public virtual void Initialize(PolarizerModel device)
        {
            MinValue = (decimal)0;
            MaxValue = device.Polarizer.GetMaxTravel();
            StepValue = (decimal)0.1;
            // Example: a maximum travel of 170 gives "0 to 170" followed by the degree sign,
            // formatted with the current culture.
            RangeStr = string.Concat(string.Format("0 to {0}",MaxValue), UnicodeHelper.GetUnicodeChar(UnicodeHelper.UnicodeChar.degree_sign).ToString());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lets subclasses refresh the Target and Display bindings without assigning Target.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => Display);
        }

        #endregion

        public decimal Target
        {
            get { return _targetValue; }
            // The value is not clamped to MinValue or MaxValue here.
            set
            {
                _targetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => Display);
                // The tooltip uses RangeStr as it stands at this moment. A later Initialize
                // changes RangeStr but not the tooltip until Target is set again.
                TargetToolTip = @"Target: " + Display + Environment.NewLine + @"Range: " + RangeStr;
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

        public decimal MinValue
        {
            get { return _minimumValue; }
            private set
            {
                _minimumValue = value;
                RaisePropertyChanged(() => MinValue);
                // Setting either bound also refreshes its text copy, so MinValueStr and
                // MaxValueStr follow the numbers; a bound of 180 gives "180".
                MinValueStr = value.ToString("G");
            }
        }

        public decimal MaxValue
        {
            get { return _maximumValue; }
            private set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);
                MaxValueStr = value.ToString("G");
            }
        }

        public decimal StepValue
        {
            get { return _stepValue; }
            private set
            {
                _stepValue = value;
                RaisePropertyChanged(() => StepValue);
            }
        }

        /// <summary>
        /// The invariant culture keeps a dot as the decimal separator, so 12.5 reads "12.5" in
        /// every locale.
        /// </summary>
        public string Display { get { return Target.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

        public string TargetToolTip
        {
            get { return _tooltipStr; }
            private set
            {
                _tooltipStr = value;
                RaisePropertyChanged(() => TargetToolTip);
            }
        }

        public string MaxValueStr
        {
            get { return _maxValueStr; }
            set
            {
                _maxValueStr = value;
                RaisePropertyChanged(() => MaxValueStr);
            }
        }

        public string MinValueStr
        {
            get { return _minValueStr; }
            set
            {
                _minValueStr = value;
                RaisePropertyChanged(() => MinValueStr);
            }
        }

        public string RangeStr
        {
            get { return _rangeStr; }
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

    }
}
