namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    using System.Collections.Generic;
    using System.Windows;
    using Thorlabs.MotionControl.DataLogger.Graphing.Model;

    /// <summary>
    /// View model representing the data to be rendered and inserted on the graph. Data held as a at least two indexed
    /// lists of points, depending on the implementation used by the data source. 
    /// The ViewModel must take the source info and apply the current scale and intercept to any new data points added
    /// that then need to be post-processed and applied to the second list, which is the one stored in the GraphDataPointsList.
    /// </summary>
    public class XYIndexedDataViewModel : XYBaseDataViewModel
    {
        /// <summary>
        /// Default minimum step of 0.001 on each axis, used when no limits are passed to the
        /// constructor.
        /// </summary>
        private readonly Size _filterLimits = new Size(0.001, 0.001);

        /// <summary>
        /// Initializes a new instance of the <see cref="XYIndexedDataViewModel"/> class.
        /// </summary>
        /// <param name="name">Name of the data set.</param>
        /// <param name="usesUnitScaling">Whether unit scaling is applied to the data.</param>
        /// <param name="filterLimits">(optional) Minimum X/Y step between points that are kept.</param>
        public XYIndexedDataViewModel(string name, bool usesUnitScaling, Size? filterLimits) : base(name, usesUnitScaling)
        {
            IndexedDataPoints = new List<IndexedPoint>();
            if (filterLimits != null)
            {
                _filterLimits = filterLimits.Value;
            }
        }

        /// <summary>
        /// Gets the indexed data points.
        /// </summary>
        public List<IndexedPoint> IndexedDataPoints { get; set; }

        /// <summary>
        /// Clear all data within the buffer.
        /// </summary>
        public override void ClearData()
        {
            lock (LockObject)
            {
                IndexedDataPoints.Clear();
                base.ClearData();
            }
        }

        /// <summary>
        /// Add data to the data source.
        /// </summary>
        public void AddData(List<IndexedPoint> points, ulong? firstIndex = null)
        {
            int removedPoints = 0;
            
            List<Point> newPoints = null;
            
            lock (LockObject)
            {
                // Old samples are trimmed first, and the same count is removed from DataPoints and
                // from the filter, so all three lists stay aligned from their oldest point.
                if (firstIndex != null)
                {
                    removedPoints = IndexedDataPoints.RemoveUpToIndex(firstIndex.Value);
                    DataPoints.RemoveRange(0, removedPoints);
                    Filter.RemovePoints(removedPoints);
                }

                // Use the unfiltered source to get the abscissa then process
                newPoints = IndexedPointExt.ToPointList(IndexedPointExt.AddPointsFiltered(IndexedDataPoints, points, _filterLimits));

                // Only the points that passed the step filter go on, so DataPoints and the filter
                // see the same points as IndexedDataPoints.
                DataPoints.AddRange(newPoints);
                Filter.AddData(newPoints);
            }

            // The event is raised outside the lock, so handlers do not run while it is held.
            // removedPoints lets listeners drop the same number from their front.
            RaiseUpdate(new DataCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, IsLive, newPoints, removedPoints));
        }
    }
}
