namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    using System;
    using Thorlabs.MotionControl.PrivateInternal.Internal;

    /// <summary>
    /// Analog Monitor Config Settings Data structure.
    /// </summary>
    public class AnalogMonitorConfigSettingsData : IIndexed, IDefaultValueProvider<AnalogMonitorConfigSettingsData>, ICloneable<AnalogMonitorConfigSettingsData>
    {
        /// <summary>
        /// The backing fields except _offSet are public, so they can be changed without going
        /// through the properties.
        /// </summary>
        public UInt16 _motorChannelNo;
        public byte _monitorNo;
        /// <summary>
        /// MonitorVariable reads and writes this field.
        /// </summary>
        public MOD_AnalogMonitorVariableTypes _monitorVaiable;
        public UInt32 _scale;
        private UInt32 _offSet;

        /// <summary>
        /// Gets or sets the motor channel number
        /// </summary>
        public UInt16 MotorChannelNo { get { return this._motorChannelNo; } set { this._motorChannelNo = value; } }
        /// <summary>
        /// Gets or sets the monitor number.
        /// </summary>
        public byte MonitorNo { get { return this._monitorNo; } set { this._monitorNo = value; } }
        /// <summary>
        /// Gets the index.
        /// </summary>
        public byte Index { get { return this._monitorNo; } set { this._monitorNo = value; } }
        /// <summary>
        /// Gets or sets the monitor variablr
        /// </summary>
        public MOD_AnalogMonitorVariableTypes MonitorVariable { get { return this._monitorVaiable; } set { this._monitorVaiable = value; } }
        /// <summary>
        /// Scale to use for the conversion.
        /// </summary>
        public UInt32 Scale { get { return this._scale; } set { this._scale = value; } }
        /// <summary>
        /// Offset to use for the conversion
        /// </summary>
        public UInt32 Offset { get => _offSet;  set => _offSet = value; }

        /// <summary>
        /// MemberwiseClone suffices because every field is a value type, so the copy shares no
        /// state with the original.
        /// </summary>
        public AnalogMonitorConfigSettingsData Clone()
        {
            return this.MemberwiseClone() as AnalogMonitorConfigSettingsData;
        }

        /// <summary>
        /// Default values are motor channel 1, monitor 0, position-error variable, and offset and
        /// scale of 1000.
        /// </summary>
        public AnalogMonitorConfigSettingsData GetDefaultValues()
        {
            AnalogMonitorConfigSettingsData result = new AnalogMonitorConfigSettingsData();

            // Index and MonitorNo share the _monitorNo field, so this line and the next set the
            // same value.
            result.Index = 0;
            result.MonitorNo = 0;
            result.MotorChannelNo = 1;
            result.MonitorVariable = MOD_AnalogMonitorVariableTypes.MOD_MONITORVAR_POSERROR;                
            result.Offset = 1000;
            result.Scale = 1000;

            return result;
        }

        /// <summary>
        /// MonitorNo is not compared separately, but Index covers it because both use _monitorNo. A
        /// null argument throws.
        /// </summary>
        public bool Equals(AnalogMonitorConfigSettingsData that)
        {
            return that.MotorChannelNo == MotorChannelNo &&
                   that.MonitorVariable == MonitorVariable &&
                   that.Offset == Offset &&
                   this.Scale == that.Scale &&
                   that.Index == Index;
        }
    }
}
