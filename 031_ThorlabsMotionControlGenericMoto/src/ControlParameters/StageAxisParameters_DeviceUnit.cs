namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using GenericMotorCLI = Thorlabs.MotionControl.GenericMotorCLI;
    /// <summary>
    /// Class contains the parameters associate with an attached stage or motor. In the case where
    /// stage unique parameters are not know this class should use the Device units.
    /// </summary>
    public class StageAxisParameters_DeviceUnit
    {
        ///<summary> The stage axis defintion.</summary>
        private StageAxisDefinition _definition;

        ///<summary> The minimum position.</summary>
        private int _minPosition;

        ///<summary> The maximum position.</summary>
        private int _maxPosition;

        ///<summary> The maximum acceleration.</summary>
        private int _maxAcceleration;

        ///<summary> The maximum decceleration.</summary>
        private int _maxDecceleration;

        ///<summary> The maximum velocity.</summary>
        private int _maxVelocity;

        /// <summary>
        /// Initializes a new instance of the <see cref="StageAxisParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="stageAxisParameters">The stage axis parameters.</param>
        /// <param name="deviceUnitConverter">The converter.</param>
        public StageAxisParameters_DeviceUnit(StageAxisParameters stageAxisParameters, 
                                                GenericMotorCLI.DeviceUnitConverter deviceUnitConverter)
        {
            // Builds a new definition from the source's fields, so this object does not share the
            // definition instance held by the real-unit parameters.
            _definition = new StageAxisDefinition(
                stageAxisParameters.Definition.StageID, 
                stageAxisParameters.Definition.AxisID, 
                stageAxisParameters.Definition.PartNumber,
                stageAxisParameters.Definition.SerialNumber,
                stageAxisParameters.Definition._CountsPerUnit);

            // Each limit is converted with custom set to true, so any custom converter settings
            // change the stored device-unit values.
            _minPosition = deviceUnitConverter.RealToDeviceUnit(
                                                stageAxisParameters.MinPosition, 
                                                GenericMotorCLI.DeviceUnitConverter.UnitType.Length,
                                                true);

            // Both positions go through the Length conversion; if the converter has no native
            // pointer, the value is simply truncated to an int, for example 12.7 becomes 12.
            _maxPosition = deviceUnitConverter.RealToDeviceUnit(
                                                stageAxisParameters.MaxPosition,
                                                GenericMotorCLI.DeviceUnitConverter.UnitType.Length,
                                                true);

            _maxAcceleration = deviceUnitConverter.RealToDeviceUnit(
                                                stageAxisParameters.MaxAcceleration,
                                                GenericMotorCLI.DeviceUnitConverter.UnitType.Acceleration,
                                                true);

            // Deceleration uses the Acceleration unit type, the same conversion as acceleration.
            _maxDecceleration = deviceUnitConverter.RealToDeviceUnit(
                                                stageAxisParameters.MaxDecceleration,
                                                GenericMotorCLI.DeviceUnitConverter.UnitType.Acceleration,
                                                true);

            // The int result limits the range; a real velocity that maps beyond Int32 cannot be
            // held here.
            _maxVelocity = deviceUnitConverter.RealToDeviceUnit(
                                                stageAxisParameters.MaxVelocity,
                                                GenericMotorCLI.DeviceUnitConverter.UnitType.Velocity,
                                                true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StageAxisParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="stageAxisParameters">The stage axis parameters.</param>
        public StageAxisParameters_DeviceUnit(StageAxisParameters_DeviceUnit stageAxisParameters)
        {
            // Copies the definition into a new instance, not the reference, so the two parameter
            // objects never share one definition.
            _definition = new StageAxisDefinition(
                stageAxisParameters._definition.StageID,
                stageAxisParameters._definition.AxisID,
                stageAxisParameters._definition.PartNumber,
                stageAxisParameters._definition.SerialNumber,
                stageAxisParameters._definition._CountsPerUnit);

            // The limits are already in device units, so they are copied directly with no
            // conversion.
            _minPosition = stageAxisParameters._minPosition;

            _maxPosition = stageAxisParameters._maxPosition;

            _maxAcceleration = stageAxisParameters._maxAcceleration;

            _maxDecceleration = stageAxisParameters._maxDecceleration;

            _maxVelocity = stageAxisParameters._maxVelocity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StageAxisParameters_DeviceUnit"/> class.
        /// </summary>
        public StageAxisParameters_DeviceUnit() 
        {
            // Gives the definition an empty default so the Definition getter never returns null;
            // all its fields are zero and the part number is null.
            _definition = new StageAxisDefinition();
        }

        /// <summary> The stage definition.</summary>
        public StageAxisDefinition Definition
        {
            get { return _definition; }
        }

        /// <summary> The minimum position. </summary>
        public int MinPosition
        {
            get { return _minPosition; }
            set { _minPosition = value; }
        }

        /// <summary> The maximum position. </summary>
        public int MaxPosition
        {
            get { return _maxPosition; }
            set { _maxPosition = value; }
        }

        /// <summary> The maximum acceleration. </summary>
        public int MaxAcceleration
        {
            get { return _maxAcceleration; }
            set { _maxAcceleration = value; }
        }

        /// <summary> The maximum decceleration. </summary>
        public int MaxDecceleration
        {
            get { return _maxDecceleration; }
            set { _maxDecceleration = value; }
        }

        /// <summary> The maximum velocity. </summary>
        public int MaxVelocity
        {
            get { return _maxVelocity; }
            set { _maxVelocity = value; }
        }
    }
}
