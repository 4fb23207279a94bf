/*
 * Empty observable base for the content shown by extended more-bar items.
 */
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels
{
    public class ExtMoreItemContentBase : ObservableObject
    {
    }
}
