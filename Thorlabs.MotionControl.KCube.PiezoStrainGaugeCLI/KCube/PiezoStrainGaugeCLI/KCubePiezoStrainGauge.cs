using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.KCube.PiezoStrainGaugeCLI
{
    /// <summary>
    /// The K-Cube piezo drive with its own strain gauge reader: one channel up to 75 V whose 20 micron
    /// strain gauge gives the position for the closed loop.
    /// </summary>
    public class KCubePiezoStrainGauge : ThorlabsGenericPiezoCLI
    {
        public const int DevicePrefix = 113;

        protected KCubePiezoStrainGauge(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static KCubePiezoStrainGauge CreateKCubePiezoStrainGauge(string serialNo)
        {
            return new KCubePiezoStrainGauge(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateKCubePiezoStrainGauge(serialNo);
        }

        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            return new List<int> { DevicePrefix };
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            OpenPiezo(1, 750, 200);
        }
    }
}
