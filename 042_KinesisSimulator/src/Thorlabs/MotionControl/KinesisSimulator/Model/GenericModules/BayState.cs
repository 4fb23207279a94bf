namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    /// <summary>
    /// BayState.
    /// </summary>
    public enum BayState : int
    {
        /// <summary>
        /// Occupied.
        /// </summary>
        Occupied = 1,

        /// <summary>
        /// Empty.
        /// </summary>
        Empty = 2
    }
}
