/*
 * Describes one axis label for binding: its unscaled position, its integer scaled position, its
 * text and its font style, with change notification for each. The scaled position is the scale
 * times the position, truncated toward zero; for example, an XPos of 2.67 with a scale of 10 gives
 * 26. Only the constructors and SetScaled work out the scaled positions, so setting XPos or YPos
 * on its own leaves XScaledPos and YScaledPos stale.
 */
using System.Windows;
using System.Windows.Media;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.Tools.WPF.UI.Converters;

namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    public class AxisLabelDefinition : ObservableObject
    {
        #region Public Constructors
        /// <summary>
        /// Uses the field-initialised scales of 1, so the scaled positions are just the truncated
        /// positions, e.g. 3.9 becomes 3. The defaults are black, normal weight, size 12, no
        /// rotation, and Center | Middle alignment.
        /// </summary>
        public AxisLabelDefinition(AxisLabelTag tag, double xPos, double yPos, string text, AlignmentOption alignment = AlignmentOption.Center | AlignmentOption.Middle)
        {
            Tag = tag;
            XPos = xPos;
            YPos = yPos;
            LabelText = text;
            Alignment = alignment;
            Rotation = 0;
            XScaledPos = (int)(_xScale * XPos);
            YScaledPos = (int)(_yScale * YPos);
            Weight = FontWeights.Normal;
            FontColor = Brushes.Black;
            FontSize = 12;
        }

        public AxisLabelDefinition(AxisLabelTag tag, double xPos, double yPos, string text, double xScale, double yScale, AlignmentOption alignment = AlignmentOption.Center | AlignmentOption.Middle)
        {
            Tag = tag;
            XPos = xPos;
            YPos = yPos;
            LabelText = text;
            Alignment = alignment;
            _xScale = xScale;
            _yScale = yScale;
            Rotation = 0;
            XScaledPos = (int)(_xScale * XPos);
            YScaledPos = (int)(_yScale * YPos);
            Weight = FontWeights.Normal;
            FontColor = Brushes.Black;
            FontSize = 12;
        }

        /// <summary>
        /// Stores the new scales and recomputes both scaled positions from the current XPos and
        /// YPos.
        /// </summary>
        public void SetScaled(double xScale, double yScale)
        {
            _xScale = xScale;
            _yScale = yScale;
            XScaledPos = (int)(_xScale * XPos);
            YScaledPos = (int)(_yScale * YPos);
        }
        #endregion

        #region Public Properties - ViewModel Interface
        public AxisLabelTag Tag
        {
            get { return _tag; }
            set
            {
                _tag = value;
                RaisePropertyChanged(() => Tag);
            }
        }

        /// <summary>
        /// Changing this does not update XScaledPos; call SetScaled afterwards.
        /// </summary>
        public double XPos
        {
            get { return _xPos; }
            set
            {
                _xPos = value;
                RaisePropertyChanged(() => XPos);
            }
        }

        public double YPos
        {
            get { return _yPos; }
            set
            {
                _yPos = value;
                RaisePropertyChanged(() => YPos);
            }
        }

        public int XScaledPos
        {
            get { return _xScaledPos; }
            set
            {
                _xScaledPos = value;
                RaisePropertyChanged(() => XScaledPos);
            }
        }

        public int YScaledPos
        {
            get { return _yScaledPos; }
            set
            {
                _yScaledPos = value;
                RaisePropertyChanged(() => YScaledPos);
            }
        }

        public string LabelText
        {
            set
            {
                _labelText = value;
                RaisePropertyChanged(() => LabelText);
            }
            get { return _labelText; }
        }

        public int Rotation
        {
            set
            {
                _rotation = value;
                RaisePropertyChanged(() => Rotation);
            }
            get { return _rotation; }
        }

        public AlignmentOption Alignment
        {
            set
            {
                _alignment = value;
                RaisePropertyChanged(() => Alignment);
            }
            get { return _alignment; }
        }

        public Brush FontColor
        {
            set
            {
                _fontColor = value;
                RaisePropertyChanged(() => FontColor);
            }
            get { return _fontColor; }
        }

        public FontWeight Weight
        {
            set
            {
                _weight = value;
                RaisePropertyChanged(() => Weight);
            }
            get { return _weight; }
        }

        public int FontSize
        {
            set
            {
                _fontSize = value;
                RaisePropertyChanged(() => FontSize);
            }
            get
            {
                return _fontSize;
            }
        }
        #endregion

        #region Private Members

        private double _xPos;
        private double _yPos;
        /// <summary>
        /// The default of 1 applies when the constructor without scale arguments is used.
        /// </summary>
        private double _xScale = 1;
        private double _yScale = 1;
        private int _xScaledPos;
        private int _yScaledPos;
        private string _labelText;
        private int _rotation;
        private Brush _fontColor;
        private FontWeight _weight;
        private int _fontSize;
        private AlignmentOption _alignment;
        private AxisLabelTag _tag;


        #endregion


    }
}
