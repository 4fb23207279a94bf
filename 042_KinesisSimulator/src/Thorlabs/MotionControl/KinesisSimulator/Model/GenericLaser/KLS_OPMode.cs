namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The KLS OP Mode.
    /// </summary>
    public enum KLS_OpMode : short
    {
        /// <summary>
        /// Constant Power Laser Operating Mode
        /// </summary>
        KLS_ConstantPower = 0, 

        /// <summary>
        /// Constant Current Laser Operation Mode
        /// </summary>
        KLS_ConstantCurrent = 1
    }
}
