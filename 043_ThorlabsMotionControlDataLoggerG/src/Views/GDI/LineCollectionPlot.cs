/*
 * Draws a view model's line segments as straight lines on the GDI surface. Segments are converted
 * to plottable coordinates when they are set or appended, and kept as point pairs. View-model
 * events replace, extend or clear that list, or refresh the cosmetic settings, and each change
 * requests an asynchronous redraw.
 */
using System.Collections.Generic;
using System.Linq;

using Thorlabs.MotionControl.Tools.Common;

using System.Drawing;
using System.Drawing.Imaging;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.DataLogger.Graphing.ViewModels;


namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class LineCollectionPlot : PlotItemDefinition, IRenderable
    {
        private readonly XYGraphLinesViewModel _viewModel;

        /// <summary>
        /// Endpoints are stored already converted, so a later change to UsesUnitScaling or to the
        /// graph scaling only shows after RebuildData rebuilds the list.
        /// </summary>
        private List<Pair<PointF, PointF>> _lines = new List<Pair<PointF, PointF>>();

        #region Construction

        internal LineCollectionPlot(IGraphSurface graphSurface, XYGraphLinesViewModel viewModel)
                : base(graphSurface, viewModel, 1)
        {
            _viewModel = viewModel;

            // Seeded from CloneData of the view model, the same source that RebuildData reloads
            // from.
            SetData(_viewModel.CloneData());
        }

        // Interface connections

        protected override void viewModel_GraphItemEvent(object sender, GraphItemEventArgs e)
        {
            switch (e.GraphItemUpdate)
            {
                case GraphItemEventArgs.GraphItemUpdates.CosmeticChange:
                    {
                        base.viewModel_GraphItemEvent(sender, e);
                        this.GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.ClearData:
                    {
                        this.ClearData();
                        this.GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.AddData:
                    {
                        var data = e as XYGraphLinesViewModel.LineCollectionEventArgs;
                        // Event args of any other type add nothing but still trigger a redraw.
                        if (data != null)
                        {
                            this.AddData(data.NewData);
                        }
                        this.GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.RebuildData:
                    {
                        this.SetData(_viewModel.CloneData());
                        this.GraphSurface.RenderGraph();
                        break;
                    }

                default:
                    break;
            }
        }

        #endregion Construction

        #region Interface

        internal void SetData(List<XYGraphLinesViewModel.LineDefinition> lines)
        {
            _lines = lines.Select(line => new Pair<PointF, PointF>(this.PlotablePoint(line.Start), this.PlotablePoint(line.End))).ToList();
        }

        internal void RemoveData(int? removeCount)
        {
            if (removeCount == null)
            {
                return;
            }

            // Drops the oldest segments from the front of the list. A null count does nothing, and
            // a count larger than the list makes RemoveRange throw.
            _lines.RemoveRange(0, removeCount.Value);
        }

        internal void AddData(List<XYGraphLinesViewModel.LineDefinition> lines)
        {
            _lines.AddRange(lines.Select(line => new Pair<PointF, PointF>(this.PlotablePoint(line.Start), this.PlotablePoint(line.End))).ToList());
        }

        internal void ClearData()
        {
            _lines.Clear();
        }

        internal override void AttachToGraphSurface()
        {
            this.GraphSurface.AttachRenderer(this.Name, this);
        }

        public override void Render( Graphics graphics, GDISurface graphSurface)
        {
            // The pen is built on each render, so it reflects the latest cosmetic settings, and it
            // is disposed once every line is drawn.
            var pen = this.BuildPen();
            foreach ( var line in _lines )
            {
                graphics.DrawLine(pen, line.V1, line.V2);
            }
            pen.Dispose();
 
        }
        #endregion Interface
    }
}
