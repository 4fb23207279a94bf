/*
 * Holds the coordinate mapping and axis-label state for an XY graph and rebuilds the label
 * collections that a view can bind to. Points pass through three forms: unit coordinates, values
 * (unit times XYScale plus XYIntercept) and displayed numbers (value times XYScaleFactor plus
 * XYInterceptOffset), and only the displayed numbers reach the formatters. UpdateAxisLabels
 * replaces XAxisLabels and YAxisLabels entirely from a visible rectangle, while the style setters
 * store their setting for the next rebuild and also patch labels that already exist.
 * RepositionLabels supplies the axis-area sizes that every new label is built with. Both
 * formatters must be set before any label or position text is produced.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Converters;
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    public class XYGraphData : ObservableObject
    {
        private Point _XYIntercept;
        private Point _XYScale;
        private bool _displayLabels;
        private string _yAxisPosition;
        private string _xAxisPosition;

        private ObservableCollection<AxisLabelDefinition> _xAxisLabels;
        private ObservableCollection<AxisLabelDefinition> _yAxisLabels;
        private double _xAxisWidth;
        private double _xAxisHeight;
        private double _yAxisWidth;
        private double _yAxisHeight;
        private int _xAxisRotation;
        /// <summary>
        /// Y tick labels start rotated by -90 and X tick labels by 0, until the rotation setters
        /// change them.
        /// </summary>
        private int _yAxisRotation = -90;
        /// <summary>
        /// By default each axis shows two end labels and no title.
        /// </summary>
        private ShowAxisOptions _showYAxis = ShowAxisOptions.ShowLabel2;
        private ShowAxisOptions _showXAxis = ShowAxisOptions.ShowLabel2;
        private string _xAxisTitle = "";
        private string _yAxisTitle = "";
        private int _axisTitleFontSize = 12;
        private int _axisLabelFontSize = 12;
        private Brush _axisLabelBrush = Brushes.Black;
        private Brush _axisTitleBrush = Brushes.Black;
        /// <summary>
        /// Candidate tick values for ShowLabel5 mode; each rebuild keeps only those inside the
        /// visible range.
        /// </summary>
        private List<double> _xAxisValues = new List<double>();
        private List<double> _yAxisValues = new List<double>();

        public string XAxisUnits { get; set; }
        public string YAxisUnits { get; set; }

        /// <summary>
        /// The offset and the factor change only the numbers shown in label text, never where a
        /// label is placed.
        /// </summary>
        public Point XYInterceptOffset { get; set; }
        public Point XYScaleFactor { get; set; }

        /// <summary>
        /// Sets an identity display transform (factor 1,1; the offset keeps its default 0,0).
        /// XYScale is not set here and stays (0,0), so callers must assign it before using any
        /// conversion, because every conversion divides by it.
        /// </summary>
        public XYGraphData()
        {
            XYScaleFactor = new Point(1, 1);
            XYIntercept = new Point(0, 0);
        }

        /// <summary>
        /// Stores the axis-area sizes for labels created later, then rescales the existing labels.
        /// X labels get the x-axis size and Y labels get the y-axis size.
        /// </summary>
        public void RepositionLabels(double xAxisWidth, double xAxisHeight, double yAxisWidth, double yAxisHeight)
        {
            _xAxisHeight = xAxisHeight;
            _xAxisWidth = xAxisWidth;

            _yAxisHeight = yAxisHeight;
            _yAxisWidth = yAxisWidth;

            if (XAxisLabels != null)
            {
                foreach (AxisLabelDefinition axis in XAxisLabels)
                {
                    axis.SetScaled(_xAxisWidth, _xAxisHeight);
                }
            }
            if (YAxisLabels != null)
            {
                foreach (AxisLabelDefinition axis in YAxisLabels)
                {
                    axis.SetScaled(_yAxisWidth, _yAxisHeight);
                }
            }
        }

        /// <summary>
        /// Inverse of UnitToValue(Point). Example: intercept (10,0) and scale (20,5) turn the value
        /// (30,5) into the unit point (1,1).
        /// </summary>
        public Point ValueToUnit(Point pt)
        {
            return new Point((pt.X - XYIntercept.X) / XYScale.X, (pt.Y - XYIntercept.Y) / XYScale.Y);
        }

        /// <summary>
        /// Sizes ignore the intercept. Height is flipped to 1 minus its fraction, so with scale.Y 5
        /// a height of 5 gives 0 and a height of 0 gives 1.
        /// </summary>
        public SizeF ValueToUnitF(System.Windows.Size pt)
        {
            return new SizeF((float)(pt.Width / XYScale.X), 1.0f - (float)(pt.Height / XYScale.Y));
        }

        /// <summary>
        /// Divides by XYScale exactly as ValueToUnitF(Size) does, but negates the height instead of
        /// subtracting it from 1.
        /// </summary>
        public SizeF UnitToValue(System.Windows.Size pt)
        {
            return new SizeF((float)(pt.Width / XYScale.X), -(float)(pt.Height / XYScale.Y));
        }

        /// <summary>
        /// Same as ValueToUnit but in float with Y flipped. Example: intercept (0,0) and scale
        /// (10,10) turn the value (5,2) into (0.5, 0.8).
        /// </summary>
        public PointF ValueToUnitF(Point pt)
        {
            return new PointF((float)((pt.X - XYIntercept.X) / XYScale.X), 1.0f - (float)((pt.Y - XYIntercept.Y) / XYScale.Y));
        }

        /// <summary>
        /// Example: the unit point (0.5,1) with scale (20,5) and intercept (10,0) gives (20,5).
        /// </summary>
        public Point UnitToValue(Point pt)
        {
            return new Point(pt.X * XYScale.X + XYIntercept.X, pt.Y * XYScale.Y + XYIntercept.Y);
        }

        //Give it relative point, convert to value, then to offset value, finally update the strings
        public void UpdateXYLabel(Point relativePoint)
        {
            //If no formatter is set then don't update
            if (XAxisFormatter != null
                && YAxisFormatter != null)
            {
                // Unit to value first, then the display factor and offset. A null units string
                // adds nothing to the text. The formatter gets false here, where the axis-label
                // builders pass true.
                Point pt = UnitToValue(relativePoint);

                XAxisPosition = XAxisFormatter.FormatString(pt.X * XYScaleFactor.X + XYInterceptOffset.X, false) + XAxisUnits;
                YAxisPosition = YAxisFormatter.FormatString(pt.Y * XYScaleFactor.Y + XYInterceptOffset.Y, false) + YAxisUnits;
            }
        }

        /// <summary>
        /// Nothing happens unless both formatters are set. The rectangle's corners are converted to
        /// values that define the visible range. Label positions are unit fractions of each axis
        /// area.
        /// </summary>
        public void UpdateAxisLabels(Rect relativeRect)
        {
            //If no formatter is set then don't update
            if (XAxisFormatter != null &&
                YAxisFormatter != null)
            {
                var topLeft = UnitToValue(relativeRect.TopLeft);
                var bottomRight = UnitToValue(relativeRect.BottomRight);

                //these labels are reset in their entirety each time
                //add each of the desired labels to the list, then recreate
                var xAxisLabels = new List<AxisLabelDefinition>();
                // The else-if means that when both label bits are set, two-label mode wins and the
                // value list is ignored.
                if ((_showXAxis & ShowAxisOptions.ShowLabel2) == ShowAxisOptions.ShowLabel2)
                {
                    // The end labels sit at x 0 and x 1, with y 0.05 inside the x-axis area.
                    xAxisLabels.Add(XAxisLabelDefinition(0, 0.05, topLeft.X, AlignmentOption.BottomLeft));
                    xAxisLabels.Add(XAxisLabelDefinition(1, 0.05, bottomRight.X, AlignmentOption.BottomRight));
                }
                else if (((_showXAxis & ShowAxisOptions.ShowLabel5) == ShowAxisOptions.ShowLabel5) && _xAxisValues != null)
                {
                    // The filter assumes topLeft.X <= bottomRight.X; if they are reversed, no
                    // value passes. Each kept value is placed in proportion: with a range from 0
                    // to 100, the value 25 lands at x 0.25.
                    xAxisLabels.AddRange(_xAxisValues.Where(xAxisValue => xAxisValue >= topLeft.X && xAxisValue <= bottomRight.X)
                                         .Select(xAxisValue => XAxisLabelDefinition((xAxisValue - topLeft.X) / (bottomRight.X - topLeft.X), 0.05, xAxisValue, AlignmentOption.BottomCenter)));
                }

                // The title bit is checked separately from the label bits. The title is centred,
                // bold and unrotated, and uses the title brush and font size.
                if ((_showXAxis & ShowAxisOptions.ShowTitle) == ShowAxisOptions.ShowTitle)
                {
                    var text = new AxisLabelDefinition(AxisLabelTag.Title, 0.5, 0.5, _xAxisTitle, _xAxisWidth, _xAxisHeight, AlignmentOption.BottomCenter)
                    {
                        FontColor = _axisTitleBrush,
                        FontSize = _axisTitleFontSize,
                        Rotation = 0,
                        Weight = FontWeights.Bold
                    };

                    xAxisLabels.Add(text);
                }

                // Replacing the whole collection raises one change notification; the old label
                // objects are dropped, so patches that setters made to them are not carried over.
                XAxisLabels = new ObservableCollection<AxisLabelDefinition>(xAxisLabels);

                //Create YAxisLabels
                var yAxisLabels = new List<AxisLabelDefinition>();
                if ((_showYAxis & ShowAxisOptions.ShowLabel2) == ShowAxisOptions.ShowLabel2)
                {
                    // The top value topLeft.Y goes at y 0 and bottomRight.Y goes at y 1, both near
                    // the right edge at x 0.95.
                    yAxisLabels.Add(YAxisLabelDefinition(0.95, 0, topLeft.Y, AlignmentOption.BottomRight));
                    yAxisLabels.Add(YAxisLabelDefinition(0.95, 1, bottomRight.Y, AlignmentOption.TopRight));
                }
                else if (((_showYAxis & ShowAxisOptions.ShowLabel5) == ShowAxisOptions.ShowLabel5) && _yAxisValues != null)
                {
                    // The filter assumes topLeft.Y >= bottomRight.Y. The position is flipped so
                    // larger values sit nearer y 0: with bottom 0 and top 10, the value 2.5 lands
                    // at y 0.75.
                    yAxisLabels.AddRange(_yAxisValues.Where(yAxisValue => yAxisValue <= topLeft.Y && yAxisValue >= bottomRight.Y)
                                         .Select(yAxisValue => YAxisLabelDefinition(0.95, 1 - (yAxisValue - bottomRight.Y) / (topLeft.Y - bottomRight.Y), yAxisValue, AlignmentOption.RightCenter)));
                }

                if ((_showYAxis & ShowAxisOptions.ShowTitle) == ShowAxisOptions.ShowTitle)
                {
                    // The Y title is always rotated by -90; SetYAxisRotation changes only
                    // Axis-tagged labels, so it never touches this title.
                    var text = new AxisLabelDefinition(AxisLabelTag.Title, 0.5, 0.5, _yAxisTitle, _yAxisWidth, _yAxisHeight, AlignmentOption.RightCenter)
                    {
                        FontColor = _axisTitleBrush,
                        FontSize = _axisTitleFontSize,
                        Rotation = -90,
                        Weight = FontWeights.Bold
                    };

                    yAxisLabels.Add(text);
                }

                YAxisLabels = new ObservableCollection<AxisLabelDefinition>(yAxisLabels);
            }
        }

        #region Axes Label Definitions
        /// <summary>
        /// Builds one X tick label: the value is converted to its displayed number, formatted with
        /// axis true and followed by the units. It uses the current rotation, brush, font size and
        /// stored axis size.
        /// </summary>
        AxisLabelDefinition XAxisLabelDefinition(double x, double y, double val, AlignmentOption alignment)
        {
            return new AxisLabelDefinition(AxisLabelTag.Axis, x, y,
                XAxisFormatter.FormatString(val * XYScaleFactor.X + XYInterceptOffset.X, true) + XAxisUnits,
                    _xAxisWidth, _xAxisHeight, alignment)
            {
                Rotation = _xAxisRotation,
                Weight = FontWeights.Bold,
                FontColor = _axisLabelBrush,
                FontSize = _axisLabelFontSize
            };
        }

        /// <summary>
        /// The Y counterpart of XAxisLabelDefinition, using the Y formatter, factor, offset,
        /// rotation and size.
        /// </summary>
        AxisLabelDefinition YAxisLabelDefinition(double x, double y, double val, AlignmentOption alignment)
        {
            return new AxisLabelDefinition(AxisLabelTag.Axis, x, y,
                YAxisFormatter.FormatString(val * XYScaleFactor.Y + XYInterceptOffset.Y, true) + YAxisUnits,
                    _yAxisWidth, _yAxisHeight, alignment)
            {
                Rotation = _yAxisRotation,
                Weight = FontWeights.Bold,
                FontColor = _axisLabelBrush,
                FontSize = _axisLabelFontSize
            };
        }
        #endregion

        #region Observable Properties
        /// <summary>
        /// Setting this only raises a notification; labels and positions are not recomputed until
        /// UpdateAxisLabels or UpdateXYLabel runs.
        /// </summary>
        public Point XYIntercept
        {
            get { return _XYIntercept; }
            set
            {
                _XYIntercept = value;
                RaisePropertyChanged(() => XYIntercept);
            }
        }

        /// <summary>
        /// Divisor for every value-to-unit conversion; a zero component makes those conversions
        /// divide by zero.
        /// </summary>
        public Point XYScale
        {
            get { return _XYScale; }
            set
            {
                _XYScale = value;
                RaisePropertyChanged(() => XYScale);
            }
        }

        /// <summary>
        /// Null until the first UpdateAxisLabels, which is why the setters below check for null.
        /// </summary>
        public ObservableCollection<AxisLabelDefinition> XAxisLabels
        {
            get
            {
                return _xAxisLabels;
            }
            set
            {
                _xAxisLabels = value;
                RaisePropertyChanged(() => XAxisLabels);
            }
        }

        public ObservableCollection<AxisLabelDefinition> YAxisLabels
        {
            get
            {
                return _yAxisLabels;
            }
            set
            {
                _yAxisLabels = value;
                RaisePropertyChanged(() => YAxisLabels);
            }
        }

        /// <summary>
        /// Cursor readout text, written only by UpdateXYLabel.
        /// </summary>
        public string XAxisPosition
        {
            get
            {
                return _xAxisPosition;
            }
            set
            {
                _xAxisPosition = value;
                RaisePropertyChanged(() => XAxisPosition);
            }
        }

        public string YAxisPosition
        {
            get
            {
                return _yAxisPosition;
            }
            set
            {
                _yAxisPosition = value;
                RaisePropertyChanged(() => YAxisPosition);
            }
        }

        public bool DisplayLabels
        {
            get
            {
                return _displayLabels;
            }
            set
            {
                _displayLabels = value;
                RaisePropertyChanged(() => DisplayLabels);
            }
        }

        /// <summary>
        /// Plain auto-properties with no notification. Both must be non-null for UpdateXYLabel and
        /// UpdateAxisLabels to do anything.
        /// </summary>
        public ITextItemFormatter XAxisFormatter { get; set; }
        public ITextItemFormatter YAxisFormatter { get; set; }

        #endregion Observable Properties

        #region Misc setter functions

        /// <summary>
        /// The stored rotation applies to future labels; existing labels change only if they carry
        /// the Axis tag, so titles keep their rotation.
        /// </summary>
        public void SetXAxisRotation(int rotation)
        {
            _xAxisRotation = rotation;
            if (XAxisLabels == null)
            {
                return;
            }
            foreach (AxisLabelDefinition item in XAxisLabels.Where(item => item.Tag == AxisLabelTag.Axis))
            {
                item.Rotation = rotation;
            }
        }

        public void SetYAxisRotation(int rotation)
        {
            _yAxisRotation = rotation;
            if (YAxisLabels == null)
            {
                return;
            }
            foreach (AxisLabelDefinition item in YAxisLabels.Where(item => item.Tag == AxisLabelTag.Axis))
            {
                item.Rotation = rotation;
            }
        }

        public void SetAxisLabelFontSize(int fontSize)
        {
            _axisLabelFontSize = fontSize;
            // If either collection is null, the size is only stored and no existing label is
            // patched, even labels in the collection that does exist.
            if (YAxisLabels == null || XAxisLabels == null)
            {
                return;
            }

            // Concat walks the Y labels and then the X labels; only Axis-tagged entries are
            // changed.
            foreach (AxisLabelDefinition item in YAxisLabels.Concat(XAxisLabels).Where(item => item.Tag == AxisLabelTag.Axis))
            {
                item.FontSize = fontSize;
            }
        }

        public void SetAxisLabelFontColor(Brush color)
        {
            _axisLabelBrush = color;
            if (YAxisLabels == null || XAxisLabels == null)
            {
                return;
            }

            foreach (AxisLabelDefinition item in YAxisLabels.Concat(XAxisLabels).Where(item => item.Tag == AxisLabelTag.Axis))
            {
                item.FontColor = color;
            }
        }

        public void SetAxisTitleFontSize(int fontSize)
        {
            _axisTitleFontSize = fontSize;
            if (YAxisLabels == null || XAxisLabels == null)
            {
                return;
            }

            // This patches only Title-tagged labels, leaving tick labels at the label font size.
            foreach (AxisLabelDefinition item in YAxisLabels.Concat(XAxisLabels).Where(item => item.Tag == AxisLabelTag.Title))
            {
                item.FontSize = fontSize;
            }
        }

        public void SetAxisTitleFontColor(Brush color)
        {
            _axisTitleBrush = color;
            if (YAxisLabels == null || XAxisLabels == null)
            {
                return;
            }

            foreach (AxisLabelDefinition item in YAxisLabels.Concat(XAxisLabels).Where(item => item.Tag == AxisLabelTag.Title))
            {
                item.FontColor = color;
            }
        }

        public void SetXAxisTitleText(string text)
        {
            _xAxisTitle = text;
            if (XAxisLabels == null)
            {
                return;
            }
            var titleAxisLabels = XAxisLabels.Where(item => item.Tag == AxisLabelTag.Title)
                                                .ToList();

            // Existing X titles change only for non-empty text, so clearing the title keeps the
            // old text until the next rebuild. The Y version below updates with any text,
            // including an empty string.
            if (titleAxisLabels.Any() && !string.IsNullOrEmpty(text))
            {
                foreach (var item in titleAxisLabels)
                {
                    item.LabelText = text;
                }
            }
        }

        public void SetYAxisTitleText(string text)
        {
            _yAxisTitle = text;
            if (YAxisLabels == null)
            {
                return;
            }
            var titleAxisLabels = YAxisLabels.Where(item => item.Tag == AxisLabelTag.Title)
                                                .ToList();

            if (titleAxisLabels.Any())
            {
                foreach (var item in titleAxisLabels)
                {
                    item.LabelText = text;
                }
            }
        }

        /// <summary>
        /// Set the options for the x axis labels (no labels, titles, labels, etc),
        /// but do not actually performing the update.
        /// </summary>
        /// <param name="options">option to set</param>
        /// <returns>whether the value has been changed</returns>
        public bool SetXAxisOptions(ShowAxisOptions options)
        {
            // Returns false when the value is unchanged, so the caller can skip the rebuild;
            // because this is a flags enum, the whole combination is compared.
            if (_showXAxis == options)
            {
                return false;
            }

            // Only stored here; the change takes effect at the next UpdateAxisLabels.
            _showXAxis = options;

            return true;
        }

        /// <summary>
        /// Set the options for the y axis labels (no labels, titles, labels, etc),
        /// but do not actually performing the update.
        /// </summary>
        /// <param name="options">option to set</param>
        /// <returns>whether the value has been changed</returns>
        public bool SetYAxisOptions(ShowAxisOptions options)
        {
            if (_showYAxis == options)
            {
                return false;
            }

            _showYAxis = options;

            return true;
        }

        /// <summary>
        /// Sets the values to be used for the Axis Labels, but does not perform any update
        /// </summary>
        /// <param name="values"></param>
        public void SetXAxisLabelValues(List<double> values)
        {
            // A null argument keeps the previous list. The list is kept by reference, so later
            // edits to the caller's list show up at the next rebuild.
            if (values != null)
            {
                _xAxisValues = values;
            }
        }

        /// <summary>
        /// Sets the values to be used for the Axis Labels, but does not perform any update
        /// </summary>
        /// <param name="values"></param>
        public void SetYAxisLabelValues(List<double> values)
        {
            // A null argument keeps the previous list; otherwise the caller's list is kept by
            // reference, as on the X side.
            if (values != null)
            {
                _yAxisValues = values;
            }
        }
        #endregion
    }
}
