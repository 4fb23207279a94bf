namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The LD_InputSourceFlags.
    /// </summary>
    public enum LD_InputSourceFlags : short
    {
        /// <summary>
        /// The l d_ software only.
        /// </summary>
        LD_SoftwareOnly = 0, 

        /// <summary>
        /// The l d_ external signal.
        /// </summary>
        LD_ExternalSignal = 1,
        
        /// <summary>
        /// The l d_ wheel and software.
        /// </summary>
        LD_WheelAndSoftware = 4
    }
}
