using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.TCube.PiezoCLI
{
    /// <summary>
    /// The T-Cube piezo controller: one channel driving up to 75 V, without a position sensor.
    /// </summary>
    public class TCubePiezo : ThorlabsGenericPiezoCLI
    {
        public const int DevicePrefix = 81;

        protected TCubePiezo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static TCubePiezo CreateTCubePiezo(string serialNo)
        {
            return new TCubePiezo(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateTCubePiezo(serialNo);
        }

        /// <summary>
        /// Registers the T-Cube piezo type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }
    }
}
