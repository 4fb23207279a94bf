/*
 * Extension methods that convert between a WPF Point and the position aligner's XYPosition in both
 * directions, copying X and Y unchanged.
 */
using System.Windows;
using Thorlabs.MotionControl.KCube.PositionAlignerCLI;

namespace Thorlabs.MotionControl.KCube.PositionAlignerUI.ViewModels.Graphics
{
    public static class PointExtension
    {
        public static XYPosition ToPositionAlignerPosition(this Point point)
        {
            return new XYPosition(point.X, point.Y);
        }

        public static Point ToPoint(this XYPosition point)
        {
            return new Point(point.X, point.Y);
        }
    }
}
