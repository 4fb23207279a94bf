using System;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    /// <summary>
    /// A view model for the value and units up down controls
    /// </summary>
    public class DoubleUpDownViewModel : BaseUpDownViewModel
    {
        #region  Private properties

        /// <summary>
        /// The value.
        /// </summary>
        private double _value;

        /// <summary>
        /// The minimum value.
        /// </summary>
        private double _minValue;

        /// <summary>
        /// The maximum value.
        /// </summary>
        private double _maxValue;

        /// <summary>
        /// The step size.
        /// </summary>
        private double _stepSize;


        /// <summary>
        /// The maximum length.
        /// </summary>
        private int _maxLength;

        /// <summary>
        /// The maximum DP.
        /// </summary>
        private int? _maxDP;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleUpDownViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="value">The value.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        /// <param name="stepSize">The step size.</param>
        /// <param name="units">The units.</param>
        /// <param name="viewTitle">The view title.</param>
        public DoubleUpDownViewModel(IEditableSource owner, double value, double minValue, double maxValue, double stepSize, int dp, string units = "", string viewTitle = "") : base(owner, units, viewTitle)
        {
            // Owner updates are off while ranges and the initial value are set, so construction
            // does not mark the owner as modified.
            _updateOwner = false;
            MinValue = minValue;
            MaxValue = maxValue;
            StepSize = stepSize;
            // Rounds half away from zero to dp places; for example 2.345 with dp 2 gives 2.35,
            // while MidpointRounding.ToEven would give 2.34. Binary representation can still move
            // a borderline value. A negative dp makes Math.Round throw.
            Value = Math.Round(value, dp, MidpointRounding.AwayFromZero);
            _updateOwner = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleUpDownViewModel" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="value">The value.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        /// <param name="stepSize">The step size.</param>
        /// <param name="units">The units.</param>
        /// <param name="viewTitle">The view title.</param>
        public DoubleUpDownViewModel(IEditableSource owner, double value, double minValue = 0, double maxValue = double.MaxValue, double stepSize = 1, string units = "", string viewTitle = "") : base(owner, units, viewTitle)
        {
            _updateOwner = false;
            MinValue = minValue;
            MaxValue = maxValue;
            StepSize = stepSize;
            // Fixed at 7 decimal places, which trims floating-point noise such as
            // 0.30000000000000004 down to 0.3.
            Value = Math.Round(value, 7, MidpointRounding.AwayFromZero);
            _updateOwner = true;
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public double Value
        {
            get => _value;
            set
            {
                // The value is not clamped to MinValue or MaxValue here; any limit or clipping is
                // left to the bound control.
                _value = value;
                RaisePropertyChanged(() => Value);
                // Every assignment marks the owner as modified, even when the value is unchanged,
                // once construction has finished.
                if (_updateOwner && _owner != null)
                {
                    _owner.MarkAsModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the step.
        /// </summary>
        /// <value>
        /// The size of the step.
        /// </value>
        public double StepSize
        {
            get => _stepSize;
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum value.
        /// </value>
        public double MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum value.
        /// </value>
        public double MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        /// <summary>
        /// Gets or sets the length of the maximum.
        /// </summary>
        /// <value>
        /// The length of the maximum.
        /// </value>
        public int MaxLength
        {
            get => _maxLength;

            set
            {
                _maxLength = value;
                RaisePropertyChanged(() => MaxLength);
            }
        }

        /// <summary>
        /// Gets or sets the maximum decimal places.
        /// </summary>
        /// <value>
        /// The maximum decimal places.
        /// </value>
        public int? MaxDP
        {
            get => _maxDP;
            set
            {
                _maxDP = value;
                // Null means no decimal-place limit is set. This value is separate from the dp
                // used for rounding in the constructor.
                RaisePropertyChanged(() => MaxDP);
            }
        }
        #endregion
    }
}
