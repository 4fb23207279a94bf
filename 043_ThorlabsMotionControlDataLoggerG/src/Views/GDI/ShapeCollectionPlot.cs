/*
 * Draws a view model's list of shapes, each placed at a plottable position and sized relative to
 * the bitmap. The plot keeps its own list, built with CloneShape from the view model's shapes.
 * View-model events rebuild, extend or clear that list and then request a redraw. At render time
 * each shape's size and offset are corrected for the bitmap's aspect ratio, and for fixed-size
 * shapes also for the current zoom.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.DataLogger.Graphing.ViewModels;


namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class ShapeCollectionPlot : PlotItemDefinition, IRenderable
    {
        #region Fields

        private readonly XYGraphShapeViewModel _viewModel;

        private List<RenderableShape> _dataPoints = new List<RenderableShape>();

        #endregion Fields

        #region Construction

        internal ShapeCollectionPlot(IGraphSurface graphSurface, XYGraphShapeViewModel viewModel)
            : base(graphSurface, viewModel, 2)
        {
            _viewModel = viewModel;

            this.IsFilled = viewModel.IsFilled;
            this.IsClosed = viewModel.IsClosed;

            // Seeded from the same Shapes list that RebuildData reloads from.
            SetData(_viewModel.Shapes);
        }

        // Interface connections
        protected override void viewModel_GraphItemEvent(object sender, GraphItemEventArgs e)
        {
            switch (e.GraphItemUpdate)
            {
                case GraphItemEventArgs.GraphItemUpdates.CosmeticChange:
                    {
                        base.viewModel_GraphItemEvent(sender, e);
                        // The base handler has already refreshed colours and stroke; the fill and
                        // closed flags come from the shape view model.
                        this.IsFilled = this._viewModel.IsFilled;
                        this.IsClosed = this._viewModel.IsClosed;
                        GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.ClearData:
                    {
                        this.ClearData();
                        GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.AddData:
                    {
                        var data = e as XYGraphShapeViewModel.ShapeCollectionEventArgs;
                        // Event args of any other type add nothing but still cause a redraw.
                        if (data != null)
                        {
                            this.AddData(data.NewData);
                        }
                        GraphSurface.RenderGraph();
                        break;
                    }

                case GraphItemEventArgs.GraphItemUpdates.RebuildData:
                    {
                        SetData(_viewModel.Shapes);
                        GraphSurface.RenderGraph();
                        break;
                    }

                default:
                    break;
            }
        }

        internal bool IsFilled
        {
            get; set;
        }

        internal bool IsClosed
        {
            get; set;
        }
        #endregion Construction

        #region Interface

        internal void SetData(List<RenderableShape> points)
        {
            // Each entry is stored as the result of CloneShape rather than as the view model's own
            // object.
            this._dataPoints = points.Select(item => item.CloneShape()).ToList();
        }

        internal void AddData(List<RenderableShape> points)
        {
            this._dataPoints.AddRange(points.Select(item => item.CloneShape()).ToList());
        }

        internal void ClearData()
        {
            this._dataPoints.Clear();
        }

        internal override void AttachToGraphSurface()
        {
            this.GraphSurface.AttachRenderer(this.Name, this);
        }

        public override void Render( Graphics graphics, GDISurface graphSurface )
        {
            // Height divided by width of the bitmap. Multiplying widths by it makes sizes on both
            // axes fractions of the bitmap height, so shapes keep their proportions.
            double aspect = (double)graphSurface.GraphSource.PixelHeight / graphSurface.GraphSource.PixelWidth;
            
            // Fixed at 1, so heights pass through unchanged.
            double rotate = 1;      // compensate non isometric scaling

            foreach (var rs in _dataPoints)
            {
                SizeF size;
                SizeF offset;

                // Dividing by the zoom factors cancels the zoom in the surface transform, so
                // fixed-size shapes keep their pixel size. Example: an 800×400 bitmap, a size of
                // 0.1×0.1 and zoom 2 give 0.1·0.5/2 = 0.025 units wide, which the transform scales
                // by 800·2 to 40 pixels. The height is 0.05·400·2, also 40 pixels.
                if ( rs.FixedSize )
                {
                    size = new SizeF((float)(rs.Size.Width * aspect / graphSurface.Zoom.CanvasWidth), 
                                     (float)(rs.Size.Height * rotate  / graphSurface.Zoom.CanvasHeight));

                    offset = new SizeF((float)(rs.Offset.Width * aspect / graphSurface.Zoom.CanvasWidth),
                                     (float)(rs.Offset.Height * rotate / graphSurface.Zoom.CanvasHeight));
                }
                else
                {
                    // Shapes that are not fixed-size scale with the zoom: at zoom 2 the same shape
                    // becomes 80 pixels wide.
                    size = new SizeF((float)(rs.Size.Width * aspect),
                                     (float)(rs.Size.Height * rotate));

                    offset = new SizeF((float)(rs.Offset.Width * aspect),
                                     (float)(rs.Offset.Height * rotate));
                }

                // Only the position goes through PlotablePoint; size and offset stay in the
                // bitmap-relative units computed above.
                rs.Render(graphics, PlotablePoint(rs.Position), size, offset);
            }
        }
        #endregion Interface
    }
}
