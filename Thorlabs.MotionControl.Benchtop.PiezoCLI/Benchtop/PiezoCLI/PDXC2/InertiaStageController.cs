/*
 * Provides the single-channel inertial piezo stage controller and its registration. Prefix 112 is
 * registered with the device factory, and CreateDevice builds the controller whatever type ID it
 * is given. Connection and piezo control come from the generic piezo base class.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoCLI.PDXC2
{
    /// <summary>
    /// The benchtop controller of an inertial piezo stage: one channel.
    /// </summary>
    public class InertiaStageController : ThorlabsGenericPiezoCLI
    {
        public const int DevicePrefix = 112;

        /// <summary>
        /// Protected, so instances come from CreateInertiaStageController or the factory.
        /// </summary>
        protected InertiaStageController(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static InertiaStageController CreateInertiaStageController(string serialNo)
        {
            return new InertiaStageController(serialNo);
        }

        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateInertiaStageController(serialNo);
        }

        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(DevicePrefix, CreateDevice);
            // The returned list holds only the prefix that was just registered.
            return new List<int> { DevicePrefix };
        }
    }
}
