/*
 * Graph item that holds a list of line segments. The list doubles as the lock for every mutation
 * and for CloneData, which hands readers independent copies they can enumerate without holding the
 * lock. Each change raises its event after the lock is released: ClearData, or AddData carrying
 * only the added segments. Subclasses replace the whole list's contents and signal RebuildData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Thorlabs.MotionControl.DataLogger.Graphing.Model;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class XYGraphLinesViewModel : XYGraphItemViewModel
    {
        #region Constructor

        public XYGraphLinesViewModel(string name, bool usesUnitScaling) : base(name, usesUnitScaling)
        {
            Lines = new List<LineDefinition>();
        }
        #endregion

        #region Public Classes

        /// <summary>
        /// A mutable segment between two endpoints.
        /// </summary>
        public class LineDefinition
        {
            public LineDefinition(Point start, Point end)
            {
                Start = start;
                End = end;
            }

            public LineDefinition(double x1, double y1, double x2, double y2)
            {
                Start = new Point(x1, y1);
                End = new Point(x2, y2);
            }

            public Point Start{ get; set;}

            public Point End { get; set;}
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Subclasses must lock this list around any change, as the axis and grid subclasses do.
        /// </summary>
        protected List<LineDefinition> Lines { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a new LineDefinition for each segment. Point is a struct, so the copies share no
        /// state with the stored lines.
        /// </summary>
        public List<LineDefinition> CloneData()
        {
            lock (Lines)
            {
                return Lines.AsEnumerable().Select(item => new LineDefinition(item.Start, item.End)).ToList();
            }
        }

        public void ClearData()
        {
            lock (Lines)
            {
                Lines.Clear();
            }

            RaiseUpdate(new GraphItemEventArgs(GraphItemEventArgs.GraphItemUpdates.ClearData, false));
        }

        /// <summary>
        /// Adds the segments in order, then raises an event whose payload is the caller's own list,
        /// not a copy.
        /// </summary>
        public void AddData(List<LineDefinition> lines)
        {
            lock (Lines)
            {
                foreach (var line in lines)
                {
                    Lines.Add(line);
                }
            }

            RaiseUpdate(new LineCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, lines));
        }

        public void AddData(LineDefinition line)
        {
            lock (Lines)
            {
                Lines.Add(line);
            }

            RaiseUpdate(new LineCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, new List<LineDefinition> { line }));
        }
        #endregion

        #region Subclasses
        /// <summary>
        /// Always reports isLive as false. NewData is null when the event signals a full rebuild.
        /// </summary>
        public class LineCollectionEventArgs : GraphItemEventArgs
        {
            #region Constructor

            public LineCollectionEventArgs(GraphItemUpdates graphItemUpdate, List<LineDefinition> newData = null)
                : base(graphItemUpdate, false)
            {
                NewData = newData;
            }
            #endregion

            #region Public Properties

            public List<LineDefinition> NewData { get; private set; }

            #endregion
        }
        #endregion
    }
}
