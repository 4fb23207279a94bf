/*
 * Stores a series sampled on a uniform x grid as a Point array, where slot i holds x = Start +
 * i*Interval, so any x maps to a slot arithmetically. Values are read or written by x through
 * ValueToIndex, which clamps to the array. RebuildList copies the array into the base DataPoints,
 * thins out flat runs, and raises a rebuild event. Writes made without the update flag stay
 * invisible to listeners until RebuildList runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public sealed class XYFixedSizeDataViewModel : XYBaseDataViewModel
    {
        #region Constructors

        public XYFixedSizeDataViewModel(string name, bool usesUnitScaling) : base (name, usesUnitScaling)
        {
          // Starts with a grid from -10 to 10 in steps of 0.001, with every y at zero.
          SetSize(-10, 10, 0.001, true);
        }

        #endregion
        
        #region Public Fields
        //constrated to have a 1:1 mapping with XValue to index

        private Point[] ArrayDataPoints { get; set; }

        public double Start { get; private set; }
        
        public double End { get; private set; }
        
        public double Interval { get; private set; }

        public int ArraySize { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fully resets and zeroes the grid when asked, when the range grows outward, or when the
        /// interval changes. Otherwise it keeps existing values by copying the window that begins
        /// at the new start. startIndex must be computed before Start is reassigned, because
        /// ValueToIndex uses the old Start and ArraySize. For example, going from -10..10 to -5..5
        /// at 0.001 copies old slots 5000 through 14999.
        /// </summary>
        public void SetSize(double start, double end, double interval, bool clear)
        {   //clear all of the data
            if (clear || start < Start || end > End || interval.CompareTo(Interval) != 0)
            {
                // Truncation means the last slot's x lies below end. The slot count runs from
                // start in whole intervals.
                ArraySize = (int)((end - start) / interval);

                Start = start;
                End = end;
                Interval = interval;
                ClearData();
            }
            else
            {   //expand the array if we are removing/adding different data   
                var startIndex = ValueToIndex(start);
                Start = start;
                End = end;

                ArraySize = (int)((end - start) / interval);
                var newPointsCollection = new Point[ArraySize];
                Array.Copy(ArrayDataPoints, startIndex, newPointsCollection, 0, ArraySize);
                
                ArrayDataPoints = newPointsCollection; 
                RebuildList();
            }
        }
        /// <summary>
        /// Refills every slot with its grid x and a y of 0, then lets the base clear DataPoints and
        /// the filter and raise ClearData. The nested lock is on the same object, so it re-enters
        /// rather than blocking.
        /// </summary>
        public override void ClearData()
        {
            lock (LockObject)
            {
                ArrayDataPoints = new Point[ArraySize];
                
                ArrayDataPoints = Enumerable.Range(0, ArraySize).Select(i => new Point(Start + i*Interval, 0)).ToArray();

                base.ClearData();
            }
        }

        /// <summary>
        /// Adds to the slot's y instead of replacing it, so repeated calls accumulate. It raises no
        /// event and does not rebuild DataPoints.
        /// </summary>
        public void UpdateDataPoint(double x, double y)
        {
            ArrayDataPoints[ValueToIndex(x)].Y += y;
        }
        #endregion

        #region Get/Set Methods

        /// <summary>
        /// An x outside the grid reads the nearest edge slot, because ValueToIndex clamps.
        /// </summary>
        public double GetYFromX(double x)
        {
            return ArrayDataPoints[ValueToIndex(x)].Y;
        }
        
        /// <summary>
        /// Each result keeps the requested x rather than the slot's grid x, paired with that slot's
        /// y.
        /// </summary>
        public List<Point> GetYFromX(IEnumerable<double> xList)
        {   
            return xList.AsEnumerable()
                        .Select(x => new Point(x, ArrayDataPoints[ValueToIndex(x)].Y))
                        .ToList();
        }

        /// <summary>
        /// Leaving update false lets a caller make many writes and rebuild once at the end.
        /// </summary>
        public void SetYFromX(double x, double y, bool update = false)
        {
            ArrayDataPoints[ValueToIndex(x)].Y = y;

            //rebuild the datapoints
            if (update)
            {
                RebuildList();
            }
        }

        public void SetYFromX(List<Point> list, bool update = false)
        {
            foreach (var item in list)
            {
                ArrayDataPoints[ValueToIndex(item.X)].Y = item.Y;
            }
            //rebuild the datapoints
            if (update)
            {
                RebuildList();
            }
        }

        /// <summary>
        /// Drops any point whose neighbours on both sides share its y, so a flat stretch keeps only
        /// its two ends. For example, y values 0,0,0,0,5 become 0,0,5. The loop stops while index
        /// is below Count-2, so the point just before the last is never tested.
        /// </summary>
        public void RebuildList()
        {   //remove redundant on and off points
            var tempList = ArrayDataPoints.ToList();

            var index = 1;
            while (index < tempList.Count-2)
            {
                if (tempList[index - 1].Y.CompareTo(tempList[index].Y) == 0)
                {
                    if (tempList[index + 1].Y.CompareTo(tempList[index].Y) == 0)
                    {
                        tempList.RemoveAt(index);
                        continue;
                    }
                }
                index++;
            }
            DataPoints = tempList;
           
            RaiseUpdate(new DataCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.RebuildData, IsLive, null, null));
        }

        /// <summary>
        /// Truncates toward zero, then clamps to [0, ArraySize-1]. With Start -10 and Interval
        /// 0.001, an x of 0.0005 maps to slot 10000, and an x of 15 maps to the last slot.
        /// </summary>
        public int ValueToIndex(double value)
        {
            //ensure that the result does not escape the bounds, which throws off
            return Math.Max(0, Math.Min(ArraySize-1, (int)((value - Start) / Interval)));
        }

        /// <summary>
        /// Inverse of ValueToIndex with no clamping, so indexes outside the array give x values
        /// beyond the grid.
        /// </summary>
        public double IndexToValue(int index)
        {
            return index*Interval + Start;
        }
        #endregion

        #region Indexers

        /// <summary>
        /// Clamps through ValueToIndex. The setter replaces the whole Point, X included.
        /// </summary>
        public Point this[double Indexer]
        {
            get { return  ArrayDataPoints[ValueToIndex(Indexer)]; }
            set { ArrayDataPoints[ValueToIndex(Indexer)] = value; }
        }

        /// <summary>
        /// Uses the raw slot with no clamping, so an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Point this[int Indexer]
        {
            get { return ArrayDataPoints[Indexer]; }
            set { ArrayDataPoints[Indexer] = value; }
        }
        #endregion
    }
}
