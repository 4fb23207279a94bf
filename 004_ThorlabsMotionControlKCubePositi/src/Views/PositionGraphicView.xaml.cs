/*
 * Draws and drives an interactive position plot. The constructor fills grid path collections in
 * unit coordinates, and the mouse handlers turn canvas pixels into unit points that move a target,
 * pan the canvas or zoom it through the view model's PositionGraphic. A mode field records whether
 * a left-button drag is moving the point or panning, and the cursor, mouse capture and move
 * notifications follow that mode. A cached visible rectangle, rebuilt after every pan or zoom,
 * clamps mouse positions and feeds the axis labels. A right click opens a position input popup at
 * the click point.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.Views
{
    using System.Linq;   
    public partial class PositionGraphicView
    {
        // number of major and minor lines
        private const int NumberMajorYLines = 5;
        
        // field
        private DisplayViewModel _viewModel;
        /// <summary>
        /// Canvas pixel position of the previous mouse event during a pan, used to turn each move
        /// into an incremental offset.
        /// </summary>
        private Point _lastPosition;
        /// <summary>
        /// Visible part of the canvas in unit coordinates. It stays null until first computed, and
        /// it is recomputed after every pan and zoom.
        /// </summary>
        private Rect? _visibleRelativeRect;

        /// <summary>
        /// The values are distinct bits, but the handlers only ever hold one of them at a time.
        /// </summary>
        private enum MoveModes
        {
            None = 0,
            MovePoint = 1,
            MoveCanvas = 1 << 1,
        }

        private MoveModes _moveModes;



        public PositionGraphicView()
        {
            this.InitializeComponent();
            // The target plot gets horizontal and vertical grids, and the sum plot gets only
            // horizontal lines.
            BuildYAxis(_YtargetGridMajorPaths, _YtargetGridMinorPaths);
            BuildXAxis(_XtargetGridMajorPaths, _XtargetGridMinorPaths);
            BuildYAxis(_YsumGridMajorPaths, _YsumGridMinorPaths);
        }

        //property
        private DisplayViewModel ViewModel
        {
            // The DisplayViewModel is taken from DataContext on first use and cached; until
            // DataContext holds one, each access tries the cast again and yields null.
            get { return _viewModel ?? (_viewModel = DataContext as DisplayViewModel); }
        }

        private void BuildXAxis(PathFigureCollection majorPath, PathFigureCollection minorPath)
        {
            double[] list = { 0.0, 0.25, 0.5, 0.75, 1.0 };
            // The same five positions serve as major lines and as the range for the minor lines.
            BuildVerticalGridLines(list, majorPath, minorPath);
        }

        private void BuildYAxis(PathFigureCollection majorPath, PathFigureCollection minorPath)
        {
            double[] list = { 0.0, 0.25, 0.5, 0.75, 1.0 };
            BuildHorizontalGridLines(list, majorPath, minorPath);
        }

        /// <summary>
        /// Lines run from y 0 to y 1 in unit coordinates, so the path scales with whatever
        /// transform the markup applies.
        /// </summary>
        private void BuildVerticalGridLines(double[] list, PathFigureCollection majorPath, PathFigureCollection minorPath)
        {
            minorPath.Clear();
            majorPath.Clear();

            foreach (var x in list)
            {
                PathFigure pf = new PathFigure
                {
                    StartPoint = new Point(x, 0.0)
                };
                pf.Segments.Add(new LineSegment(new Point(x, 1.0), true));
                majorPath.Add(pf);
            }

            var first = list.First();
            var last = list.Last();
            // With the five-entry list, the step is (1.0 - 0.0) / (5 * 4) = 0.05, which gives
            // minor lines at 0, 0.05, 0.10 and so on, five intervals per 0.25 major interval.
            var step = (last - first) / (NumberMajorYLines * (list.Length - 1)); //4 small gridlines between the big ones

            // The minor lines are added by repeated addition of the step, so their positions carry
            // floating-point accumulation.
            for (var x = first; x <= last; x += step)
            {
                var pf = new PathFigure
                {
                    StartPoint = new Point(x, 0.0)
                };
                pf.Segments.Add(new LineSegment(new Point(x, 1.0), true));
                minorPath.Add(pf);
            }
        }

        private void BuildHorizontalGridLines(double[] list, PathFigureCollection majorPath, PathFigureCollection minorPath)
        {
            minorPath.Clear();
            majorPath.Clear();

            foreach (var y in list)
            {
                PathFigure pf = new PathFigure {StartPoint = new Point(0.0, y)};
                pf.Segments.Add(new LineSegment(new Point(1.0, y), true));
                majorPath.Add(pf);
            }
            
            var first = list.First();
            var last = list.Last();
            // The same spacing as the vertical grid: a 0.05 step for the default list, even though
            // the constant is named for Y.
            var step = (last - first) / (NumberMajorYLines * (list.Length - 1));

            for (var y = first; y <= last; y += step)
            {
                PathFigure pf = new PathFigure {StartPoint = new Point(0.0, y)};
                pf.Segments.Add(new LineSegment(new Point(1.0, y), true));
                minorPath.Add(pf);
            }
        }
        
        /// <summary>
        /// Removes the canvas pan offset and divides by the zoomed size. For example, with CanvasX
        /// -100 and CanvasWidth 400, a mouse X of 100 maps to (100 + 100) / 400 = 0.5.
        /// </summary>
        private Point MouseToRelativePoint(Point mousePoint)
        {
            return new Point((mousePoint.X-ViewModel.PositionGraphic.CanvasX) / ViewModel.PositionGraphic.CanvasWidth, (mousePoint.Y-ViewModel.PositionGraphic.CanvasY) / ViewModel.PositionGraphic.CanvasHeight);
        }

        private Rect VisibleRelativeRect
        {
            get
            {
                // The cached value is returned without touching the view model.
                if (_visibleRelativeRect.HasValue) return _visibleRelativeRect.Value;
                UpdateVisibleRelativeRect();
                // Without a view model, nothing is cached and the whole unit square is used.
                return !_visibleRelativeRect.HasValue
                           ? new Rect(0.0, 0.0, 1.0, 1.0)
                           : _visibleRelativeRect.Value;
            }
        }

        private void UpdateVisibleRelativeRect()
        {
            var vm = ViewModel;
            if (vm == null) return;

            // Trace: CanvasX -100, CanvasWidth 400 gives Left 0.25 and Width 200 / 400 = 0.5, so
            // Right is 0.75; the Y values are computed the same way.
            _visibleRelativeRect = new Rect(-vm.PositionGraphic.CanvasX / vm.PositionGraphic.CanvasWidth, 
                                            -vm.PositionGraphic.CanvasY / vm.PositionGraphic.CanvasHeight,
                                            200.0 / vm.PositionGraphic.CanvasWidth, 200.0 / vm.PositionGraphic.CanvasHeight);
            // The field is set just above, so the getter returns the cached value here and does
            // not call back into this method.
            vm.PositionGraphic.UpdateAxisLabels(VisibleRelativeRect);
        }

        private void UpdateCursor(bool shiftKeyDown)
        {
            switch (_moveModes)
            {
                case MoveModes.None:
                    var cursor = shiftKeyDown ? Cursors.Hand : Cursors.Cross;
                    // The cursor is assigned only when it differs, so repeated key events do not
                    // reset it.
                    if (_targetCanvas.Cursor != cursor) _targetCanvas.Cursor=cursor ?? Cursors.Cross;
                    break;
                case MoveModes.MovePoint:
                    // A null Cursor makes WPF use the parent element's cursor while the point is
                    // dragged.
                    _targetCanvas.Cursor = null;
                    break;
                case MoveModes.MoveCanvas:
                    _targetCanvas.Cursor = Cursors.Hand;
                    break;
            }
        }

        private void _canvas_MouseMove(object sender, MouseEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null) return;

            var relativePoint = MouseToRelativePoint(e.GetPosition(_targetCanvas));
            // Clamps the point into the visible rectangle. With Right 0.75, a relative X of 1.2
            // becomes 0.75, so labels and target moves never leave the view.
            var pos = new Point(Math.Max(VisibleRelativeRect.Left, Math.Min(VisibleRelativeRect.Right,  relativePoint.X)),
                                Math.Max(VisibleRelativeRect.Top,  Math.Min(VisibleRelativeRect.Bottom, relativePoint.Y)));

            switch (_moveModes)
            {
                //update mouse position
                case MoveModes.None: vm.PositionGraphic.UpdateXYLabel(pos); break;
                
                //move active point - check bounds on render with bindings
                case MoveModes.MovePoint: 
                    // Each move during a drag sends an Update, between the Started sent on button
                    // down and the Final sent on release.
                    vm.PositionGraphic.UpdateUnitTarget(pos, PositionGraphicViewModel.OutputChangeEventArgs.UpdateModes.Update);
                    vm.PositionGraphic.UpdateXYLabel(pos);
                    break;

                //move canvas
                case MoveModes.MoveCanvas:
                    var nextPosition = e.GetPosition(_targetCanvas);
                    // A pan works in canvas pixels, not unit coordinates, so the clamped pos is
                    // not used in this mode.
                    var movement = new Point(nextPosition.X - _lastPosition.X, nextPosition.Y - _lastPosition.Y);
                    _lastPosition = nextPosition;
                    vm.PositionGraphic.MoveCanvas(movement);
                    // After a pan, the clamping rectangle and the axis labels have to follow the
                    // new offset.
                    UpdateVisibleRelativeRect();
                   break;

            }

            // The event is marked handled even when no mode is active.
            e.Handled = true;
        }


        private void _canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null) return;

            if (_moveModes == MoveModes.None)
            {
                // Holding Shift selects panning ahead of point dragging, even when the mouse is
                // over the target.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    _moveModes = MoveModes.MoveCanvas;
                    _lastPosition = e.GetPosition(_targetCanvas);
                }
                else if (_targetPath.IsMouseOver && vm.PositionGraphic.CanDrag)
                {
                    _moveModes = MoveModes.MovePoint;
                    vm.PositionGraphic.MoveAction(PositionGraphicViewModel.OutputChangeEventArgs.UpdateModes.Started);
                }
                if (_moveModes != MoveModes.None)
                {
                    vm.PositionGraphic.DisplayMousePosition = true;
                    // Capturing the mouse keeps move and button-up events arriving while the
                    // pointer is outside the canvas, so a drag always ends through the button-up
                    // handler.
                    Mouse.Capture(_targetCanvas);
                }
            }
            UpdateCursor(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            e.Handled = true;
        }

        private void _canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null) return;

            if (_moveModes != MoveModes.None)
            {
                // The mode is cleared before capture is released and the Final notification is
                // sent, so later moves fall back to updating the label only.
                _moveModes = MoveModes.None;
                vm.PositionGraphic.DisplayMousePosition = false;
                Mouse.Capture(null);
                vm.PositionGraphic.MoveAction(PositionGraphicViewModel.OutputChangeEventArgs.UpdateModes.Final);
            }
            UpdateCursor(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            e.Handled = true;
        }

        private void _targetCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null) return;

            // The wheel is ignored during a drag or pan, but the event is still marked handled.
            if (_moveModes == MoveModes.None)
            {
                // The zoom adjust point is the cursor position measured from canvas pixel (100,
                // 100).
                var position = e.GetPosition(this._targetCanvas);
                var adjust = new Point(position.X - 100.0, position.Y - 100.0);


                // A zero Delta zooms neither way, but the visible rectangle is still rebuilt
                // below.
                if (e.Delta > 0)
                {
                    vm.PositionGraphic.ZoomIn(adjust);
                }
                else if (e.Delta < 0)
                {
                    vm.PositionGraphic.ZoomOut(adjust);
                }
                // Zoom changes CanvasWidth and CanvasHeight, so the cached rectangle and the axis
                // labels are recomputed.
                UpdateVisibleRelativeRect();
            }
            e.Handled = true;
        }


        private void UIElement_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to this whole view, not to the canvas, and the popup
            // offsets are set before it opens so it appears at the click point.
            var pos = e.GetPosition(this);
            _positionInput.HorizontalOffset = pos.X;
            _positionInput.VerticalOffset = pos.Y;
            ViewModel.PositionGraphic.OpenPopup();
        }

        private void _popup_MouseLeave(object sender, MouseEventArgs e)
        {
            // Moving the pointer out of the popup closes it, which also lets the parent view allow
            // a focus change again.
            ViewModel.PositionGraphic.IsOpen = false;
        }

        private void _positionInput_OnOpened(object sender, EventArgs e)
        {
            // Focus goes to the popup as soon as it opens so that typed input goes into it.
            _positionInput.Focus();
        }

        private void _targetCanvas_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing or releasing Shift switches the idle cursor between cross and hand without
            // any mouse movement.
            UpdateCursor(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
        }

        private void _targetCanvas_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            UpdateCursor(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
        }
    }
}
