namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The PowerParameters object is used when reading or setting the parameter settings associated with the default power settings of a motor
    /// </summary>
    public class PowerParameters
    {
        #region Fields

        /// <summary>
        /// Percentages are stored as given, with no range check.
        /// </summary>
        private int _restPercentage;
        private int _movePercentage;

        #endregion Fields

        #region Constructors
        
        /// <summary>
        /// Copy constructor; both fields are ints, so the copy is independent.
        /// </summary>
        public PowerParameters(PowerParameters powerParameters)
        {
            _restPercentage = powerParameters._restPercentage;
            _movePercentage = powerParameters._movePercentage;
        }

        /// <summary>
        /// Both percentages start at zero until they are set.
        /// </summary>
        public PowerParameters() { }

        #endregion Constructors
        
        #region Properties

        /// <summary>
        /// The rest power in percentage of the maximum power
        /// </summary>
        public int RestPercentage
        {
            get { return _restPercentage; }
            set { _restPercentage = value; }
        }
        /// <summary>
        /// The move power in percentage of the maximum power
        /// </summary>
        public int MovePercentage
        {
            get { return _movePercentage; }
            set { _movePercentage = value; }
        }
        #endregion Properties
    }
}
