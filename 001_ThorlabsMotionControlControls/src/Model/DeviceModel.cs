using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Controls.Model
{
    /// <summary>
    /// Opens and closes the one device of a panel: the serial number must be listed with one of the
    /// type IDs, and the factory creates the device that is then connected.
    /// </summary>
    public class DeviceModel
    {
        private readonly Func<string, IGenericCoreDeviceCLI> _createDevice;

        public DeviceModel(List<int> typeIDs, Func<string, IGenericCoreDeviceCLI> createDevice)
        {
            TypeIDs = typeIDs;
            _createDevice = createDevice;
        }

        public List<int> TypeIDs { get; }

        public IGenericCoreDeviceCLI Device { get; private set; }

        /// <summary>
        /// Any device already open is closed first. Returns false for a serial number not listed
        /// with these types or a device that fails to connect.
        /// </summary>
        public bool CreateDevice(string serialNo)
        {
            if (string.IsNullOrEmpty(serialNo))
            {
                return false;
            }
            CloseDevice();
            try
            {
                DeviceManagerCLI.DeviceManagerCLI.BuildDeviceList();
                if (!DeviceManagerCLI.DeviceManagerCLI.GetDeviceList(TypeIDs).Contains(serialNo))
                {
                    return false;
                }
                Device = _createDevice(serialNo);
                if (Device == null)
                {
                    return false;
                }
                Device.Connect(serialNo);
                return Device.IsConnected;
            }
            catch (DeviceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Disconnects and releases the device; false when none is open or disconnecting fails.
        /// </summary>
        public bool CloseDevice()
        {
            if (Device == null)
            {
                return false;
            }
            var device = Device;
            Device = null;
            try
            {
                device.Disconnect(true);
                device.Dispose();
                return true;
            }
            catch (DeviceException)
            {
                return false;
            }
        }
    }
}
