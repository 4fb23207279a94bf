/*
 * Defines the binary parameter, reading and settings blocks and the code values for the simulated
 * NanoTrak devices. Structs use sequential layout with Pack = 1, so fields sit back to back in
 * declared order. Nested structs such as NT_HVComponent and NT_TIAReading are embedded inline at
 * their own packed size. Several enums reuse names with different numbers (NT_Mode, NT_ModeX,
 * NT_State), so values must be mapped by meaning, not cast by number, when moving between them.
 */
using System.Runtime.InteropServices;


namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericNanoTrak
{
    public enum BNT_BNCTriggerModes : short
    {
        NT_BNCModeTrigger = 0x00,
        /// <summary>
        /// -1 is written because the enum is short-based and the literal 0xffff does not fit a
        /// signed 16-bit type. The bit pattern is the same.
        /// </summary>
        NT_BNCModeLVOut   = -1,       // 0xffff
    }

    /// <summary>
    /// Codes run from 0 to 2 and are not milliamp values. The current appears only in the member
    /// name.
    /// </summary>
    public enum BNT_CurrentLimit : short
    {
        NT_CurrentLimit_100mA  = 0x00,
        NT_CurrentLimit_250mA  = 0x01,
        NT_CurrentLimit_500mA  = 0x02
    }

    /// <summary>
    /// DC is zero, so a zero-filled field selects DC feedback.
    /// </summary>
    public enum BNT_FeedbackSignalSelection : short
    {
        NT_FeedbackSignalDC   = 0x00,
        NT_FeedbackSignalAC   = -1,    // 0xffff
    }

    /// <summary>
    /// Five 2-byte fields, 10 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BNT_IO_Settings
    {
        public short channel;
        public BNT_CurrentLimit amplifierCurrentLimit;
        public BNT_OutputLowPassFilter amplifierLowPassFilter;
        public BNT_FeedbackSignalSelection feedbackSignal;
        public BNT_BNCTriggerModes BNCtriggerOrLowVoltageOut;
    }

    public enum BNT_OutputLowPassFilter : short
    {
        NT_OutputFilter_10Hz   = 0x00,
        NT_OutputFilter_100Hz  = 0x01,
        NT_OutputFilter_5kHz   = 0x02,
        NT_OutputFilter_None   = 0x03
    }

    /// <summary>
    /// 26 bytes: the 4-byte position pair, a 2-byte diameter at 4, the 10-byte TIA reading at 6, a
    /// 4-byte status at 16, the gain at 20 and the 4-byte phase pair at 22.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedNanoTrakReading
    {
        public NT_HVComponent       _position;
        public ushort               _circleDiameter;
        public NT_TIAReading        _reading;
        public uint                 _status;
        public short                _tiaGain;
        public NT_HVComponent _phaseCompensation;
    }

    /// <summary>
    /// Begins like FixedNanoTrakReading, but the TIA reading follows directly at offset 4, giving
    /// 14 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedNanoTrakReading2
    {
        public NT_HVComponent       _position;
        public NT_TIAReading        _reading;
    }

    /// <summary>
    /// Each channel's flag sits in its own nibble, so selecting both gives 0x0011 and zero means
    /// neither.
    /// </summary>
    [System.Flags]
    public enum KNA_HighVoltageRange : short
    {
        NT_HighVoltageRangeNone = 0x0000,
        CH1_HV_150 = 0x0001,
        CH2_HV_150 = 0x0010
    }

    /// <summary>
    /// Flag bits 0x0001, 0x0010 and 0x0100 combine, e.g. ExtIn_IO1 | EnableInputACBoost = 0x0101.
    /// Zero means no connection.
    /// </summary>
    [System.Flags]
    public enum KNA_HighVoltageRoute : short
    {
        NT_IO2NoConnection = 0x0000,
        ExtIn_IO1 = 0x0001,
        ExtOut_IO1 = 0x0010,
        EnableInputACBoost = 0x0100,
    }

    /// <summary>
    /// Four 2-byte codes, 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KNA_IOSettings
    {
        public KNA_VoltageRange lowVoltageOutRange;
        public KNA_OutputVoltageRoute lowVoltageOutputRoute;
        public KNA_HighVoltageRange highVoltageOutRange;
        public KNA_HighVoltageRoute highVoltageOutputRoute;
    }

    public enum KNA_MMIWheelSpeed : short
    {
        Low             = 0x00,
        Medium          = 0x01,
        High            = 0x02,
    }

    /// <summary>
    /// Only one route is named, so any other value read into this field is not a member.
    /// </summary>
    public enum KNA_OutputVoltageRoute : short
    {
        NT_IO1Only   = 0x01
    }

    /// <summary>
    /// Input-side codes run from 0x00 to 0x03, and output-side codes start at 0x0A.
    /// </summary>
    public enum KNA_TriggerMode : short
    {
        Disabled = 0x00,
        Input    = 0x01,
        Track    = 0x02,
        Home     = 0x03,
        Output   = 0x0A,
        TrackingActive = 0x0B
    }

    public enum KNA_TriggerPolarity : short
    {
        High = 0x01,
        Low  = 0x02
    }

    /// <summary>
    /// Holds only the 10 V value, using the same number, 0x02, as NT_VoltageRange_10v.
    /// </summary>
    public enum KNA_VoltageRange : short
    {
        NT_VoltageRange_10v = 0x02,
    }

    /// <summary>
    /// 100 bytes: the 2-byte line number, the 2-byte range, then 96 raw scan bytes embedded inline.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KNA_XYSCANLINE
    {
        public short ScanLine;
        public NT_TIARange Range;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
        public byte[] ScanData;
    }

    /// <summary>
    /// 16 bytes: two 2-byte fields, then a 12-byte reserved string that keeps at most 11 characters
    /// plus its terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MMIParams
    {
        public KNA_MMIWheelSpeed WheelStep;
        public short DisplayIntensity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string reserved;
    }

    /// <summary>
    /// Values are 1-based, so zero names no adjustment.
    /// </summary>
    public enum NT_CircleAdjustment : short
    {
        NT_LinearCircleAdjustment = 1,
        NT_LogCircleAdjustment = 2,
        NT_SquareCircleAdjustment = 3,
        NT_CubeCircleAdjustment = 4,
    }

    /// <summary>
    /// Sixteen shorts embedded inline, 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_CircleDiameterLUT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public short[] LUTdiameter;
    }

    public enum NT_CircleDiameterMode : short
    {
        NT_ParameterCircleMode = 1,
        NT_AbsPowerCircleMode = 2,
        NT_LUTCircleMode = 3,
    }

    /// <summary>
    /// 12 bytes: mode at 0, four ushorts from offset 2 to 8, and algorithmAdjustment at 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_CircleParameters
    {
        public NT_CircleDiameterMode mode;
        public ushort diameter; //in DAC counts
        public ushort samplesPerRevolution;
        public ushort minDiameter; //in DAC counts
        public ushort maxDiameter; //in DAC counts
        public NT_CircleAdjustment algorithmAdjustment;
    }
    public enum NT_ControlMode : short
    {
        NT_ControlModeUndefined = 0x00,
        NT_OpenLoop              = 0x01,
        NT_ClosedLoop            = 0x02,
        NT_OpenLoopSmoothed      = 0x03,
        NT_ClosedLoopSmoothed    = 0x04,
    }

    public enum NT_FeedbackSource : short
    {
        NT_FeedbackSourceUndefined = 0x00,
        NT_TIA                     = 0x01,
        NT_BNC_1v                  = 0x02,
        NT_BNC_2v                  = 0x03,
        NT_BNC_5v                  = 0x04,
        NT_BNC_10v                 = 0x05
    }

    /// <summary>
    /// Both fields are raw shorts. controlMode is not typed as NT_ControlMode, so any short value
    /// passes through.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_GainParameters
    {
        public short controlMode;
        public short gain;
    }

    /// <summary>
    /// Two ushorts, 4 bytes. This pair is embedded inline as both the position and the phase fields
    /// of FixedNanoTrakReading.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_HVComponent
    {
        public ushort horizontalComponent;
        public ushort verticalComponent;
    }

    /// <summary>
    /// Four 2-byte fields, 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_IOSettings
    {
        public NT_VoltageRange lowVoltageOutRange;
        public NT_OutputVoltageRoute lowVoltageOutputRoute;
        public short notYetInUse;
        public short unused;
    }

    /// <summary>
    /// Five 2-byte filter codes, 10 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_LowPassFilterParameters
    {
        public NT_LowPassFrequency param1;
        public NT_LowPassFrequency param2;
        public NT_LowPassFrequency param3;
        public NT_LowPassFrequency param4;
        public NT_LowPassFrequency param5;
    }

    public enum NT_LowPassFrequency : short
    {
        NT_LowPassNone  = 0x00,
        NT_LowPass_1Hz  = 0x01,
        NT_LowPass_3Hz  = 0x02,
        NT_LowPass_10Hz  = 0x03,
        NT_LowPass_30Hz  = 0x04,
        NT_LowPass_100Hz  = 0x05
    }

    public enum NT_Mode : short
    {
        NT_ModeUndefined    = 0x00,
        NT_Piezo            = 0x01,
        NT_Latch            = 0x02,
        NT_Tracking         = 0x03,
        NT_HorizontalTracking = 0x04,
        NT_VerticalTracking = 0x05,
    }
   
    /// <summary>
    /// Shares member names with NT_Mode but numbers them from 1. NT_Tracking is 0x03 in NT_Mode and
    /// 0x01 here, so a value cast across the two by number names a different mode.
    /// </summary>
    public enum NT_ModeX : short
    {
        NT_Tracking           = 0x01,
        NT_HorizontalTracking = 0x02,
        NT_VerticalTracking   = 0x03,
    }

    public enum NT_OddOrEven : short
    {
        NT_OddAndEven = 1,
        NT_Odd        = 2,
        NT_Even       = 3,
    }

    public enum NT_OutputVoltageRoute : short
    {
        NT_SMAOnly  = 0x01,
        NT_HubOrSMA = 0x02,
    }

    /// <summary>
    /// 6 bytes: the 2-byte Mode, then the 4-byte pair inline. This struct is internal, unlike the
    /// others in this file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NT_PhaseCompensationPars
    {
        // ReSharper disable once NotAccessedField.Global
        public short Mode;
        // ReSharper disable once NotAccessedField.Global
        public NT_HVComponent Pair;
    }

    public enum NT_PowerInputUnits : short
    {
        NT_Amps  = 0x00,
        NT_Watts = 0x01,
        NT_Db    = 0x02,
    }

    public enum NT_SMA_Units : short
    {
        NT_Voltage  = 0x00,
        NT_FullRange = 0x01,
        NT_UserDefined = 0x02
    }

    public enum NT_SignalState : short
    {
        NT_BadSignal    = 0x00,
        NT_GoodSignal   = 0x01,
    }

    /// <summary>
    /// Values 0x00 to 0x02 match NT_Mode. Here, though, 0x03 and 0x04 split tracking into good and
    /// bad, while NT_Mode uses them for tracking and horizontal tracking.
    /// </summary>
    public enum NT_State : short
    {
        NT_ModeUndefined = 0x00,
        NT_Piezo         = 0x01,
        NT_Latch         = 0x02,
        NT_TrackingOK    = 0x03,
        NT_TrackingBad   = 0x04,
    }

    /// <summary>
    /// Range codes start at 0x03 and rise by one up to 0x10. A zero-filled field holds 0, which
    /// matches no member.
    /// </summary>
    public enum NT_TIARange : short
    {
        NT_TIARange1_3nA = 0x03,
        NT_TIARange2_10nA = 0x04,	
        NT_TIARange3_30nA	 = 0x05,
        NT_TIARange4_100nA = 0x06,	
        NT_TIARange5_300nA = 0x07,	
        NT_TIARange6_1uA = 0x08,	
        NT_TIARange7_3uA = 0x09,	
        NT_TIARange8_10uA	= 0x0A,
        NT_TIARange9_30uA	= 0x0B,
        NT_TIARange10_100uA = 0x0C,
        NT_TIARange11_300uA = 0x0D,
        NT_TIARange12_1mA = 0x0E,	
        NT_TIARange13_3mA = 0x0F,	
        NT_TIARange14_10mA = 0x10	
    }

    public enum NT_TIARangeMode : short
    {
        NT_TIARangeModeUndefined = 0x00,
        NT_AutoRangeAtSelected    = 0x01,
        NT_ManualRangeAtSelected  = 0x02,
        NT_ManualRangeAtParameter = 0x03,
        NT_AutoRangeAtParameter   = 0x04,
    }

    /// <summary>
    /// Six 2-byte fields, 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_TIARangeParameters
    {
        public NT_TIARangeMode mode;
        public short           upLimit;
        public short           downLimit;
        public short           settleSamples;
        public NT_OddOrEven    changeToOddOrEven;
        public NT_TIARange     newRange;
    }

    /// <summary>
    /// 10 bytes: a 4-byte float, a 2-byte relative reading, then two 2-byte codes at offsets 6 and
    /// 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NT_TIAReading
    {
        public float        absoluteReading;
        public ushort       relativeReading;
        public NT_TIARange  selectedRange;
        public NT_UnderOrOver underOrOverRead;
    }

    /// <summary>
    /// Values start at 1, so zero means no named state.
    /// </summary>
    public enum NT_UnderOrOver : short
    {
        NT_InRange    = 0x01,
        NT_UnderRange = 0x02,
        NT_OverRange  = 0x03,
    }

    public enum NT_VoltageRange : short
    {
        NT_VoltageRangeUndefined = 0x00,
        NT_VoltageRange_5v = 0x01,
        NT_VoltageRange_10v = 0x02,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PiezoPIConsts
    {
        public short Proportional;
        public short Integral;
    }

    /// <summary>
    /// 20 bytes: six 2-byte fields, then 8 reserved bytes. Each trigger's mode, polarity and unused
    /// short sit together, with trigger 2 starting at offset 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrigIOConfig
    {
        public KNA_TriggerMode Trig1Mode;
        public KNA_TriggerPolarity Trig1Polarity;
        public short Trig1Unused;
        public KNA_TriggerMode Trig2Mode;
        public KNA_TriggerPolarity Trig2Polarity;
        public short Trig2Unused;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string reserved;
    }
}
