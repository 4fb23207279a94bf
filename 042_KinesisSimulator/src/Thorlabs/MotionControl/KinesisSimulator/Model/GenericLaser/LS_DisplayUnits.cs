namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser
{
    /// <summary>
    /// The LS_DisplayUnits.
    /// </summary>
    public enum LS_DisplayUnits : short
    {
        /// <summary>
        /// The l s_ m amps.
        /// </summary>
        LS_mAmps = 1, 

        /// <summary>
        /// The l s_ m watts.
        /// </summary>
        LS_mWatts = 2, 

        /// <summary>
        /// The l s_ m db.
        /// </summary>
        LS_mDb = 3
    }
}
