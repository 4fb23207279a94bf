namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The JoystickParameters object is used when reading or setting the parameter settings associated with the joystick settings of a motor.
    /// An object of this type will be returned when calling the GetCurrentJoystickSettings method with the default DeviceUnitConverter.
    /// The PersistSettings method will also save an object of this type via the POSSettingsStore.
    /// This type is also used to load persisted parameters with the LoadSettings method.
    /// The subset of the joystick parameters returned by the JoystickParameters object are shown in the following table. 
    /// </summary>
    public class JoystickParameters
    {
        private decimal _lowGearVelocity;
        private decimal _lowGearAcceleration;

        private decimal _highGearVelocity;
        private decimal _highGearAcceleration;
        private int _directionSense;

        /// <summary>
        /// Builds the real-unit form from device units; the values pass through
        /// DeviceUnitToRoundedReal, so a round trip through device units may not give back the
        /// exact decimal that was set.
        /// </summary>
        public JoystickParameters(JoystickParameters_DeviceUnit joystickParameters, DeviceUnitConverter deviceUnitConverter)
        {

            _highGearAcceleration = deviceUnitConverter.DeviceUnitToRoundedReal(joystickParameters.HighGearAccn, DeviceUnitConverter.UnitType.Acceleration, true);
            _highGearVelocity = deviceUnitConverter.DeviceUnitToRoundedReal(joystickParameters.HighGearMaxVel, DeviceUnitConverter.UnitType.Velocity, true);
            _lowGearAcceleration = deviceUnitConverter.DeviceUnitToRoundedReal(joystickParameters.LowGearAccn, DeviceUnitConverter.UnitType.Acceleration, true);
            _lowGearVelocity = deviceUnitConverter.DeviceUnitToRoundedReal(joystickParameters.LowGearMaxVel, DeviceUnitConverter.UnitType.Velocity, true);
            // Direction sense is an integer code in both forms and takes no conversion.
            _directionSense = joystickParameters.DirectionSense;
        }

        /// <summary>
        /// Copy constructor; every field is a decimal or int, so the new object is fully
        /// independent.
        /// </summary>
        public JoystickParameters(JoystickParameters joystickParameters)
        {
            _lowGearAcceleration = joystickParameters._lowGearAcceleration;
            _lowGearVelocity = joystickParameters._lowGearVelocity;

            _highGearAcceleration = joystickParameters._highGearAcceleration;
            _highGearVelocity = joystickParameters._highGearVelocity;
            _directionSense = joystickParameters._directionSense;
        }

        /// <summary>
        /// Leaves all values at zero until they are set or loaded.
        /// </summary>
        public JoystickParameters()
        {
        }

        public decimal LowGearMaxVel
        {
            get { return _lowGearVelocity; }
            set { _lowGearVelocity = value; }
        }
        
        public decimal HighGearMaxVel
        {
            get { return _highGearVelocity; }
            set { _highGearVelocity = value; }
        }
        
        public decimal LowGearAccn
        {
            get { return _lowGearAcceleration; }
            set { _lowGearAcceleration = value; }
        }
        
        public decimal HighGearAccn
        {
            get { return _highGearAcceleration; }
            set { _highGearAcceleration = value; }
        }
        
        public int DirectionSense
        {
            get { return _directionSense; }
            set { _directionSense = value; }
        }
    }
}
