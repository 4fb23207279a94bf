/*
 * Copies the description, product, device path and HID usage fields of one device into a bindable
 * object for the device list, once, at construction. ShortProductName is derived from Product by
 * the device manager, the same way the manager view model derives the keys of its device
 * collection.
 */
using Thorlabs.MotionControl.Joystick.Model;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.Joystick.ViewModels
{
    internal class HidDeviceViewModel : ObservableObject
    {
        internal HidDeviceViewModel(IHidDevice device)
        {
            Description = device.Description;
            Product = device.Product;

            ShortProductName = HidDeviceManager.MakeShortName(Product);

            DevicePath = device.DevicePath;
            Usage = device.Usage;
            UsagePage = device.UsagePage;
        }

        public string Description { get; private set; }

        public string Product { get; private set; }

        public string ShortProductName { get; private set; }

        public string DevicePath { get; private set; }

        public int Usage { get; private set; }

        public int UsagePage { get; private set; }
    }
}
