namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The KLA_TriggerMode.
    /// </summary>
    public enum KLA_TriggerMode : short
    {
        /// <summary>
        /// The kls_ disabled.
        /// </summary>
        KLS_Disabled = 0,

        /// <summary>
        /// The kls_ input.
        /// </summary>
        KLS_Input = 1,

        /// <summary>
        /// The kls_ output.
        /// </summary>
        KLS_Output = 10,

        /// <summary>
        /// The kls_ laser on.
        /// </summary>
        KLS_LaserOn = 11,

        /// <summary>
        /// The kls_ interlock enabled.
        /// </summary>
        KLS_InterlockEnabled = 12,

        /// <summary>
        /// The kls_ set point change.
        /// </summary>
        KLS_SetPointChange = 13,

        /// <summary>
        /// The kls_ high stability.
        /// </summary>
        KLS_HighStability = 14,

        /// <summary>
        /// The kls_ low stability.
        /// </summary>
        KLS_LowStability = 15
    }
}
