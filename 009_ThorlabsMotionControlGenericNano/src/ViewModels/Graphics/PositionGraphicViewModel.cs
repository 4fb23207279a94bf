using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Thorlabs.MotionControl.DeviceManagerUI.ViewModels;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics
{
    /// <summary>
    /// Class PositionGraphicViewModel
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class PositionGraphicViewModel : ObservableObject, IPlotSurface
    {
        private readonly Object _lockObject = new Object();

        #region Private Fields

        private Point _XYIntercept;
        private Point _XYScale;
        private bool _updating;

        private const double _xAxisMax = 10;
        private const double _xAxisMin = 0;
        private const double _yAxisMax = 10;
        private const double _yAxisMin = 0;
        private const double _maxCanvas = 200;

        #endregion Private Fields

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PositionGraphicViewModel" /> class.
        /// </summary>
        public PositionGraphicViewModel()
        {
            this._outputPoint = new GraphicComponent(this);
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Positions to unit.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>Point.</returns>
        public Point PositionToUnit(Point pt)
        {
            // Inverse of UnitToPosition; a zero XYScale component gives infinity or NaN, since
            // double division does not throw.
            return new Point((pt.X - XYIntercept.X)/XYScale.X, (pt.Y - XYIntercept.Y)/XYScale.Y);
        }

        /// <summary>
        /// Units to position.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>Point.</returns>
        public Point UnitToPosition(Point pt)
        {
            // Maps a plot unit to a device position; with intercept (5,5) and scale (5,-5), unit
            // (1,1) maps to (10,0).
            return new Point(pt.X*XYScale.X + XYIntercept.X, pt.Y*XYScale.Y + XYIntercept.Y);
        }
        /// <summary>
        /// Radii to unit.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>Point.</returns>
        public Point RadiusToUnit(Point pt)
        {
            // Like PositionToUnit but without the intercept, because a radius is a length and not
            // a location.
            return new Point(pt.X/XYScale.X, pt.Y/XYScale.Y);
        }

        /// <summary>
        /// Units to radius.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <returns>Point.</returns>
        public Point UnitToRadius(Point pt)
        {
            return new Point(pt.X*XYScale.X, pt.Y*XYScale.Y);
        }
        /// <summary>
        /// Zooms the in.
        /// </summary>
        /// <param name="zoomOrigin">The zoom origin.</param>
        public void ZoomIn(Point zoomOrigin)
        {
            // Growth stops once the width reaches 750; starting from 200 in steps of 50, the
            // largest width is 750.
            if (CanvasWidth < 750)
            {
                CanvasWidth += _canvasZoomSize;
                CanvasHeight += _canvasZoomSize;
                // Shifts the canvas left so the point under the zoom origin stays put: with 50
                // added and an origin of 0 (the canvas centre on a 200-wide view), deltaX is 25,
                // half the growth on each side; an origin of 100 gives 50, an origin of -100 gives
                // 0.
                double deltaX = _canvasZoomSize / 2 * (1 + zoomOrigin.X / (_maxCanvas / 2));
                double deltaY = _canvasZoomSize / 2 * (1 + zoomOrigin.Y / (_maxCanvas / 2));
                // The shifted offset is clamped, so near an edge the zoom may not stay centred on
                // the origin.
                UpdateCanvasXY(CanvasX - deltaX, CanvasY - deltaY);
            }
        }
        /// <summary>
        /// Zooms the out.
        /// </summary>
        /// <param name="zoomOrigin">The zoom origin.</param>
        public void ZoomOut(Point zoomOrigin)
        {
            // Shrinking stops below 250, so the width never falls under the 200-unit view and the
            // clamp in UpdateCanvasXY stays meaningful.
            if (CanvasWidth >= 250)
            {
                CanvasWidth -= _canvasZoomSize;
                CanvasHeight -= _canvasZoomSize;
                double deltaX = _canvasZoomSize / 2 * (1 + zoomOrigin.X / (_maxCanvas / 2));
                double deltaY = _canvasZoomSize / 2 * (1 + zoomOrigin.Y / (_maxCanvas / 2));
                // Mirrors ZoomIn, moving the offset back by the same delta so a zoom in followed
                // by a zoom out about the same origin returns to the start, unless clamping
                // intervened.
                UpdateCanvasXY(CanvasX + deltaX, CanvasY + deltaY);
            }

        }
        /// <summary>
        /// Updates the XY label with real point.
        /// </summary>
        /// <param name="point">The point.</param>
        public void UpdateXYLabelWithRealPoint(Point point)
        {
            XAxisPosition = point.X;
            YAxisPosition = point.Y;
        }
        /// <summary>
        /// Updates the XY label with mouse point.
        /// </summary>
        /// <param name="relativePoint">The relative point.</param>
        public void UpdateXYLabelWithMousePoint(Point relativePoint)
        {
            Point position = UnitToPosition(relativePoint);
            XAxisPosition = position.X;
            YAxisPosition = position.Y;
        }

        /// <summary>
        /// Updates the axis labels.
        /// </summary>
        /// <param name="relativeRect">The relative rect.</param>
        public void UpdateAxisLabels(Rect relativeRect)
        {
            Point position;
            position = UnitToPosition(relativeRect.TopLeft);
            // The top-left corner gives the minimum labels and the bottom-right the maximum
            // labels, whatever the scale's sign does to their numeric order.
            _minXAxis = position.X;
            _minYAxis = position.Y;
            position = UnitToPosition(relativeRect.BottomRight);
            _maxXAxis = position.X;
            _maxYAxis = position.Y;
            UpdateAxisLabels();
        }

        /// <summary>
        /// Updates the units.
        /// </summary>
        /// <param name="units">The units.</param>
        /// <param name="factor">The factor.</param>
        public void UpdateUnits(string units, double factor)
        {
            // Setting the units redraws the labels from the stored axis extents, so those extents
            // need no recalculation.
            _units = units;
            _unitsFactor = factor;
            UpdateAxisLabels();
        }

        /// <summary>
        /// Updates the axis labels.
        /// </summary>
        private void UpdateAxisLabels()
        {
            // Values are shown scaled by the units factor with at most two decimals, for example
            // 2.5 with factor 1 and units "NTU" gives "2.5NTU".
            MinXAxisLabel = string.Format("{0:0.##}{1}", _minXAxis * _unitsFactor, this._units);
            MinYAxisLabel = string.Format("{0:0.##}{1}", _minYAxis * _unitsFactor, this._units);
            MaxXAxisLabel = string.Format("{0:0.##}{1}", _maxXAxis * _unitsFactor, this._units);
            MaxYAxisLabel = string.Format("{0:0.##}{1}", _maxYAxis * _unitsFactor, this._units);
        }
        /// <summary>
        /// Moves the canvas.
        /// </summary>
        /// <param name="dP">The d p.</param>
        public void MoveCanvas(Point dP)
        {
            UpdateCanvasXY(CanvasX + dP.X, CanvasY + dP.Y);
        }
        /// <summary>
        /// Updates the canvas xy.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        private void UpdateCanvasXY(double x, double y)
        {
            // Keeps the canvas covering the whole view: the offset is at most 0 and at least 200
            // minus the width, so a 300-wide canvas can sit anywhere from -100 to 0.
            CanvasX = Math.Max(Math.Min(x, 0), _maxCanvas - CanvasWidth);
            CanvasY = Math.Max(Math.Min(y, 0), _maxCanvas - CanvasHeight);

        }

        #endregion Public Methods

        /// <summary>
        /// Gets or sets the XY intercept.
        /// </summary>
        /// <value>The XY intercept.</value>
        public Point XYIntercept
        {
            get { return _XYIntercept; }
            set
            {
                _XYIntercept = value;
                RaisePropertyChanged(() => XYIntercept);
                // The guard stops re-entry if moving the output point causes XYIntercept or
                // XYScale to be set again while the point is being repositioned.
                if (_updating == false)
                {
                    _updating = true;
                    // Recomputes the point's unit location from its unchanged device position, so
                    // the marker stays on the same real position when the mapping changes; false
                    // is passed to SetUnitPosition here, while user moves pass true to
                    // SetPosition.
                    _outputPoint.SetUnitPosition(PositionToUnit(_outputPoint.Position), false);
                    _updating = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the XY scale.
        /// </summary>
        /// <value>The XY scale.</value>
        public Point XYScale
        {
            get { return _XYScale; }
            set
            {
                _XYScale = value;
                RaisePropertyChanged(() => XYScale);
                if (_updating == false)
                {
                    _updating = true;
                    // Same repositioning as for XYIntercept, needed because a scale change also
                    // moves every unit location.
                    _outputPoint.SetUnitPosition(PositionToUnit(_outputPoint.Position), false);
                    _updating = false;
                }
            }
        }

        /// <summary>
        /// Gets the output point.
        /// </summary>
        /// <value>The output point.</value>
        public IPlotComponent OutputPoint
        {
            get { return _outputPoint; }
        }

        /// <summary>
        /// Updates the unit target.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <param name="mode">The mode.</param>
        public void UpdateUnitTarget(Point pt, OutputChangeEventArgs.UpdateModes mode)
        {
            // The target is kept so that MoveComplete can report it again as Final.
            _targetPoint = UnitToPosition(pt);
            // An Update move to the same position is dropped to avoid duplicate events, but Final
            // is always sent so listeners still get the end of a drag.
            if (_outputPoint.Position != _targetPoint || mode == OutputChangeEventArgs.UpdateModes.Final)
            {
                _outputPoint.SetPosition(_targetPoint, true);
                // OutputChanged is invoked without a null check, so a subscriber has to be
                // attached before any move is made.
                OutputChanged(this, new OutputChangeEventArgs(_targetPoint, mode));
            }
        }

        private double _nudgeX;

        /// <summary>
        /// Gets or sets the nudge x.
        /// </summary>
        /// <value>The nudge x.</value>
        public double NudgeX
        {
            get { return _nudgeX; }
            set
            {
               _nudgeX=value;
               RaisePropertyChanged(() => NudgeX);
            }
        }

        private double _nudgeY;

        /// <summary>
        /// Gets or sets the nudge y.
        /// </summary>
        /// <value>The nudge y.</value>
        public double NudgeY
        {
            get { return _nudgeY; }
            set
            {
                _nudgeY=value;
                RaisePropertyChanged(() => NudgeY);
            }
        }
        /// <summary>
        /// Quadrants the nudge.
        /// </summary>
        /// <param name="quadrant">The quadrant.</param>
        public void QuadrantNudge(int quadrant)
        {
          
            var point = OutputPoint.Position;

            // Quadrants run clockwise from 0 (up, +Y) through 2 (+X), 4 (-Y) and 6 (-X); odd
            // values are diagonals. Any other value leaves the point unchanged, so no event is
            // raised.
            switch (quadrant)
            {
                case 0:
                    // Each step is clamped to the 0 to 10 device range. X also uses the Y-axis
                    // limits, which hold the same values as the X-axis limits.
                    point.Y = Math.Min(point.Y + _nudgeY, _yAxisMax);
                    break;
                case 1:
                    point.Y = Math.Min(point.Y + _nudgeY, _yAxisMax);
                    point.X = Math.Min(point.X + _nudgeX, _yAxisMax);
                    break;
                case 2:
                    point.X = Math.Min(point.X + _nudgeX, _yAxisMax);
                    break;
                case 3:
                    point.Y = Math.Max(point.Y - _nudgeY, _yAxisMin);
                    point.X = Math.Min(point.X + _nudgeX, _yAxisMax);
                    break;
                case 4:
                    point.Y = Math.Max(point.Y - _nudgeY, _yAxisMin);
                    break;
                case 5:
                    point.Y = Math.Max(point.Y - _nudgeY, _yAxisMin);
                    point.X = Math.Max(point.X - _nudgeX, _yAxisMin);
                    break;
                case 6:
                    point.X = Math.Max(point.X - _nudgeX, _yAxisMin);
                    break;
                case 7:
                    point.Y = Math.Min(point.Y + _nudgeY, _yAxisMax);
                    point.X = Math.Max(point.X - _nudgeX, _yAxisMin);
                    break;
            }
            // No event is raised when clamping leaves the point where it was, for example a nudge
            // up while already at 10.
            if (_outputPoint.Position != point )
            {
                _outputPoint.SetPosition(point, true);
                OutputChanged(this, new OutputChangeEventArgs(point, OutputChangeEventArgs.UpdateModes.Final));
            }
          
        }

        /// <summary>
        /// Moves the complete.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void MoveComplete(OutputChangeEventArgs.UpdateModes mode)
        {
            // Only a Final completion is forwarded; an Update completion is ignored. It reports
            // the last target from UpdateUnitTarget, not the current point.
            if(mode== OutputChangeEventArgs.UpdateModes.Final)
                OutputChanged(this, new OutputChangeEventArgs(_targetPoint, mode));
        }

        /// <summary>
        /// Occurs when [output changed].
        /// </summary>
        public event EventHandler<OutputChangeEventArgs> OutputChanged;

        #region Output Changed Event Args
        /// <summary>
        /// Class OutputChangeEventArgs.
        /// </summary>
        public class OutputChangeEventArgs : EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="OutputChangeEventArgs" /> class.
            /// </summary>
            /// <param name="targetPos">The target position.</param>
            /// <param name="updateMode">The update mode.</param>
            public OutputChangeEventArgs(Point targetPos, UpdateModes updateMode)
            {
                this.TargetPosition = targetPos;
                this.UpdateMode = updateMode;
            }

            /// <summary>
            /// Enum UpdateModes
            /// </summary>
            public enum UpdateModes
            {
                /// <summary>
                /// The update
                /// </summary>
                Update,
                /// <summary>
                /// The final
                /// </summary>
                Final,
            }

            /// <summary>
            /// Gets the target position.
            /// </summary>
            /// <value>The target position.</value>
            public Point TargetPosition { get; private set; }
            /// <summary>
            /// Gets the update mode.
            /// </summary>
            /// <value>The update mode.</value>
            public UpdateModes UpdateMode { get; private set; }
        }
        #endregion

        #region Private Fields

        private readonly IPlotComponent _outputPoint;
        private Point _targetPoint;

        #endregion Private Fields

        private double _maxYAxis = 10; //Default Values.
        private double _minYAxis = -10;
        private double _maxXAxis = 10;
        private double _minXAxis = -10;
        #region Public Properties

        private string _units = "NTU";
        /// <summary>
        /// With a factor of 1, display values equal device values; any other factor scales both the
        /// labels and the typed entry.
        /// </summary>
        private double _unitsFactor = 1; //for nTrak units are an absolute percentage and do not need to be converted.
        private double _yAxisPosition = 0;
        private double _xAxisPosition = 0;
        /// <summary>
        /// Gets or sets the maximum y axis label.
        /// </summary>
        /// <value>The maximum y axis label.</value>
        public string MaxYAxisLabel
        {
            get { return _maxYAxisLabel; }
            set
            {
                _maxYAxisLabel = value;
                RaisePropertyChanged(() => MaxYAxisLabel);
            }
        }

        private string _maxYAxisLabel;
        private string _minYAxisLabel;
        private string _maxXAxisLabel;
        private string _minXAxisLabel;

        private double _canvasX;
        private double _canvasY;

        private const int _canvasZoomSize = 50;

        /// <summary>
        /// Gets or sets the minimum y axis label.
        /// </summary>
        /// <value>The minimum y axis label.</value>
        public string MinYAxisLabel
        {
            get { return _minYAxisLabel; }
            set
            {
                _minYAxisLabel = value;
                RaisePropertyChanged(() => MinYAxisLabel);
            }
        }
        /// <summary>
        /// Gets or sets the maximum x axis label.
        /// </summary>
        /// <value>The maximum x axis label.</value>
        public string MaxXAxisLabel
        {
            get { return _maxXAxisLabel; }
            set
            {
                _maxXAxisLabel = value;
                RaisePropertyChanged(() => MaxXAxisLabel);
            }
        }

        /// <summary>
        /// Gets or sets the minimum x axis label.
        /// </summary>
        /// <value>The minimum x axis label.</value>
        public string MinXAxisLabel
        {
            get { return _minXAxisLabel; }
            set
            {
                _minXAxisLabel = value;
                RaisePropertyChanged(() => MinXAxisLabel);
            }
        }

        /// <summary>
        /// Gets or sets the canvas x.
        /// </summary>
        /// <value>The canvas x.</value>
        public double CanvasX
        {
            get { return _canvasX; }
            set
            {
                _canvasX = value;
                RaisePropertyChanged(() => CanvasX);
            }
        }

        /// <summary>
        /// Gets or sets the canvas y.
        /// </summary>
        /// <value>The canvas y.</value>
        public double CanvasY
        {
            get { return _canvasY; }
            set
            {
                _canvasY = value;
                RaisePropertyChanged(() => CanvasY);
            }
        }

        /// <summary>
        /// Gets or sets the width of the canvas.
        /// </summary>
        /// <value>The width of the canvas.</value>
        public double CanvasWidth
        {
            get { return _canvasWidth; }
            set
            {
                _canvasWidth = value;
                RaisePropertyChanged(() => CanvasWidth);
            }
        }
        /// <summary>
        /// Gets or sets the height of the canvas.
        /// </summary>
        /// <value>The height of the canvas.</value>
        public double CanvasHeight
        {
            get { return _canvasHeight; }
            set
            {
                _canvasHeight = value;
                RaisePropertyChanged(() => CanvasHeight);
            }
        }

        private double _canvasWidth = 200;
        private double _canvasHeight = 200;

        /// <summary>
        /// Gets or sets the x axis position.
        /// </summary>
        /// <value>The x axis position.</value>
        public double XAxisPosition
        {
            get { return _xAxisPosition; }
            set
            {
                _xAxisPosition = value;
                RaisePropertyChanged(() => XAxisPosition);
            }
        }

        /// <summary>
        /// Gets or sets the y axis position.
        /// </summary>
        /// <value>The y axis position.</value>
        public double YAxisPosition
        {
            get { return _yAxisPosition; }
            set
            {
                _yAxisPosition = value;
                RaisePropertyChanged(() => YAxisPosition);
            }
        }

        private bool _displayLabels = true;

        /// <summary>
        /// Gets or sets a value indicating whether [display labels].
        /// </summary>
        /// <value><c>true</c> if [display labels]; otherwise, <c>false</c>.</value>
        public bool DisplayLabels
        {
            get { return _displayLabels; }
            set
            {
                _displayLabels = value;
                RaisePropertyChanged(() => DisplayLabels);
            }
        }

        private bool _displayOutputPoint = true;
        /// <summary>
        /// Gets or sets a value indicating whether [display output point].
        /// </summary>
        /// <value><c>true</c> if [display output point]; otherwise, <c>false</c>.</value>
        public bool DisplayOutputPoint
        {
            get { return _displayOutputPoint; }
            set
            {
                _displayOutputPoint = value;
                RaisePropertyChanged(() => DisplayOutputPoint);
            }
        }

        private bool _displayMousePosition;

        /// <summary>
        /// Gets or sets a value indicating whether [display mouse position].
        /// </summary>
        /// <value><c>true</c> if [display mouse position]; otherwise, <c>false</c>.</value>
        public bool DisplayMousePosition
        {
            get { return _displayMousePosition; }
            set
            {
                _displayMousePosition = value;
                RaisePropertyChanged(() => DisplayMousePosition);
            }
        }
        #endregion

        #region NanoTrakUI Set Circle Module

        private bool _isOpen;
        private DoubleUpDownViewModel _setXPositionViewModel;
        private DoubleUpDownViewModel _setYPositionViewModel;
        private ICommand _getSetCommand;
        private ICommand _getResetCommand;
        private bool _isValid;

        /// <summary>
        /// Gets the click set command.
        /// </summary>
        /// <value>The click set command.</value>
        public ICommand ClickSetCommand
        {
            get
            {
                        return _getSetCommand ??
          (_getSetCommand = new RelayCommand(SetPosition));
            }
        }

        /// <summary>
        /// Gets the click reset command.
        /// </summary>
        /// <value>The click reset command.</value>
        public ICommand ClickResetCommand
       {
        get
            {
          return _getResetCommand ??
          (_getResetCommand = new RelayCommand(ResetPosition));
            }
       }


        /// <summary>
        /// Opens the popup.
        /// </summary>
        public void OpenPopup()
        {
            if (SetXPositionViewModel == null)
            {
                // The entry box range is 0 to 10 with 0.01 steps and 2 decimals, in display units.
                // Clipping is off, so an out-of-range entry is flagged invalid and not silently
                // changed.
                SetXPositionViewModel = new DoubleUpDownViewModel(null, OutputPoint.Position.X * _unitsFactor, 0, 10, 0.01, 2, _units, "") { ClipValueToMinMax = false };
                // Both editors raise the validity handler, which reads both of them; it must only
                // run after both exist. In this method the X handler fires only after Y is built.
                SetXPositionViewModel.IsValueValidChanged += IsValueValidChanged;
                SetXPositionViewModel.ActionCommand += ((sender, e) =>
                {
                    SetPosition();
                });
            }
            else
            {
                // Reopening reuses the existing editors and only refreshes their values from the
                // current point, so their handlers are never subscribed twice.
                SetXPositionViewModel.Value = OutputPoint.Position.X * _unitsFactor;
            }

            if (SetYPositionViewModel == null)
            {
                SetYPositionViewModel = new DoubleUpDownViewModel(null, OutputPoint.Position.Y * _unitsFactor, 0, 10, 0.01, 2, _units, "") { ClipValueToMinMax = false };
                SetYPositionViewModel.IsValueValidChanged += IsValueValidChanged;
                SetYPositionViewModel.ActionCommand += ((sender, e) =>
                {
                    SetPosition();
                });
            }
            else
            {
                SetYPositionViewModel.Value = OutputPoint.Position.Y * _unitsFactor;
            }
            IsValid = !SetXPositionViewModel.IsInvalid && !SetYPositionViewModel.IsInvalid;
            IsOpen = true;
        }

        private void IsValueValidChanged(object sender, bool e)
        {
            // Set is only allowed while both fields are valid; SetPosition checks this before
            // doing anything.
            IsValid = !SetXPositionViewModel.IsInvalid && !SetYPositionViewModel.IsInvalid;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid=value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
               _isOpen=value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        /// <summary>
        /// Gets or sets the set x position view model.
        /// </summary>
        /// <value>The set x position view model.</value>
        public DoubleUpDownViewModel SetXPositionViewModel
        {
            get { return _setXPositionViewModel; }
            set
            {
               _setXPositionViewModel=value;
               RaisePropertyChanged(() => SetXPositionViewModel);
            }
        }

        /// <summary>
        /// Gets or sets the set y position view model.
        /// </summary>
        /// <value>The set y position view model.</value>
        public DoubleUpDownViewModel SetYPositionViewModel
        {
            get { return _setYPositionViewModel; }
            set
            {
                _setYPositionViewModel=value;
                RaisePropertyChanged(() => SetYPositionViewModel);
            }
        }

        private void SetPosition()
        {
            if(!IsValid)
                return;

            var point = OutputPoint.Position;

            // Converts from display units back to device units and clamps to the 0 to 10 device
            // range; with factor 1, an entry of 12 becomes 10.
            point.Y = Math.Max(Math.Min(_setYPositionViewModel.Value / _unitsFactor, _yAxisMax), _yAxisMin);
            point.X = Math.Max(Math.Min(_setXPositionViewModel.Value / _unitsFactor, _xAxisMax), _xAxisMin);

            if (_outputPoint.Position != point)
            {
                _outputPoint.SetPosition(point, true);
                OutputChanged(this, new OutputChangeEventArgs(point, OutputChangeEventArgs.UpdateModes.Final));
            }
            
            // The popup closes even when the point did not change, but it stays open while the
            // input is invalid.
            IsOpen = false;
        }

        private void ResetPosition()
        {
            // Reset only closes the popup. The next OpenPopup refreshes the editors from the
            // point, which discards the typed values.
            IsOpen = false;
        }

        #endregion
    }
}
