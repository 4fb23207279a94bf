/*
 * Base for GDI plot renderers. It copies the drawing settings from a graph item view model,
 * converting WPF brushes and dash arrays into System.Drawing types, and subscribes to the view
 * model's GraphItemEvent. On a cosmetic change it reloads those settings; subclasses override the
 * handler so they can also update data and redraw. PlotablePoint and PlotableSize map view-model
 * coordinates into the unit space that the surface transform expects. BuildPen turns the current
 * settings into a pen for Render.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.DataLogger.Graphing.ViewModels;
using Brush = System.Drawing.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public abstract class PlotItemDefinition : IRenderable
    {
        #region Fields

        private readonly IGraphSurface _graphSurface;
        private readonly XYGraphItemViewModel _viewModel;
        #endregion Fields

        #region Construction

        internal abstract void AttachToGraphSurface();
        public abstract void Render( Graphics graphics, GDISurface graphSurface );

        protected PlotItemDefinition(IGraphSurface graphSurface, XYGraphItemViewModel viewModel, int renderOrder)
        {
            _graphSurface = graphSurface;
            _viewModel = viewModel;

            Name = viewModel.Name;

            PlotColor = ConvertBrush(viewModel.PlotColor);
            FillColor = ConvertBrush(viewModel.FillColor);

            StrokeThickness = (float)viewModel.StrokeThickness;
            // Dash lengths are narrowed to float for GDI+; BuildPen later decides whether they
            // form a dash pattern.
            StrokeDashArray = viewModel.StrokeDashArray.Select(d => (float)d).ToArray();

            UsesUnitScaling = viewModel.UsesUnitScaling;
            RenderOrder = renderOrder;

            // The handler is virtual, so a subclass override receives the events subscribed here.
            viewModel.GraphItemEvent += new EventHandler<GraphItemEventArgs>(this.viewModel_GraphItemEvent);
        }

        // Interface connections
        protected virtual void viewModel_GraphItemEvent(object sender, GraphItemEventArgs e)
        {
            switch (e.GraphItemUpdate)
            {
                case GraphItemEventArgs.GraphItemUpdates.CosmeticChange:
                    {
                        this.UsesUnitScaling = this._viewModel.UsesUnitScaling;

                        this.PlotColor = ConvertBrush(this._viewModel.PlotColor);
                        this.FillColor = ConvertBrush(this._viewModel.FillColor);

                        this.StrokeDashArray = this._viewModel.StrokeDashArray.Select(d => (float)d).ToArray();

                        this.StrokeThickness = (float)this._viewModel.StrokeThickness;
                        break;
                    }
                default:
                    break;
            }
        }

        private Brush ConvertBrush(System.Windows.Media.Brush brush)
        {
            var colorConvert = new ColorConverter();
            var brushConvert = new System.Windows.Media.BrushConverter();

            // Round-trips through the brush's string form, such as a hex colour for a solid brush,
            // so that System.Drawing's ColorConverter can parse it.
            var test = colorConvert.ConvertFromString(brushConvert.ConvertToString(brush));

            if ( test != null )
            {
                return new SolidBrush( (System.Drawing.Color)test);
            }

            // A null conversion result falls back to a black brush.
            return new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Black));
        }
        #endregion Construction

        #region Interface

        internal PointF PlotablePoint(System.Windows.Point point)
        {
            // Items flagged for unit scaling already hold unit coordinates and pass through as
            // floats; all others are converted by the graph data's ValueToUnitF.
            if (UsesUnitScaling == true)
            {
                return new PointF((float)point.X, (float)point.Y);
            }

            return GraphSurface.GraphData.ValueToUnitF(point);
        }

        internal SizeF PlotableSize(System.Windows.Size point)
        {
            if (UsesUnitScaling == true)
            {
                return new SizeF((float)point.Width, (float)point.Height);
            }

            return GraphSurface.GraphData.ValueToUnitF(point);
        }
        #endregion Interface

        #region Properties

        internal IGraphSurface GraphSurface
        {
            get
            {
                return _graphSurface;
            }
        }

        internal bool UsesUnitScaling
        {
            get;
            set;
        }

        public int RenderOrder
        {
            get; private set;
        }

        public string Name
        {
            get;
            private set;
        }

        internal Brush PlotColor
        {
            get;
            set;
        }

        internal Brush FillColor
        {
            get;
            set;
        }

        internal float StrokeThickness
        {
            get;
            set;
        }

        internal float[] StrokeDashArray
        {
            get;
            set;
        }

        /// <summary>
        /// Convenience method to build a GDI pen with these properties
        /// </summary>
        /// <returns></returns>
        public Pen BuildPen()
        {
            Pen rv = new Pen(PlotColor);
            // Width 0 makes GDI+ draw one-device-pixel lines whatever the scale transform, which
            // here is hundreds of pixels per unit.
            rv.Width = 0;

            // Fewer than two entries cannot describe both a dash and a gap, so the line is drawn
            // solid.
            if (StrokeDashArray.Count() < 2 )   //  special case to recognize solid line
            {
                rv.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            else
            {

                // Any zero or negative length also falls back to a solid line.
                if ( StrokeDashArray.All( d => d > 0 ))
                {
                    rv.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                    // Lengths are scaled by 1/2000, so a dash array of 4 and 2 becomes 0.002 and
                    // 0.001.
                    rv.DashPattern = StrokeDashArray.Select( F => F / 2000.0f ).ToArray();
                }
                else
                {
                    rv.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                }
            }

            return rv;
        }
        #endregion Properties
    }

}
