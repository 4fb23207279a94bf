namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The JoystickParameters_DeviceUnit object is used when reading or setting the parameter settings associated with the joystick settings of a motor
    /// The subset of the joystick parameters returned by the JoystickParameters object are shown in the following table. 
    /// </summary>
    public class JoystickParameters_DeviceUnit
    {
        #region Fields

        private int _lowGearVelocity;
        private int _lowGearAcceleration;

        private int _highGearVelocity;
        private int _highGearAcceleration;
        private int _directionSense;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Converts each real-unit value to device units through the supplied converter;
        /// acceleration and velocity use their own unit types, so swapping them would scale the
        /// wrong way.
        /// </summary>
        public JoystickParameters_DeviceUnit(JoystickParameters joystickParameters, DeviceUnitConverter deviceUnitConverter)
        {

            _highGearAcceleration = deviceUnitConverter.RealToDeviceUnit(joystickParameters.HighGearAccn, DeviceUnitConverter.UnitType.Acceleration, true);
            _highGearVelocity = deviceUnitConverter.RealToDeviceUnit(joystickParameters.HighGearMaxVel, DeviceUnitConverter.UnitType.Velocity, true);
            _lowGearAcceleration = deviceUnitConverter.RealToDeviceUnit(joystickParameters.LowGearAccn, DeviceUnitConverter.UnitType.Acceleration, true);
            _lowGearVelocity = deviceUnitConverter.RealToDeviceUnit(joystickParameters.LowGearMaxVel, DeviceUnitConverter.UnitType.Velocity, true);
            // Direction sense has no unit, so it is copied as is in both directions.
            _directionSense = joystickParameters.DirectionSense;
        }

        /// <summary>
        /// Copy constructor; all fields are value types, so the copy shares nothing with the
        /// source.
        /// </summary>
        public JoystickParameters_DeviceUnit(JoystickParameters_DeviceUnit joystickParameters)
        {
            _lowGearAcceleration = joystickParameters._lowGearAcceleration;
            _lowGearVelocity = joystickParameters._lowGearVelocity;

            _highGearAcceleration = joystickParameters._highGearAcceleration;
            _highGearVelocity = joystickParameters._highGearVelocity;
            _directionSense = joystickParameters._directionSense;
        }

        /// <summary>
        /// Leaves every field at zero, so a zero direction sense and zero speeds are what an unset
        /// object carries.
        /// </summary>
        public JoystickParameters_DeviceUnit()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The low gear maximum velocity
        /// </summary>
        public int LowGearMaxVel
        {
            get { return _lowGearVelocity; }
            set { _lowGearVelocity = value; }
        }
        /// <summary>
        /// The high gear maximum velocity
        /// </summary>
        public int HighGearMaxVel
        {
            get { return _highGearVelocity; }
            set { _highGearVelocity = value; }
        }
        /// <summary>
        ///  The low gear acceleration
        /// </summary>
        public int LowGearAccn
        {
            get { return _lowGearAcceleration; }
            set { _lowGearAcceleration = value; }
        }
        /// <summary>
        /// The high gear acceleration
        /// </summary>
        public int HighGearAccn
        {
            get { return _highGearAcceleration; }
            set { _highGearAcceleration = value; }
        }
        /// <summary>
        /// The direction sense
        /// </summary>
        public int DirectionSense
        {
            get { return _directionSense; }
            set { _directionSense = value; }
        }

        #endregion Properties
    }
}
