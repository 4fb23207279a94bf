/*
 * Holds the pan and zoom state of the graph as a virtual canvas measured in multiples of a
 * unit-sized view window. CanvasWidth and CanvasHeight act as zoom factors: ZoomOut never takes
 * them below the window size, and ZoomIn stops growing them once they reach 50. CanvasX and
 * CanvasY are the offset of the visible window into the enlarged canvas. Every offset change made
 * here goes through clamping, so the window stays inside the canvas. Each property setter raises
 * change notification, and the renderer reads these values when it builds its transform.
 */
using System;
using System.Linq;
using System.Windows;

using Thorlabs.MotionControl.Tools.WPF;


namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class GraphZoom : ObservableObject
    {
        #region Members

        /// <summary>
        /// Size of the visible window in canvas units; offsets are clamped so the window never
        /// passes the canvas edge.
        /// </summary>
        private Rect _canvasLimits = new Rect(0, 0, 1, 1);
        private double _canvasX;
        private double _canvasY;
        private double _canvasWidth = 1;
        private double _canvasHeight = 1;

        /// <summary>
        /// Cached result of UpdateVisibleRelativeRect; setting the canvas properties does not clear
        /// it, so a caller must refresh it after a zoom or pan.
        /// </summary>
        private Rect? _visibleRelativeRect;

        #endregion Members

        #region Construction
        public GraphZoom()
        {
            _canvasX = _canvasLimits.Left;
            _canvasY = _canvasLimits.Top;
            _canvasWidth = _canvasLimits.Width;
            _canvasHeight = _canvasLimits.Height;
        }
        #endregion Construction

        #region Membership
        public void ZoomIn(Point zoomOrigin, bool fixX, bool fixY)
        {
            if (!fixX)
            {
                if (CanvasWidth < 50)
                {
                        var oldWidth = CanvasWidth;

                        CanvasWidth = CanvasWidth * 1.25;
                        // Keeps the canvas point under zoomOrigin fixed. Example: width 1 becomes
                        // 1.25 with CanvasX 0 and origin 0.5. That gives 1.25·0.5 − 0.5 = 0.125,
                        // and (0.125 + 0.5)/1.25 is still 0.5 of the canvas.
                        SetCanvasX(CanvasWidth / oldWidth * (CanvasX + zoomOrigin.X) - zoomOrigin.X);
                }
            }
            
            if (!fixY)
            {
                if (CanvasHeight < 50)
                {
                        var oldHeight = CanvasHeight;

                        CanvasHeight = CanvasHeight * 1.25;
                        SetCanvasY(CanvasHeight / oldHeight * (CanvasY + zoomOrigin.Y) - zoomOrigin.Y);
                }
            }
        }

        public void ZoomOut(Point zoomOrigin, bool fixX, bool fixY)
        {
            if (!fixX)
            {
                var oldWidth = CanvasWidth;

                // Never shrinks below the window width, so zooming out stops at the unzoomed view.
                CanvasWidth = Math.Max(CanvasWidth / 1.25, _canvasLimits.Width);
                SetCanvasX(CanvasWidth / oldWidth * (CanvasX + zoomOrigin.X) - zoomOrigin.X);
            }

            if (!fixY)
            {
                var oldHeight = CanvasHeight;

                CanvasHeight = Math.Max(CanvasHeight / 1.25, _canvasLimits.Height);
                SetCanvasY(CanvasHeight / oldHeight * (CanvasY + zoomOrigin.Y) - zoomOrigin.Y);
            }
        }

        public void MoveCanvas(Point dP)
        {
            // Each offset is clamped on its own, so a drag past one edge still moves along the
            // other axis.
            SetCanvasX(CanvasX - dP.X);
            SetCanvasY(CanvasY - dP.Y);
        }

        private void SetCanvasX(double x)
        {
            // Clamps x to the range 0 to CanvasWidth − window width; at width 1.25 the offset can
            // only range from 0 to 0.25.
            CanvasX = Math.Min(Math.Max(x, 0), CanvasWidth - _canvasLimits.Width);
        }

        private void SetCanvasY(double y)
        {
            CanvasY = Math.Min(Math.Max(y, 0), CanvasHeight - _canvasLimits.Height);
        }

        #endregion Membership

        #region Properties

        public Rect CanvasLimits
        {
            get
            {
                return _canvasLimits;
            }
        }

        public double CanvasX
        {
            get
            {
                return _canvasX;
            }

            set
            {
                _canvasX= value;
                this.RaisePropertyChanged(() => CanvasX);
            }
        }

        public double CanvasY
        {
            get
            {
                return _canvasY;
            }

            set
            {
                _canvasY = value;
                this.RaisePropertyChanged(() => CanvasY);
            }
        }

        public double CanvasWidth
        {
            get
            {
                return _canvasWidth;
            }

            set
            {
                _canvasWidth = value;
                this.RaisePropertyChanged(() => CanvasWidth);
            }
        }

        public double CanvasHeight
        {
            get
            {
                return _canvasHeight;
            }

            set
            {
                _canvasHeight = value;
                this.RaisePropertyChanged(() => CanvasHeight);
            }
        }

        public Rect VisibleRelativeRect
        {
            get
            {
                if (_visibleRelativeRect.HasValue)
                {
                    return _visibleRelativeRect.Value;
                }

                // Computed lazily on the first read and reused afterwards.
                UpdateVisibleRelativeRect();

                if (!_visibleRelativeRect.HasValue)
                {
                    return new Rect(0, 0, 1, 1);
                }
                return _visibleRelativeRect.Value;
            }
        }

        #endregion Properties

        public void UpdateVisibleRelativeRect()
        {
            // Gives the fractions of the whole canvas that are visible; at width 2 and CanvasX 0.5
            // the rect starts at 0.25 and spans 0.5.
            _visibleRelativeRect = new Rect(CanvasX / CanvasWidth,
                                            CanvasY / CanvasHeight,
                                            CanvasLimits.Width / CanvasWidth,
                                            CanvasLimits.Height / CanvasHeight);
        }

        public Point ToRelativePoint(Point pt)
        {
            // Converts a point in window units to a fraction of the canvas as (CanvasX +
            // pt.X)/CanvasWidth. With width 2 and CanvasX 0.5, pt.X 0.5 becomes 0.5.
            return new Point(CanvasX / CanvasWidth + (pt.X / CanvasWidth), CanvasY / CanvasHeight + (pt.Y / CanvasHeight));
        }
    }


}
