/*
 * Draws a view model's point list on a GDI+ surface, either as a polyline or as a filled polygon.
 * It keeps its own PointF array, built through PlotablePoint. When the view model sends an event,
 * new points are appended and old ones trimmed from the front, or the whole list is copied again
 * under the view model's LockObject, or the array is emptied. After any of these it asks the
 * surface to render again.
 */
using System.Linq;
using System.Drawing;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;

using DataPoints = System.Collections.Generic.List<System.Windows.Point>;
using XYDataVM = Thorlabs.MotionControl.DataLogger.Graphing.ViewModels.XYBaseDataViewModel;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class DataCollectionPlot : PlotItemDefinition, IRenderable
    {
        #region Construction
        private readonly XYDataVM _viewModel;
        private PointF[] _dataPoints = new PointF[0];

        /// <summary>
        /// The initial copy is taken under the view model's lock so that the list cannot change
        /// while it is being converted.
        /// </summary>
        internal DataCollectionPlot(IGraphSurface graphSurface, XYDataVM viewModel) : base(graphSurface, viewModel, 2)
        {
            _viewModel = viewModel;
            IsFilled = viewModel.IsFilled;
            IsClosed = viewModel.IsClosed;
            lock (_viewModel.LockObject)
            {
                SetData(_viewModel.DataPoints);
            }
        }

        #endregion

        #region View Model Events
        protected override void viewModel_GraphItemEvent(object sender, GraphItemEventArgs e)
        {
            switch (e.GraphItemUpdate)
            {
                // RemoveData and any unhandled update type are ignored, with no redraw.
                default:
                case GraphItemEventArgs.GraphItemUpdates.RemoveData:
                    break;
                case GraphItemEventArgs.GraphItemUpdates.CosmeticChange:
                    base.viewModel_GraphItemEvent(sender, e);

                    IsFilled = _viewModel.IsFilled;
                    IsClosed = _viewModel.IsClosed;
                    GraphSurface.RenderGraph();
                    break;
                case GraphItemEventArgs.GraphItemUpdates.ClearData:
                    ClearData();
                    GraphSurface.RenderGraph();
                    break;
                case GraphItemEventArgs.GraphItemUpdates.AddData:
                    
                    // With AlwaysReplace, the full list is copied again. Otherwise only the
                    // event's new points are applied. If the args are not DataCollectionEventArgs,
                    // nothing is added, but the surface still re-renders.
                    if (_viewModel.AlwaysReplace)
                    {
                        lock (_viewModel.LockObject)
                        {
                            SetData(_viewModel.DataPoints);
                        }
                    }
                    else
                    {
                        var args = e as XYDataVM.DataCollectionEventArgs;
                        if (args != null) 
                            AddData(args.NewData, args.RemoveDataCount);
                    }
                    GraphSurface.RenderGraph();
                    break;
                case GraphItemEventArgs.GraphItemUpdates.RebuildData:
                    lock (_viewModel.LockObject)
                    {
                        SetData(_viewModel.DataPoints);
                    }
                    GraphSurface.RenderGraph();
                    break;
            }
        }
        #endregion

        #region Public Properties

        internal bool IsFilled { get; set; }

        internal bool IsClosed { get; set; }

        #endregion

        #region Internal Data Manipulation
        internal void SetData(DataPoints points)
        {
            _dataPoints = points.Select(PlotablePoint).ToArray();
        }

        /// <summary>
        /// Appends the new points, then drops removeDataCount of the oldest; 5 existing points, 3
        /// new and a removal of 2 leave 6. RemoveRange throws if the count is larger than the list.
        /// </summary>
        internal void AddData(DataPoints points, int? removeDataCount)
        {
            var datapoints = _dataPoints.ToList();

            datapoints.AddRange(points.Select(PlotablePoint).ToList());

            if (removeDataCount.HasValue)
            {
                datapoints.RemoveRange(0,removeDataCount.Value);
            }

            _dataPoints = datapoints.ToArray();
        }

        internal void ClearData()
        {
            _dataPoints = new PointF[0];
        }

        #endregion

        #region Overrides and Interface Implementations

        internal override void AttachToGraphSurface()
        {
            GraphSurface.AttachRenderer(Name, this);
        }

        public override void Render(Graphics graphics, GDISurface graphSurface)
        {
            // Fewer than two points draws nothing. A filled polygon is drawn only when the plot is
            // both closed and filled; otherwise an open polyline is drawn, even when IsClosed is
            // true.
            if (_dataPoints.Count() > 1)
            {
                if(IsClosed  && IsFilled)
                {
                    graphics.FillPolygon(FillColor, _dataPoints);
                }
                else
                {
                    using (var pen = BuildPen())
                    {
                        graphics.DrawLines(pen, _dataPoints);
                    }
                }
            }
        }
        #endregion
    }
}
