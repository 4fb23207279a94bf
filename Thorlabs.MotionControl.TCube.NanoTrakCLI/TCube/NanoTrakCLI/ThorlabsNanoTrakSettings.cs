/*
 * Adds the T-Cube input/output section to the generic NanoTrak settings and provides the lookups
 * the settings factory uses. Both lookups end in one overload. It registers the native settings
 * factory for the type id, opens native settings and wraps them with the device name marshalled to
 * ANSI.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrak;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.TCube.NanoTrakCLI
{
    /// <summary>
    /// T-Cube NanoTrak settings: the generic sections and the input/output section.
    /// </summary>
    public unsafe class ThorlabsNanoTrakSettings : NanoTrakDeviceSettings
    {
        protected internal ThorlabsNanoTrakSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        public virtual IOSettingsSettings IOSettings
        {
            // Dereferences the native pointer to get the handle, takes the address of the IO part
            // of its native settings, and wraps it anew on each read.
            get { return new IOSettingsSettings(&NativeNanoTrak.Settings(*(long*)NativePtr())->IO); }
        }

        public static ThorlabsNanoTrakSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Forwards the configuration's settings name, serial number and type id.
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a T-Cube NanoTrak.
        /// </summary>
        public static ThorlabsNanoTrakSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            PrivateInternal.NanoTrak.TCubeNanoTrakSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The ANSI copy is freed in the finally block once the constructor returns or throws,
            // so the name pointer is valid only during that call.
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
}
