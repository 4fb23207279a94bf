/*
 * Holds the settings for a scan move: start position, amplitude, frequency, angular acceleration,
 * cycle count, pattern and trigger mode. It is a plain data holder that can be copied through its
 * copy constructor, and none of its setters checks the value it is given.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class ScanMoveParameters
    {
        private decimal _startPosition;

        private decimal _amplitude;    
        private decimal _frequency;    
        private decimal _angularAcceleration; 
        private int _numberOfCycles;
        private ScanMovePattern _patternType;
        private ScanMoveTrigger _triggerMode;


        /// <summary>
        /// Copies every field straight from the source's private fields; a null source throws
        /// NullReferenceException.
        /// </summary>
        public ScanMoveParameters(ScanMoveParameters @params)
        {
            this._amplitude = @params._amplitude;
            this._angularAcceleration = @params._angularAcceleration;
            this._frequency = @params._frequency;
            this._numberOfCycles = @params._numberOfCycles;
            this._patternType = @params._patternType;
            this._startPosition = @params._startPosition;
            this._triggerMode = @params._triggerMode;
        }
  
        /// <summary>
        /// Every field starts at its default: zero for the numbers and the zero value for both
        /// enums.
        /// </summary>
        public ScanMoveParameters() { }

        public decimal StartPosition
        {
            get { return _startPosition; }
            set { _startPosition = value; }
        }

        public decimal Amplitude
        {
            get { return _amplitude; }
            set { _amplitude = value; }
        }

        public decimal Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        public decimal AngularAcceleration
        {
            get { return _angularAcceleration; }
            set { _angularAcceleration = value; }
        }

        /// <summary>
        /// Stored as given; zero or negative counts are not rejected here.
        /// </summary>
        public int NumberOfCycles
        {
            get { return _numberOfCycles; }
            set { _numberOfCycles = value; }
        }

        public ScanMovePattern ScanPattern
        {
            get { return _patternType; }
            set { _patternType = value; }
        }

        public ScanMoveTrigger TriggerMode
        {
            get { return _triggerMode; }
            set { _triggerMode = value; }
        }
    }
}
