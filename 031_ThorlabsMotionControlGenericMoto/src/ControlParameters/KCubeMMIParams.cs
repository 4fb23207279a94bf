using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Holds the wheel and display settings that need no unit conversion, shared by the real-unit
    /// and device-unit MMI classes.
    /// </summary>
    public abstract class KCubeMMIParamsBase
    {
        private KCubeMMISettings.KCubeWheelMode _wheelMode;
        private KCubeMMISettings.WheelDirectionTypes _directionSense;
        private int _displayIntensity;
        private int _displayTimeout;
        private int _displayDimIntensity;

        /// <summary>
        /// Copies only the fields kept here; each derived class copies or converts its own
        /// velocity, acceleration and presets after this runs.
        /// </summary>
        protected KCubeMMIParamsBase(KCubeMMIParamsBase mmiParams)
        {
            _wheelMode = mmiParams._wheelMode;
            _directionSense = mmiParams._directionSense;
            _displayIntensity = mmiParams._displayIntensity;
            _displayTimeout = mmiParams._displayTimeout;
            _displayDimIntensity = mmiParams._displayDimIntensity;
        }

        /// <summary>
        /// Leaves the enums at their zero member and the display values at zero.
        /// </summary>
        protected KCubeMMIParamsBase()
        {
        }

        /// <summary>
        /// The wheel mode
        /// </summary>
        public KCubeMMISettings.KCubeWheelMode WheelMode
        {
            get { return _wheelMode; }
            set { _wheelMode = value; }
        }

        /// <summary>
        /// The direction sense
        /// </summary>
        public KCubeMMISettings.WheelDirectionTypes DirectionSense
        {
            get { return _directionSense; }
            set { _directionSense = value; }
        }

        /// <summary>
        /// The bank display intensity
        /// </summary>
        public int DisplayIntensity
        {
            get { return _displayIntensity; }
            // Stored as given, with no range check.
            set { _displayIntensity = value; }
        }

        /// <summary>
        /// The bank display timeout
        /// </summary>
        public int DisplayTimeout
        {
            get { return _displayTimeout; }
            // Stored as given, with no range check.
            set { _displayTimeout = value; }
        }

        /// <summary>
        /// The bank display dim intensity
        /// </summary>
        public int DisplayDimIntensity
        {
            get { return _displayDimIntensity; }
            set { _displayDimIntensity = value; }
        }
    }

    /// <summary>
    /// The KCubeMMIParams_DeviceUnit object is used when reading or setting the parameter settings associated with the MMI 
    /// settings of a dedicated KCube stepper motor controller.
    /// </summary>
    public partial class KCubeMMIParams_DeviceUnit : KCubeMMIParamsBase
    {
        #region Fields

        private int _maxVelocity;
        private int _acceleration;
        private int _presetPosition1;
        private int _presetPosition2;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The base constructor copies the wheel and display fields unchanged before the converted
        /// values below are set.
        /// </summary>
        public KCubeMMIParams_DeviceUnit(KCubeMMIParams mmiParams, DeviceUnitConverter deviceUnitConverter)
            : base(mmiParams)
        {
            // Velocity, acceleration and the two presets are converted with their own unit types;
            // presets are lengths.
            _maxVelocity = deviceUnitConverter.RealToDeviceUnit(mmiParams.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
            _acceleration = deviceUnitConverter.RealToDeviceUnit(mmiParams.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
            _presetPosition1 = deviceUnitConverter.RealToDeviceUnit(mmiParams.PresetPosition1, DeviceUnitConverter.UnitType.Length, true);
            _presetPosition2 = deviceUnitConverter.RealToDeviceUnit(mmiParams.PresetPosition2, DeviceUnitConverter.UnitType.Length, true);
        }

        /// <summary>
        /// Copy constructor; the base copies the shared fields and this body copies the four
        /// device-unit values, none of them references.
        /// </summary>
        public KCubeMMIParams_DeviceUnit(KCubeMMIParams_DeviceUnit mmiParams)
            : base(mmiParams)
        {
            _maxVelocity = mmiParams._maxVelocity;
            _acceleration = mmiParams._acceleration;
            _presetPosition1 = mmiParams._presetPosition1;
            _presetPosition2 = mmiParams._presetPosition2;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The maximum  velocity of the wheel
        /// </summary>
        public int MaxVelocity
        {
            get { return _maxVelocity; }
            set { _maxVelocity = value; }
        }

        /// <summary>
        /// The acceleration of the wheel
        /// </summary>
        public int Acceleration
        {
            get { return _acceleration; }
            set { _acceleration = value; }
        }

        /// <summary>
        /// The first preset position
        /// </summary>
        public int PresetPosition1
        {
            get { return _presetPosition1; }
            set { _presetPosition1 = value; }
        }

        /// <summary>
        /// The second preset position
        /// </summary>
        public int PresetPosition2
        {
            get { return _presetPosition2; }
            set { _presetPosition2 = value; }
        }
        #endregion Properties
    }

    /// <summary>
    /// The KCubeMMIParams object is used when reading or setting the parameter settings associated with the MMI 
    /// settings of a dedicated KCube stepper motor controller.
    /// </summary>
    public class KCubeMMIParams : KCubeMMIParamsBase
    {
        #region Fields

        private decimal _maxVelocity;
        private decimal _acceleration;
        private decimal _presetPosition1;
        private decimal _presetPosition2;

        #endregion Fields

        #region Constructors
        
        /// <summary>
        /// The base copies wheel and display fields unchanged; the remaining values go through
        /// DeviceUnitToRoundedReal, so they may come back rounded.
        /// </summary>
        public KCubeMMIParams(KCubeMMIParams_DeviceUnit KCubeMMIParams, DeviceUnitConverter deviceUnitConverter)
            : base(KCubeMMIParams)
        {
            _maxVelocity = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeMMIParams.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
            _acceleration = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeMMIParams.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
            _presetPosition1 = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeMMIParams.PresetPosition1, DeviceUnitConverter.UnitType.Length, true);
            _presetPosition2 = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeMMIParams.PresetPosition2, DeviceUnitConverter.UnitType.Length, true);
        }

        /// <summary>
        /// Copy constructor; every field is a value type, so the new object is independent.
        /// </summary>
        public KCubeMMIParams(KCubeMMIParams KCubeMMIParams)
            : base(KCubeMMIParams)
        {
            _maxVelocity = KCubeMMIParams._maxVelocity;
            _acceleration = KCubeMMIParams._acceleration;
            _presetPosition1 = KCubeMMIParams._presetPosition1;
            _presetPosition2 = KCubeMMIParams._presetPosition2;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The maximum  velocity of the wheel
        /// </summary>
        public decimal MaxVelocity
        {
            get { return _maxVelocity; }
            // Held in real units; it is converted to device units only when a
            // KCubeMMIParams_DeviceUnit is built from this object.
            set { _maxVelocity = value; }
        }

        /// <summary>
        /// The acceleration of the wheel
        /// </summary>
        public decimal Acceleration
        {
            get { return _acceleration; }
            set { _acceleration = value; }
        }

        /// <summary>
        /// The first preset position
        /// </summary>
        public decimal PresetPosition1
        {
            get { return _presetPosition1; }
            // Held in real units and converted as a length, like PresetPosition2.
            set { _presetPosition1 = value; }
        }

        /// <summary>
        /// The second preset position
        /// </summary>
        public decimal PresetPosition2
        {
            get { return _presetPosition2; }
            set { _presetPosition2 = value; }
        }
        #endregion Properties 
    }
}
