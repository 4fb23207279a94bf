using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.TCube.StrainGaugeCLI
{
    /// <summary>
    /// The T-Cube strain gauge reader: one channel.
    /// </summary>
    public class TCubeStrainGauge : ThorlabsGenericStrainGaugeCLI
    {
        private const int DevicePrefix = 84;

        protected TCubeStrainGauge(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static TCubeStrainGauge CreateTCubeStrainGauge(string serialNo)
        {
            return new TCubeStrainGauge(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateTCubeStrainGauge(serialNo);
        }

        /// <summary>
        /// Registers the T-Cube strain gauge type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }
    }
}
