using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DeviceManagerCLI.IOConfig
{
    /// <summary>
    /// I/O port modes. The two general purpose modes share the internal port mode values.
    /// </summary>
    public enum PortModeTypes : short
    {
        [StringValue("Digital Input")] GeneralPurposeDigitalInput = 0x00,
        [StringValue("Digital Output")] GeneralPurposeDigitalOutput = 0x01,
        [StringValue("Off")] Off = 0x10,
        [StringValue("Disabled")] Disabled = 0x11,
        [StringValue("Trigger Input")] TriggerInput = 0x12,
        [StringValue("Trigger Output")] TriggerOutput = 0x13,
        [StringValue("Interlock")] Interlock = 0x14,
        [StringValue("Digital Output")] BNCDigitalOutput = 0x15,
    }

    /// <summary>
    /// The source driving an output port; its values are the internal port source values.
    /// </summary>
    public enum OutputSourceTypes : short
    {
    }

    /// <summary>
    /// Aux I/O port modes; the system state and absolute encoder modes share the internal values.
    /// </summary>
    public enum AuxPortModeTypes : short
    {
        AuxIONotSet = 0x00,
        [StringValue("System State")] AuxIOSystemState = 0x01,
        [StringValue("Absolute Encoder")] AuxIOAbsoluteEncoderMode = 0x02,
        [StringValue("Bit Read High")] BitReadHi = 0x03,
    }

    /// <summary>
    /// The variable an analog monitor outputs, as the internal values.
    /// </summary>
    public enum AnalogMonitorVariableTypes : short
    {
        PositionError = 0x01,
    }
}
