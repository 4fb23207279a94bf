/*
 * Defines the fixed binary shapes and code values that the simulated motor devices use for their
 * parameter and status blocks, plus an IMoveStop contract for handling a move or stop command with
 * its raw payload. Every struct here uses sequential layout with Pack = 1. Marshalling therefore
 * places fields back to back in declared order with no padding, and each enum's underlying type
 * sets how many bytes its field takes. Reordering fields, changing an enum's base type or changing
 * a SizeConst shifts every later offset and changes the struct's marshalled size.
 */
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Implementers receive a command from DeviceConstants.Commands together with its raw payload
    /// bytes and report the outcome as a bool.
    /// </summary>
    public interface IMoveStop
    {
        bool MoveStop(DeviceConstants.Commands cmd, byte[] data);
    }

    /// <summary>
    /// Three 2-byte fields give a 6-byte block: PortNo at offset 0, Mode at 2 and Source at 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IOPortConfigParameters
    {
        public short        PortNo;
        public IOPortMode   Mode;
        public IOPortSource Source;
    }

    /// <summary>
    /// This is a 2-byte code. Digital input is zero, so a zero-initialised IOPortConfigParameters
    /// reads as digital input.
    /// </summary>
    public enum IOPortMode : short
    {
        MOD_IOPORTMODE_DIGIN    = 0x00,
        MOD_IOPORTMODE_DIGOUT   = 0x01,
        MOD_IOPORTMODE_ANALOGOUT  = 0x02,
    }

    /// <summary>
    /// Zero selects the software source, and 1 to 3 name channels by number.
    /// </summary>
    public enum IOPortSource : short
    {
        MOD_IOPORTSOURCE_SOFTWARE = 0x00,
        MOD_IOPORTSOURCE_CHAN1    = 0x01,
        MOD_IOPORTSOURCE_CHAN2    = 0x02,
        MOD_IOPORTSOURCE_CHAN3    = 0x03,
    }

    /// <summary>
    /// A zero-filled field reads as JogModeUndefined rather than as a real jog mode.
    /// </summary>
    public enum JogModes : short
    {
        JogModeUndefined = 0x00,
        Continuous       = 0x01,
        SingleStep       = 0x02,
    }

    /// <summary>
    /// Marshals to 20 bytes: a 2-byte Mode, four 4-byte ints at offsets 2, 6, 10 and 14, then the
    /// 2-byte StopMode at 18.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JogParameters
    {
        public JogModes  Mode;
        public int       StepSize;
        public int       MinVelocity;
        public int       Acceleration;
        public int       MaxVelocity;
        public StopModes StopMode;
    }

    public enum JoyStickModes : short
    {
        JS_Velocity     = 0x01,
        JS_Jog          = 0x02,
        JS_MoveAbsolute = 0x03,
    }

    /// <summary>
    /// Four ints plus a short make 18 bytes. directionSense is a raw short here, not an enum.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JoystickParameters
    {
        public int   lowGearMaxVelocity;
        public int   highGearMaxVelocity;
        public int   lowGearAcceleration;
        public int   highGearAcceleration;
        public short directionSense;
    }

    /// <summary>
    /// Marshals to 48 bytes: JogMode 2, StepSize 4, JogAccn 4, JogMaxVel 4 and StopMode 2, then 12
    /// bytes for the three preset ints and 20 for the ten reserved ushorts. StepSize is unsigned
    /// here, while JogParameters.StepSize is signed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LCDMoveParameters
    {
        public JogModes JogMode;
        public uint     StepSize;
        public int      JogAccn;
        public int      JogMaxVel;
        public StopModes StopMode;
        /// <summary>
        /// ByValArray embeds the array inline as exactly three ints rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public int[]    PresetPositions;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] reserved;
    }

    /// <summary>
    /// Four ushorts (8 bytes) are followed by 20 reserved bytes, 28 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LCDParameters
    {
        public ushort JSSensitivity;
        public ushort DisplayIntensity;
        public ushort DisplayTimeout;
        public ushort DisplayDimIntensity;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] reserved;
    }

    /// <summary>
    /// Values 0x01 to 0x05 name switch behaviours, while SwitchRotation sits at 0x80, above all the
    /// others.
    /// </summary>
    public enum LimitSwitchModes : short
    {	
        LimitSwitchModeUndefined  = 0x00,
        LimitSwitchIgnoreSwitch   = 0x01,	
        LimitSwitchMakeOnContact  = 0x02,
        LimitSwitchBreakOnContact = 0x03,
        LimitSwitchMakeOnHome     = 0x04,
        LimitSwitchBreakOnHome    = 0x05,
        PMD_Reserved              = 0x06,
        SwitchRotation            = 0x80
    }

    /// <summary>
    /// 14 bytes: two 2-byte hardware modes, the two int positions at offsets 4 and 8, then the
    /// 2-byte soft-limit mode at 12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LimitSwitchParameters
    {
        public LimitSwitchModes ClockwiseHardwareLimit;
        public LimitSwitchModes AnticlockwiseHardwareLimit;
        public int                 ClockwisePosition;
        public int                 AnticlockwisePosition;
        public LimitSwitchSWModes  SoftLimitModes;
    }

    /// <summary>
    /// Each rotational value is its plain counterpart with bit 0x80 set, e.g. StopProfiled 0x03 |
    /// 0x80 = 0x83. Masking with 0x7F recovers the base mode, and testing 0x80 tells rotational
    /// from linear.
    /// </summary>
    public enum LimitSwitchSWModes : short
    {
        MOT_LimitSwitchSWModeUndefined = 0x00,
        MOT_LimitSwitchIgnored         = 0x01,
        MOT_LimitSwitchStopImmediate   = 0x02,
        MOT_LimitSwitchStopProfiled    = 0x03,
        MOT_LimitSwitchIgnored_Rotational     = 0x81,
        MOT_LimitSwitchStopImmediate_Rotational = 0x82,
        MOT_LimitSwitchStopProfiled_Rotational = 0x83,
    }

    /// <summary>
    /// Six bytes: a 4-byte whole resolution followed by the 2-byte FracionalPart.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LinearEncoderResolution
    {
        public int   EncoderResolution;
        public short FracionalPart;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MMIParameters
    {
        public JoyStickModes    JoystickMode;
        public int              JoystickMaxVelocity;
        public int              JoystickAcceleration;
        public DirectionSenses  JoystickDirectionSense;
        public int              PresetPos1;
        public int              PresetPos2;
        public short            DisplayIntensity;
        public short            DisplayTimeout;
        public short            DisplayDimIntensity;
        /// <summary>
        /// ByValTStr embeds a fixed 8-character buffer, and the marshaller writes a terminating
        /// null inside it, so at most 7 characters survive a round trip. Under the default ANSI
        /// character set the field takes 8 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string           reserved;
    }

    /// <summary>
    /// This enum is byte-sized, so a field of this type takes one byte, unlike the 2-byte enums
    /// around it.
    /// </summary>
    public enum MOT_RasterScanMoveCmd : byte
    {
        MOT_RasterScanMoveCmd_Start  = 0x01,
        MOT_RasterScanMoveCmd_Pause = 0x02,
        MOT_RasterScanMoveCmd_Stop  = 0x03,
    }

    /// <summary>
    /// This enum is ushort-based, and its values start at 1, so zero names no pattern.
    /// </summary>
    public enum MOT_RasterScanMovePattern : ushort
    {
        MOT_RasterScanMovePattern_Flyback = 0x01,
        MOT_RasterScanMovePattern_FwdRev  = 0x02,
    }

    /// <summary>
    /// Trigger modes start at 1, so a zero-filled field names no mode.
    /// </summary>
    public enum MOT_RasterScanMoveTriggerMode : ushort
    {
        MOT_RasterScanMoveTriggerMode_Software = 0x01,
        MOT_RasterScanMoveTriggerMode_XStep  = 0x02,
        MOT_RasterScanMoveTriggerMode_YStep  = 0x03,
        MOT_RasterScanMoveTriggerMode_XYScan  = 0x04,
        MOT_RasterScanMoveTriggerMode_OnOff  = 0x05,
    }

    /// <summary>
    /// Monitor selectors start at 1, so zero names no variable.
    /// </summary>
    public enum MonitorVariable : short
    {
        MOD_MONITORVAR_POSERROR = 0x01,
        MOD_MONITORVAR_POSITION = 0x02,
        MOD_MONITORVAR_IPHASEA  = 0x03,
        MOD_MONITORVAR_IPHASEB  = 0x04,
        MOD_MONITORVAR_IPHASEC  = 0x05,
        MOD_MONITORVAR_IMOT     = 0x06,
    }

    /// <summary>
    /// 34 bytes: LoopMode 2, six ints at offsets 2 through 22, then 8 reserved bytes at 26.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PIDLoopParamsParameters
    {
        public short    LoopMode;
        public int      ProportionalGain;
        public int      IntegralGain;
        public int      DerivativeGain;
        public int      PIDOutputLimit;
        public int      PIDTolerance;
        public int      PIDEncoderCoeff;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string   reserved;
    }

    /// <summary>
    /// Pack = 1 matters most here because shorts and ints alternate. Velocity1 sits at offset 2 and
    /// Window1 at 6, giving 24 bytes in all. With default alignment, each int would be padded to a
    /// 4-byte boundary and the block would grow to 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PotentiometerParameters
    {
        public short    Window0;
        public int      Velocity1;
        public short    Window1;
        public int      Velocity2;
        public short    Window2;
        public int      Velocity3;
        public short    Window3;
        public int      Velocity4;
    }

    /// <summary>
    /// Two shorts, 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PowerParameters
    {
        public short   RestPercentage;
        public short   MovePercentage;
    }

    /// <summary>
    /// 16 bytes: ChannelNo 2, three uints at offsets 2, 6 and 10, then DwellTime at 14. The
    /// positions and distance are unsigned, so they cannot carry negative values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RasterScanMoveAxisParams
    {
        public ushort ChannelNo;
        public uint StartPos;
        public uint RelativeDistance;
        public uint CycleCount;
        public ushort DwellTime;
    }

    /// <summary>
    /// 40 bytes: four 2-byte codes, then two inline 16-byte RasterScanMoveAxisParams blocks at
    /// offsets 8 and 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RasterScanMoveParameters
    {
        public MOT_RasterScanMovePattern ScanPattern;
        public IOPortSource TriggerSource; 
        public MOT_RasterScanMoveTriggerMode TriggerMode;
        public TriggerPortPolaritys TriggerInPolarity;
        /// <summary>
        /// Exactly two axis entries are embedded by value, one after the other.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public RasterScanMoveAxisParams[] AxisMovement;
    }

    /// <summary>
    /// 72 bytes: two shorts, a 16-byte part number at offset 4, seven ints from offset 20 to 44,
    /// and 24 reserved bytes at 48.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StageAxisParameters
    {
        public short        stageID;
        public short        axisID;
        /// <summary>
        /// This is a fixed 16-character buffer. The marshaller keeps room for a terminator, so at
        /// most 15 characters fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string       partNumber;
        public int          serialNumber;
        public int          countsPerUnit;
        public int          minPosition;
        public int          maxPosition;
        public int          maxAcceleration;
        public int          maxDecceleration;
        public int          maxVelocity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string       reserved;
    }

    /// <summary>
    /// Position, EncoderCount and Status make a 12-byte block, the same shape as
    /// FixedSolenoidStatus in GenericOther.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StepperStatus
    {
        public int  Position;
        public int  EncoderCount;
        public uint Status;
    }

    /// <summary>
    /// Zero is StopModeUndefined, so a zero-filled StopMode field names no stop behaviour.
    /// </summary>
    public enum StopModes : short
    {
        StopModeUndefined = 0x00,
        Immediate         = 0x01,
        Profiled          = 0x02,
    }

    /// <summary>
    /// This enum is ushort-based, unlike most enums in this file, though it still takes 2 bytes.
    /// </summary>
    public enum TravelDirection : ushort
    {
        TravelDirectionUndefined = 0x00,
        Forwards                 = 0x01,
        Reverse                  = 0x02,
    }

    /// <summary>
    /// Four 2-byte codes followed by 12 reserved bytes, 20 in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TriggerConfigParameters
    {
        public TriggerPortModes     Trigger1Mode;
        public TriggerPortPolaritys Trigger1Polarity;
        public TriggerPortModes     Trigger2Mode;
        public TriggerPortPolaritys Trigger2Polarity;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string              reserved;
    }

    /// <summary>
    /// 58 bytes: five 2-byte codes (10 bytes), eight ints from offset 10 to 38, then 16 reserved
    /// bytes at 42.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TriggerIOConfigParameters
    {
        public TriggerInputPortModes    TriggerInMode;
        public TriggerPortPolaritys     TriggerInPolarity;
        public TriggerInputSource       InputSource;
        public TriggerOutputPortModes   TriggerOutMode;
        public TriggerPortPolaritys     TriggerOutPolarity;
        public int                      StartPositionFwd;
        public int                      IntervalFwd;
        public int                      PulseCountFwd;
        public int                      StartPositionRev;
        public int                      IntervalRev;
        public int                      PulseCountRev;
        public int                      PulseWidth;
        public int                      CycleCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[]                    reserved;
    }

    /// <summary>
    /// These share values 0x00 to 0x05, with the same names, as the input half of TriggerPortModes,
    /// so a value keeps its meaning when cast between the two.
    /// </summary>
    public enum TriggerInputPortModes : short
    {
        TrigDisabled        = 0x00,
        TrigIn_GPI          = 0x01,
        TrigIn_RelativeMove = 0x02,
        TrigIn_AbsoluteMove = 0x03,
        TrigIn_Home         = 0x04,
        TrigIn_Stop         = 0x05,
    }

    /// <summary>
    /// Port numbers start at 1, so zero is not a named source.
    /// </summary>
    public enum TriggerInputSource : short
    {
        TrigPort1         = 1,
        TrigPort2         = 2,
    }

    /// <summary>
    /// Output codes start at 0x0A and match the output half of TriggerPortModes. Values 0x01 to
    /// 0x09 are not members.
    /// </summary>
    public enum TriggerOutputPortModes : short
    {
        TrigDisabled            = 0x00,
        TrigOut_GPO             = 0x0A,
        TrigOut_InMotion        = 0x0B,
        TrigOut_AtMaxVelocity   = 0x0C,
        TrigOut_AtPositionStepFwd= 0x0D,
        TrigOut_AtPositionStepRev= 0x0E,
        TrigOut_AtPositionStepBoth = 0x0F,
    }

    /// <summary>
    /// 44 bytes: eight ints, then 12 reserved bytes at offset 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TriggerParamsParameters
    {
        public int      TriggerStartPositionFwd;
        public int      TriggerIntervalFwd;
        public int      TriggerPulseCountFwd;
        public int      TriggerStartPositionRev;
        public int      TriggerIntervalRev;
        public int      TriggerPulseCountRev;
        public int      TriggerPulseWidth;
        public int      CycleCount;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string   reserved;
    }

    /// <summary>
    /// Combines input codes 0x00 to 0x05 and output codes 0x0A to 0x0F in one type. The numbers
    /// match TriggerInputPortModes and TriggerOutputPortModes.
    /// </summary>
    public enum TriggerPortModes : short
    {
        TrigDisabled            = 0x00,
        TrigIn_GPI              = 0x01,
        TrigIn_RelativeMove     = 0x02,
        TrigIn_AbsoluteMove     = 0x03,
        TrigIn_Home             = 0x04,
        TrigIn_Stop             = 0x05,
        TrigOut_GPO             = 0x0A,
        TrigOut_InMotion        = 0x0B,
        TrigOut_AtMaxVelocity   = 0x0C,
        TrigOut_AtPositionStepFwd= 0x0D,
        TrigOut_AtPositionStepRev= 0x0E,
        TrigOut_AtPositionStepBoth = 0x0F,
    }

    /// <summary>
    /// Polarity starts at 1, so zero matches neither polarity.
    /// </summary>
    public enum TriggerPortPolaritys : short
    {
        TrigPolarityHigh = 0x01,
        TrigPolarityLow  = 0x02,
    }

    /// <summary>
    /// Three ints, 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VelocityParameters
    {
        public int    MinVelocity;
        public int    Acceleration;
        public int    MaxVelocity;
    }

    /// <summary>
    /// 10 bytes: mode at 0, the 4-byte jerk at 2, then two shorts at 6 and 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VelocityProfileParameters
    {
        public short  mode;
        public uint   jerk;
        public short  notUsed;
        public short  lastNotUsed;
    }
}
