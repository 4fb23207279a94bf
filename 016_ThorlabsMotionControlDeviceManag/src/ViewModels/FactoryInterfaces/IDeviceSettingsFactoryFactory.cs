/*
 * Creates a device settings factory bound to a given WPF window.
 */
using System.Windows;

namespace Thorlabs.MotionControl.DeviceManagerUI.ViewModels.FactoryInterfaces
{
    public interface IDeviceSettingsFactoryFactory
    {
        IDeviceSettingsFactory CreateFactory(Window view);
    }
}
