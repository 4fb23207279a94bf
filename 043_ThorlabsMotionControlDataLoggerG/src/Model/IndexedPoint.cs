namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    using System;
    using System.Windows;

    /// <summary>
    /// Point at which the data is taken before/after manipulation, as a function of the index.
    /// </summary>
    public class IndexedPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedPoint"/> class.
        /// </summary>
        /// <param name="point">X/Y values of datapoint.</param>
        /// <param name="index">Datapoint index number.</param>
        public IndexedPoint(Point point, UInt64 index)
        {
            Pt = point;
            Index = index;
        }

        /// <summary>
        /// Gets or sets the POINT.
        /// </summary>
        public Point Pt { get; set; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public UInt64 Index { get; private set; }

        /// <summary>
        /// Compared two indexed points and see if item points are equal between a min difference.
        /// </summary>
        /// <param name="pt">The point to compare with.</param>
        /// <param name="minDiff">The X/Y differences below which the points count as equal.</param>
        /// <returns>True if both X and Y differ by less than the minimum difference.</returns>
        public bool Compare(IndexedPoint pt, Size minDiff)
        {
            // Both differences must be strictly below the limits, so a point that moves past the
            // limit on just one axis counts as different.
            return (Math.Abs(pt.Pt.X - Pt.X) < minDiff.Width &&
                Math.Abs(pt.Pt.Y - Pt.Y) < minDiff.Height);
        }
    }
}
