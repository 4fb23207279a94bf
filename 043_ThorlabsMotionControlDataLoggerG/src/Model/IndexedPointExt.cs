namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Extension methods for IndexedPoint objects
    /// </summary>
    public static class IndexedPointExt
    {
        /// <summary>
        /// Remove indexed points up to a certain first index indicated.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="index">The index.</param>
        /// <returns>The number of points removed.</returns>
        public static int RemoveUpToIndex(this List<IndexedPoint> list, UInt64 index)
        {
            // Determine where the index is found
            IndexedPoint find = list.FirstOrDefault(item => item.Index >= index);
            // When no entry reaches the index, nothing is removed and 0 is returned, even if every
            // entry is older.
            if (find != null)
            {
                // The position found equals the number of older entries. For example, with indices
                // 5, 6 and 7 and a cut at 7, two entries are removed.
                int indexFound = list.IndexOf(find);
                list.RemoveRange(0, indexFound);
                return indexFound;
            }
            return 0;
        }

        /// <summary>
        /// Converts a list of indexed points into a list of physical points
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>The points without their indices.</returns>
        public static List<Point> ToPointList(this List<IndexedPoint> list)
        {
            return list.Select(item => item.Pt).ToList();
        }

        /// <summary>
        /// Adds a list to the source, providing the minumum step is exceeded.
        /// </summary>
        /// <param name="list">Source list to add to.</param>
        /// <param name="newPoints">New data to add.</param>
        /// <param name="minDiff">The minimum packing density, expressed as the x and y values of points. If the delta between the last point and the next point in the list is smaller than this, then it will not be added.</param>
        /// <returns>A subset of the data which was added to the list - this is a view into how successful the step was.</returns>
        public static List<IndexedPoint> AddPointsFiltered(this List<IndexedPoint> list, List<IndexedPoint> newPoints, Size minDiff)
        {
            List<IndexedPoint> points = new List<IndexedPoint>();
            // An empty batch adds nothing and returns an empty list.
            if (newPoints.Count == 0)
            {
                return points;
            }

            // The first point of an empty list is always kept, because there is nothing to compare
            // it against.
            if (list.Count == 0)
            {
                list.Add(newPoints.First());
                points.Add(newPoints.First());
            }

            // The comparison starts from the last point already stored, so near-duplicates are
            // dropped across batches as well as within one.
            IndexedPoint last = list.Last();
            foreach (IndexedPoint pt in newPoints)
            {
                // Each new point is compared with the last point kept, not with its own neighbour
                // in the batch, so a slow drift still gets recorded once it passes the limit.
                if (!pt.Compare(last, minDiff))
                {
                    list.Add(pt);
                    last = pt;
                    points.Add(pt);
                }
            }

            return points;
        }
    }
}
