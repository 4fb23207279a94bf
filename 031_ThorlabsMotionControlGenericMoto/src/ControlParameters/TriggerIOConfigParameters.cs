using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// Shared trigger fields for the real-world and device-unit variants; none of these fields
    /// needs unit conversion, so the subclasses copy them unchanged.
    /// </summary>
    public abstract class TriggerIOConfigParametersBase
    {
        /// <summary>
        /// Clone a ITriggerParams 
        /// </summary>
        /// <param name="triggerParams">trigger params to clone</param>
        public TriggerIOConfigParametersBase(TriggerIOConfigParametersBase triggerParams)
        {
            // Copying from the base type lets a device-unit instance seed a real-world one and the
            // reverse, since both derive from this class.
            this._pulseCountFwd = triggerParams._pulseCountFwd;
            this._pulseCountRev = triggerParams._pulseCountRev;
            this._pulseWidth = triggerParams._pulseWidth;
            this._cycleCount = triggerParams._cycleCount;
            this._triggerInMode = triggerParams._triggerInMode;
            this._triggerInPolarity = triggerParams._triggerInPolarity;
            this._triggerOutMode = triggerParams._triggerOutMode;
            this._triggerOutPolarity = triggerParams._triggerOutPolarity;
            this._inputSource = triggerParams._inputSource;
        }

        /// <summary>
        /// Initialize a new TriggerIOParameters class in real-world units
        /// </summary>
        public TriggerIOConfigParametersBase()
        {
        }

        /// <summary>
        /// Gets or sets the mode in which the start position encoder triggers
        /// the start position input pulse.
        /// </summary>
        public TriggerInModeType TriggerInMode
        {
            get { return _triggerInMode; }
            set { _triggerInMode = value; }
        }

        /// <summary>
        /// Gets or sets the polarity of the start position input pulse.
        /// </summary>
        public PolarityType TriggerInPolarity
        {
            get { return _triggerInPolarity; }
            set { _triggerInPolarity = value; }
        }

        /// <summary>
        /// Gets or sets the mode in which the port is triggered.
        /// </summary>
        public TriggerOutModeType TriggerOutMode
        {
            get { return _triggerOutMode; }
            set { _triggerOutMode = value; }
        }

        /// <summary>
        /// Gets or sets the polarity of the output pulse triggered at end position encoder.
        /// </summary>
        public PolarityType TriggerOutPolarity
        {
            get { return _triggerOutPolarity; }
            set { _triggerOutPolarity = value; }
        }

        /// <summary>
        /// InputSource, the pulse counts, PulseWidth and CycleCount are copied as raw values in
        /// both unit forms.
        /// </summary>
        public short InputSource
        {
            get { return this._inputSource; }
            set { this._inputSource = value; }
        }

        public int PulseCountFwd
        {
            get { return _pulseCountFwd; }
            set { _pulseCountFwd = value; }
        }

        public int PulseCountRev
        {
            get { return _pulseCountRev; }
            set { _pulseCountRev = value; }
        }

        public int PulseWidth
        {
            get { return _pulseWidth; }
            set { _pulseWidth = value; }
        }

        public int CycleCount
        {
            get { return _cycleCount; }
            set { _cycleCount = value; }
        }

        /// <summary>
        /// With the parameterless constructor every field starts at its default: zero or the enum's
        /// zero value.
        /// </summary>
        private int _pulseCountFwd;
        private int _pulseCountRev;
        private int _pulseWidth;
        private int _cycleCount;
        private TriggerInModeType _triggerInMode;
        private PolarityType _triggerInPolarity;
        private TriggerOutModeType _triggerOutMode;
        private PolarityType _triggerOutPolarity;
        private short _inputSource;

    }

    public class TriggerIOConfigParameters : TriggerIOConfigParametersBase
    {
        /// <summary>
        /// Converts to TriggerIOConfigParameters from device units to physical units
        /// </summary>
        /// <param name="triggerIOParameters"></param>
        /// <param name="deviceUnitConverter"></param>
        public TriggerIOConfigParameters(TriggerIOConfigParameters_DeviceUnit triggerIOParameters, DeviceUnitConverter deviceUnitConverter) : base(triggerIOParameters)
        {
            // Start positions and intervals all use Length scaling and are rounded to real-world
            // units.
            this._intervalFwd = deviceUnitConverter.DeviceUnitToRoundedReal(triggerIOParameters.IntervalFwd, DeviceUnitConverter.UnitType.Length, true);
            this._startPositionFwd = deviceUnitConverter.DeviceUnitToRoundedReal(triggerIOParameters.StartPositionFwd, DeviceUnitConverter.UnitType.Length, true);
            this._intervalRev = deviceUnitConverter.DeviceUnitToRoundedReal(triggerIOParameters.IntervalRev, DeviceUnitConverter.UnitType.Length, true);
            this._startPositionRev = deviceUnitConverter.DeviceUnitToRoundedReal(triggerIOParameters.StartPositionRev, DeviceUnitConverter.UnitType.Length, true);
        }

        /// <summary>
        /// Clone a ITriggerParams 
        /// </summary>
        /// <param name="triggerIOParameters">trigger params to clone</param>
        public TriggerIOConfigParameters(TriggerIOConfigParameters triggerIOParameters) : base(triggerIOParameters)
        {
            // Derived fields are copied here; the base constructor has already copied the shared
            // ones.
            this._intervalFwd = triggerIOParameters._intervalFwd;
            this._startPositionFwd = triggerIOParameters._startPositionFwd;
            this._intervalRev = triggerIOParameters._intervalRev;
            this._startPositionRev = triggerIOParameters._startPositionRev;
        }

        /// <summary>
        /// Gets or sets the start position for forward moves
        /// </summary>
        public decimal StartPositionFwd
        {
            get { return _startPositionFwd; }
            set { _startPositionFwd = value; }
        }

        /// <summary>
        /// Gets or sets the start position for reverse moves
        /// </summary>
        public decimal StartPositionRev
        {
            get { return _startPositionRev; }
            set { _startPositionRev = value; }
        }

        /// <summary>
        /// Gets or sets the interval for output pulse triggered at forward motion.
        /// </summary>
        public decimal IntervalFwd
        {
            get { return _intervalFwd; }
            set { _intervalFwd = value; }
        }

        /// <summary>
        /// Gets or sets the interval for output pulse triggered at reverse motion.
        /// </summary>
        public decimal IntervalRev
        {
            get { return _intervalRev; }
            set { _intervalRev = value; }
        }

        private decimal _startPositionFwd; 
        private decimal _intervalFwd;
        private decimal _startPositionRev;
        private decimal _intervalRev;
    }

    public class TriggerIOConfigParameters_DeviceUnit : TriggerIOConfigParametersBase
    {
        /// <summary>
        /// Converts to TriggerIOConfigParameters_DeviceUnit from physical units to device units
        /// </summary>
        /// <param name="triggerIOParameters"></param>
        /// <param name="deviceUnitConverter"></param>
        public TriggerIOConfigParameters_DeviceUnit(TriggerIOConfigParameters triggerIOParameters, DeviceUnitConverter deviceUnitConverter) : base(triggerIOParameters)
        {
            // RealToDeviceUnit's result is stored directly in int fields, so positions and
            // intervals are held as whole counts.
            this._intervalFwd = deviceUnitConverter.RealToDeviceUnit(triggerIOParameters.IntervalFwd, DeviceUnitConverter.UnitType.Length, true);
            this._startPositionFwd = deviceUnitConverter.RealToDeviceUnit(triggerIOParameters.StartPositionFwd, DeviceUnitConverter.UnitType.Length, true);
            this._intervalRev = deviceUnitConverter.RealToDeviceUnit(triggerIOParameters.IntervalRev, DeviceUnitConverter.UnitType.Length, true);
            this._startPositionRev = deviceUnitConverter.RealToDeviceUnit(triggerIOParameters.StartPositionRev, DeviceUnitConverter.UnitType.Length, true);
        }

        /// <summary>
        /// Clone a ITriggerParams 
        /// </summary>
        /// <param name="triggerIOParameters">trigger params to clone</param>
        public TriggerIOConfigParameters_DeviceUnit(TriggerIOConfigParameters_DeviceUnit triggerIOParameters) : base(triggerIOParameters)
        {
            this._intervalFwd = triggerIOParameters._intervalFwd;
            this._startPositionFwd = triggerIOParameters._startPositionFwd;
            this._intervalRev = triggerIOParameters._intervalRev;
            this._startPositionRev = triggerIOParameters._startPositionRev;
        }

        /// <summary>
        /// Gets or sets the start position for forward moves
        /// </summary>
        public int StartPositionFwd
        {
            get { return _startPositionFwd; }
            set { _startPositionFwd = value; }
        }

        /// <summary>
        /// Gets or sets the start position for reverse moves
        /// </summary>
        public int StartPositionRev
        {
            get { return _startPositionRev; }
            set { _startPositionRev = value; }
        }

        /// <summary>
        /// Gets or sets the interval for output pulse triggered at forward motion.
        /// </summary>
        public int IntervalFwd
        {
            get { return _intervalFwd; }
            set { _intervalFwd = value; }
        }

        /// <summary>
        /// Gets or sets the interval for output pulse triggered at reverse motion.
        /// </summary>
        public int IntervalRev
        {
            get { return _intervalRev; }
            set { _intervalRev = value; }
        }

        /// <summary>
        /// These hold controller counts, while TriggerIOConfigParameters keeps the same values as
        /// decimals in real-world units.
        /// </summary>
        private int _startPositionFwd;
        private int _intervalFwd;
        private int _startPositionRev;
        private int _intervalRev;
    }
}
