/*
 * Describes a plotted item whose position and radius are held both as points and in unit form; the
 * extended variant adds one more position.
 */
using System.Windows;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics
{
    public interface IPlotComponent
    {
        Point Position { set; get; }
        Point UnitPosition { get; set; }
        Point Radius { get; set; }
        Point UnitRadius { get; set; }
    }

    public interface IPlotComponentExt : IPlotComponent
    {
        Point PositionExt { get; set; }
    }
}
