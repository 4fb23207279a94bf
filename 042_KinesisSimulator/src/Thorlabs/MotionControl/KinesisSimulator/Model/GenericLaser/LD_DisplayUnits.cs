namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The LD_DisplayUnits.
    /// </summary>
    public enum LD_DisplayUnits : short
    {
        
        /// <summary>
        /// The l d_ i lim.
        /// </summary>
        LD_ILim = 1, 

        /// <summary>
        /// The l d_ i ld.
        /// </summary>
        LD_ILD = 2, 

        /// <summary>
        /// The l d_ i pd.
        /// </summary>
        LD_IPD = 3, 

        /// <summary>
        /// The l d_ plds.
        /// </summary>
        LD_PLD = 4
    }
}
