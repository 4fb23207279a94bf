using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.KCube.PiezoCLI
{
    /// <summary>
    /// The K-Cube piezo controller: one channel, opened as the generic piezo opens it.
    /// </summary>
    public class KCubePiezo : ThorlabsGenericPiezoCLI
    {
        public const int DevicePrefix = 29;

        protected KCubePiezo(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static KCubePiezo CreateKCubePiezo(string serialNo)
        {
            return new KCubePiezo(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateKCubePiezo(serialNo);
        }

        /// <summary>
        /// Registers the K-Cube piezo type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }
    }
}
