namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Interface for a point data filter, provide a different algorithmic approach to determine how best to select data.
    /// </summary>
    public class PointDataFilter
    {
        /// <summary>
        /// Modes for manipulating the data in the data manipulation
        /// </summary>
        public enum FilterModes
        {
            /// <summary>
            /// Take Latest - just takes the tail data points from the list for presentise
            /// </summary>
            TakeLast,

            /// <summary>
            /// Get an average and filter for accurate representation of the data exceeding delay
            /// </summary>
            Filter
        }

        /// <summary>
        /// List of data points to plot on the graph
        /// </summary>
        private List<Point> _dataPoints = new List<Point>();

        /// <summary>
        /// List of raw data points to do filtering, perform averaging on.
        /// </summary>
        private List<Point> _unfilteredData = new List<Point>();

        /// <summary>
        /// The factor by which points befor processing are to be filtered for clarity
        /// </summary>
        private int _filterDepth = 1;

        /// <summary>
        /// The number of extra points added which are odd points from a non-perfect filter depth
        /// </summary>
        private int _oddRemovedPoints = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointDataFilter"/> class.
        /// </summary>
        public PointDataFilter()
        {            
        }

        /// <summary>
        /// Gets the data points in the underlying data source.
        /// </summary>
        public List<Point> DataPoints
        {
            get { return _dataPoints; }
        }

        /// <summary>
        /// Gets or sets the data limit to buffer against overflowing.
        /// </summary>
        public int DataLimit { get; set; }

        /// <summary>
        /// Gets or sets the filter mode, indicating whether averaging and culling is done / latest points only.
        /// </summary>
        public FilterModes FilterMode { get; set; }

        /// <summary>
        /// Clear all of the data points back to nothing.
        /// </summary>
        public void ClearData()
        {
            _dataPoints.Clear();
            _unfilteredData.Clear();
            _filterDepth = 1;
            _oddRemovedPoints = 0;
        }

        /// <summary>
        /// Remove the specified number of points from the list.
        /// </summary>
        /// <param name="noOfPoints">The number of raw points to remove.</param>
        public void RemovePoints(int noOfPoints)
        {
            // Some raw points may still belong to a plotted average whose first part has already
            // been removed. Those are used up here before any more plotted points are removed.
            if (_oddRemovedPoints > 0)
            {
                if (_oddRemovedPoints > noOfPoints)
                {
                    _oddRemovedPoints -= noOfPoints;
                    return;
                }

                noOfPoints -= _oddRemovedPoints;
                _oddRemovedPoints = 0;
                if (noOfPoints == 0)
                {
                    return;
                }
            }

            // Each plotted point stands for _filterDepth raw points. For example, at depth 4 a
            // removal of 10 drops 2 plotted points; the 2 raw points left over drop one more, and
            // the remaining 2 are recorded as odd points.
            int amount = noOfPoints / _filterDepth;
            if (amount > 0)
            {
                DataPoints.RemoveRange(0, amount);
                noOfPoints -= amount * _filterDepth;
            }

            if (noOfPoints > 0)
            {
                DataPoints.RemoveAt(0);
                _oddRemovedPoints = _filterDepth - noOfPoints;
            }
        }

        /// <summary>
        /// Adds the specified point to the datasource, in accordance with the filter.
        /// </summary>
        /// <param name="points">The points.</param>
        public void AddData(List<Point> points)
        {
            // TakeLast keeps only the newest DataLimit points and never averages them.
            if ((FilterMode == FilterModes.TakeLast))
            {
                DataPoints.AddRange(points);
                if (DataPoints.Count > DataLimit)
                {
                    DataPoints.RemoveRange(0, DataPoints.Count - DataLimit);
                }
            }
            else
            {
                // At depth 1 points are stored directly until the limit is passed. The set is then
                // halved and every later point is averaged in pairs.
                if (_filterDepth == 1)
                {
                    DataPoints.AddRange(points);
                    if (DataPoints.Count > DataLimit)
                    {
                        HalveDataSet();
                        _filterDepth = 2;
                    }
                }
                else
                {
                    // Add the new points to the raw data source
                    AddNewPoints(points);
                }
            }
        }

        /// <summary>
        /// Add the new points to the raw data list, reduce into the main data list when possible.
        /// </summary>
        /// <param name="points">The new points.</param>
        private void AddNewPoints(IEnumerable<Point> points)
        {
            _unfilteredData.AddRange(points);

            // Only full groups of _filterDepth raw points become averaged points. Up to
            // _filterDepth points wait here for the next batch.
            while (_unfilteredData.Count > _filterDepth)
            {
                DataPoints.Add(AveragePoints(_unfilteredData.GetRange(0, _filterDepth)));
                _unfilteredData.RemoveRange(0, _filterDepth);
            }

            // Going over the limit halves the set again and doubles the depth, so the depth is
            // always a power of two.
            if (DataPoints.Count > DataLimit)
            {
                HalveDataSet();
                _filterDepth *= 2;
            }
        }

        private void HalveDataSet()
        {
            int i = 0;
            // Size rounded down to even. For example, 7 points give 6, which are averaged into 3.
            int max = 2 * (DataPoints.Count / 2);
            for (; i < max; i += 2)
            {
                DataPoints[i / 2] = AveragePoints(DataPoints.GetRange(i, 2));
            }
            // A leftover odd point is pushed back into the raw list _filterDepth times, so it
            // carries the weight of one plotted point in later averages.
            for (; i < DataPoints.Count; i++)
            {
                Point current = DataPoints[i];
                for (int d = 0; d < _filterDepth; d++)
                {
                    _unfilteredData.Insert(0, current);
                }
            }
            // The first max/2 slots now hold the averages, and everything after them is dropped.
            DataPoints.RemoveRange(max / 2, DataPoints.Count - (max / 2));
        }

        /// <summary>
        /// Averages a list of points into a single point in the chart.
        /// </summary>
        /// <param name="points">The points.</param>
        private Point AveragePoints(List<Point> points)
        {
            // The list must not be empty, because Aggregate has no starting value. Callers pass
            // groups of 2 or of _filterDepth.
            double averageX = points.Select(item => item.X).Aggregate((a, i) => a + i) / points.Count();
            double averageY = points.Select(item => item.Y).Aggregate((a, i) => a + i) / points.Count();
            return new Point(averageX, averageY);
        }
    }
}
