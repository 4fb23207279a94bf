/*
 * Defines the binary status, reading and parameter blocks and the code values for several
 * simulated device families: display, quad detector, solenoid and TEC. Structs use sequential
 * layout with Pack = 1, so fields sit back to back in declared order. The status blocks embed
 * their reading structs inline, ahead of a 4-byte status word. Each enum's base type sets its
 * field width: the display codes are ushort, while the quad-detector codes are short.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public enum DirectionalSense : ushort
    {
        ENC_DirNormal     = 0x00,
        ENC_DirInverted   = 0x01,
    }

    /// <summary>
    /// On is zero, so a zero-filled DisplayParameters reads as backlight on.
    /// </summary>
    public enum DisplayBacklight : ushort
    {
        ENC_On        = 0x00,
        ENC_Off     = 0x01,
    }

    public enum DisplayOrientation : ushort
    {
        ENC_OriNormal    = 0x00,
        ENC_OriInverted  = 0x01
    }

    /// <summary>
    /// 16 bytes: four 2-byte display codes, then four reserved shorts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DisplayParameters
    {
        public DisplayBacklight     DisplayBacklight;
        public DirectionalSense     DirectionalSense;
        public DisplayOrientation   DisplayOrientation;
        public DisplayUnits         DisplayUnits;
        public short                reserved1;
        public short                reserved2;
        public short                reserved3;
        public short                reserved4;
    }

    public enum DisplayUnits : ushort
    {
        ENC_MM   = 0x00,
        ENC_INCH = 0x01,
    }

    /// <summary>
    /// 10 bytes: the difference pair at 0, the sum at 4 and the demanded pair at 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedQuadReading
    {
        public QD_Position  _posDifference;
        public ushort       _sum;
        public QD_Position  _demandedPos;
    }

    /// <summary>
    /// 14 bytes: the 10-byte reading inline, then the status word at offset 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedQuadStatus
    {
        public FixedQuadReading     _readings;
        public uint                 _status;
    }

    /// <summary>
    /// Same 12-byte shape as StepperStatus in GenericMotors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedSolenoidStatus
    {
        public int  Position;
        public int  EncoderCount;
        public uint Status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedTECReadings
    {
        public short ActualCurrent;
        public short ActualTemperature;
        public short SetTemperature;
    }

    /// <summary>
    /// 10 bytes: the three reading shorts inline, then the status word at offset 6.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FixedTECStatus
    {
        public FixedTECReadings Readings;
        public uint             Status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_CloseLoopPosition
    {
        public short _x;
        public short _y;
    }

    /// <summary>
    /// 14 bytes: the 2-byte output field, then a 12-byte reserved string holding at most 11
    /// characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_DigOutputs {
        public short digitalOutputss;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string reserved;
    }

    /// <summary>
    /// Enabled is 1 and Disabled is 2. Zero is QD_Undefined, not off.
    /// </summary>
    public enum QD_FilterEnable : short
    {
        QD_Undefined = 0x00,
        QD_Enabled    = 0x01,
        QD_Disabled   = 0x02,
    }

    /// <summary>
    /// 28 bytes: six 4-byte floats, then the notch flag at 24 and the low-pass flag at 26. The
    /// notch flag comes first, even though the low-pass frequency precedes the notch fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_LoopParameters
    {
        public float proportionalGain;
        public float integralGain;
        public float derivativeGain;
        public float lowPassFilterCutOffFreq;
        public float notchFilterCenterFrequency;
        public float notchFilterQ;
        public QD_FilterEnable notchFilterEnabled;
        public QD_FilterEnable lowPassFilterEnabled;
    }

    /// <summary>
    /// Holds the same first three floats as QD_LoopParameters, so its 12 bytes match that struct's
    /// opening 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_LoopParametersEx
    {
        public float proportionalGain;
        public float integralGain;
        public float derivativeGain;
    }
    
    public enum QD_LowVoltageRoute : short
    {
        QD_RouteUndefined = 0x00,
        QD_SMAOnly = 0x01,
        QD_HubAndSMA = 0x02,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_MMIParams
    {
        public short displayIntensity;
        public short displayMode;
        public short displayDimTimeout;
    }

    /// <summary>
    /// Values start at 1, so zero names no hold option.
    /// </summary>
    public enum QD_OpenLoopHoldValues : short
    {
        QD_HoldOnZero = 0x01,
        QD_HoldOnLastValue = 0x02,
    }

    public enum QD_OperatingMode : short
    {
        QD_ModeUndefined    = 0x00,
        QD_Monitor          = 0x01,
        QD_OpenLoop         = 0x02,
        QD_ClosedLoop       = 0x03,
        QD_AutoOpenCloseLoop = 0x04,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_Position
    {
        public short _x;
        public short _y;
    }

	/// <summary>
	/// 16 bytes: eight 2-byte fields. The demand limits run min X, min Y, max X, max Y.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct QD_PositionDemandParameters
	{
		public short minXdemand;         
		public short minYdemand;         
		public short maxXdemand;         
		public short maxYdemand;         
		public QD_LowVoltageRoute lowVoltageOutputRoute;    
		public QD_OpenLoopHoldValues openLoopOption;    
		public short xFeedbackSignedGain;
		public short yFeedbackSignedGain;
	}

	/// <summary>
	/// 32 bytes: two groups of five shorts, with trigger 2 starting at offset 10, then 12 reserved
	/// bytes at 20.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct QD_TrigIOConfig
    {
        public QD_TriggerModes trig1Mode; 
        public QD_TrigPolarity trig1Polarity; 
        public short trig1SumMin; 
        public short trig1SumMax; 
        public short trig1DiffThreshold; 
        public QD_TriggerModes trig2Mode; 
        public QD_TrigPolarity trig2Polarity; 
        public short trig2SumMin; 
        public short trig2SumMax; 
        public short trig2DiffThreshold; 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string reserved;
    }

    public enum QD_TrigPolarity : short
    {
        QD_TrigPol_High = 0x01,
        QD_TrigPol_Low  = 0x02,
    }

    /// <summary>
    /// Input codes run from 0x00 to 0x02, and output codes start at 0x0A. QD_TriDisabled is zero,
    /// so a zero-filled field means disabled.
    /// </summary>
    public enum QD_TriggerModes : short
    {
        QD_TriDisabled      = 0x00,
        QD_TrigIn_GPI       = 0x01,
        QD_TrigIn_LoopOpenClose = 0x02,
        QD_TrigOut_GPO      = 0x0A,
        QD_TrigOut_Sum      = 0x0B,
        QD_TrigOut_Diff     = 0x0C,
        QD_TrigOut_SumDiff  = 0x0D,
    }
}
