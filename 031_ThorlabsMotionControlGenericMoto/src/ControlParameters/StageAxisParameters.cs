using Thorlabs.MotionControl.Tools.Common;
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Command a Cage, Actuator, Gyro, Motor or stage to a new position,
    /// use the <see cref="StageAxisParameters"/> Class to set the limit allowed
    /// </summary>
   public class StageAxisParameters
    {
        /// <summary>
        /// Definition has no setter, so it can only be set by a constructor.
        /// </summary>
        private StageAxisDefinition _definition;
        private decimal _minPosition;
        private decimal _maxPosition;
        private decimal _maxAcceleration;
        private decimal _maxDecceleration;
        private decimal _maxVelocity;

        /// <summary>
        /// Initialize a new StageAxisParameters class in real-world units from a StageAxisParameters_DeviceUnit
        /// </summary>
        /// <param name="stageAxisParameters"> StageAxisParameters_DeviceUnit </param>
        /// <param name="deviceUnitConverter"></param>
                public StageAxisParameters(StageAxisParameters_DeviceUnit stageAxisParameters, DeviceUnitConverter deviceUnitConverter)
                {
                    StageAxisDefinition definition = stageAxisParameters.Definition;
                    // The definition is rebuilt field by field rather than shared, so later
                    // changes to the source's definition do not reach this instance.
                    _definition = new StageAxisDefinition(definition.StageID, definition.AxisID, definition.PartNumber, definition.SerialNumber, definition._CountsPerUnit);

                    // Every limit is converted with the converter's Length, Acceleration or
                    // Velocity scaling and rounded; a value read back through the reverse
                    // conversion may differ slightly from the device value.
                    _minPosition = deviceUnitConverter.DeviceUnitToRoundedReal(stageAxisParameters.MinPosition, DeviceUnitConverter.UnitType.Length, true);
                    _maxPosition = deviceUnitConverter.DeviceUnitToRoundedReal(stageAxisParameters.MaxPosition, DeviceUnitConverter.UnitType.Length, true);
                    _maxAcceleration = deviceUnitConverter.DeviceUnitToRoundedReal(stageAxisParameters.MaxAcceleration, DeviceUnitConverter.UnitType.Acceleration, true);
                    // Deceleration uses the Acceleration unit type because both share the same
                    // scaling.
                    _maxDecceleration = deviceUnitConverter.DeviceUnitToRoundedReal(stageAxisParameters.MaxDecceleration, DeviceUnitConverter.UnitType.Acceleration, true);
                    _maxVelocity = deviceUnitConverter.DeviceUnitToRoundedReal(stageAxisParameters.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
                }

                /// <summary>
        /// Clone a StageAxisParameters
        /// </summary>
        /// <param name="stageAxisParameters"> The StageAxisParameters to clone </param>
                public StageAxisParameters(StageAxisParameters stageAxisParameters)
                {
                    // The clone copies the definition into a new object and the decimal limits by
                    // value, so the two instances can be edited independently.
                    StageAxisDefinition definition = stageAxisParameters._definition;
                    _definition = new StageAxisDefinition(definition.StageID, definition.AxisID, definition.PartNumber, definition.SerialNumber, definition._CountsPerUnit);
                    _minPosition = stageAxisParameters._minPosition;
                    _maxPosition = stageAxisParameters._maxPosition;
                    _maxAcceleration = stageAxisParameters._maxAcceleration;
                    _maxDecceleration = stageAxisParameters._maxDecceleration;
                    _maxVelocity = stageAxisParameters._maxVelocity;
                }

                /// <summary>
        /// Initialize a new StageAxisParameters class in real-world units
        /// </summary>
                public StageAxisParameters()
                {
                    // Only the definition is created here; all limits start at zero until they are
                    // set.
                    _definition = new StageAxisDefinition();
                }

        /// <summary>
        /// Gets the definition of the stage axis (read only)
        /// </summary>
                public StageAxisDefinition Definition
                {
                    get
                    {
                        return this._definition;
                    }
                }

        /// <summary>
        /// Gets or sets the minimum position, in real-world units.
        /// </summary>
        public decimal MinPosition
        {
            get { return _minPosition; }
            set { _minPosition = value; }
        }

        /// <summary>
        /// Gets or sets the maximum position, in real-world units.
        /// </summary>
        public decimal MaxPosition
        {
            get { return _maxPosition; }
            set { _maxPosition = value; }
        }

        /// <summary>
        /// Gets or sets the maximum acceleration, in real-world units.
        /// </summary>
        public decimal MaxAcceleration
        {
            get { return _maxAcceleration; }
            set { _maxAcceleration = value; }
        }

        /// <summary>
        /// Gets or sets the maximum decceleration, in real-world units.
        /// </summary>
        public decimal MaxDecceleration
        {
            get { return _maxDecceleration; }
            set { _maxDecceleration = value; }
        }

        /// <summary>
        /// Gets or sets the maximum velocity, in real-world units.
        /// </summary>
        public decimal MaxVelocity
        {
            get { return _maxVelocity; }
            set { _maxVelocity = value; }
        }
    }
}
