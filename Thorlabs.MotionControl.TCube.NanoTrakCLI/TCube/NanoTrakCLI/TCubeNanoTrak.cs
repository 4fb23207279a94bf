/*
 * Registers the T-Cube NanoTrak with the device factory under prefix 82 and supplies the settings
 * type its generic base uses. The factory calls CreateDevice, which ignores the type id and builds
 * a device from the serial number. The base class calls CreateNanoTrakDeviceSettings, so its
 * settings come out as ThorlabsNanoTrakSettings with the input/output section.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.TCube.NanoTrakCLI
{
    /// <summary>
    /// The T-Cube NanoTrak: one tracking channel.
    /// </summary>
    public unsafe class TCubeNanoTrak : ThorlabsGenericNanoTrakCLI
    {
        public const int DevicePrefix = 82;

        protected TCubeNanoTrak(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static TCubeNanoTrak CreateTCubeNanoTrak(string serialNo)
        {
            return new TCubeNanoTrak(serialNo);
        }

        /// <summary>
        /// Private, yet handed to the factory as a delegate, which is how the factory reaches it.
        /// </summary>
        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateTCubeNanoTrak(serialNo);
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Registers the T-Cube NanoTrak type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            // Returns a new list holding the prefix, the same contents SupportedDevices gives.
            return new List<int> { DevicePrefix };
        }

        /// <summary>
        /// Removes the T-Cube NanoTrak type from the device factory.
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            DeviceFactory.UnregisterDevice(DevicePrefix);
            return SupportedDevices();
        }

        protected override NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
        {
            return new ThorlabsNanoTrakSettings(ptr, name);
        }
    }
}
