namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The ScanMoveParameters_DeviceUnit object is used when reading or setting the parameter settings associated with the scan move settings
    /// of a 3 channel LCD Driver controller.
    /// </summary>
    public class ScanMoveParameters_DeviceUnit
    {
        #region Fields

        private int _startPosition;
        private int _amplitude;
        private int _frequency;
        private int _angularAcceleration;
        private int _numberOfCycles;
        /// <summary>
        /// Both enum fields start at their enum's zero member when the default constructor is used.
        /// </summary>
        private ScanMovePattern _patternType;
        private ScanMoveTrigger _triggerMode;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copy constructor; every field is a value type or enum, so the copy is independent of the
        /// source.
        /// </summary>
        public ScanMoveParameters_DeviceUnit(ScanMoveParameters_DeviceUnit @params)
        {
            _amplitude = @params._amplitude;
            _angularAcceleration = @params._angularAcceleration;
            _frequency = @params._frequency;
            _numberOfCycles = @params._numberOfCycles;
            _patternType = @params._patternType;
            _startPosition = @params._startPosition;
            _triggerMode = @params._triggerMode;
        }

        /// <summary>
        /// Leaves every numeric value at zero and both enums at their zero member.
        /// </summary>
        public ScanMoveParameters_DeviceUnit() { }

        #endregion Constructors

        #region Properties


        /// <summary>
        /// The start position.
        /// </summary>
        public int StartPosition
        {
            get { return _startPosition; }
            set { _startPosition = value; }
        }

        /// <summary>
        /// The amplitude.
        /// </summary>
        public int Amplitude
        {
            get { return _amplitude; }
            set { _amplitude = value; }
        }
        /// <summary>
        /// The frequency.
        /// </summary>
        public int Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
        /// <summary>
        /// The angular acceleration.
        /// </summary>
        public int AngularAcceleration
        {
            get { return _angularAcceleration; }
            set { _angularAcceleration = value; }
        }
        /// <summary>
        /// The number of cycles.
        /// </summary>
        public int NumberOfCycles
        {
            get { return _numberOfCycles; }
            // Stored as given, with no range check.
            set { _numberOfCycles = value; }
        }
        /// <summary>
        /// The type of pattern.
        /// </summary>
        public ScanMovePattern ScanPattern
        {
            get { return _patternType; }
            set { _patternType = value; }
        }
        /// <summary>
        /// The input trigger mode.
        /// </summary>
        public ScanMoveTrigger TriggerMode
        {
            get { return _triggerMode; }
            set { _triggerMode = value; }
        }
        #endregion Properties

    }
}
