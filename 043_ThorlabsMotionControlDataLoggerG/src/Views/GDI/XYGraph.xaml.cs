/*
 * A WPF user control that shows an XY graph drawn into a bitmap by a GDISurface, and lets the user
 * pan by dragging with the left button and zoom with the mouse wheel. Dependency properties with
 * change callbacks push appearance settings such as rotation, titles, fonts, colours and label
 * values into the XYGraphData instance that the surface was constructed with. Assigning
 * GraphViewModel subscribes to that model's update events, copies its scale, intercept, units and
 * formatters into GraphData, and attaches one renderer per item. Later events, run through the
 * wrapped dispatcher, refresh labels, rebuild the view, or add and remove renderers. Most view
 * changes funnel through UpdateVisibleRelativeRect, which recomputes the zoom rectangle, refreshes
 * the axis and cursor labels, and re-renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Thorlabs.MotionControl.DataLogger.Graphing.ViewModels;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    /// <summary>
    /// Interaction logic for XYGraph.xaml
    /// </summary>
    public partial class XYGraph : UserControl
    {
        /// <summary>
        /// The current mouse gesture. A left button press while None switches to MoveCanvas, and
        /// the release returns it to None.
        /// </summary>
        private enum MoveModes
        {
            None,
            MovePoint,
            MoveCanvas
        }

        /// <summary>
        /// Starts as None, the enum default, so the first button press can begin a pan.
        /// </summary>
        private MoveModes _moveModes;
        /// <summary>
        /// The view model whose SourceUpdateEvents this control is subscribed to.
        /// SetupGraphModelBinding compares against it to skip reassignment of the same instance and
        /// to detach the handler from the previous model.
        /// </summary>
        private XYGraphSourceViewModel _originalViewModel;
        /// <summary>
        /// The same dispatcher is handed to the GDISurface in the constructor and runs every source
        /// update handler through Execute.
        /// </summary>
        private readonly ViewModelDispatcher_DEPRECATED _wrappedDispatcher = new ViewModelDispatcher_DEPRECATED();
        /// <summary>
        /// This single instance is passed to the GDISurface and exposed as GraphData, so the
        /// property callbacks and the view model handlers all write into the object the surface was
        /// built with.
        /// </summary>
        private readonly XYGraphData _xyGraphData = new XYGraphData();
        /// <summary>
        /// The last mouse position in image pixels. It is set on button down and after each pan
        /// step, not on plain hover moves, and it is the point used for the cursor label whenever
        /// the view is refreshed.
        /// </summary>
        private Point _lastPosition;
        /// <summary>
        /// Re-entrancy guard for ProcessMoveCanvas, so a mouse move arriving while a pan step is
        /// running is dropped.
        /// </summary>
        private bool _mouseMoveInProgress;

        /// <summary>
        /// Read only by the wheel handler. A value above zero disables the Shift and Ctrl
        /// single-axis zoom.
        /// </summary>
        public static readonly DependencyProperty FixedRatioProperty = DependencyProperty.Register("FixedRatio", typeof(double), typeof(XYGraph), new UIPropertyMetadata(0.0));

        /// <summary>
        /// The callback forwards the new rotation to GraphData without re-rendering. The X axis
        /// defaults to 0 and the Y axis to -90.
        /// </summary>
        public static readonly DependencyProperty XAxisRotationProperty = DependencyProperty.Register("XAxisRotation", typeof(int), typeof(XYGraph),
            new UIPropertyMetadata(0,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetXAxisRotation(graph.XAxisRotation);
                })
            );

        public static readonly DependencyProperty YAxisRotationProperty = DependencyProperty.Register("YAxisRotation", typeof(int), typeof(XYGraph),
            new UIPropertyMetadata(-90,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetYAxisRotation(graph.YAxisRotation);
                })
            );

        /// <summary>
        /// Properties registered with a null callback are not forwarded to GraphData by this class.
        /// Only the ones with a change callback reach it.
        /// </summary>
        public static readonly DependencyProperty MinXAxisHeightProperty = DependencyProperty.Register("MinXAxisHeight", typeof(int), typeof(XYGraph), new UIPropertyMetadata(0, null));
        public static readonly DependencyProperty MinYAxisWidthProperty = DependencyProperty.Register("MinYAxisWidth", typeof(int), typeof(XYGraph), new UIPropertyMetadata(0, null));

        public static readonly DependencyProperty ShowYAxisProperty = DependencyProperty.Register("ShowYAxis", typeof(bool), typeof(XYGraph), new UIPropertyMetadata(true, null));

        public static readonly DependencyProperty ShowXAxisProperty = DependencyProperty.Register("ShowXAxis", typeof(bool), typeof(XYGraph), new UIPropertyMetadata(true, null));

        /// <summary>
        /// SetYAxisOptions reports whether anything changed, and the view is recomputed and redrawn
        /// only when it returns true.
        /// </summary>
        public static readonly DependencyProperty ShowYAxisOptionsProperty = DependencyProperty.Register("ShowYAxisOptions", typeof(ShowAxisOptions), typeof(XYGraph),
            new UIPropertyMetadata(ShowAxisOptions.ShowLabel2,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null && graph.GraphData.SetYAxisOptions(graph.ShowYAxisOptions))
                        graph.UpdateVisibleRelativeRect();
                })
            );

        public static readonly DependencyProperty ShowXAxisOptionsProperty = DependencyProperty.Register("ShowXAxisOptions", typeof(ShowAxisOptions), typeof(XYGraph),
            new UIPropertyMetadata(ShowAxisOptions.ShowLabel2,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null && graph.GraphData.SetXAxisOptions(graph.ShowXAxisOptions))
                        graph.UpdateVisibleRelativeRect();
                })
            );

        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(bool), typeof(XYGraph), new UIPropertyMetadata(true, null));

        /// <summary>
        /// Axis title text goes straight into GraphData. Unlike the label values, it does not
        /// trigger a re-render here.
        /// </summary>
        public static readonly DependencyProperty XAxisTitleProperty = DependencyProperty.Register("XAxisTitle", typeof(string), typeof(XYGraph),
            new UIPropertyMetadata("",
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetXAxisTitleText(graph.XAxisTitle);
                })
            );

        public static readonly DependencyProperty YAxisTitleProperty = DependencyProperty.Register("YAxisTitle", typeof(string), typeof(XYGraph),
            new UIPropertyMetadata("",
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetYAxisTitleText(graph.YAxisTitle);
                })
            );

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(XYGraph), new UIPropertyMetadata("", null));

        public static readonly DependencyProperty TitleFontSizeProperty = DependencyProperty.Register("TitleFontSize", typeof(int), typeof(XYGraph), new UIPropertyMetadata(14, null));

        public static readonly DependencyProperty AxisTitleFontSizeProperty = DependencyProperty.Register("AxisTitleFontSize", typeof(int), typeof(XYGraph),
            new UIPropertyMetadata(14,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetAxisTitleFontSize(graph.AxisTitleFontSize);
                })
            );

        public static readonly DependencyProperty AxisLabelFontSizeProperty = DependencyProperty.Register("AxisLabelFontSize", typeof(int), typeof(XYGraph),
            new UIPropertyMetadata(12,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetAxisLabelFontSize(graph.AxisLabelFontSize);
                })
            );

        public static readonly DependencyProperty TitleColorProperty = DependencyProperty.Register("TitleColor", typeof(Brush), typeof(XYGraph), new UIPropertyMetadata(Brushes.Black, null));

        public static readonly DependencyProperty AxisTitleColorProperty = DependencyProperty.Register("AxisTitleColor", typeof(Brush), typeof(XYGraph),
            new UIPropertyMetadata(Brushes.Black,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetAxisTitleFontColor(graph.AxisTitleColor);
                })
            );

        public static readonly DependencyProperty AxisLabelColorProperty = DependencyProperty.Register("AxisLabelColor", typeof(Brush), typeof(XYGraph),
            new UIPropertyMetadata(Brushes.Black,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                        graph.GraphData.SetAxisLabelFontColor(graph.AxisLabelColor);
                })
            );

        /// <summary>
        /// Each assignment runs SetupGraphModelBinding, which itself ignores a repeat of the
        /// instance already bound.
        /// </summary>
        public static readonly DependencyProperty GraphViewModelProperty = DependencyProperty.Register("GraphViewModel", typeof(XYGraphSourceViewModel), typeof(XYGraph), new UIPropertyMetadata(null, 
            (sender, e) =>
            {
                XYGraph graph = (sender as XYGraph);
                if (graph != null)
                    graph.SetupGraphModelBinding();
            }));

        /// <summary>
        /// The default is null, and a null list is passed on to GraphData unchanged. After setting
        /// the values, the whole view is recomputed and redrawn so the labels match the current
        /// zoom.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelsValuesProperty = DependencyProperty.Register("XAxisLabelsValues", typeof(List<double>), typeof(XYGraph),
            new UIPropertyMetadata(null,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                    {
                        graph.GraphData.SetXAxisLabelValues(graph.XAxisLabelsValues);
                        graph.UpdateVisibleRelativeRect();
                    }
                })
            );

        public static readonly DependencyProperty YAxisLabelsValuesProperty = DependencyProperty.Register("YAxisLabelsValues", typeof(List<double>), typeof(XYGraph),
            new UIPropertyMetadata(null,
                (sender, e) =>
                {
                    XYGraph graph = (sender as XYGraph);
                    if (graph != null)
                    {
                        graph.GraphData.SetYAxisLabelValues(graph.YAxisLabelsValues);
                        graph.UpdateVisibleRelativeRect();
                    }
                })
            );

        /// <summary>
        /// InitializeComponent must run first so the named elements exist. The surface is then
        /// built over the shared graph data and the wrapped dispatcher. Its bitmap is sized later,
        /// in the SizeChanged handler.
        /// </summary>
        public XYGraph()
        {
            InitializeComponent();

            GraphSurface = new GDISurface(_xyGraphData, UIDispatcher.Dispatcher);
        }

        public XYGraphData GraphData
        {
            get { return _xyGraphData; }
        }

        public GDISurface GraphSurface { get; private set; }

        /// <summary>
        /// Renders with the flag set to true, then reassigns the surface's current GraphSource to
        /// the image so the displayed source follows the latest render.
        /// </summary>
        public void RenderGraph()
        {
            GraphSurface.RenderGraph(true);
            _graphImage.Source = GraphSurface.GraphSource;
        }

        public ViewModelDispatcher_DEPRECATED UIDispatcher
        {
            get
            {
                return _wrappedDispatcher;
            }
        }

        /// <summary>
        /// Temporarily removes the layout transform and paints a white background so the capture is
        /// untransformed and opaque. It re-measures and arranges at the current actual size,
        /// renders at 96 dpi into a Pbgra32 bitmap and places it on the clipboard. The casts
        /// truncate, so a 640.7 by 480.2 layout gives a 640 by 480 image.
        /// </summary>
        public void CopyImage()
        {
            Transform layoutTransform = _graphLayout.LayoutTransform;
            Brush background = _graphLayout.Background;

            try
            {
                _graphLayout.LayoutTransform = null;
                _graphLayout.Background = new SolidColorBrush(Colors.White);

                var size = new Size(_graphLayout.ActualWidth, _graphLayout.ActualHeight);
                _graphLayout.Measure(size);
                _graphLayout.Arrange(new Rect(size));
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(_graphLayout);
                Clipboard.SetImage(rtb);

                MessageBox.Show("Copied image to clipboard", "Clipboard Operation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                // Any exception from layout, rendering or the clipboard ends up here. The finally
                // block still restores the original transform and background.
                MessageBox.Show("Failed to copy image to clipboard", "Clipboard Operation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                _graphLayout.LayoutTransform = layoutTransform;
                _graphLayout.Background = background;
            }
        }

        #region Binding functions

        /// <summary>
        /// Rebinds the control to the current GraphViewModel: it detaches from the old model,
        /// subscribes to the new one, copies its settings, and attaches a renderer for each item it
        /// holds. It finishes with a full view refresh.
        /// </summary>
        private void SetupGraphModelBinding()
        {
            XYGraphSourceViewModel viewModel = GraphViewModel;
            // Reassigning the same instance would otherwise subscribe the handler twice and attach
            // its renderers again.
            if (viewModel == _originalViewModel)
                return;

            // The old model is detached before subscribing the new one, so its events stop driving
            // this control.
            if (_originalViewModel != null)
                _originalViewModel.SourceUpdateEvents -= sourceViewModel_SourceUpdateEvents;

            if (viewModel != null)
            {
                viewModel.SourceUpdateEvents += sourceViewModel_SourceUpdateEvents;
                GraphData.XAxisFormatter = viewModel.XTextItemFormatter;
                GraphData.YAxisFormatter = viewModel.YTextItemFormatter;

                // These read through the GraphViewModel property, which at this point is the same
                // object as viewModel.
                GraphData.XYIntercept = GraphViewModel.XYIntercept;
                GraphData.XYScale = GraphViewModel.XYScale;
                GraphData.XYInterceptOffset = GraphViewModel.XYInterceptOffset;
                GraphData.XYScaleFactor = GraphViewModel.XYScaleFactor;
                GraphData.XAxisUnits = GraphViewModel.XAxisUnits;
                GraphData.YAxisUnits = GraphViewModel.YAxisUnits;
                
                // Null items are skipped, and so are items for which the factory produces no
                // definition. Each renderer is keyed by its definition's Name.
                foreach (XYGraphItemViewModel item in GraphViewModel.DataSource)
                {
                    if (item != null)
                    {
                        IRenderable definition = PlotItemFactory.CreatePlotItemDefinition(GraphSurface, item);
                        if (definition != null)
                            GraphSurface.AttachRenderer(definition.Name, definition);
                    }
                }
            }
            // This is recorded even when null, so a later non-null assignment is compared against
            // the right value.
            _originalViewModel = viewModel;

            UpdateVisibleRelativeRect();
        }

        /// <summary>
        /// Recreates the surface bitmap at the new size and reattaches it to the image. It then
        /// repositions the labels using the label containers' current actual sizes.
        /// </summary>
        void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            GraphSurface.CreateBitmap(e.NewSize);
            _graphImage.Source = GraphSurface.GraphSource;
            GraphData.RepositionLabels(_xAxisLabelsItems.ActualWidth, _xAxisLabelsItems.ActualHeight, _yAxisLabelsItems.ActualWidth, _yAxisLabelsItems.ActualHeight);
        }

        /// <summary>
        /// Handle graph model update events.
        /// </summary>
        void sourceViewModel_SourceUpdateEvents(object sender, XYGraphSourceViewModel.DataSourceEventArgs e)
        {
            // The switch runs through UIDispatcher.Execute, the same dispatcher the surface was
            // built with.
            UIDispatcher.Execute(() =>
            {
                switch (e.UpdateEventType)
                {
                    // A cosmetic change refreshes formatters, offset, scale factor and units, then
                    // the axis and cursor labels for the unchanged visible rectangle. It neither
                    // recomputes the zoom nor re-renders.
                    case XYGraphSourceViewModel.DataSourceEventArgs.EventType.CosmeticChange:
                        GraphData.XAxisFormatter = GraphViewModel.XTextItemFormatter;
                        GraphData.YAxisFormatter = GraphViewModel.YTextItemFormatter;

                        GraphData.XYInterceptOffset = GraphViewModel.XYInterceptOffset;
                        GraphData.XYScaleFactor = GraphViewModel.XYScaleFactor;
                        GraphData.XAxisUnits = GraphViewModel.XAxisUnits;
                        GraphData.YAxisUnits = GraphViewModel.YAxisUnits;

                        GraphData.UpdateAxisLabels(GraphSurface.Zoom.VisibleRelativeRect);
                        GraphData.UpdateXYLabel(MouseToCoordinate(_lastPosition));
                        break;
                    // A rebuild also copies XYIntercept and XYScale, then recomputes the visible
                    // rectangle and re-renders through UpdateVisibleRelativeRect before refreshing
                    // the labels.
                    case XYGraphSourceViewModel.DataSourceEventArgs.EventType.RebuildData:
                        GraphData.XYInterceptOffset = GraphViewModel.XYInterceptOffset;
                        GraphData.XYScaleFactor = GraphViewModel.XYScaleFactor;

                        GraphData.XYIntercept = GraphViewModel.XYIntercept;
                        GraphData.XYScale = GraphViewModel.XYScale;
                        GraphData.XAxisUnits = GraphViewModel.XAxisUnits;
                        GraphData.YAxisUnits = GraphViewModel.YAxisUnits;

                        UpdateVisibleRelativeRect();
                        GraphData.UpdateAxisLabels(GraphSurface.Zoom.VisibleRelativeRect);
                        GraphData.UpdateXYLabel(MouseToCoordinate(_lastPosition));
                        break;
                    // Attaches one renderer for the new item, just as the initial binding does. No
                    // render is triggered here.
                    case XYGraphSourceViewModel.DataSourceEventArgs.EventType.AddData:
                        if (e.Data != null)
                        {
                            XYGraphItemViewModel itemViewModel = e.Data;
                            if (itemViewModel != null)
                            {
                                IRenderable definition = PlotItemFactory.CreatePlotItemDefinition(GraphSurface, itemViewModel);
                                if (definition != null)
                                    GraphSurface.AttachRenderer(definition.Name, definition);
                            }
                        }
                        break;
                    // Removal looks the renderer up by the item's Name, while attachment keys it
                    // by definition.Name. The two must match for the removal to find it.
                    case XYGraphSourceViewModel.DataSourceEventArgs.EventType.RemoveData:
                        if (e.Data != null)
                        {
                            XYGraphItemViewModel itemViewModel = e.Data;
                            if (itemViewModel != null)
                                GraphSurface.RemoveRenderer(itemViewModel.Name);
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        #endregion // Binding functions

        public double FixedRatio
        {
            get { return (double)GetValue(FixedRatioProperty); }
            set { SetValue(FixedRatioProperty, value); }
        }

        public int XAxisRotation
        {
            get { return (int)GetValue(XAxisRotationProperty); }
            set { SetValue(XAxisRotationProperty, value); }
        }

        public int YAxisRotation
        {
            get { return (int)GetValue(YAxisRotationProperty); }
            set { SetValue(YAxisRotationProperty, value); }
        }

        public int MinXAxisHeight
        {
            get { return (int)GetValue(MinXAxisHeightProperty); }
            set { SetValue(MinXAxisHeightProperty, value); }
        }

        public int MinYAxisWidth
        {
            get { return (int)GetValue(MinYAxisWidthProperty); }
            set { SetValue(MinYAxisWidthProperty, value); }
        }

        public bool ShowYAxis
        {
            get { return (bool)GetValue(ShowYAxisProperty); }
            set { SetValue(ShowYAxisProperty, value); }
        }

        public bool ShowXAxis
        {
            get { return (bool)GetValue(ShowXAxisProperty); }
            set { SetValue(ShowXAxisProperty, value); }
        }

        public ShowAxisOptions ShowYAxisOptions
        {
            get { return (ShowAxisOptions)GetValue(ShowYAxisOptionsProperty); }
            set { SetValue(ShowYAxisOptionsProperty, value); }
        }

        public ShowAxisOptions ShowXAxisOptions
        {
            get { return (ShowAxisOptions)GetValue(ShowXAxisOptionsProperty); }
            set { SetValue(ShowXAxisOptionsProperty, value); }
        }

        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        public string XAxisTitle
        {
            get { return (string)GetValue(XAxisTitleProperty); }
            set { SetValue(XAxisTitleProperty, value); }
        }

        public string YAxisTitle
        {
            get { return (string)GetValue(YAxisTitleProperty); }
            set { SetValue(YAxisTitleProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public int TitleFontSize
        {
            get { return (int)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        public int AxisTitleFontSize
        {
            get { return (int)GetValue(AxisTitleFontSizeProperty); }
            set { SetValue(AxisTitleFontSizeProperty, value); }
        }

        public int AxisLabelFontSize
        {
            get { return (int)GetValue(AxisLabelFontSizeProperty); }
            set { SetValue(AxisLabelFontSizeProperty, value); }
        }

        public Brush TitleColor
        {
            get { return (Brush)GetValue(TitleColorProperty); }
            set { SetValue(TitleColorProperty, value); }
        }

        public Brush AxisTitleColor
        {
            get { return (Brush)GetValue(AxisTitleColorProperty); }
            set { SetValue(AxisTitleColorProperty, value); }
        }

        public Brush AxisLabelColor
        {
            get { return (Brush)GetValue(AxisLabelColorProperty); }
            set { SetValue(AxisLabelColorProperty, value); }
        }

        public XYGraphSourceViewModel GraphViewModel
        {
            get { return (XYGraphSourceViewModel)GetValue(GraphViewModelProperty); }
            set { SetValue(GraphViewModelProperty, value); }
        }

        public List<double> XAxisLabelsValues
        {
            get { return (List<double>)GetValue(XAxisLabelsValuesProperty); }
            set { SetValue(XAxisLabelsValuesProperty, value); }
        }

        public List<double> YAxisLabelsValues
        {
            get { return (List<double>)GetValue(YAxisLabelsValuesProperty); }
            set { SetValue(YAxisLabelsValuesProperty, value); }
        }

        /// <summary>
        /// Converts a pixel position into the zoom's relative space. A 400 by 300 image turns a
        /// mouse point at (200, 150) into (0.5, 0.5) before Zoom.ToRelativePoint maps it. Sizes
        /// below one pixel truncate to zero and return the origin instead of dividing.
        /// </summary>
        Point MouseToRelativePoint(Point mousePoint)
        {
            if ((int)_graphImage.ActualHeight == 0 || (int)_graphImage.ActualWidth == 0)
                return new Point(0.0, 0.0);

            Point relPoint = new Point(mousePoint.X / _graphImage.ActualWidth, mousePoint.Y / _graphImage.ActualHeight);
            return GraphSurface.Zoom.ToRelativePoint(relPoint);
        }

        /// <summary>
        /// The order matters: the visible rectangle is updated first because the axis labels and
        /// the cursor label are computed from it, and rendering comes last.
        /// </summary>
        void UpdateVisibleRelativeRect()
        {
            GraphSurface.Zoom.UpdateVisibleRelativeRect();
            GraphData.UpdateAxisLabels(GraphSurface.Zoom.VisibleRelativeRect);
            GraphData.UpdateXYLabel(MouseToCoordinate(_lastPosition));
            RenderGraph();
        }

        /// <summary>
        /// Clamps the relative point into the visible rectangle, so the cursor label never reports
        /// a position outside the view. With Left 0.2 and Right 0.6, an X of 0.7 becomes 0.6.
        /// </summary>
        Point MouseToCoordinate(Point mousePoint)
        {
            Point relPoint = MouseToRelativePoint(mousePoint);
            return new Point(
                Math.Max(GraphSurface.Zoom.VisibleRelativeRect.Left, Math.Min(GraphSurface.Zoom.VisibleRelativeRect.Right, relPoint.X)),
                Math.Max(GraphSurface.Zoom.VisibleRelativeRect.Top, Math.Min(GraphSurface.Zoom.VisibleRelativeRect.Bottom, relPoint.Y)));
        }

        /// <summary>
        /// Moves the view by the drag distance as a fraction of the image size. A drag from x=100
        /// to x=140 on a 400-pixel-wide image gives 0.1. A forced call, from button release,
        /// bypasses both the re-entrancy guard and the unchanged-position check.
        /// </summary>
        void ProcessMoveCanvas(Point mousePoint, bool forceUpdate)
        {
            if (_mouseMoveInProgress && !forceUpdate)
                return;
            _mouseMoveInProgress = true;

            if (mousePoint != _lastPosition | forceUpdate)
            {
                Point moveVector = new Point((mousePoint.X - _lastPosition.X) / _graphImage.ActualWidth,
                                             (mousePoint.Y - _lastPosition.Y) / _graphImage.ActualHeight);

                // The position is stored before moving, so the next step measures from this point
                // and steps do not accumulate twice.
                _lastPosition = mousePoint;
                GraphSurface.Zoom.MoveCanvas(moveVector);
                UpdateVisibleRelativeRect();
            }
            _mouseMoveInProgress = false;
        }

        #region Event Handlers

        /// <summary>
        /// Outside a pan, a move only updates the cursor label and leaves _lastPosition untouched.
        /// During a pan, each move applies one incremental canvas shift.
        /// </summary>
        private void _image_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePoint = e.GetPosition(_graphImage);
            switch (_moveModes)
            {
                case MoveModes.None:
                    GraphData.UpdateXYLabel(MouseToCoordinate(mousePoint));
                    break;
                case MoveModes.MovePoint:
                    GraphData.UpdateXYLabel(MouseToCoordinate(mousePoint));
                    break;
                case MoveModes.MoveCanvas:
                    ProcessMoveCanvas(mousePoint, false);
                    break;
            }
        }

        /// <summary>
        /// A pan starts only from the idle mode. Capturing the mouse keeps move and release events
        /// coming even when the pointer leaves the image.
        /// </summary>
        private void _image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_moveModes == MoveModes.None)
            {
                _moveModes = MoveModes.MoveCanvas;
                _lastPosition = e.GetPosition(_graphImage);
                Mouse.Capture(_graphImage);
            }
        }
        
        /// <summary>
        /// Release applies one final forced pan step to the release point, then returns to idle and
        /// releases the mouse capture.
        /// </summary>
        private void _image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_moveModes == MoveModes.None)
                return;

            if (_moveModes == MoveModes.MoveCanvas)
                ProcessMoveCanvas(e.GetPosition(_graphImage), true);

            _moveModes = MoveModes.None;
            Mouse.Capture(null);
        }

        /// <summary>
        /// Zooms about the pointer only when no drag is active. Shift restricts the zoom to the X
        /// axis flag and Ctrl to the Y axis flag, both only while FixedRatio is zero or less. The
        /// pointer is passed as a plain fraction of the image size, not through
        /// Zoom.ToRelativePoint.
        /// </summary>
        private void _image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_moveModes == MoveModes.None)
            {
                bool flipAxisX = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && FixedRatio <= 0.0;
                bool flipAxisY = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && FixedRatio <= 0.0;

                var mousePoint = e.GetPosition(_graphImage);
                Point relPoint = new Point(mousePoint.X / _graphImage.ActualWidth, mousePoint.Y / _graphImage.ActualHeight);

                if (e.Delta > 0)
                    GraphSurface.Zoom.ZoomIn(relPoint, flipAxisX, flipAxisY);
                else if (e.Delta < 0)
                    GraphSurface.Zoom.ZoomOut(relPoint, flipAxisX, flipAxisY);

                // This runs even when Delta is zero, so the view is redrawn without any zoom
                // change.
                UpdateVisibleRelativeRect();
            }
        }

        #endregion // Event Handlers
    }
}
