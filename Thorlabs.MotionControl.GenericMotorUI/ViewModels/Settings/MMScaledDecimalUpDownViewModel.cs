using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;

namespace Thorlabs.MotionControl.GenericMotorUI.ViewModels.Settings
{
    /// <summary>
    /// An up/down box over a value kept in mm: the box shows it times the display factor.
    /// </summary>
    public class MMScaledDecimalUpDownViewModel : DecimalUpDownViewModel
    {
        private readonly decimal _minValueMM;
        private readonly decimal _maxValueMM;
        private decimal _factor = 1;

        public MMScaledDecimalUpDownViewModel(IEditableSource owner, decimal valueMM, decimal minValueMM, decimal maxValueMM, string units, string viewTitle = "")
            : base(owner, valueMM, minValueMM, maxValueMM, 1.0m, units, viewTitle)
        {
            _minValueMM = minValueMM;
            _maxValueMM = maxValueMM;
        }

        public decimal ValueMM => _factor == 0 ? Value : Value / _factor;

        /// <summary>
        /// Rescales limits and value without marking the owner modified.
        /// </summary>
        public void SetFactor(decimal factor)
        {
            if (factor == 0 || factor == _factor)
            {
                return;
            }
            var valueMM = ValueMM;
            _factor = factor;
            _updateOwner = false;
            MinValue = _minValueMM * factor;
            MaxValue = _maxValueMM * factor;
            Value = valueMM * factor;
            _updateOwner = true;
        }

        public void SetUnits(string units)
        {
            Units = units;
        }
    }
}
