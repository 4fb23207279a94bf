/*
 * Exposes the K-Cube strain gauge reader to the device factory and adds front-panel locking to the
 * generic strain gauge driver. RegisterDevice passes CreateDevice to the factory under
 * DevicePrefix. The lock methods check the device with VerifyDevice(1) and then read or write a
 * lock flag held in this instance.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.KCube.StrainGaugeCLI
{
    /// <summary>
    /// The K-Cube strain gauge reader: one channel.
    /// </summary>
    public class KCubeStrainGauge : ThorlabsGenericStrainGaugeCLI, ILockableDeviceCLI
    {
        public const int DevicePrefix = 59;
        /// <summary>
        /// Starts false; SetFrontPanelLock writes it and GetFrontPanelLocked returns the last value
        /// written.
        /// </summary>
        private bool _frontPanelLocked;

        protected KCubeStrainGauge(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static KCubeStrainGauge CreateKCubeStrainGauge(string serialNo)
        {
            return new KCubeStrainGauge(serialNo);
        }

        /// <summary>
        /// Passed to the factory as the creation callback; the type ID is ignored and a new
        /// instance is built for the serial number.
        /// </summary>
        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateKCubeStrainGauge(serialNo);
        }

        /// <summary>
        /// U1 marshals the bool as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyDevice(1);
            return _frontPanelLocked;
        }

        public void RequestFrontPanelLocked()
        {
            // Only the device check runs here; GetFrontPanelLocked answers from the field.
            VerifyDevice(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyDevice(1);
            _frontPanelLocked = locked;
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
