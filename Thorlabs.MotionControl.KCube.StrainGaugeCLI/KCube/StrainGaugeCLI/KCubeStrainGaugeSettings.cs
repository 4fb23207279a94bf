/*
 * Builds K-Cube strain gauge settings over a native settings handle, either from a configuration
 * or from a name, serial number and type ID. The configuration overload unpacks those three values
 * and calls the other overload. That overload registers the settings factory for the type ID, then
 * wraps the opened handle together with the device name. The factory forwards both of its
 * overrides here.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge;

namespace Thorlabs.MotionControl.KCube.StrainGaugeCLI
{
    public unsafe class KCubeStrainGaugeSettings : StrainGaugeDeviceSettings
    {
        protected KCubeStrainGaugeSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        /// <summary>
        /// new hides the base GetSettings so that this settings type is returned.
        /// </summary>
        public new static KCubeStrainGaugeSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a K-Cube strain gauge.
        /// </summary>
        public new static KCubeStrainGaugeSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            PrivateInternal.Piezo.KCubeStrainGaugeSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            // The name is copied to unmanaged ANSI memory and freed in finally, so the pointer
            // given to the constructor is valid only during that call.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new KCubeStrainGaugeSettings(NativePiezo.OpenStrainGaugeSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public class KCubeStrainGaugeSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return KCubeStrainGaugeSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return KCubeStrainGaugeSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class KCubeStrainGaugeConfiguration : StrainGaugeConfiguration
    {
        public KCubeStrainGaugeConfiguration(string serialNo)
        {
            // The internal configuration is fetched by serial number from the configuration
            // manager singleton.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
