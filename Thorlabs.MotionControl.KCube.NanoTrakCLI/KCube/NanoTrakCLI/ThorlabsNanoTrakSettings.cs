/*
 * Builds K-Cube NanoTrak settings over a native settings handle. GetSettings registers the
 * settings collection factory for the type ID, copies the name into unmanaged ANSI memory for the
 * constructor, and frees it afterwards. The factory forwards both lookups to GetSettings.
 * KCubeNanoTrakConfiguration loads its internal configuration by serial number.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrak;
using Thorlabs.MotionControl.GenericNanoTrakCLI;
using Thorlabs.MotionControl.GenericNanoTrakCLI.KCube;

namespace Thorlabs.MotionControl.KCube.NanoTrakCLI
{
    public unsafe class ThorlabsNanoTrakSettings : KCubeNanoTrakDeviceSettings
    {
        protected internal ThorlabsNanoTrakSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        public static ThorlabsNanoTrakSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Takes the name, serial number and type ID from the configuration.
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a K-Cube NanoTrak.
        /// </summary>
        public static ThorlabsNanoTrakSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            PrivateInternal.NanoTrak.KCubeNanoTrakSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The unmanaged copy is valid only until the finally block frees it, so the name
            // pointer is usable only during the constructor call.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new ThorlabsNanoTrakSettings(NativeNanoTrak.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public class ThorlabsNanoTrakSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsNanoTrakSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsNanoTrakSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class KCubeNanoTrakConfiguration : NanoTrakConfiguration
    {
        public KCubeNanoTrakConfiguration(string serialNo)
        {
            // Fetches the configuration that the shared DeviceConfigurationManager holds for this
            // serial number.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
