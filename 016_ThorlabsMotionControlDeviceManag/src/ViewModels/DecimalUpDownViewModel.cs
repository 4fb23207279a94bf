namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    using System;

    /// <summary>
    /// Decimal numeric up/down view model using windows native controls.
    /// </summary>
    public class DecimalUpDownViewModel : BaseUpDownViewModel
    {
        #region Members

        private decimal _value;
        private decimal _minValue;
        private decimal _maxValue;
        private decimal _stepSize;

        // added for Xceed numeric up/downs
        private Int32 _maxLength;
        private Int32? _maxDP;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DecimalUpDownViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="minValue">The minimum value the control will allow.</param> 
        /// <param name="maxValue">The maximum value the control will allow.</param>
		/// <param name="value">The initial value.</param>
        /// <param name="stepSize">The value spin size.</param> 
        /// <param name="units">The units.</param> 
        /// <param name="viewTitle">The view title.</param> 
        public DecimalUpDownViewModel(IEditableSource owner, decimal value, decimal minValue = 0.0m, decimal maxValue = decimal.MaxValue, decimal stepSize = 1.0m, String units = "", String viewTitle = "")
            : base(owner, units, viewTitle)
        {
            // set for no owner update because we don't need to tell it we have been modified, we are initializing!
            _updateOwner = false;
            // Limits and step are set while owner updates are off, so initialisation never marks
            // the owner as modified.
            MinValue = minValue;
            MaxValue = maxValue;
            StepSize = stepSize;

            // as the embedded as well as the boxed decimal (XAML up/down box) works as type 'decimal' and *not* as 'double', there may be differences between the UI and non UI
            // process; we use for example the currently set set velocity value, and request the possible parameter range from the device driver using this velocity value,
            // using the Round ensures that the velocity value is exactly the same on both, the UI and the non UI process!
            // we round the number here to a max decimal place value since it is possible for us to receive overly precise numbers where the calling
            // function knows this parameter is in fact a double and has already rounded the value
            Value = Math.Round(value, 7, MidpointRounding.AwayFromZero);

            // allow it to mark us as owner dirty from now on
            _updateOwner = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public decimal Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
                // The owner is told only outside initialisation, and only when one is present.
                if (_updateOwner && (_owner != null))
                {
                    _owner.MarkAsModified();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value step size.
        /// </summary>
        public decimal StepSize
        {
            get { return _stepSize; }
            set
            {
                _stepSize = value;
                RaisePropertyChanged(() => StepSize);
            }
        }

        /// <summary>
        /// Gets or sets the minimum value allowed by the control.
        /// </summary>
        public decimal MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value allowed by the control.
        /// </summary>
        public decimal MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        /// <summary>
        /// Maximum text length of the numeric up/down input.
        /// </summary>
        public Int32 MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                _maxLength = value;
                RaisePropertyChanged(() => MaxLength);
            }
        }

        /// <summary>
        /// Maximum decimal places for the numeric up/down; null leaves it unrestricted.
        /// </summary>
        public Int32? MaxDP
        {
            get
            {
                return _maxDP;
            }
            set
            {
                _maxDP = value;
                RaisePropertyChanged(() => MaxDP);
            }
        }
        #endregion
    }
}
