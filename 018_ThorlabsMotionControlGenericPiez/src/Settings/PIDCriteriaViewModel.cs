/*
 * Holds the raw values of one PID criteria entry. It converts the target error window between a
 * raw ushort and a percentage of 32767, rounded to one decimal place. The percentage setter writes
 * the raw value only when the percentage actually changes, so writing back an unchanged percentage
 * never shifts the raw value.
 */
namespace Thorlabs.MotionControl.GenericPiezoUI.ViewModels.Settings
{
    using System;

    public class PIDCriteriaViewModel
    {
        #region Fields

        private byte _criteriaId;
        private ushort _pIDConstIndex;
        private ushort _priority;
        private ushort _targetErrorWindow;
        /// <summary>
        /// 65535 &gt;&gt; 1 = 32767, the raw value that corresponds to 100 percent.
        /// </summary>
        private readonly ushort _fullRangeTargetErrorWindow = ushort.MaxValue >> 1;

        #endregion // Fields

        #region Constructor

        public PIDCriteriaViewModel(byte criteriaId, ushort pidConstIndex, ushort priority, ushort targetErrorWindow)
        {
            _criteriaId = criteriaId;
            _pIDConstIndex = pidConstIndex;
            _priority = priority;
            _targetErrorWindow = targetErrorWindow;
        }

        #endregion // Constructor

        #region Properties

        public byte CriteriaId
        {
            get
            {
                return _criteriaId;
            }
            set
            {
                _criteriaId = value;
            }
        }

        public ushort PIDConstIndex
        {
            get
            {
                return _pIDConstIndex;
            }
            set
            {
                _pIDConstIndex = value;
            }
        }

        public ushort Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }

        public ushort TargetErrorWindow
        {
            get
            {
                return _targetErrorWindow;
            }
            set
            {
                _targetErrorWindow = value;
            }
        }

        #endregion // Properties

        public decimal TargetErrorWindowPercentage
        {
            get { return CalculatePercentageTargetErrorWindowValue(TargetErrorWindow); }
            set
            {
                if (value != CalculatePercentageTargetErrorWindowValue(TargetErrorWindow))
                {
                    TargetErrorWindow = CalculateAbsoluteTargetErrorWindowValue(value);
                }
            }
        }

        private decimal CalculatePercentageTargetErrorWindowValue(ushort absoluteValue)
        {
            // The ushort is promoted to int, so absoluteValue * 100 (at most 6,553,500) cannot
            // overflow. Raw 16384 gives 1,638,400 / 32767 = 50.0015, shown as 50.0, and raw values
            // above 32767 give more than 100.
            return Math.Round((absoluteValue * 100) / (decimal)_fullRangeTargetErrorWindow, 1);
        }

        private ushort CalculateAbsoluteTargetErrorWindowValue(decimal percentValue)
        {
            // Clamping to 0–100 keeps the result within 0..32767, so the ushort cast cannot
            // overflow.
            if (percentValue < 0)
            {
                percentValue = 0;
            }

            if (percentValue > 100)
            {
                percentValue = 100;
            }

            // Math.Round on a decimal rounds halves to even: 50 percent gives 16383.5, which is
            // stored as 16384.
            return (ushort)Math.Round(percentValue / 100 * _fullRangeTargetErrorWindow);
        }
    }
}
