namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class TrackSettleParameters
    {
        /// <summary>
        /// Converts from TrackSettleParameters_DeviceUnit to TrackSettleParameters to physical units (user interface values)
        /// </summary>
        /// <param name="trackSettleParameters"></param>
        /// <param name="deviceUnitConverter"></param>
        public TrackSettleParameters(TrackSettleParameters_DeviceUnit trackSettleParameters, DeviceUnitConverter deviceUnitConverter)
        {
            // Both error tolerances are lengths and are converted to real-world units; Time is
            // copied unchanged because it is in controller time units, not a length.
            this._settledError = deviceUnitConverter.DeviceUnitToRoundedReal(trackSettleParameters.SettledError, DeviceUnitConverter.UnitType.Length, true);
            this._maxTrackingError = deviceUnitConverter.DeviceUnitToRoundedReal(trackSettleParameters.MaxTrackingError, DeviceUnitConverter.UnitType.Length, true);
            // Time stays a raw count (about 25 ms per unit per its property comment), so 40 means
            // roughly one second.
            this._time = trackSettleParameters.Time;
        }

        /// <summary>
        /// Clone a TrackSettleParameters
        /// </summary>
        /// <param name="trackSettleParameters"> The trackSettleParameters to clone</param>
        public TrackSettleParameters(TrackSettleParameters trackSettleParameters)
        {
            // The clone copies all three fields by value; no converter is involved because both
            // objects are already in real-world units.
            this._maxTrackingError = trackSettleParameters._maxTrackingError;
            this._time = trackSettleParameters._time;
            this._settledError = trackSettleParameters._settledError;
        }

        /// <summary>
        /// Initialize a new TrackSettleParameters class in real-world units
        /// </summary>
        public TrackSettleParameters()
        {
        }
        /// <summary>
        /// With the parameterless constructor all three values start at zero.
        /// </summary>
        private short _time;
        private decimal _maxTrackingError;
        private decimal _settledError;

        /// <summary>
        /// Gets or sets the time that the DC servo controller maintains a position within the SettledError
        /// parameter for the position to be considered "settled" (~25 ms per unit).
        /// </summary>
        public short Time
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Gets or sets the tolerance from the target position for position to be considered "settled",
        /// in real-world units.
        /// </summary>
        public decimal SettledError
        {
            get { return _settledError; }
            set { _settledError = value; }
        }

        /// <summary>
        /// Gets or sets the maximum tracking error for normal operation of the servo controller, in real-world units.
        /// </summary>
        public decimal MaxTrackingError
        {
            get { return _maxTrackingError; }
            set { _maxTrackingError = value; }
        }
    }
}
