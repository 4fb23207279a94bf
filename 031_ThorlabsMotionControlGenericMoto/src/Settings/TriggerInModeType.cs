/*
 * Trigger input modes stored as short, numbered zero to five with Disabled at zero, each tagged
 * with a display string, so an unset value reads as Disabled.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum TriggerInModeType : short
    {
        [StringValue("Disabled")]
        Disabled = 0x00,

        [StringValue("GPI")]
        TrigInput_GPI = 0x01,

        [StringValue("Relative Move")]
        TrigInput_RelativeMove = 0x02,

        [StringValue("Absolute Move")]
        TrigInput_AbsoluteMove = 0x03,

        [StringValue("Home")]
        TrigInput_Home = 0x04,

        [StringValue("Stop")]
        TrigInput_Stop = 0x05
    }
}
