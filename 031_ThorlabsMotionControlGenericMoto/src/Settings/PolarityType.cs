/*
 * Polarity values stored as short; numbering starts at one, so zero matches no member.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum PolarityType : short
    {
        [StringValue("High")]
        High = 0x0001,

        [StringValue("Low")]
        Low = 0x0002
    }
}
