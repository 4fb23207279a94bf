/*
 * Holds the bindable target-power setpoint and its range for a power control popup, built on
 * SetTargetViewModel. SetPowerRange caps the current target at the new maximum and then re-raises
 * every bound property through UpdateProperties, including validity and apply flags read from the
 * base. Some formatted strings are computed on read (Display, TargetToolTip, CurrentSetPointStr).
 * Others are stored when MaxValue is set (MaxPowerStr, RangeStr).
 */
namespace Thorlabs.MotionControl.TCube.LaserSourceUI.ViewModels
{
    using System;
    using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
    using Thorlabs.MotionControl.Tools.WPF;

    /// <summary>
    /// View model providing the UI binding chanells
    /// </summary>
    public class PowerControlViewModel : SetTargetViewModel
    {
        private decimal _minimumValue;
        private decimal _maximumValue;
        private decimal _stepValue;
        private string _maxPowerStr;
        private string _wavelengthStr;
        private string _rangeString;
        private decimal _currentSetPoint;
        /// <summary>
        /// Starts at 0.01, so a new instance shows "0.01 mW" before any target is entered.
        /// </summary>
        private decimal _targetValue = 0.01M;
        protected bool _connected;
        private bool _isOpen;
   
        /// <summary>
        /// Virtual so derived view models can raise more properties when the range changes.
        /// IsTargetInvalid, TargetEnabled and CanApplyTarget are not declared here and come from
        /// the base class.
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



        #region Public Methods

        /// <summary>
        /// Writes the field directly instead of going through MaxValue, so MaxPowerStr and RangeStr
        /// are not regenerated. The target is only ever lowered: with a target of 5,
        /// SetPowerRange(3) gives 3, and a later SetPowerRange(10) leaves it at 3.
        /// </summary>
        public void SetPowerRange(decimal maxPower)
        {
            _maximumValue = maxPower;
            _targetValue =  Math.Min(this._targetValue, maxPower);

            this.UpdateProperties();
        }


        #endregion //Public Methods

        #region Public Properties

        public decimal Target
        {
            get
            {
                return _targetValue;
            }
            // No clamping happens here, since only SetPowerRange bounds the target. The validity
            // and apply flags are re-raised only by UpdateProperties.
            set
            {
                _targetValue = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => TargetToolTip);
                RaisePropertyChanged(() => Display);

            }
        }


        public bool Connected
        {
            get { return _connected; }
            set { _connected = value;

                RaisePropertyChanged(() => Connected);

            }
        }


        public decimal MinValue
        {
            get
            {
                return _minimumValue;
            }
            set
            {
                _minimumValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public decimal MaxValue
        {
            get
            {
                return _maximumValue;
            }
            set
            {
                _maximumValue = value;
                RaisePropertyChanged(() => MaxValue);
                // Both strings round to one decimal, so 12.34 gives "12.3 mW" and "Range: 0 to
                // 12.3 mW".
                this.MaxPowerStr = value.ToString("0.0 mW");
                this.RangeStr = string.Format("Range: 0 to {0:0.0} mW", this.MaxValue);
            }
        }


        public decimal StepValue
        {
            get
            {
                return _stepValue;
            }
            set
            {
                _stepValue = value;
                RaisePropertyChanged(() => StepValue);
            }
        }


        public string Display
        {
            get
            {
                return Target.ToString("0.00 mW");
            }
        }

        public string TargetToolTip
        {
            get
            {
                return Target.ToString("0.00 mW");
            }
        }

        public string RangeStr
        {
            get
            {
                return _rangeString;
            }
            set
            {
                _rangeString = value;
                RaisePropertyChanged(() => RangeStr);
            }
        }


        /// <summary>
        /// Also raises CurrentSetPointStr, because that text is computed from this value on each
        /// read.
        /// </summary>
        public decimal CurrentSetPoint
        {
            get { return _currentSetPoint; }
            set
            {
                _currentSetPoint = value;
                RaisePropertyChanged(() => CurrentSetPoint);
                RaisePropertyChanged(() => CurrentSetPointStr);
            }

        }

        public string CurrentSetPointStr
        {
            get
            {
                return (_currentSetPoint.ToString("0.00 mW"));
            }
        }

        public string MaxPowerStr
        {
            get
            {
                return _maxPowerStr;
            }
            set
            {
                _maxPowerStr = value;
                RaisePropertyChanged(() => MaxPowerStr);
            }
        }

        public string WavelengthStr
        {
            get
            {
                return _wavelengthStr;
            }
            set
            {
                _wavelengthStr = value;
                RaisePropertyChanged(() => WavelengthStr);
            }
        }

        public bool IsOpen 
        {
            get
            {
                return this._isOpen;
            }
                
            set
            {
                this._isOpen = value;
                base.RaisePropertyChanged(() => IsOpen);
            }
        }


        #endregion //public Properties
    }
}
