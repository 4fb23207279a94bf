/*
 * LED colour choices. Undefined is the first member, so it has value 0 and is the default.
 */
using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;


namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    public enum LEDColours
    {
        Undefined,
        Red,
        Amber,
        Green,
        Yellow,
        DarkGreen      
    }
}
