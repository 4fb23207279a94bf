/*
 * Supplies the K-Cube piezo's settings and configuration objects. KCubePiezoSettings.GetSettings
 * registers the settings factory for the device type, then builds the settings over a native
 * settings handle, passing the name as an unmanaged ANSI string. The configuration overload only
 * unpacks the name, serial number and type. KCubePiezoSettingsFactory forwards both overloads to
 * these methods, and KCubePiezoConfiguration looks up its internal configuration by serial number.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.KCube.PiezoCLI
{
    public unsafe class KCubePiezoSettings : PiezoDeviceSettings
    {
        protected KCubePiezoSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        /// <summary>
        /// Takes the settings name, serial number and type ID from the configuration and passes
        /// them to the overload below.
        /// </summary>
        public static KCubePiezoSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a K-Cube piezo.
        /// </summary>
        public static KCubePiezoSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // The factory is registered before any settings object is built, so the settings
            // collection can create sections for this device type ID.
            PrivateInternal.Piezo.KCubePiezoSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The ANSI copy of the name lives only for the constructor call; the finally block
            // frees it whether construction returns or throws.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new KCubePiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    /// <summary>
    /// Lets the device manager create K-Cube piezo settings without knowing this type; both
    /// overrides hand the call to the static methods above.
    /// </summary>
    public class KCubePiezoSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return KCubePiezoSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return KCubePiezoSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class KCubePiezoConfiguration : PiezoConfiguration
    {
        public KCubePiezoConfiguration(string serialNo)
        {
            // The configuration comes from the shared configuration manager singleton, keyed by
            // serial number.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
