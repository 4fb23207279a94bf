using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

namespace Thorlabs.MotionControl.IntegratedPrecisionPiezoCLI
{
    public unsafe class ThorlabsIntegratedPrecisionPiezoSettings : PiezoDeviceSettings, IIntegratedPrecisionPiezoDeviceSettings, IKCubeMMISettings
    {
        protected ThorlabsIntegratedPrecisionPiezoSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        public IOSettings IO
        {
            get { return new IOSettings(&NativePtr()->PPCIO); }
        }

        public KCubeMMISettings MMISettings
        {
            get { return new KCubeMMISettings(&NativePtr()->KCubeMMI); }
        }

        public KCubeTriggerConfigSettingsStrainGauge TriggerConfigSettings
        {
            get { return new KCubeTriggerConfigSettingsStrainGauge(&NativePtr()->KCubeTriggerConfig); }
        }

        public static ThorlabsIntegratedPrecisionPiezoSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of an integrated precision piezo.
        /// </summary>
        public static ThorlabsIntegratedPrecisionPiezoSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                return new ThorlabsIntegratedPrecisionPiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    public class ThorlabsIntegratedPrecisionPiezoSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsIntegratedPrecisionPiezoSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class IntegratedPrecisionPiezoConfiguration : PiezoConfiguration
    {
        public IntegratedPrecisionPiezoConfiguration(string serialNo)
        {
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
