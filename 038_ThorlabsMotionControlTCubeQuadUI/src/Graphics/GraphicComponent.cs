/*
 * Keeps a plotted point's position and radius in step with their unit-space equivalents, using the
 * conversions of the IPlotSurface it is given. Setting either side of a pair converts and sets the
 * other, and both raise property change notifications. The _updating flag stops the second setter
 * from converting back, which would otherwise recurse without end.
 */
using System.Windows;
using Thorlabs.MotionControl.Tools.WPF;
using Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels.Graphics
{
    public class GraphicComponent : ObservableObject, IPlotComponent
    {
        #region Variables...
        private readonly IPlotSurface _plotSurface;
        /// <summary>
        /// Set only while one setter writes its paired property. It is shared by both pairs.
        /// </summary>
        private bool _updating;

        private Point _position;
        private Point _unitPosition;

        private Point _radius;
        private Point _unitRadius;
        #endregion

        #region Constructor...
        public GraphicComponent(IPlotSurface plotSurface)
        {
            _plotSurface = plotSurface;
        }
        #endregion

        #region Properties...
        public Point Position
        {
            get => _position;
            set
            {
                _position = value;
                RaisePropertyChanged( () => Position );
                if (_updating) return;
                // Setting Position sets UnitPosition, whose setter sees _updating and returns
                // after storing the value and notifying.
                _updating = true; UnitPosition = _plotSurface.PositionToUnit(Position); _updating = false;
            }
        }

        public Point UnitPosition
        {
            get => _unitPosition;
            set
            {
                _unitPosition = value;
                RaisePropertyChanged(() => UnitPosition);
                if (_updating) return;
                
                _updating = true; Position = _plotSurface.UnitToPosition(UnitPosition); _updating = false;
            }
        }

        public Point Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                RaisePropertyChanged( () => Radius );
                if (_updating) return;
                // The radius pair uses the surface's radius conversions rather than the position
                // ones, so the intercept is not applied to sizes.
                _updating = true; UnitRadius = _plotSurface.RadiusToUnit(value); _updating = false;
            }
        }

        public Point UnitRadius
        {
            get => _unitRadius;
            set
            {
                _unitRadius = value;
                RaisePropertyChanged(() => UnitRadius);
                if (_updating) return;
                _updating = true; Radius = _plotSurface.UnitToRadius(value); _updating = false;
            }
        }
        #endregion
    }
}
