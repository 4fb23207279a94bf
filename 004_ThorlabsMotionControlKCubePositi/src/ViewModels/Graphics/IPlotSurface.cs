/*
 * Converts points between plot coordinates and unit coordinates, with separate conversions for
 * positions and for radii.
 */
using System.Windows;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics
{
    public interface IPlotSurface
    {
        Point PositionToUnit(Point pt);
        Point UnitToPosition(Point pt);

        Point RadiusToUnit(Point pt);
        Point UnitToRadius(Point pt);
    }
}
