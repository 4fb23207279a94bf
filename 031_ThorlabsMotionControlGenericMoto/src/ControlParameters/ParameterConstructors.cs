/*
 * Adds constructors that build the control parameter classes from native motor structures or from
 * their device-unit counterparts. Native values are cast to the matching enums and copied in
 * device units. Only the jog parameters built with a converter are turned into real units.
 */
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public partial class HomeParameters_DeviceUnit
    {
        internal HomeParameters_DeviceUnit(MOT_HomingParameters homingParameters)
        {
            // The raw direction and limit switch codes are cast straight to the enums, so an
            // unknown code gives an enum value with no named member rather than an exception.
            Direction = (Settings.HomeSettings.HomeDirection)homingParameters.direction;
            LimitSwitch = (Settings.HomeSettings.HomeLimSwitches)homingParameters.limitSwitch;
            _velocity = homingParameters.velocity;
            _offsetDistance = homingParameters.offsetDistance;
        }
    }

    public partial class JogParameters
    {
        public JogParameters()
        {
            _velocityParams = new VelocityParameters();
        }

        public JogParameters(JogParameters_DeviceUnit jogParameters, DeviceUnitConverter deviceUnitConverter) : base(jogParameters)
        {
            // Step size is converted as a length into real units and rounded by the converter; the
            // velocity parameters are converted with the same converter.
            _stepSize = deviceUnitConverter.DeviceUnitToRoundedReal(jogParameters.StepSize, DeviceUnitConverter.UnitType.Length, true);
            _velocityParams = new VelocityParameters(jogParameters.VelocityParams, deviceUnitConverter);
        }
    }

    public partial class JogParameters_DeviceUnit
    {
        public JogParameters_DeviceUnit()
        {
            _velocityParameters = new VelocityParameters_DeviceUnit();
        }

        internal JogParameters_DeviceUnit(MOT_JogParameters jogParameters)
        {
            JogMode = (JogModes)jogParameters.mode;
            StopMode = (StopModes)jogParameters.stopMode;
            _stepSize = jogParameters.stepSize;
            // A fresh velocity object is made and filled field by field from the nested native
            // structure.
            _velocityParameters = new VelocityParameters_DeviceUnit();
            _velocityParameters.MinVelocity = jogParameters.velParams.minVelocity;
            _velocityParameters.MaxVelocity = jogParameters.velParams.maxVelocity;
            _velocityParameters.Acceleration = jogParameters.velParams.acceleration;
        }
    }

    public partial class LimitSwitchParameters_DeviceUnit
    {
        internal LimitSwitchParameters_DeviceUnit(MOT_LimitSwitchParameters limitSwitchParameters)
        {
            ClockwiseHardwareLimit = (Settings.LimitSettings.LimitSwitchAction)limitSwitchParameters.clockwiseHardwareLimit;
            AnticlockwiseHardwareLimit = (Settings.LimitSettings.LimitSwitchAction)limitSwitchParameters.anticlockwiseHardwareLimit;
            // Both hardware limits and the soft limit mode share one action enum; the two
            // positions stay in device units.
            SoftLimitModes = (Settings.LimitSettings.LimitSwitchAction)limitSwitchParameters.softLimitMode;
            _clockwisePosition = limitSwitchParameters.clockwisePosition;
            _anticlockwisePosition = limitSwitchParameters.anticlockwisePosition;
        }
    }
}

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public partial class KCubeMMIParams_DeviceUnit
    {
        /// <summary>
        /// Internal, so instances are only made inside this assembly.
        /// </summary>
        internal KCubeMMIParams_DeviceUnit()
        {
        }
    }
}
