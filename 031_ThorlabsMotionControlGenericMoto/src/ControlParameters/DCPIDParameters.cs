namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Plain container for integer PID gains and limits. It does no range checking, so any int is
    /// accepted.
    /// </summary>
    public class DCPIDParameters
    {
        #region Fields

        private int _proportionalGain;
        private int _integralGain;
        private int _derivativeGain;
        private int _integralLimit;
        private int _parameterFilter;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Copies all five fields. The argument must not be null.
        /// </summary>
        public DCPIDParameters(DCPIDParameters DCPIDParameters)
        {
            this._proportionalGain = DCPIDParameters._proportionalGain;
            this._integralGain = DCPIDParameters._integralGain;
            this._derivativeGain = DCPIDParameters._derivativeGain;
            this._integralLimit = DCPIDParameters._integralLimit;
            this._parameterFilter = DCPIDParameters._parameterFilter;
        }

        /// <summary>
        /// All values start at zero.
        /// </summary>
        public DCPIDParameters()
        {}

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets/sets proportional gain used in the PID algorithm.
        /// </summary>
        public int ProportionalGain
        {
            get { return _proportionalGain; }
            set { _proportionalGain = value; }
        }

        /// <summary>
        /// Gets/sets integral gain used in the PID algorithm.
        /// </summary>
        public int IntegralGain
        {
            get { return _integralGain; }
            set { _integralGain = value; }
        }

        /// <summary>
        /// Gets/sets derivative gain used in the PID algorithm.
        /// </summary>
        public int DerivativeGain
        {
            get { return _derivativeGain; }
            set { _derivativeGain = value; }
        }

        /// <summary>
        /// Gets/sets the limit of the calculated value of the integral term.
        /// </summary>
        public int IntegralLimit
        {
            get { return _integralLimit; }
            set { _integralLimit = value; }
        }

        /// <summary>
        /// Gets/sets parameter filter timeconstant.
        /// </summary>
        public int ParameterFilter
        {
            get { return _parameterFilter; }
            set { _parameterFilter = value; }
        }

        #endregion // Properties
    }
}
