namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;

    /// <summary>
    /// Event Aruguments to respond to changes in thr Graph Item, used to update display when the state chagnes either cosmetically or functionally.
    /// </summary>
    public class GraphItemEventArgs : EventArgs
    {
        /// <summary>
        /// Define the reaosns for updating the graph.
        /// </summary>
        public enum GraphItemUpdates
        {
            /// <summary>
            /// Event is for a cosmetic update to the graph, so just remove ont-screen items and plot the various items again, so don't refresh the graph.
            /// </summary>
            CosmeticChange,

            /// <summary>
            /// Event indicates the graph data has to be rebuilt entirely from source.
            /// </summary>
            RebuildData,

            /// <summary>
            /// Event indicates that some data has been added.
            /// </summary>
            AddData,

            /// <summary>
            /// Event indicates that some data has been removed.
            /// </summary>
            RemoveData,

            /// <summary>
            /// Indicated that all of the graph data has been cleared.
            /// </summary>
            ClearData,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphItemEventArgs"/> class.
        /// </summary>
        /// <param name="graphItemUpdate">The kind of update.</param>
        /// <param name="isLive">Whether the data is live.</param>
        public GraphItemEventArgs(GraphItemUpdates graphItemUpdate, bool isLive)
        {
            // IsLive lets handlers treat updates from live data differently from updates to stored
            // data.
            GraphItemUpdate = graphItemUpdate;
            IsLive = isLive;
        }

        /// <summary>
        /// Gets the graph item update.
        /// </summary>
        public GraphItemUpdates GraphItemUpdate { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is live.
        /// </summary>
        public bool IsLive { get; private set; }
    }
}
