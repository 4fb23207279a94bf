/*
 * Holds a velocity profile, made of a minimum velocity, a maximum velocity and an acceleration, as
 * integer device units. It can be built by converting a real-unit VelocityParameters through a
 * DeviceUnitConverter, by copying another instance, or empty with all three values at zero. Copy
 * overwrites all three fields from another instance and is the path the copy constructor takes.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class VelocityParameters_DeviceUnit
    {
        private int _minVelocity;
        private int _maxVelocity;
        private int _acceleration;

        /// <summary>
        /// Acceleration uses the Acceleration unit type and both velocities use the Velocity unit
        /// type. Every conversion passes true as the last argument.
        /// </summary>
        public VelocityParameters_DeviceUnit(VelocityParameters velocityParameters, DeviceUnitConverter deviceUnitConverter)
        {
            _acceleration   = deviceUnitConverter.RealToDeviceUnit(velocityParameters.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
            _minVelocity    = deviceUnitConverter.RealToDeviceUnit(velocityParameters.MinVelocity, DeviceUnitConverter.UnitType.Velocity, true);
            _maxVelocity    = deviceUnitConverter.RealToDeviceUnit(velocityParameters.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
        }

        public VelocityParameters_DeviceUnit(VelocityParameters_DeviceUnit velocityParameters)
        {
            Copy(velocityParameters);
        }

        public VelocityParameters_DeviceUnit()
        {
        }

        /// <summary>
        /// A null argument throws on the first field read, before any field of this instance
        /// changes.
        /// </summary>
        public void Copy(VelocityParameters_DeviceUnit velocityParameters)
        {
            _minVelocity    = velocityParameters._minVelocity;
            _maxVelocity    = velocityParameters._maxVelocity;
            _acceleration   = velocityParameters._acceleration;
        }

        /// <summary>
        /// Values are stored as given. Nothing here checks them against MaxVelocity or
        /// Acceleration.
        /// </summary>
        public int MinVelocity
        {
            get
            {
                return _minVelocity;
            }
            set
            {
                _minVelocity = value;
            }
        }

        public int MaxVelocity
        {
            get
            {
                return _maxVelocity;
            }
            set
            {
                _maxVelocity = value;
            }
        }

        public int Acceleration
        {
            get
            {
                return _acceleration;
            }
            set
            {
                _acceleration = value;
            }
        }
    }
}
