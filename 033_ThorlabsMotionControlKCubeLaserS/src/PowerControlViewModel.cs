/*
 * Holds a power target, its allowed range and the formatted text for a power control panel, and
 * raises change notifications for each bound value. SetPowerRange applies a device maximum: it
 * clamps the current target and then refreshes all target and range bindings in one pass through
 * UpdateProperties. The other setters store their value and notify only their own dependents,
 * while MaxValue also rebuilds the maximum and range text.
 */
namespace Thorlabs.MotionControl.KCube.LaserSourceUI.ViewModels
{
    using System;
    using System.Linq.Expressions;
    using DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.KCube.LaserSourceCLI;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.WPF;

    public class PowerControlViewModel : SetTargetViewModel
    {
        /// <summary>
        /// Starts at 0.01 mW; SetPowerRange lowers it if the maximum is smaller.
        /// </summary>
        private decimal _targetValue = 0.01M;
        private decimal _minimumValue;
        private decimal _maximumValue;
        private decimal _stepValue;
        private string _maxPowerStr;
        private string _wavelengthStr;
        private string _rangeString;
        private decimal _currentSetPoint;
        protected bool _connected;
        private bool _isOpen;

        public PowerControlViewModel()
        {
        }


        /// <summary>
        /// Notifies all target and range bindings at once, including IsTargetInvalid, TargetEnabled
        /// and CanApplyTarget, which are inherited from SetTargetViewModel.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            RaisePropertyChanged(() => Target);
            RaisePropertyChanged(() => MinValue);
            RaisePropertyChanged(() => MaxValue);
            RaisePropertyChanged(() => StepValue);
            RaisePropertyChanged(() => TargetToolTip);
            RaisePropertyChanged(() => Display);
            RaisePropertyChanged(() => IsTargetInvalid);
            RaisePropertyChanged(() => TargetEnabled);
            RaisePropertyChanged(() => CanApplyTarget);
        }

        public void SetPowerRange(decimal maxPower)
        {
            // Writes the field directly, so MaxPowerStr and RangeStr are not rebuilt as they are
            // by the MaxValue setter.
            _maximumValue = maxPower;
            // A target of 2.00 with a maximum of 1.5 becomes 1.5, while a target below the maximum
            // is kept.
            _targetValue = Math.Min(_targetValue, maxPower);
            UpdateProperties();
        }

        public decimal Target
        {
            get => _targetValue;
            set
            {
                // Stores the value as given; Display and TargetToolTip are raised because both
                // format Target.
                _targetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => TargetToolTip);
                RaisePropertyChanged(() => Display);
            }
        }

        public bool Connected
        {
            get => _connected;
            set
            {
                _connected = value;
                RaisePropertyChanged(() => Connected);
            }
        }

        public decimal MinValue
        {
            get => _minimumValue;
            set
            {
                _minimumValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public decimal MaxValue
        {
            get => _maximumValue;
            set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);
                // For a value of 5 the texts become "5.0 mW" and "Range: 0 to 5.0 mW"; the range
                // text starts at 0 regardless of MinValue.
                MaxPowerStr = value.ToString("0.0 mW");
                RangeStr = $"Range: 0 to {MaxValue:0.0} mW";
            }
        }

        public decimal StepValue
        {
            get => _stepValue;
            set
            {
                _stepValue = value;
                RaisePropertyChanged(() => StepValue);
            }
        }

        /// <summary>
        /// Display and TargetToolTip are computed on read, e.g. 0.01 gives "0.01 mW", so they
        /// depend on the Target setter to announce changes.
        /// </summary>
        public string Display => Target.ToString("0.00 mW");

        public string TargetToolTip => Target.ToString("0.00 mW");

        public string RangeStr
        {
            get => _rangeString;
            set {
                _rangeString = value;
                RaisePropertyChanged(() => RangeStr);
            }
        }

        public decimal CurrentSetPoint
        {
            get => _currentSetPoint;
            set
            {
                _currentSetPoint = value;
                RaisePropertyChanged(() => CurrentSetPoint);
                // CurrentSetPointStr is derived from the same field, so it is raised together with
                // CurrentSetPoint.
                RaisePropertyChanged(() => CurrentSetPointStr);
            }
        }

        public string CurrentSetPointStr => _currentSetPoint.ToString("0.00 mW");

        public string MaxPowerStr
        {
            get => _maxPowerStr;
            set
            {
                _maxPowerStr = value;
                RaisePropertyChanged(() => MaxPowerStr);
            }
        }

        public string WavelengthStr
        {
            get => _wavelengthStr;
            set
            {
                _wavelengthStr = value;
                RaisePropertyChanged(() => WavelengthStr);
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
    }
}
