using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.KCube.StrainGaugeCLI
{
    /// <summary>
    /// The K-Cube strain gauge reader: one channel.
    /// </summary>
    public class KCubeStrainGauge : ThorlabsGenericStrainGaugeCLI
    {
        private const int DevicePrefix = 59;

        protected KCubeStrainGauge(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static KCubeStrainGauge CreateKCubeStrainGauge(string serialNo)
        {
            return new KCubeStrainGauge(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateKCubeStrainGauge(serialNo);
        }

        /// <summary>
        /// Registers the K-Cube strain gauge type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }
    }
}
