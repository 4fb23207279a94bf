/*
 * Holds one numeric target value whose units, limits and step come from TECLimits for a chosen
 * sensor type. SetValueRange applies a sensor type: it sets the units first, then the limits,
 * whose setters build formatted min and max strings from those units, then clamps the target and
 * rebuilds the range, sensor and tooltip text. Setting Target refreshes Display and the tooltip
 * but does not clamp. Clamping happens only in SetValueRange. The remaining properties are plain
 * values that raise change notifications for binding.
 */
using System;
using System.Linq.Expressions;
using System.Xaml;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.TCube.TECCLI;
using System.Windows;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.TCube.TECUI.ViewModels
{
    public class ValueControlViewModel : SetTargetViewModel
    {
        private decimal _minimumValue;

        private decimal _maximumValue;

        private decimal _stepValue;

        private string _maxValueStr;

        private string _minValueStr;

        private string _units;

        private string _rangeStr;

        private string _sensorStr;

        private string _tooltipStr;

        private bool _isOpen;
         
        /// <summary>
        /// Virtual so derived types can add notifications, and it also notifies members not
        /// declared in this class.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => IsTargetInvalid);
            RaisePropertyChanged(() => TargetEnabled);
            RaisePropertyChanged(() => CanApplyTarget);
        }

        public void SetValueRange(TECLimits.SensorTypes sensorType)
        {
            // Units must be set before MinValue and MaxValue, because their setters append _units;
            // reversing the order would format the limits with the previous units.
            _units = TECLimits.Units(sensorType);
            MinValue = TECLimits.MinValue(sensorType);
            MaxValue = TECLimits.MaxValue(sensorType);
            StepValue = TECLimits.ValueIncrement(sensorType);

            // Clamps into range. For example, with limits 10 and 30, a target of 0.01 becomes 10
            // and 45 becomes 30, while 20 is kept.
            Target = Math.Max(_minimumValue, Math.Min(_targetValue, _maximumValue));

            // Uses default decimal formatting, unlike MinValueStr and MaxValueStr, which use two
            // decimals.
            RangeStr = string.Format("{0} to {1} {2}", _minimumValue, _maximumValue, _units);
            SensorStr = EnumAttribute.GetStringValue(sensorType);

            // Rebuilt here because the Target assignment above built the tooltip before RangeStr
            // was updated.
            TargetToolTip = "Target: " + Display + Environment.NewLine + "Range: " + RangeStr;

            UpdateProperties();
        }

        /// <summary>
        /// Starting value, used until SetValueRange clamps it into a sensor range.
        /// </summary>
        private decimal _targetValue = 0.01M;

        /// <summary>
        /// There is no range check here, so any decimal is accepted. Only SetValueRange enforces
        /// the limits.
        /// </summary>
        public decimal Target { get { return _targetValue; } set
            {
                _targetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => Display);
                TargetToolTip = "Target: " + Display + Environment.NewLine + "Range: " + RangeStr;
            } }
        protected bool _connected;

        public bool Connected
        {
            get { return _connected; }
            set { _connected = value;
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

                // The format adds a space before the units. For example, 5 becomes "5.00 "
                // followed by the units.
                MinValueStr = value.ToString("0.00 ") + _units;
            }
        }

        public decimal MaxValue
        {
            get { return _maximumValue; }
            private set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);

                MaxValueStr = value.ToString("0.00 ") + _units;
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

        public string Display
        {
            // Derived on each read. For example, 25.5 gives "25.50 " followed by the units, and
            // before any SetValueRange call _units is null, so only "0.01 " appears.
            get { return (Target.ToString("0.00 ") + _units); }
        }
        
        public string TargetToolTip
        {
            get { return _tooltipStr; }
            private set { _tooltipStr = value; RaisePropertyChanged(() => TargetToolTip); }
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

        public string SensorStr
        {
            get { return _sensorStr; }
            set
            {
                _sensorStr = value;
                RaisePropertyChanged(() => SensorStr);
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
