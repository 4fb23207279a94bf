/*
 * Provides the benchtop NanoTrak device class and its registration with the device factory.
 * BenchtopNanoTrakCLI sets the serial number and supplies benchtop-specific settings objects to
 * the generic NanoTrak base. BenchtopNanoTrak adds the static creation, registration and
 * unregistration methods, all tied to the single device ID 22.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakCLI
{
    /// <summary>
    /// The benchtop NanoTrak: one tracking channel driving two high voltage amplifiers.
    /// </summary>
    public unsafe class BenchtopNanoTrakCLI : ThorlabsGenericNanoTrakCLI
    {
        public const int OLD_NANOTRAK_DEVICE_ID = 22;

        protected BenchtopNanoTrakCLI(string serialNo)
        {
            SerialNo = serialNo;
        }

        /// <summary>
        /// The generic base calls this hook, so its settings come back as ThorlabsNanoTrakSettings
        /// with the IO, amplifier and control mode sections.
        /// </summary>
        protected override NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
        {
            return new ThorlabsNanoTrakSettings(ptr, name);
        }
    }

    public class BenchtopNanoTrak : BenchtopNanoTrakCLI
    {
        protected BenchtopNanoTrak(string serialNo) : base(serialNo)
        {
        }

        public static BenchtopNanoTrak CreateBenchtopNanoTrak(string serialNo)
        {
            return new BenchtopNanoTrak(serialNo);
        }

        /// <summary>
        /// deviceTypeID is ignored, since only one ID is ever registered to this callback.
        /// </summary>
        private static IGenericCoreDeviceCLI CreateDevice(int deviceTypeID, string serialNo)
        {
            return CreateBenchtopNanoTrak(serialNo);
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { OLD_NANOTRAK_DEVICE_ID };
        }

        /// <summary>
        /// Registers the benchtop NanoTrak type with the device factory.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            DeviceFactory.RegisterDevice(OLD_NANOTRAK_DEVICE_ID, CreateDevice);
            // Returns a new list with the single ID, the same contents that SupportedDevices
            // gives.
            return new List<int> { OLD_NANOTRAK_DEVICE_ID };
        }

        /// <summary>
        /// Removes the benchtop NanoTrak type from the device factory.
        /// </summary>
        public static List<int> UnregisterDevice()
        {
            DeviceFactory.UnregisterDevice(OLD_NANOTRAK_DEVICE_ID);
            return SupportedDevices();
        }
    }
}
