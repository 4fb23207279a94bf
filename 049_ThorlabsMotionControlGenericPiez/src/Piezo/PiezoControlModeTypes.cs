namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Control Modes.
    /// </summary>
    public enum PiezoControlModeTypes
    {
        /// <summary>
        /// The open loop
        /// </summary>
        [StringValue("Open loop")]
        OpenLoop = 0x01,

        /// <summary>
        /// The close loop
        /// </summary>
        [StringValue("Close loop")]
        CloseLoop = 0x02,

        /// <summary>
        /// The open loop smooth
        /// </summary>
        [StringValue("Open loop (Smooth)")]
        OpenLoopSmooth = 0x03,

        /// <summary>
        /// The close loop smooth
        /// </summary>
        [StringValue("Close loop (Smooth)")]
        CloseLoopSmooth = 0x04,
    }
}
