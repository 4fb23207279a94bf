/*
 * Renders a set of named plot renderers into a WPF WriteableBitmap using GDI+ drawing calls.
 * Renderers are registered by name in a dictionary. RenderGraph marshals a redraw onto the
 * dispatcher thread. There the bitmap's back buffer is wrapped in a System.Drawing.Bitmap, a
 * transform built from the GraphZoom state maps unit-square coordinates to pixels, and each
 * renderer draws itself. CreateBitmap must run before any redraw has an effect, because rendering
 * returns early while no bitmap exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using System.Windows.Media.Imaging;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class GDISurface : IGraphSurface
    {
        public GDISurface(XYGraphData graphData, Dispatcher dispatcher)
        {
            GraphData = graphData;
            _dispatcher = dispatcher;
            Zoom = new Graphing.Views.GDI.GraphZoom();
        }
        public void CreateBitmap( Size size )
        {
            // Width and height are truncated to whole pixels, and this replaces any earlier
            // bitmap; the synchronous redraw below fills the new buffer before this method
            // returns.
            _writableBitmap = new WriteableBitmap((int)size.Width, (int)size.Height, 32, 32, System.Windows.Media.PixelFormats.Pbgra32, null);
            RenderGraph(true);
        }

        public XYGraphData GraphData
        {
            get; private set;
        }
        public GraphZoom Zoom
        { get; private set; }
        private readonly Dictionary<string, IRenderable> _plotItems = new Dictionary<string, IRenderable>();

        public bool IsRendererDefined(string name)
        {
            return _plotItems.ContainsKey(name);
        }

        public IRenderable GetRenderer(string name)
        {
            if (!_plotItems.ContainsKey(name))
            {
                return null;
            }

            return _plotItems[name];
        }

        public IRenderable AttachRenderer(string name, IRenderable plotDefinition)
        {
            // A duplicate name keeps the renderer already registered and returns it, so the passed
            // definition is not stored.
            if (_plotItems.ContainsKey(name))
            {
                return _plotItems[name];
            }

            _plotItems[name] = plotDefinition;
            return plotDefinition;
        }

        public void RemoveRenderer(string name)
        {
            if (_plotItems.ContainsKey(name))
            {
                _plotItems.Remove(name);
            }
        }

        private void DrawGraph(System.Drawing.Graphics g)
        {   
            // Under the transform set up in RenderGraphEx, this unit square covers the whole data
            // area, giving a white background beneath the plots.
            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, 1, 1 );

            foreach ( var plotItemDef in _plotItems )
            {
                // Null entries may sit in the dictionary but are skipped when drawing.
                if ( plotItemDef.Value != null )
                {
                    plotItemDef.Value.Render(g, this);
                }
            }
        }

        private void RenderGraphEx()
        {
            if (_writableBitmap == null)
            {
                return;
            }

            // Locking keeps the back buffer pointer valid while GDI+ writes straight into it
            // through the wrapping bitmap below.
            _writableBitmap.Lock();

            using (var backBitmap = new System.Drawing.Bitmap(_writableBitmap.PixelWidth, _writableBitmap.PixelHeight, _writableBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, _writableBitmap.BackBuffer))
            {
                using (var g = System.Drawing.Graphics.FromImage(backBitmap))
                {
                    // The translation below is prepended, so it is applied before this scale.
                    // Together they give x_px = W·(CanvasWidth·x − CanvasX) and y_px =
                    // H·(CanvasHeight − CanvasY − CanvasHeight·y), so y grows upward. Example: W =
                    // 800, CanvasWidth 1.25 and CanvasX 0.125 put x = 0.5 at pixel 400.
                    g.ScaleTransform((float)(_writableBitmap.PixelWidth * Zoom.CanvasWidth), (float)(-_writableBitmap.PixelHeight * Zoom.CanvasHeight));
                    g.TranslateTransform(-(float)Zoom.CanvasX / (float)Zoom.CanvasWidth, ((float)Zoom.CanvasY - (float)Zoom.CanvasHeight) / (float)Zoom.CanvasHeight);

                    g.SetClip(new System.Drawing.RectangleF(0, 0, _writableBitmap.PixelWidth, _writableBitmap.PixelHeight));

                    DrawGraph(g);
                    g.ResetTransform();
                }
            }

            // Specify the area of the bitmap that changed.
            _writableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, _writableBitmap.PixelWidth, _writableBitmap.PixelHeight));
            _writableBitmap.Unlock();
        }

        public void RenderGraph( bool wait = false )
        {
            // required as writable bitmap can only be accessed by the UI thread
            if ( wait )
            {
                // Invoke blocks until the redraw has finished; BeginInvoke only queues it and
                // returns at once.
                _dispatcher.Invoke( (Action)RenderGraphEx );
            }
            else
            {
                _dispatcher.BeginInvoke( (Action)RenderGraphEx );
            }
        }

        public WriteableBitmap GraphSource
        {
            get { return _writableBitmap; }
        }
        private WriteableBitmap _writableBitmap;

        private Dispatcher _dispatcher;
    }
}
