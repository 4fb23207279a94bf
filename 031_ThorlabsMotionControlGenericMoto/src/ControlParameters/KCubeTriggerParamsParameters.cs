namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The KCubeTriggerParamsParameters object is used when reading or setting the parameter settings associated with the perameters 
    /// of a dedicated KCube stepper motor controller.
    /// </summary>
    public class KCubeTriggerParamsParameters
    {
        #region Fields

        private decimal _triggerStartPositionFwd;
        private decimal _triggerIntervalFwd;
        private short _triggerPulseCountFwd;
        private decimal _triggerStartPositionRev;
        private decimal _triggerIntervalRev;
        private short _triggerPulseCountRev;
        private short _triggerPulseWidth;
        private short _cycleCount;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Lengths pass through DeviceUnitToRoundedReal, so the decimals may differ slightly from
        /// the value first set; counts, pulse width and cycle count are cast to short and wrap
        /// outside -32768 to 32767.
        /// </summary>
        public KCubeTriggerParamsParameters(KCubeTriggerParamsParameters_DeviceUnit KCubeTriggerParamsParameters, DeviceUnitConverter deviceUnitConverter)
        {
            _triggerPulseCountFwd = (short)KCubeTriggerParamsParameters.TriggerCountFwd;
            _triggerIntervalFwd = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeTriggerParamsParameters.TriggerIntervalFwd, DeviceUnitConverter.UnitType.Length, true);
            _triggerStartPositionFwd = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeTriggerParamsParameters.TriggerStartPositionFwd, DeviceUnitConverter.UnitType.Length, true);
            _triggerPulseCountRev = (short)KCubeTriggerParamsParameters.TriggerCountRev;
            _triggerIntervalRev = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeTriggerParamsParameters.TriggerIntervalRev, DeviceUnitConverter.UnitType.Length, true);
            _triggerStartPositionRev = deviceUnitConverter.DeviceUnitToRoundedReal(KCubeTriggerParamsParameters.TriggerStartPositionRev, DeviceUnitConverter.UnitType.Length, true);
            _triggerPulseWidth = (short)KCubeTriggerParamsParameters.TriggerPulseWidth;
            _cycleCount = (short)KCubeTriggerParamsParameters.CycleCount;
        }

        /// <summary>
        /// Copy constructor; every field is a value type, so nothing is shared with the source.
        /// </summary>
        public KCubeTriggerParamsParameters(KCubeTriggerParamsParameters KCubeTriggerParamsParameters)
        {
            _triggerPulseCountFwd = KCubeTriggerParamsParameters._triggerPulseCountFwd;
            _triggerIntervalFwd = KCubeTriggerParamsParameters._triggerIntervalFwd;
            _triggerStartPositionFwd = KCubeTriggerParamsParameters._triggerStartPositionFwd;
            _triggerPulseCountRev = KCubeTriggerParamsParameters._triggerPulseCountRev;
            _triggerIntervalRev = KCubeTriggerParamsParameters._triggerIntervalRev;
            _triggerStartPositionRev = KCubeTriggerParamsParameters._triggerStartPositionRev;
            _triggerPulseWidth = KCubeTriggerParamsParameters._triggerPulseWidth;
            _cycleCount = KCubeTriggerParamsParameters._cycleCount;
        }

        /// <summary>
        /// Leaves all fields at zero; per the CycleCount summary, zero cycles means infinite
        /// cycles.
        /// </summary>
        public KCubeTriggerParamsParameters() { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The forward start position
        /// </summary>
        public decimal TriggerStartPositionFwd
        {
            get { return _triggerStartPositionFwd; }
            set { _triggerStartPositionFwd = value; }
        }
        /// <summary>
        /// The reverse start position.
        /// </summary>
        public decimal TriggerStartPositionRev
        {
            get { return _triggerStartPositionRev; }
            set { _triggerStartPositionRev = value; }
        }
        /// <summary>
        /// The forward trigger interval.
        /// </summary>
        public decimal TriggerIntervalFwd
        {
            get { return _triggerIntervalFwd; }
            set { _triggerIntervalFwd = value; }
        }
        /// <summary>
        /// The reverse trigger interval
        /// </summary>
        public decimal TriggerIntervalRev
        {
            get { return _triggerIntervalRev; }
            set { _triggerIntervalRev = value; }
        }
        /// <summary>
        /// The forward trigger pulse count.
        /// </summary>
        public int TriggerCountFwd
        {
            get { return _triggerPulseCountFwd; }
            // The cast to short wraps values outside -32768 to 32767, for example 40000 reads back
            // as -25536.
            set { _triggerPulseCountFwd = (short)value; }
        }
        /// <summary>
        /// The reverse trigger pulse count.
        /// </summary>
        public int TriggerCountRev
        {
            get { return _triggerPulseCountRev; }
            // Same short cast and wrap as the forward count.
            set { _triggerPulseCountRev = (short)value; }
        }
        /// <summary>
        /// The trigger pulse width.
        /// </summary>
        public int TriggerPulseWidth
        {
            get { return _triggerPulseWidth; }
            // Pulse width is narrowed to short here even though the device-unit class holds an
            // int.
            set { _triggerPulseWidth = (short)value; }
        }
        /// <summary>
        /// The cycle count.
        /// Defines the number of trigger cycles (each will be from FWD to REV position and back again) before the trigger output will disble. 
        /// Set to zero for infinite cycles.
        /// </summary>
        public int CycleCount
        {
            get { return _cycleCount; }
            // Narrowed to short like the other counts; zero keeps its infinite-cycle meaning.
            set { _cycleCount = (short)value; }
        }
        #endregion Properties

    }
}
