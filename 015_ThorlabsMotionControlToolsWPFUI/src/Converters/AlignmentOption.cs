/*
 * Each value is 16 × row (1 top to 3 bottom) plus column (1 left to 3 right), e.g. BottomRight =
 * 51. RightCenter aliases CenterRight.
 */
using System.Windows;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Converters
{
    public enum AlignmentOption
    {
        TopLeft = 17,
        TopCenter = 18,
        TopRight = 19,
        CenterLeft = 33,
        CenterCenter = 34,
        CenterRight = 35,
        BottomLeft = 49,
        BottomCenter = 50,
        BottomRight = 51,
        Center = 2,
        Middle = 32,
        RightCenter = CenterRight
    }
}
