using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using GenericMotorCLI = Thorlabs.MotionControl.GenericMotorCLI;
    /// <summary>
    /// Limit switch parameters base class.
    /// </summary>
    public abstract class LimitSwitchParametersBase
    {
        private LimitSettings.LimitSwitchAction _anticlockwiseHardwareLimit;
        private LimitSettings.LimitSwitchAction _clockwiseHardwareLimit;
        private LimitSettings.LimitSwitchAction _softLimitModes;

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParametersBase"/> class.
        /// </summary>
        /// <param name="limitSwitchParameters">The limit switch parameters to copy.</param>
        protected LimitSwitchParametersBase(LimitSwitchParametersBase limitSwitchParameters)
        {
            _anticlockwiseHardwareLimit = limitSwitchParameters._anticlockwiseHardwareLimit;
            _clockwiseHardwareLimit = limitSwitchParameters._clockwiseHardwareLimit;
            _softLimitModes = limitSwitchParameters._softLimitModes;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParametersBase"/> class for constructing defaults.
        /// </summary>
        protected LimitSwitchParametersBase() { }

        /// <summary>
        /// Gets or sets the anticlockwise hardware limit switch setting.
        /// </summary>
        public LimitSettings.LimitSwitchAction AnticlockwiseHardwareLimit
        {
            get { return _anticlockwiseHardwareLimit; }
            set { _anticlockwiseHardwareLimit = value; }
        }

        /// <summary>
        /// Gets or sets the clockwise hardware limit switch setting.
        /// </summary>
        public LimitSettings.LimitSwitchAction ClockwiseHardwareLimit
        {
            get { return _clockwiseHardwareLimit; }
            set { _clockwiseHardwareLimit = value; }
        }

        /// <summary>
        /// Gets or sets the software limit switch setting.
        /// </summary>
        public LimitSettings.LimitSwitchAction SoftLimitModes
        {
            get { return _softLimitModes; }
            set { _softLimitModes = value; }
        }
    }

    /// <summary>
    /// Limit switch parameters for devices measured in device units.
    /// </summary>
    public partial class LimitSwitchParameters_DeviceUnit : LimitSwitchParametersBase
    {
        private int _anticlockwisePosition;
        private int _clockwisePosition;

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="limitSwitchParameters">The limit switch parameters, converted with real world units.</param>
        /// <param name="deviceUnitConverter">The device unit converter instance.</param>
        public LimitSwitchParameters_DeviceUnit(LimitSwitchParameters limitSwitchParameters, DeviceUnitConverter deviceUnitConverter) : base(limitSwitchParameters)
        {
            decimal anticlockwisePosition = limitSwitchParameters.AnticlockwisePosition;
            int anticlockwisePositionDeviceUnits = deviceUnitConverter.RealToDeviceUnit(anticlockwisePosition,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _anticlockwisePosition = anticlockwisePositionDeviceUnits;

            decimal clockwisePosition = limitSwitchParameters.ClockwisePosition;
            // The clockwise position uses the same Length conversion as the anticlockwise one, so
            // both limits share one scale.
            int clockwisePositionDeviceUnits = deviceUnitConverter.RealToDeviceUnit(clockwisePosition,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _clockwisePosition = clockwisePositionDeviceUnits;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="limitSwitchParameters">The limit switch parameters to copy.</param>
        public LimitSwitchParameters_DeviceUnit(LimitSwitchParameters_DeviceUnit limitSwitchParameters) : base(limitSwitchParameters)
        {
            _anticlockwisePosition = limitSwitchParameters._anticlockwisePosition;
            _clockwisePosition = limitSwitchParameters._clockwisePosition;
        }

        
        /// <summary>
        /// Gets or sets the anticlockwise position.
        /// </summary>
        public int AnticlockwisePosition
        {
            get { return _anticlockwisePosition; }
            set { _anticlockwisePosition = value; }
        }

        /// <summary>
        /// Gets or sets the clockwise position.
        /// </summary>
        public int ClockwisePosition
        {
            get { return _clockwisePosition; }
            set { _clockwisePosition = value; }
        }
    }

    /// <summary>
    /// Limit switch parameters for devices, measured in real world units.
    /// </summary>
    public class LimitSwitchParameters : LimitSwitchParametersBase
    {
        private decimal _anticlockwisePosition; // Real world units (mm)
        private decimal _clockwisePosition; // Real world units (mm)

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParameters"/> class.
        /// </summary>
        /// <param name="limitSwitchParameters">The limitSwitchParameters to convert to real world units.</param>
        /// <param name="deviceUnitConverter">The device unit converter instance.</param>
        public LimitSwitchParameters(LimitSwitchParameters_DeviceUnit limitSwitchParameters, DeviceUnitConverter deviceUnitConverter) : base(limitSwitchParameters)
        {
            
            int anticlockwisePositionDeviceUnits = limitSwitchParameters.AnticlockwisePosition;
            decimal anticlockwisePositionRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(anticlockwisePositionDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _anticlockwisePosition = anticlockwisePositionRealValue;

            int clockwisePositionDeviceUnits = limitSwitchParameters.ClockwisePosition;
            // Each position is converted on its own; no ordering between the anticlockwise and
            // clockwise limits is checked here.
            decimal clockwisePositionRealValue = deviceUnitConverter.DeviceUnitToRoundedReal(clockwisePositionDeviceUnits,
                GenericMotorCLI.DeviceUnitConverter.UnitType.Length, true);
            _clockwisePosition = clockwisePositionRealValue;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LimitSwitchParameters"/> class.
        /// </summary>
        /// <param name="limitSwitchParameters">The limitSwitchParameters to copy.</param>
        public LimitSwitchParameters(LimitSwitchParameters limitSwitchParameters) : base(limitSwitchParameters)
        {
            _anticlockwisePosition = limitSwitchParameters._anticlockwisePosition;
            _clockwisePosition = limitSwitchParameters._clockwisePosition;
        }

        /// <summary>
        /// Gets or sets the anticlockwise position.
        /// </summary>
        public decimal AnticlockwisePosition
        {
            get { return _anticlockwisePosition; }
            set { _anticlockwisePosition = value; }
        }

        /// <summary>
        /// Gets or sets the clockwise position.
        /// </summary>
        public decimal ClockwisePosition
        {
            get { return _clockwisePosition; }
            set { _clockwisePosition = value; }
        }
    }
}
