/*
 * Holds the state of an XY position plot: a surface that maps device coordinates to a unit plot
 * space, three plotted points, a sum bar and a pannable, zoomable canvas. PositionGraphicViewModel
 * implements IPlotSurface and passes itself to each GraphicComponent it creates, so every point
 * converts between Position and UnitPosition through the view model's XYIntercept and XYScale.
 * Changing the intercept or scale re-derives each point's unit position, and changing Sum,
 * SumIntercept or SumScale rebuilds the SumUnit bar. Moves leave through OutputChanged and
 * ClosedLoopPositionChanged, whether they come from dragging via UpdateUnitTarget and MoveAction
 * or from popup content calling SetOutputPoint or SetClosedLoopPositionPoint.
 */
using System;
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics
{
    /// <summary>
    /// Linear mapping between device positions and unit plot coordinates; radius conversions apply
    /// the scale only, with no intercept.
    /// </summary>
    public interface IPlotSurface
    {
        Point XYIntercept { get; }
        Point XYScale { get; }
        double SumIntercept { get; }
        double SumScale { get; }
        double Sum { get; }
        Point PositionToUnit(Point pt);
        Point UnitToPosition(Point pt);
        Point RadiusToUnit(Point pt);
        Point UnitToRadius(Point pt);
    }

    public interface IPlotComponent
    {
        Point Position { get; set; }
        Point UnitPosition { get; set; }
        Point Radius { get; set; }
        Point UnitRadius { get; set; }
    }

    public interface IPlotComponentExt : IPlotComponent
    {
        Point PositionExt { get; set; }
    }

    /// <summary>
    /// Keeps a device-space value and its unit-space twin in step: setting either side sets the
    /// other through the plot surface.
    /// </summary>
    public class GraphicComponent : ObservableObject, IPlotComponent
    {
        private readonly IPlotSurface _plotSurface;
        /// <summary>
        /// Re-entrancy guard: while one setter writes its twin, the twin's setter sees the flag and
        /// doesn't convert back, which would otherwise recurse without end.
        /// </summary>
        private bool _updating = false;

        public GraphicComponent(IPlotSurface plotSurface)
        {
            _plotSurface = plotSurface;
        }

        private Point _position;
        public Point Position
        {
            get { return _position; }
            set { _position = value; RaisePropertyChanged(()=>Position); 
                if (!_updating) { _updating = true; UnitPosition = _plotSurface.PositionToUnit(Position); _updating = false; } }
        }

        private Point _unitPosition;
        public Point UnitPosition
        {
            get { return _unitPosition; }
            set { _unitPosition = value; RaisePropertyChanged(()=>UnitPosition);
                if (!_updating) { _updating = true; Position = _plotSurface.UnitToPosition(UnitPosition); _updating = false; } }
        }

        private Point _radius;
        public Point Radius
        {
            get { return _radius; }
            set
            {
                _radius = value; RaisePropertyChanged(()=>Radius);
                if (!_updating) { _updating = true; UnitRadius = _plotSurface.RadiusToUnit(value); _updating = false; }
            }
        }

        private Point _unitRadius;
        public Point UnitRadius
        {
            get { return _unitRadius; }
            set
            {
                _unitRadius = value; RaisePropertyChanged(()=>UnitRadius);
                if (!_updating) { _updating = true; Radius = _plotSurface.UnitToRadius(value); _updating = false; }
            }
        }
    }

    /// <summary>
    /// PositionExt is stored as is, with no unit conversion and no link to Position.
    /// </summary>
    public class GraphicComponentExt : GraphicComponent, IPlotComponentExt
    {
        public GraphicComponentExt(IPlotSurface plotSurface) : base(plotSurface) { }

        private Point _positionExt;
        public Point PositionExt
        {
            get { return _positionExt; }
            set
            {
                _positionExt = value; RaisePropertyChanged(()=>PositionExt);
            }
        }
    }

    public class PositionGraphicViewModel : ObservableObject, IPlotSurface
    {
        /// <summary>
        /// Pixel step added to or removed from the canvas width and height on each zoom.
        /// </summary>
        private const int _canvasZoomSize = 50;

        public event EventHandler<OutputChangeEventArgs> OutputChanged;
        public event EventHandler<OutputChangeEventArgs> ClosedLoopPositionChanged;

        public class OutputChangeEventArgs : EventArgs
        {
            /// <summary>
            /// Started and Final bracket a drag; Update marks an intermediate move.
            /// </summary>
            public enum UpdateModes { Started, Update, Final }

            public OutputChangeEventArgs(Point targetPos, UpdateModes updateMode)
            {
                TargetPosition = targetPos;
                UpdateMode = updateMode;
            }

            public Point TargetPosition { get; private set; }
            public UpdateModes UpdateMode { get; private set; }
        }

        #region Model

        /// <summary>
        /// Same intercept-and-scale mapping as PositionToUnit, applied to the one-dimensional sum.
        /// </summary>
        private double SumToUnit(double d)
        {
            return (d - SumIntercept)/SumScale;
        }

        #endregion

        #region Data transformation

        /// <summary>
        /// Example: with XYIntercept (-10, -10) and XYScale (20, 20), the point (0, 5) maps to
        /// (0.5, 0.75). A zero scale component gives an infinity or NaN, because double division
        /// doesn't throw.
        /// </summary>
        public Point PositionToUnit(Point pt)
        {
            return new Point(
                (pt.X - XYIntercept.X)/XYScale.X,
                (pt.Y - XYIntercept.Y)/XYScale.Y);
        }

        public Point UnitToPosition(Point pt)
        {
            return new Point(
                (pt.X*XYScale.X) + XYIntercept.X,
                (pt.Y*XYScale.Y) + XYIntercept.Y);
        }

        /// <summary>
        /// Only the scale applies, since a radius is a size rather than a location; (2, 2) with
        /// scale (20, 20) becomes (0.1, 0.1).
        /// </summary>
        public Point RadiusToUnit(Point pt)
        {
            return new Point(
                (pt.X)/XYScale.X,
                (pt.Y)/XYScale.Y);
        }

        public Point UnitToRadius(Point pt)
        {
            return new Point(
                (pt.X*XYScale.X),
                (pt.Y*XYScale.Y));
        }

        #endregion

        #region View modifications

        /// <summary>
        /// Growth stops once the width reaches 750, so starting from 200 the canvas grows in
        /// 50-pixel steps up to at most 750.
        /// </summary>
        public void ZoomIn(Point zoomOrigin)
        {
            if (CanvasWidth >= 750) return;
            CanvasWidth += _canvasZoomSize;
            CanvasHeight += _canvasZoomSize;

            // _canvasZoomSize / 2 is integer division, giving 25. A zoomOrigin.X of -100 gives a
            // shift of 0, of 0 gives 25 and of 100 gives 50, which decides where the extra width
            // goes.
            double dx = (_canvasZoomSize / 2) * (1 + zoomOrigin.X / 100);
            double dy = (_canvasZoomSize / 2) * (1 + zoomOrigin.Y / 100);

            UpdateCanvasXY(CanvasX - dx, CanvasY - dy);
        }

        /// <summary>
        /// Shrinking is refused below a width of 250, so the canvas never gets smaller than 200.
        /// </summary>
        public void ZoomOut(Point zoomOrigin)
        {
            if (CanvasWidth < 250) return;
            CanvasWidth -= _canvasZoomSize;
            CanvasHeight -= _canvasZoomSize;

            double dx = (_canvasZoomSize / 2) * (1 + zoomOrigin.X / 100);
            double dy = (_canvasZoomSize / 2) * (1 + zoomOrigin.Y / 100);

            UpdateCanvasXY(CanvasX + dx, CanvasY + dy);
        }

        public void UpdateXYLabel(Point relativePoint)
        {
            Point pt = UnitToPosition(relativePoint);
            XAxisPosition = pt.X;
            YAxisPosition = pt.Y;
        }

        /// <summary>
        /// TopLeft fills MinX and MaxY and BottomRight fills MaxX and MinY, so a smaller unit Y
        /// gives the maximum Y label.
        /// </summary>
        public void UpdateAxisLabels(Rect relativeRect)
        {
            Point pt = UnitToPosition(relativeRect.TopLeft);
            MinXAxisLabel = pt.X;
            MaxYAxisLabel = pt.Y;

            pt = UnitToPosition(relativeRect.BottomRight);
            MaxXAxisLabel = pt.X;
            MinYAxisLabel = pt.Y;
        }

        public void RefreshAxisLabels()
        {
            // Works out the visible unit window of the 200-pixel viewport. Example: CanvasX -100
            // and CanvasWidth 300 give left 1/3 and width 2/3, so X labels cover unit range 1/3 to
            // 1.
            UpdateAxisLabels(new Rect(-CanvasX / CanvasWidth, -CanvasY / CanvasHeight, 200 / CanvasWidth, 200 / CanvasHeight));
        }

        public void MoveCanvas(Point dP)
        {
            UpdateCanvasXY(CanvasX + dP.X, CanvasY + dP.Y);
        }

        /// <summary>
        /// Keeps the offset between 200 - size and 0, so the canvas always covers the 200-pixel
        /// viewport; with a width of 300, CanvasX stays within -100 to 0.
        /// </summary>
        private void UpdateCanvasXY(double x, double y)
        {
            CanvasX = Math.Max(Math.Min(x, 0), 200 - CanvasWidth);
            CanvasY = Math.Max(Math.Min(y, 0), 200 - CanvasHeight);
        }

        #endregion

        #region Graph properties
        
        private Point _XYIntercept;
        public Point XYIntercept { get { return _XYIntercept; } set
        {
            _XYIntercept = value;
            RaisePropertyChanged(()=>XYIntercept);
            // Re-derives each point's unit position from its unchanged device position. Each
            // component setter then converts back to Position under its own guard.
            if (!_updating)
            {
                _updating = true;
                _outputPoint.UnitPosition = PositionToUnit(_outputPoint.Position);
                _diffPoint.UnitPosition = PositionToUnit(_diffPoint.Position);
                _sumPoint.UnitPosition = PositionToUnit(_sumPoint.Position);
                _updating = false;
            }
        } }

        private Point _XYScale;
        public Point XYScale { get { return _XYScale; } set 
        {
            _XYScale = value;
            RaisePropertyChanged(()=>XYScale);
            if (!_updating)
            {
                _updating = true;
                _outputPoint.UnitPosition = PositionToUnit(_outputPoint.Position);
                _diffPoint.UnitPosition = PositionToUnit(_diffPoint.Position);
                _sumPoint.UnitPosition = PositionToUnit(_sumPoint.Position);
                _updating = false;
            }
        } }

        private readonly IPlotComponentExt _diffPoint;
        private readonly IPlotComponent _sumPoint;
        private readonly IPlotComponent _outputPoint;

        public IPlotComponent OutputPoint { get { return _outputPoint; } }

        /// <summary>
        /// Moves the output point, then reports it as Final. A handler must be attached to
        /// OutputChanged before this runs, because the event is invoked without a null check.
        /// </summary>
        public void SetOutputPoint(Point position)
        {
            OutputPoint.Position = position;
            OutputChanged(this, new OutputChangeEventArgs(position, OutputChangeEventArgs.UpdateModes.Final));
        }

        public IPlotComponentExt DiffPoint { get { return _diffPoint; } }

        /// <summary>
        /// Only raises the request; DiffPoint is not moved, and a ClosedLoopPositionChanged handler
        /// must be attached.
        /// </summary>
        public void SetClosedLoopPositionPoint(Point position)
        {
            ClosedLoopPositionChanged(this, new OutputChangeEventArgs(position, OutputChangeEventArgs.UpdateModes.Final));
        }

        public IPlotComponent SumPoint { get { return _sumPoint; } }

        private double _sumIntercept;
        public double SumIntercept { get { return _sumIntercept; } set
        {
            _sumIntercept = value;
            RaisePropertyChanged(()=>SumIntercept);
            if (!_updating)
            {
                _updating = true;
                // Fills a bar from the bottom of the unit square. With SumIntercept 0, SumScale 10
                // and Sum 4, w is 0.4, giving Rect(0, 0.6, 1, 0.4); values outside the range clamp
                // to an empty or full bar.
                var w = Math.Max(Math.Min(SumToUnit(Sum), 1.0), 0.0);
                SumUnit = new Rect(0.0, 1.0 - w, 1.0, w);
                _updating = false;
            }
        } }

        private double _sumScale;
        public double SumScale { get { return _sumScale;} set
        {
            _sumScale = value;
            RaisePropertyChanged(()=>SumScale);
            if (!_updating)
            {
                _updating = true;
                var w = Math.Max(Math.Min(SumToUnit(Sum), 1.0), 0.0);
                SumUnit = new Rect(0.0, 1.0 - w, 1.0, w);
                _updating = false;
            }
        } }

        private double _sum;
        public double Sum { get { return _sum; }
            set
            {
                _sum = value;
                RaisePropertyChanged(()=>Sum);
                if (!_updating)
                {
                    _updating = true;
                    var w = Math.Max(Math.Min(SumToUnit(Sum), 1.0), 0.0);
                    SumUnit = new Rect(0.0, 1.0 - w, 1.0, w);
                    _updating = false;
                }
            } }

        private Rect _sumUnit;
        public Rect SumUnit { get { return _sumUnit; } set { _sumUnit = value; RaisePropertyChanged(()=>SumUnit); } }

        #endregion

        #region View properties

        /// <summary>
        /// Shared by the intercept, scale and sum setters; it is separate from each
        /// GraphicComponent's own guard.
        /// </summary>
        private bool _updating;

        public PositionGraphicViewModel()
        {
            // Each component gets this instance as its plot surface, so later intercept or scale
            // changes affect their conversions.
            _diffPoint = new GraphicComponentExt(this);
            _sumPoint = new GraphicComponent(this);
            _outputPoint = new GraphicComponent(this);
        }

        private double _canvasX = 0;
        public double CanvasX
        {
            get { return _canvasX; }
            set { _canvasX = value; RaisePropertyChanged(() => CanvasX);}
        }

        private double _canvasY = 0;
        public double CanvasY
        {
            get { return _canvasY; }
            set { _canvasY = value; RaisePropertyChanged(() => CanvasY);}
        }

        private double _canvasWidth = 200;
        public double CanvasWidth
        {
            get { return _canvasWidth; }
            set { _canvasWidth = value; RaisePropertyChanged(()=>CanvasWidth);}
        }

        private double _canvasHeight = 200;
        public double CanvasHeight
        {
            get { return _canvasHeight; }
            set { _canvasHeight = value; RaisePropertyChanged(()=>CanvasHeight);}
        }

        private double _maxXAxisLabel = 10.0;
        public double MaxXAxisLabel { get { return _maxXAxisLabel; } set { _maxXAxisLabel = value; RaisePropertyChanged(()=>MaxXAxisLabel); } }

        private double _minXAxisLabel = -10.0;
        public double MinXAxisLabel { get { return _minXAxisLabel; } set { _minXAxisLabel = value; RaisePropertyChanged(()=>MinXAxisLabel); } }

        private double _minYAxisLabel = -10.0;
        public double MinYAxisLabel { get { return _minYAxisLabel; } set { _minYAxisLabel = value; RaisePropertyChanged(()=>MinYAxisLabel); } }

        private double _maxYAxisLabel = 10.0;
        public double MaxYAxisLabel { get { return _maxYAxisLabel; } set { _maxYAxisLabel = value; RaisePropertyChanged(()=>MaxYAxisLabel); } }

        private double _xAxisPosition;
        public double XAxisPosition { get { return _xAxisPosition; } set { _xAxisPosition = value; RaisePropertyChanged(()=>XAxisPosition); } }

        private double _yAxisPosition;
        public double YAxisPosition { get { return _yAxisPosition; } set { _yAxisPosition = value; RaisePropertyChanged(()=>YAxisPosition); } }

        private bool _normalizeXYToSum = true;
        public bool NormalizeXYToSum
        {
            get { return _normalizeXYToSum; }
            set { _normalizeXYToSum = value; RaisePropertyChanged(()=>NormalizeXYToSum); }
        }

        private bool _displayLabels = true;
        public bool DisplayLabels
        {
            get { return _displayLabels; }
            set { _displayLabels = value; RaisePropertyChanged(()=>DisplayLabels); }
        }

        private bool _overlaySumMask = true;
        public bool OverlaySumMask
        {
            get { return _overlaySumMask; }
            set { _overlaySumMask = value; RaisePropertyChanged(()=>OverlaySumMask); }
        }

        private bool _displayDiffPoint = true;
        public bool DisplayDiffPoint
        {
            get { return _displayDiffPoint; }
            set { _displayDiffPoint = value; RaisePropertyChanged(()=>DisplayDiffPoint); }
        }

        private bool _displayOutputPoint = true;
        public bool DisplayOutputPoint
        {
            get { return _displayOutputPoint; }
            set { _displayOutputPoint = value; RaisePropertyChanged(()=>DisplayOutputPoint); }
        }


        private bool _displayMousePosition;
        public bool DisplayMousePosition
        {
            get { return _displayMousePosition; }
            set { _displayMousePosition = value; RaisePropertyChanged(() => DisplayMousePosition); }
        }

        private bool _canDrag;
        public bool CanDrag
        {
            get { return _canDrag; }
            set { _canDrag = value; RaisePropertyChanged(()=>CanDrag); }
        }

        private bool _isDragging;
        public bool IsDragging
        {
            get { return _isDragging; }
            set { _isDragging = value; RaisePropertyChanged(() => IsDragging); }
        }

        /// <summary>
        /// Update mode does nothing here. Final reports the output point's current position before
        /// clearing IsDragging.
        /// </summary>
        public void MoveAction(OutputChangeEventArgs.UpdateModes mode)
        {
            switch (mode)
            {
                case OutputChangeEventArgs.UpdateModes.Started:
                    IsDragging = true;
                    break;
                case OutputChangeEventArgs.UpdateModes.Final:
                    OutputChanged(this, new OutputChangeEventArgs(_outputPoint.Position, mode));
                    IsDragging = false;
                    break;
            }
        }

        public void UpdateUnitTarget(Point pt, OutputChangeEventArgs.UpdateModes mode)
        {
            Point newPos = UnitToPosition(pt);
            // Unchanged intermediate moves are dropped, but Final is always reported, even when
            // the position hasn't changed, so listeners see every drag end.
            if (_outputPoint.Position != newPos || mode == OutputChangeEventArgs.UpdateModes.Final)
            {
                _outputPoint.Position = newPos;
                OutputChanged(this, new OutputChangeEventArgs(newPos, mode));
            }
        }

        /// <summary>
        /// Loads the popup with the current output position, the diff point's PositionExt and the
        /// sum position before opening it.
        /// </summary>
        public void OpenPopup()
        {
            if (PopupContent != null)
                PopupContent.UpdateParameters(OutputPoint.Position, DiffPoint.PositionExt, SumPoint.Position);
            IsOpen = true;
        }

        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged(()=>IsValid);
            }
        }

        private bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(()=>IsOpen);
            }
        }

        private PopupContentViewModel _popupContent;
        public PopupContentViewModel PopupContent
        {
            get { return _popupContent; }
            set
            {
                // Unhooks the old content before hooking the new one, so only the current popup
                // can apply changes or close it.
                if (_popupContent != value)
                {
                    if (_popupContent != null)
                    {
                        _popupContent.ActionCommand -= PopupContentActionCommand;
                        _popupContent.ResetCommand -= PopupContentResetCommand;
                    }
                    _popupContent = value;
                    if (_popupContent != null)
                    {
                        _popupContent.ActionCommand += PopupContentActionCommand;
                        _popupContent.ResetCommand += PopupContentResetCommand;
                    }
                    RaisePropertyChanged(() => PopupContent);
                }
            }
        }

        private void PopupContentActionCommand(object sender, EventArgs e)
        {
            // An invalid entry leaves the popup open and nothing applied.
            if (!_popupContent.IsValid)
                return;

            _popupContent.ApplyChanges(this);

            IsOpen = false;
        }

        /// <summary>
        /// Closes without applying; the editor values stay as they were until the next OpenPopup
        /// reloads them.
        /// </summary>
        private void PopupContentResetCommand(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        #endregion
    }
}
