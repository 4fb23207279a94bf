using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo
{
    /// <summary>
    /// With Pack = 1 the fields sit back to back: 2+2+4+4+4+4+2+4+2 gives 28 bytes. Reordering
    /// fields or changing their types shifts every offset after the change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct LUTparams
    {
        public short mode;                          // Operating mode: 0-single shot of 256 values; 1-repeated playback of LUT values.   
        public short cycleLength;                   // Number of LUT entries (values) to output per cycle.
        public uint numCycles;                     // Number of times LUT values sequence is to be repeated in repeated playback mode.
        public uint LUTValueDelay;                 // delay between outputting successive LUT values, ms.
        public uint preCycleDelay;                 // delay before outputting LUT values in a cycle, ms.
        public uint postCycleDelay;                // delay after outputting LUT entries in a cycle, ms.
        /// <summary>
        /// Signed, so a negative start puts the trigger before the value change.
        /// </summary>
        private short outTriggerStart;             // OutTrigger start time relative to LUTValueDelay. Negative means time before value change.                                               
        public uint outTriggerDuration;            // OutTrigger hold duration    
        private short numOutTriggerRepeat;         // number of values to outout trigger for; 0 if no out trigger required
    }

    /// <summary>
    /// Numbering starts at 1, so a zero value matches no member.
    /// </summary>
    public enum HubInputs : ushort   // wParam2 identifies the hub channel
    {
        HubInput_A = 1,       // Hub input A selection
        HubInput_B,           // Hub input B selection
        External_SMA,         // External SMA input
    }

    public enum PiezoControlMode : byte
    {
        OpenLoop = 0x01,      // Open loop position control
        ClosedLoop = 0x02     // Closed loop position control
    }

    /// <summary>
    /// Four two-byte fields give 8 bytes; Unused keeps Connector at offset 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoIOSettings
    {
        public AmpCurrentLimits CurrentLimit;		// Amp output current limit
        public AmpFilters AmpFilter;				// Amp output filter
        public short Unused;
        public BNCConnectors Connector;				// BNC Connector 
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoMMI
    {
        public MMIMode Mode;
        public MMIVoltageRange VoltageRange;
        public int Step;
        public MMIJoystickSense JoystickSense;
        public int Preset1;
        public int Preset2;
        public short DispIntensity;
        public short DisplayTimeout;
        public short DisplayDimIntensity;
        /// <summary>
        /// ByValTStr marshals as a fixed 8-character inline buffer, so the struct size does not
        /// depend on the string's length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string reserved;
    }

    /// <summary>
    /// Floats and shorts are mixed with no padding because of Pack = 1, giving 2+4+4+2+4+4+2 = 22
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoNotchParams
    {
        public short filterNo;         // 0 - Input signal low pass filter; 1 - notch filter 1; 2 - notch filter 2
        public float filter1Fc;        // Center frequency in in Hz
        public float filter1Q;         // Q factor of notch filter
        public short notchFilter1On;   // 1 - notch filter 1 is on; 0 - notch filter 1 is off
        public float filter2Fc;        // Center frequency in in Hz
        public float filter2Q;         // Q factor of notch filter
        public short notchFilter2On;   // 1 - notch filter 2 is on; 0 - notch filter 2 is off
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoOutputMaxVolts
    {
        public short Voltage;
        public short Flags;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoPIConsts
    {
        public short Proportional;
        public short Integral;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoPIDConsts
    {
        public float PIDConstsP;
        public float PIDConstsI;
        public float PIDConstsD;
        public float PIDConstsDFc;
        /// <summary>
        /// Single bytes right after the floats; with Pack = 1 the struct ends at 18 bytes with no
        /// trailing padding.
        /// </summary>
        public byte PIDDerivFilterOn;
        public byte PIDConstsIndex;
    }

    /// <summary>
    /// Two bytes and six ushorts make 14 bytes, with the reserved words holding the size fixed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoPIDCriteria
    {
        public byte CriteriaID;			 // unique identifier for pid criteria
        public byte UnusedByte;			 // unused						
        public ushort PIDConstIndex;        
        public ushort Priority;
        public ushort TargetErrorWindow;
        public ushort Reserved1;
        public ushort Reserved2;
        public ushort Reserved3;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoPPCIOSettings
    {
        public short controlSrc;				// control input source: 0 - external SMA; 1 - USB
        public short monitorOPSig;				// signal readable on MonitorOp output; 0 - force; 1 - position
        public short monitorOPBandwidth; 		// bandwidth of MonitorOp output; 0 - 100Hz LP; 1 - wideband (30kHz LP)		
        public short feedbackSrc;           	// external feedback signal connector: 0 - external SMA feedback input: 1 - Rear DSUB
        public short FPBrightness;          	// front panel brigtness: 0 - low; 1 - medium; 2 - high
        public short feedbackPolarity;      	// feedback input polarity; 0 - positive; 1 - negative
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoStatusStruct
    {
        public short Voltage;
        public short Position;
        public uint Status;
    }

    /// <summary>
    /// Same as PiezoStatusStruct but with OpticalSum inserted before Status, so Status moves from
    /// offset 4 to offset 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PPCExtendefPiezoStatusStruct
    {
        public short Voltage;
        public short Position;
        public ushort OpticalSum;
        public uint Status;
    }

    /// <summary>
    /// VoltageLimits and HubInputs are ushort-backed, so Unused starts at offset 4 and the struct
    /// is 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct PiezoTPZIO
    {
        public VoltageLimits VoltageLimit;						// Max HV output
        public HubInputs HunAnalogueInput;                      // External Analog input type
        public uint Unused;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoTrigger
    {
        public TriggerMode Trig1Mode;		// Trigger 1 mode
        public TrigPolarity Trig1Polarity;	// Trigger 1 polarity
        public TriggerMode Trig2Mode;		// Trigger 2 mode
        public TrigPolarity Trig2Polarity;	// Trigger 2 polarity
        /// <summary>
        /// Fixed 12-character inline buffer that pads the struct to a constant size; four ushort
        /// enums come before it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
        public string reserved;				// reserved
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrainGaugeMMI
    {
        public short DispIntensity;
        public short DisplayTimeout;
        public short DisplayDimIntensity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string reserved;
    }

    /// <summary>
    /// Its first six bytes match the start of StrainGaugeStatusStruct, so both read Reading and
    /// CalibrationCoefficient at the same offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrainGaugeReadingStruct
    {
        public short Reading;
        public ushort CalibrationCoefficient;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrainGaugeStatusStruct
    {
        public short Reading;
        public ushort CalibrationCoefficient;
        public uint Status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrainGaugeTPZIO
    {
        public HubInputs HubInput;
        public TSG_Display_Modes DisplayMode;
        public uint ForceCalib;
        public uint Unused;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrainGaugeTrigger
    {
        public TriggerMode Trig1Mode;
        public TrigPolarity Trig1Polarity;
        public TriggerMode Trig2Mode;
        public TrigPolarity Trig2Polarity;
        public int LowerLimit;
        public int UpperLimit;
        public short SmoothingSamples;
        /// <summary>
        /// Follows the same four trigger fields as PiezoTrigger, then the limits and smoothing
        /// count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string reserved;
    }

    /// <summary>
    /// The values 0 to 2 are implicit, so inserting a member renumbers the ones after it on the
    /// wire.
    /// </summary>
    public enum AmpCurrentLimits : short  // Limit Options
    {
        CurrentLimit_100mA,     //100 mAmps peak
        CurrentLimit_250mA,     //250 mAmps peak
        CurrentLimit_500mA      //500 mAmps peak

    }

    public enum AmpFilters : short    // filter options.
    {
        OutputFilter_10Hz,             // 10 Hz filter
        OutputFilter_100Hz,            // 100Hz filter
        OutputFilter_5KHz,             // 5kHz filter
        OutputFilter_None              // No filter.
    }

    public enum BNCConnectors : ushort
    {
        BNC_Mode_Trig = 0x0000,                  // analog filtered or abs position  
        /// <summary>
        /// 0xFFFF is all bits set in the ushort, and it is the only value besides zero.
        /// </summary>
        BNC_Mode_LVOUT = 0xFFFF            // 'pocket GPIO' interface 4 LV pulses on strain gauge inputs
    }

    public enum MMIMode : ushort
    {
        Voltage = 1,
        Jog = 2,
        Move = 3
    }

    public enum MMIVoltageRange : ushort
    {
        High = 1,
        Medium = 2,
        Low = 3
    }

    public enum MMIJoystickSense : ushort
    {
        Forward = 1,
        Reverse = 2
    }

    /// <summary>
    /// The values are not contiguous: outputs start at 10, so it should not be indexed as an array.
    /// </summary>
    public enum TriggerMode : ushort
    {
        Trig_Disabled = 0,
        Trig_IN_GPI = 1,
        Trig_StepUp = 2,
        Trig_StepDown = 3,
        Trig_OUT_GPO = 10
    }

    public enum TSG_Display_Modes : ushort
    {
        TSG_Undefined,               // Undefined reading
        TSG_Position,                // Position in microns
        TSG_Voltage,                 // Voltage in volts
        TSG_Force                    // Force in Newtons  
    }

    public enum TrigPolarity : ushort
    {
        Trig_Forward = 1,
        Trig_Reverse = 2
    }

    public enum VoltageLimits : ushort
    {
        VoltageLimit_75 = 1,
        VoltageLimit_100 = 2,
        VoltageLimit_150 = 3
    }
}
