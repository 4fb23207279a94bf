/*
 * Keeps a plotted item's position and radius in two forms, surface coordinates and plot units, and
 * converts between them through the IPlotSurface passed to the constructor. Position pairs change
 * only through SetPosition or SetUnitPosition, which can skip the conversion. The radius pair
 * converts on every set from either side. Diameter is stored with no conversion.
 */
using System.Windows;
using System.Windows.Threading;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics
{
    public class GraphicComponent : ObservableObject, IPlotComponent
    {
        private readonly IPlotSurface _plotSurface;
        /// <summary>
        /// Set while one radius setter writes the other, so the nested setter skips converting
        /// back; without it Radius and UnitRadius would call each other forever.
        /// </summary>
        private bool _updating;

        private Point _position;
        private Point _unitPosition;
        private Point _radius;
        private Point _unitRadius;

        private double _diameter;

        public GraphicComponent(IPlotSurface plotSurface)
        {
            _plotSurface = plotSurface;
            
            DisplayInControl = false;

        }

        public bool DisplayInControl { get; set; }

        public void SetPosition(Point position, bool update = true)
        {
            Position = position;
            // Passing update as false changes Position alone, leaving UnitPosition stale until a
            // later conversion.
            if (update)
                UnitPosition = _plotSurface.PositionToUnit(position);
        }

        public Point Position
        {
            get { return _position; }
            private set
            {
                _position = value;
                RaisePropertyChanged(() => Position);
            }
        }

        public void SetUnitPosition(Point position, bool update = true)
        {
            UnitPosition = position;
            if (update)
                Position = _plotSurface.UnitToPosition(position);
        }

        public Point UnitPosition
        {
            get { return _unitPosition; }
            private set
            {
                _unitPosition = value;
                RaisePropertyChanged(() => UnitPosition);
            }
        }

        public Point Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                RaisePropertyChanged(() => Radius );
                if (!_updating)
                {
                    _updating = true;
                    UnitRadius = _plotSurface.RadiusToUnit(value);
                    _updating = false;
                }
            }
        }

        /// <summary>
        /// Stored on its own; setting it changes neither Radius nor UnitRadius.
        /// </summary>
        public double Diameter
        {
            get { return _diameter; }
            set
            {
                _diameter = value;
                RaisePropertyChanged(() => Diameter );
            }
        }

        public Point UnitRadius
        {
            get { return _unitRadius; }
            set
            {
                _unitRadius = value;
                RaisePropertyChanged(() => UnitRadius );
                // Same guard as Radius: setting UnitRadius makes one conversion to Radius, whose
                // setter sees _updating true and stops there.
                if (!_updating)
                {
                    _updating = true;
                    Radius = _plotSurface.UnitToRadius(value);
                    _updating = false;
                }
            }
        }
    }
}
