/*
 * Converts between WPF Point and QuadPosition by copying X and Y.
 */
using System.Windows;
using Thorlabs.MotionControl.TCube.QuadCLI;

namespace Thorlabs.MotionControl.TCube.QuadUI.ViewModels.Graphics
{
    public static class PointExtension
    {
        public static QuadPosition ToQuadPosition(this Point point)
        {
            return new QuadPosition( point.X, point.Y );
        }

        public static Point ToPoint(this QuadPosition point)
        {
            return new Point( point.X, point.Y );
        }
    }
}
