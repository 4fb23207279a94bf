/*
 * Holds jog parameters in integer device units: the inherited modes plus a step size and a
 * velocity profile. One constructor converts a real-unit JogParameters through a
 * DeviceUnitConverter, using Length for the step size, Velocity for both velocities and
 * Acceleration for acceleration, and passes true on every call. The other constructor copies
 * another device-unit instance. Both constructors build a new VelocityParameters_DeviceUnit.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public partial class JogParameters_DeviceUnit : JogParametersBase
    {
        private int _stepSize;
        private VelocityParameters_DeviceUnit _velocityParameters;

        /// <summary>
        /// The real-unit object goes to the base copy constructor as a JogParametersBase, so the
        /// jog and stop modes pass through unchanged. Only the numeric values go through the
        /// converter.
        /// </summary>
        public JogParameters_DeviceUnit(JogParameters jogParameters, DeviceUnitConverter deviceInitConverter) : base(jogParameters)
        {
            _stepSize = deviceInitConverter.RealToDeviceUnit(jogParameters.StepSize, DeviceUnitConverter.UnitType.Length, true);

            _velocityParameters = new VelocityParameters_DeviceUnit();
            _velocityParameters.MinVelocity = deviceInitConverter.RealToDeviceUnit(jogParameters.VelocityParams.MinVelocity, DeviceUnitConverter.UnitType.Velocity, true);
            _velocityParameters.MaxVelocity = deviceInitConverter.RealToDeviceUnit(jogParameters.VelocityParams.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
            _velocityParameters.Acceleration = deviceInitConverter.RealToDeviceUnit(jogParameters.VelocityParams.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
        }

        public JogParameters_DeviceUnit(JogParameters_DeviceUnit jogParameters)
            : base(jogParameters)
        {
            _stepSize = jogParameters._stepSize;
            // Builds a new velocity object and copies the three values into it, so later edits
            // through one instance's VelocityParams do not show in the other.
            _velocityParameters = new VelocityParameters_DeviceUnit();
            _velocityParameters.MinVelocity = jogParameters._velocityParameters.MinVelocity;
            _velocityParameters.MaxVelocity = jogParameters._velocityParameters.MaxVelocity;
            _velocityParameters.Acceleration = jogParameters._velocityParameters.Acceleration;
        }

        public int StepSize
        {
            get
            {
                return _stepSize;
            }

            set
            {
                _stepSize = value;
            }
        }

        /// <summary>
        /// Has no setter, so callers change values through the returned object. This edits this
        /// instance in place.
        /// </summary>
        public VelocityParameters_DeviceUnit VelocityParams
        {
            get
            {
                return _velocityParameters;
            }
        }
    }
}
