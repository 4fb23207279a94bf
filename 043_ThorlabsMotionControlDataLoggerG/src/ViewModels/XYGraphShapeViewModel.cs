/*
 * Graph item that holds RenderableShape objects, following the same pattern as the line item. The
 * Shapes list is the lock for changes and for CloneData, which copies each shape through its
 * CloneShape. Events are raised after the lock is released, either ClearData or AddData carrying
 * just the added shapes.
 */
using System.Collections.Generic;
using System.Linq;

using Thorlabs.MotionControl.DataLogger.Graphing.Model;

namespace Thorlabs.MotionControl.DataLogger.Graphing.ViewModels
{
    public class XYGraphShapeViewModel : XYGraphItemViewModel
    {
        #region Constructor

        public XYGraphShapeViewModel(string name, bool usesUnitScaling) : base(name, usesUnitScaling)
        {
            Shapes = new List<RenderableShape>();
        }

        #endregion

        #region PublicProperties

        /// <summary>
        /// The getter exposes the live list, so outside code that changes or enumerates it should
        /// lock on it as this class does.
        /// </summary>
        public List<RenderableShape> Shapes { get; private set; }
       
        #endregion

        #region PublicMethods

        /// <summary>
        /// How far each copy is separated from its original depends on RenderableShape.CloneShape.
        /// </summary>
        public List<RenderableShape> CloneData()
        {
            lock (Shapes)
            {
                return Shapes.AsEnumerable().Select(item => item.CloneShape()).ToList();
            }
        }

        public void ClearData()
        {
            lock (Shapes)
            {
                Shapes.Clear();
            }
            
            RaiseUpdate(new GraphItemEventArgs(GraphItemEventArgs.GraphItemUpdates.ClearData, false));
        }

        /// <summary>
        /// The event's payload is the caller's own list, not a copy.
        /// </summary>
        public void AddData(List<RenderableShape> shapes)
        {
            lock (Shapes)
            {
                Shapes.AddRange(shapes);
            }

            RaiseUpdate(new ShapeCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, shapes));
        }

        public void AddData(RenderableShape shape)
        {
            lock (Shapes)
            {
                Shapes.Add(shape);
            }

            RaiseUpdate(new ShapeCollectionEventArgs(GraphItemEventArgs.GraphItemUpdates.AddData, new List<RenderableShape>{shape})); 
        }
        #endregion

        #region Subclasses
        /// <summary>
        /// Always reports isLive as false. NewData holds only the shapes added by that call.
        /// </summary>
        public class ShapeCollectionEventArgs : GraphItemEventArgs
        {
            #region Constructor

            public ShapeCollectionEventArgs(GraphItemUpdates graphItemUpdate, List<RenderableShape> newData = null)
                : base(graphItemUpdate, false)
            {
                NewData = newData;
            }
            #endregion

            #region Public Properties

            public List<RenderableShape> NewData { get; private set; }

            #endregion
        }
        #endregion
    }
}
