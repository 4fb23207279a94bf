/*
 * Converts between WPF Point and HVPosition, mapping X to the horizontal and Y to the vertical
 * position in both directions, with no scaling.
 */
using System.Windows;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics
{
    public static class PointExtension
    {
        public static HVPosition ToNanoTrakPosition(this Point point)
        {
            return new HVPosition(point.X, point.Y);
        }

        public static Point ToPoint( this HVPosition point)
        {
            return new Point(point.HPosition, point.VPosition);
        }
    }
}
