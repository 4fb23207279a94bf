namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// No member has value 0, so default(TriggerState) is neither state.
    /// </summary>
    public enum TriggerState : int
    {
        /// <summary>
        /// Code 1.
        /// </summary>
        [StringValue("Enabled")]
        TrigState_Enabled = 0x0001,

        /// <summary>
        /// Code 2.
        /// </summary>
        [StringValue("Disabled")]
        TrigState_Disabled = 0x0002,

        /// <summary>
        /// The position trigger is not used.
        /// </summary>
        NotUsed = 0x0003,

        /// <summary>
        /// The position trigger input is used.
        /// </summary>
        TriggerInput = 0x0004
    }
}
