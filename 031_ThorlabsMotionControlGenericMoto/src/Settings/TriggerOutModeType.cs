/*
 * Trigger output modes stored as short, each with a display string; Disabled is zero and the
 * active modes run from 0x0a to 0x12.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.Settings
{
    using Thorlabs.MotionControl.Tools.Common;

    public enum TriggerOutModeType : short
    {
        [StringValue("Disabled")]
        Disabled = 0x00,

        /// <summary>
        /// Output codes start at 0x0a while the input modes use 0x01 to 0x05, so apart from zero
        /// the two enums' codes do not overlap.
        /// </summary>
        [StringValue("GPO")]
        TrigOutput_GPO = 0x0a,

        [StringValue("In Motion")]
        TrigOutput_InMotion = 0x0b,
         
        [StringValue("At Max Velocity")]
        TrigOutput_AtMaxVelocity = 0x0c,

        [StringValue("At Position Steps (Fwd)")]
        TrigOutput_AtPositionFwd = 0x0d,

        [StringValue("At Position Steps (Rev)")]
        TrigOutput_AtPositionRev = 0x0e,

        [StringValue("At Position Steps (Both)")]
        TrigOutput_AtPositionBoth = 0x0f,

        [StringValue("At Forward Limit")]
        TrigOut_AtFwdLimit = 0x10,

        [StringValue("At Reverse Limit")]
        TrigOut_AtBwdLimit = 0x11,

        [StringValue("At Limit")]
        TrigOut_AtLimit = 0x12
    }
}
