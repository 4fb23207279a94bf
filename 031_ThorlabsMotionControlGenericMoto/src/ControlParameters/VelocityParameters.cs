using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using GenericMotorCLI = Thorlabs.MotionControl.GenericMotorCLI;
    /// <summary>
    /// Velocity parameters for devices measured in real world units.
    /// Velocity parameters consist of the minimum velocity, maximum velocity and the acceleration.
    /// </summary>
    public class VelocityParameters
    {
        private decimal _minVelocity; // Real world units (mm/s)
        private decimal _maxVelocity; // Real world units (mm/s)
        private decimal _acceleration; // Real world units (mm/s/s)

        /// <summary>
        /// Initialises a new instance of the <see cref="VelocityParameters"/> class.
        /// </summary>
        /// <param name="velocityParameters">The source velocity parameters in device units.</param>
        /// <param name="deviceUnitConverter">The device unit converter instance that contains conversion factors.</param>
        public VelocityParameters(VelocityParameters_DeviceUnit velocityParameters, DeviceUnitConverter deviceUnitConverter)
        {
            // Each value is converted on its own with the same converter; velocity and
            // acceleration use different unit types, so the factors can differ.
            int minVelocityDeviceUnits = velocityParameters.MinVelocity;
            decimal minVelocityRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(minVelocityDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Velocity, true);
            _minVelocity = minVelocityRealValue;

            int maxVelocityDeviceUnits = velocityParameters.MaxVelocity;
            decimal maxVelocityRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(maxVelocityDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Velocity, true);
            _maxVelocity = maxVelocityRealValue;

            int accelerationDeviceUnits = velocityParameters.Acceleration;
            // Acceleration uses UnitType.Acceleration, not Velocity; swapping them would scale the
            // value by the wrong factor.
            decimal accelerationRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(accelerationDeviceUnits, 
                GenericMotorCLI.DeviceUnitConverter.UnitType.Acceleration, true);
            _acceleration = accelerationRealValue;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="VelocityParameters"/> class.
        /// </summary>
        /// <param name="velocityParameters">The velocity parameters.</param>
        public VelocityParameters(VelocityParameters velocityParameters)
        {
            _minVelocity = velocityParameters._minVelocity;
            _maxVelocity = velocityParameters._maxVelocity;
            _acceleration = velocityParameters._acceleration;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="VelocityParameters"/> class, for constructing defaults.
        /// </summary>
        public VelocityParameters() { }

        /// <summary>
        /// Gets or sets the minimum velocity.
        /// </summary>
        /// <value>The minimum velocity.</value>
        public decimal MinVelocity
        {
            get { return _minVelocity; }
            set { _minVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the maximum velocity.
        /// </summary>
        /// <value>The maximum velocity.</value>
        public decimal MaxVelocity
        {
            get { return _maxVelocity; }
            set { _maxVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the acceleration.
        /// </summary>
        /// <value>The acceleration.</value>
        public decimal Acceleration
        {
            get { return _acceleration; }
            set { _acceleration = value; }
        }
    }
}
