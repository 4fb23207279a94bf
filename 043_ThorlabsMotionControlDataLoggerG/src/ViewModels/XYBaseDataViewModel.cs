/*
 * Base for point-series graph items. It keeps the full list of points alongside a PointDataFilter
 * fed the same new points, and both are guarded by one lock object that is exposed as LockObject
 * so readers can synchronise with writers. Each mutation changes the data inside the lock and then
 * raises GraphItemEvent after releasing it, describing the change as a clear, an add with an
 * optional front removal, or a rebuild when the live flag flips. GetMinMax scans the unfiltered
 * list for bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Thorlabs.MotionControl.DataLogger.Graphing.Model;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public abstract class XYBaseDataViewModel : XYGraphItemViewModel
    {
        #region Fields

        /// <summary>
        /// Changing this flag raises a RebuildData event carrying the new value. Every other event
        /// from this class reports the current value.
        /// </summary>
        private bool _isLive;

        /// <summary>
        /// Guards DataPoints and the filter together. Subclasses that lock it again from inside
        /// ClearData re-enter it without blocking, because C# locks are reentrant on the same
        /// thread.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly PointDataFilter _pointDataFilter = new PointDataFilter();

        #endregion

        #region Constructors
        /// <summary>
        /// Sets up the filter with a 5000-point limit in Filter mode. ShowFiltered and
        /// AlwaysReplace are stored here for consumers; this class never reads them.
        /// </summary>
        protected XYBaseDataViewModel(string name, bool usesUnitScaling) : base(name, usesUnitScaling)
        {
            DataPoints = new List<Point>();
            
            //default filter values
            _pointDataFilter.DataLimit = 5000;
            _pointDataFilter.FilterMode = PointDataFilter.FilterModes.Filter;
            
            ShowFiltered = false;

            AlwaysReplace = true;
        }
        #endregion
        
        #region Public Properties
        
        public PointDataFilter Filter { get { return _pointDataFilter; } }

        //sets if the data is streaming data or defined data
        public void SetIsLive(bool isLive)
        {
            // An event is raised only on a real change, so repeating the same value triggers no
            // rebuild.
            if (isLive != _isLive)
            {
                _isLive = isLive;

                RaiseUpdate(new GraphItemEventArgs(GraphItemEventArgs.GraphItemUpdates.RebuildData, _isLive));
            }
        }

        public bool IsLive { get { return _isLive; } }

        public List<Point> DataPoints { get; set; }

        public bool ShowFiltered { get; set; }

        public bool AlwaysReplace { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Empties both the filter and the point list under the lock, then notifies listeners.
        /// Overrides must call this to keep the two stores in step.
        /// </summary>
        public virtual void ClearData()
        {
            lock (_lockObject)
            {
                _pointDataFilter.ClearData();
                DataPoints.Clear();
            }
            RaiseUpdate(new GraphItemEventArgs(GraphItemEventArgs.GraphItemUpdates.ClearData, IsLive));
        }
       
        /// <summary>
        /// Works as a sliding window: the oldest removeDataCount points are dropped from the front
        /// before the new ones are appended. A null or non-positive count removes nothing, because
        /// the lifted comparison is false. A count larger than the list makes RemoveRange throw.
        /// The filter receives only the new points. The event carries the same points and count so
        /// listeners can apply the same delta.
        /// </summary>
        public void AddData(List<Point> points, int? removeDataCount = null)
        {
            lock (_lockObject)
            {   //depending upon the removeDataCount, 
                if (removeDataCount > 0)
                {
                    DataPoints.RemoveRange(0, removeDataCount.Value);
                }
                DataPoints.AddRange(points);
                
                Filter.AddData(points);
            }

            RaiseUpdate(new DataCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, IsLive, points, removeDataCount));
           
        }

        public object LockObject { get { return _lockObject; } }

        /// <summary>
        /// An empty list reports all four bounds as zero. Otherwise it seeds from the first point
        /// and widens over every point. For example, (1,5) and (3,-2) give x 1..3 and y -2..5.
        /// </summary>
        public void GetMinMax(out double yMin, out double yMax, out double xMin, out double xMax)
        {
            lock (_lockObject)
            {
                //initialize to zero
                if (DataPoints.Count == 0)
                {
                    yMin = 0;
                    yMax = 0;
                    xMin = 0;
                    xMax = 0;
                    return;
                }

                yMin = yMax = DataPoints[0].Y;
                xMin = xMax = DataPoints[0].X;
                
                foreach (var point in DataPoints)
                {
                    yMin = Math.Min(yMin, point.Y);
                    yMax = Math.Max(yMax, point.Y);
                    xMin = Math.Min(xMin, point.X);
                    xMax = Math.Max(xMax, point.X);   
                }
            }
        }

        /// <summary>
        /// Works like the four-bound overload, but scans Y only.
        /// </summary>
        public void GetMinMax(out double yMin, out double yMax)
        {
            lock (_lockObject)
            {
                //initialize to zero
                if (DataPoints.Count == 0)
                {
                    yMin = 0;
                    yMax = 0;
                    return;
                }

                yMin = yMax = DataPoints[0].Y;

                foreach (var point in DataPoints)
                {
                    yMin = Math.Min(yMin, point.Y);
                    yMax = Math.Max(yMax, point.Y);
                }
            }
        }
        #endregion

        #region Subclasses
        /// <summary>
        /// Carries the delta of a change to listeners. NewData and RemoveDataCount are null when
        /// the event means a full rebuild rather than an append.
        /// </summary>
        public class DataCollectionEventArgs : GraphItemEventArgs
        {
            #region Constructor

            public DataCollectionEventArgs(GraphItemUpdates graphItemUpdate, bool isLive, List<Point> newData = null, int ? removeDataCount = null):base (graphItemUpdate, isLive)
            {
                NewData = newData;
                RemoveDataCount = removeDataCount;
            }
            
            #endregion

            #region Public Properties

            public List<Point> NewData { get; private set; }

            public int? RemoveDataCount{ get; private set; }
            #endregion
        }
        #endregion
    }
}
