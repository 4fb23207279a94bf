/*
 * Converts a numeric value to display text, given a boolean flag named axis.
 */
namespace Thorlabs.MotionControl.DataLogger.Graphing.Model
{
    public interface ITextItemFormatter
    {
        string FormatString(double value, bool axis);
    }
}
