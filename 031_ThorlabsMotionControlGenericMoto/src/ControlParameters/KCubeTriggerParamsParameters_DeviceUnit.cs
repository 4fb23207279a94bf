/*
 * Holds a KCube controller's trigger timing settings in integer device units, the form the
 * real-unit KCubeTriggerParamsParameters is converted to and from through a DeviceUnitConverter.
 * The converting constructor turns the four start and interval values into device units as lengths
 * and copies the counts, pulse width and cycle count across unconverted. A second constructor
 * copies another instance field by field, and the parameterless one leaves every value at zero.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    /// <summary>
    /// The KCubeTriggerParamsParameters_DeviceUnit object is used when reading or setting the parameter settings associated with the parameters 
    /// of a dedicated KCube stepper motor controller.
    /// </summary>
    public class KCubeTriggerParamsParameters_DeviceUnit
    {
        #region Fields

        /// <summary>
        /// Start positions and intervals are lengths already converted by the DeviceUnitConverter,
        /// so they are device counts rather than real distances.
        /// </summary>
        private int _triggerStartPositionFwd;
        private int _triggerIntervalFwd;
        /// <summary>
        /// Pulse counts are kept as short here, as in the real-unit class, although their
        /// properties take and return int.
        /// </summary>
        private short _triggerPulseCountFwd;
        private int _triggerStartPositionRev;
        private int _triggerIntervalRev;
        private short _triggerPulseCountRev;
        /// <summary>
        /// Pulse width and cycle count are int here, but the real-unit class stores them as short,
        /// so a value beyond the short range changes when converted back.
        /// </summary>
        private int _triggerPulseWidth;
        private int _cycleCount;

        #endregion Fields

        #region Constructors

        public KCubeTriggerParamsParameters_DeviceUnit(KCubeTriggerParamsParameters KCubeTriggerParamsParameters, DeviceUnitConverter deviceUnitConverter)
        {
            // The real-unit count is already a short widened to int, so this cast keeps its value.
            _triggerPulseCountFwd = (short)KCubeTriggerParamsParameters.TriggerCountFwd;
            // All four distance values go through the same Length conversion; the order of these
            // assignments does not matter because none reads another.
            _triggerIntervalFwd = deviceUnitConverter.RealToDeviceUnit(KCubeTriggerParamsParameters.TriggerIntervalFwd, DeviceUnitConverter.UnitType.Length, true);
            _triggerStartPositionFwd = deviceUnitConverter.RealToDeviceUnit(KCubeTriggerParamsParameters.TriggerStartPositionFwd, DeviceUnitConverter.UnitType.Length, true);
            _triggerPulseCountRev = (short)KCubeTriggerParamsParameters.TriggerCountRev;
            _triggerIntervalRev = deviceUnitConverter.RealToDeviceUnit(KCubeTriggerParamsParameters.TriggerIntervalRev, DeviceUnitConverter.UnitType.Length, true);
            _triggerStartPositionRev = deviceUnitConverter.RealToDeviceUnit(KCubeTriggerParamsParameters.TriggerStartPositionRev, DeviceUnitConverter.UnitType.Length, true);
            // Pulse width and cycle count are passed through as plain numbers with no unit
            // conversion.
            _triggerPulseWidth = KCubeTriggerParamsParameters.TriggerPulseWidth;
            _cycleCount = KCubeTriggerParamsParameters.CycleCount;
        }

        /// <summary>
        /// Every field is a value type, so the copy and the source can be changed independently.
        /// </summary>
        public KCubeTriggerParamsParameters_DeviceUnit(KCubeTriggerParamsParameters_DeviceUnit KCubeTriggerParamsParameters)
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

        public KCubeTriggerParamsParameters_DeviceUnit() { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The forward start position
        /// </summary>
        public int TriggerStartPositionFwd
        {
            get { return _triggerStartPositionFwd; }
            set { _triggerStartPositionFwd = value; }
        }
        /// <summary>
        /// The reverse start position
        /// </summary>
        public int TriggerStartPositionRev
        {
            get { return _triggerStartPositionRev; }
            set { _triggerStartPositionRev = value; }
        }
        /// <summary>
        /// The forward trigger interval
        /// </summary>
        public int TriggerIntervalFwd
        {
            get { return _triggerIntervalFwd; }
            set { _triggerIntervalFwd = value; }
        }
        /// <summary>
        /// The reverse trigger interval
        /// </summary>
        public int TriggerIntervalRev
        {
            get { return _triggerIntervalRev; }
            set { _triggerIntervalRev = value; }
        }
        /// <summary>
        /// The forward trigger pulse count
        /// </summary>
        public int TriggerCountFwd
        {
            get { return _triggerPulseCountFwd; }
            // The setter narrows to short, so in the default unchecked context 40000 is stored as
            // 40000 - 65536 = -25536 and read back as that.
            set { _triggerPulseCountFwd = (short)value; }
        }
        /// <summary>
        /// The reverse trigger pulse count
        /// </summary>
        public int TriggerCountRev
        {
            get { return _triggerPulseCountRev; }
            set { _triggerPulseCountRev = (short)value; }
        }
        /// <summary>
        /// The trigger pulse width
        /// </summary>
        public int TriggerPulseWidth
        {
            get { return _triggerPulseWidth; }
            // No narrowing here, unlike the count setters, so any int is kept as given.
            set { _triggerPulseWidth = value; }
        }
        /// <summary>
        /// The cycle count
        /// </summary>
        public int CycleCount
        {
            get { return _cycleCount; }
            set { _cycleCount = value; }
        }
        #endregion Properties

    }
}
