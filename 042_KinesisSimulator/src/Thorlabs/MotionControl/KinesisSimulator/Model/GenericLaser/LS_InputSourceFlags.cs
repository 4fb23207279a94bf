namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    using System;

    /// <summary>
    /// The LS_InputSourceFlags.
    /// </summary>
    [Flags]
    public enum LS_InputSourceFlags : short
    {
        /// <summary>
        /// The l s_ software only.
        /// </summary>
        LS_SoftwareOnly = 0, 

        /// <summary>
        /// The l s_ external signal.
        /// </summary>
        LS_ExternalSignal = 1, 

        /// <summary>
        /// The l s_ potentiometer.
        /// </summary>
        LS_Potentiometer = 4
    }
}
