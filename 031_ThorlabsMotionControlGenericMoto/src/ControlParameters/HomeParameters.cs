using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using GenericMotorCLI = Thorlabs.MotionControl.GenericMotorCLI;
    /// <summary>
    /// Base home parameters.
    /// </summary>
    public abstract class HomeParametersBase
    {
        private HomeSettings.HomeDirection _homeDirection;
        private HomeSettings.HomeLimSwitches _homeLimitSwitch;

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParametersBase"/> class.
        /// </summary>
        /// <param name="homeParameters">The home parameters to copy.</param>
        protected HomeParametersBase(HomeParametersBase homeParameters)
        {
            _homeLimitSwitch = homeParameters._homeLimitSwitch;
            _homeDirection = homeParameters._homeDirection;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParametersBase"/> class for constructing defaults.
        /// </summary>
        protected HomeParametersBase() { }

        /// <summary>
        /// Gets or sets the home limit switch.
        /// </summary>
        public HomeSettings.HomeLimSwitches LimitSwitch
        {
            get { return _homeLimitSwitch; }
            set { _homeLimitSwitch = value; }
        }

        /// <summary>
        /// Gets or sets the home direction.
        /// </summary>
        public HomeSettings.HomeDirection Direction
        {
            get { return _homeDirection; }
            set { _homeDirection = value; }
        }
    }

    /// <summary>
    /// Home parameters that use device units.
    /// </summary>
    public partial class HomeParameters_DeviceUnit : HomeParametersBase
    {
        private int _velocity; // Device Units (microsteps/s)
        private int _offsetDistance; // Device Units (microsteps)

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="homeParameters">The generic home parameters, with real world units.</param>
        /// <param name="deviceUnitConverter">The device unit converter instance.</param>
        public HomeParameters_DeviceUnit(HomeParameters homeParameters, DeviceUnitConverter deviceUnitConverter) : base(homeParameters)
        {
            decimal velocity = homeParameters.Velocity;
            // Velocity uses UnitType.Velocity and offset uses UnitType.Length; each needs its own
            // factor.
            int velocityDeviceUnits = deviceUnitConverter.RealToDeviceUnit(velocity, GenericMotorCLI.DeviceUnitConverter.UnitType.Velocity, true);
            _velocity = velocityDeviceUnits;
            decimal offsetDistance = homeParameters.OffsetDistance;
            int offsetDistanceDeviceUnit = deviceUnitConverter.RealToDeviceUnit(offsetDistance,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _offsetDistance = offsetDistanceDeviceUnit;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="homeParameters">The device home parameters to copy.</param>
        public HomeParameters_DeviceUnit(HomeParameters_DeviceUnit homeParameters) : base(homeParameters)
        {
            _velocity = homeParameters._velocity;
            _offsetDistance = homeParameters._offsetDistance;
        }


        /// <summary>
        /// Gets or sets the velocity.
        /// </summary>
        public int Velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        /// <summary>
        /// Gets or sets the offset distance of the home position from the home limit switch.
        /// </summary>
        public int OffsetDistance
        {
            get { return _offsetDistance; }
            set { _offsetDistance = value; }
        }
    }

    /// <summary>
    /// Home parameters for devices measured in real world units.
    /// </summary>
    public class HomeParameters : HomeParametersBase
    {
        private decimal _velocity; // Real world units (mm/s)
        private decimal _offestDistance; // Real world units (mm)

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParameters"/> class.
        /// </summary>
        /// <param name="homeParameters">The device home parameters to convert to real units.</param>
        /// <param name="deviceUnitConverter">The device unit converter.</param>
        public HomeParameters(HomeParameters_DeviceUnit homeParameters, DeviceUnitConverter deviceUnitConverter) : base(homeParameters)
        {
            int velocityDeviceUnits = homeParameters.Velocity;
            decimal velocityRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(velocityDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Velocity, true);
            _velocity = velocityRealValue;

            int offsetDistanceDeviceUnits = homeParameters.OffsetDistance;
            // The offset is a distance, so it uses UnitType.Length, not Velocity.
            decimal offsetDistanceRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(offsetDistanceDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _offestDistance = offsetDistanceRealValue;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="HomeParameters"/> class.
        /// </summary>
        /// <param name="homeParameters">The home parameters to copy.</param>
        public HomeParameters(HomeParameters homeParameters) : base(homeParameters)
        {
            _velocity = homeParameters._velocity;
            _offestDistance = homeParameters._offestDistance;
        }


        /// <summary>
        /// Gets or sets the velocity.
        /// </summary>
        public decimal Velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        /// <summary>
        /// Gets or sets the offset distance of the home position from the home limit switch.
        /// </summary>
        public decimal OffsetDistance
        {
            get { return _offestDistance; }
            set { _offestDistance = value; }
        }
    }
}
