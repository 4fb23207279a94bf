/*
 * Provides T-Cube piezo settings over native piezo settings, a factory that forwards to them, and
 * a configuration found by serial number. GetSettings registers the native settings factory for
 * the type id, then opens native settings and wraps them with the device name marshalled to ANSI.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.TCube.PiezoCLI
{
    public unsafe class ThorlabsTCubePiezoSettings : PiezoDeviceSettings
    {
        /// <summary>
        /// Not callable from outside the class hierarchy; the static GetSettings methods are the
        /// public way to get an instance.
        /// </summary>
        protected ThorlabsTCubePiezoSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        public static ThorlabsTCubePiezoSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a T-Cube piezo.
        /// </summary>
        public static ThorlabsTCubePiezoSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            PrivateInternal.Piezo.TCubePiezoDeviceSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The unmanaged name copy is freed in the finally block after construction, whether or
            // not the constructor throws, so the pointer is valid only during that call.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new ThorlabsTCubePiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public class ThorlabsTCubePiezoSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsTCubePiezoSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsTCubePiezoSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class TCubePiezoConfiguration : PiezoConfiguration
    {
        public TCubePiezoConfiguration(string serialNo)
        {
            // Takes its configuration from the shared configuration manager by serial number,
            // instead of passing the serial number to a base constructor.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
