namespace Thorlabs.MotionControl.DataLogger.DataLogger
{
    /// <summary>
    /// Data Item that can be indexed
    /// </summary>
    public interface IIndexedItem
    {
        /// <summary>
        /// Index/Identity of the item
        /// </summary>
        ulong Index { get; }
    }
}
