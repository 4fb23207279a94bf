/*
 * Holds an integer value with its minimum, maximum and step size for an up-down editor, and tells
 * the owning editable source it was modified whenever Value changes after construction.
 */
namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class IntegerUpDownViewModel : BaseUpDownViewModel
    {
        private int _value;
        private int _minValue;
        private int _maxValue;
        private int _stepSize;

        public IntegerUpDownViewModel(IEditableSource owner, int value, int minValue = 0, int maxValue = int.MaxValue, int stepSize = 1, string units = "", string viewTitle = "")
            : base(owner, units, viewTitle)
        {
            // Owner notification is switched off while the initial values are assigned, so
            // building the view model does not mark the owner as modified; it is switched back on
            // at the end.
            _updateOwner = false;

            MinValue = minValue;
            MaxValue = maxValue;
            StepSize = stepSize;
            Value = value;

            _updateOwner = true;
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);

                // Each assignment, even of an unchanged number, marks the owner modified; the
                // value is stored as given, without comparing it with MinValue or MaxValue.
                if (_updateOwner && _owner != null)
                {
                    _owner.MarkAsModified();
                }
            }
        }

        public int StepSize
        {
            get { return _stepSize; }
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
            }
        }

        public int MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        private int _maxLength;
        public int MaxLength
        {
            get { return _maxLength; }
            set
            {
                _maxLength = value;
                RaisePropertyChanged(() => MaxLength);
            }
        }
    }
}
