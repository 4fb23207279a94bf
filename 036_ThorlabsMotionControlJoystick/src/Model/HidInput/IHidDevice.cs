namespace Thorlabs.MotionControl.Joystick.Model.HidInput
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a HID device. HIDDevice instances should not be created directly, use HIDDeviceManager to obtain the required instances.
    /// </summary>
    internal interface IHidDevice
    {
        /// <summary>
        /// System handle for the device
        /// </summary>
        IntPtr Handle { get; }

        /// <summary>
        /// Flag indicating if device if open
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Flag indicting is device is connected to the USB bus
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Device description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Product description extracted from the device oredentials
        /// </summary>
        string Product { get; }

        /// <summary>
        /// Device Usage
        /// </summary>
        int Usage { get; }

        /// <summary>
        /// Device Usage Page
        /// </summary>
        int UsagePage { get; }

        /// <summary>
        /// Flag that indicates if the device is actively tracked by the HIDDeviceManager
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// HID device Capabilities
        /// </summary>
        HidDeviceCapabilities Capabilities { get; }

        /// <summary>
        /// HID device Attributes
        /// </summary>
        HidDeviceAttributes Attributes { get; }

        /// <summary>
        /// Button controls of the device, keyed by a short value.
        /// </summary>
        Dictionary<short, HidButton> Buttons { get; }

        /// <summary>
        /// Analog controls of the device, keyed by a short value.
        /// </summary>
        Dictionary<short, HidNumericBase> AnalogCtrls { get; }

        /// <summary>
        /// Device path as provided by the Windows API
        /// </summary>
        string DevicePath { get; }

        /// <summary>
        /// Read-only flag; no setter is exposed through this interface.
        /// </summary>
        bool MonitorDeviceEvents { get; }

        /// <summary>
        /// open device
        /// </summary>
        void OpenDevice();

        /// <summary>
        /// close device
        /// </summary>
        void CloseDevice(bool forceClose);
    }
}
