/*
 * The two click modes of an LED button: set, or toggle.
 */
using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;


namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.LED
{
    public enum LEDButtonModes
    {
        ClickToSet,
        ClickToToggle
    }
}
