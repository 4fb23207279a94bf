namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// the LD_TIA_RANGES
    /// </summary>
    public enum LD_TIA_RANGES : short
    {
        /// <summary>
        /// TIA range in units of 10µA
        /// </summary>
        LD_TIA_10uA = 1,

        /// <summary>
        /// TIA range in units of 100µA
        /// </summary>
        LD_TIA_100uA = 2,

        /// <summary>
        /// TIA range in units of 1mA
        /// </summary>
        LD_TIA_1mA = 4,

        /// <summary>
        /// TIA range in units of 10mA
        /// </summary>
        LD_TIA_10mA = 8
    }
}
