/*
 * Opens native benchtop piezo settings under a device name and exposes them, with their force
 * calibration block, as managed piezo settings. Both GetSettings overloads lead to the string
 * overload. That overload registers the device type's settings factory, copies the name into an
 * unmanaged ANSI buffer for the protected constructor and frees the buffer afterwards.
 * ThorlabsBenchtopPiezoSettingsFactory offers the same two entry points through the
 * DeviceSettingsFactory base type. BenchtopPiezoConfiguration finds or creates the stored
 * configuration for an identity.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Piezo;

namespace Thorlabs.MotionControl.Benchtop.PiezoCLI
{
    public unsafe class ThorlabsBenchtopPiezoSettings : PiezoDeviceSettings, IBenchtopPiezoDeviceSettings
    {
        public virtual GenericPiezoCLI.Settings.ForceCalibrationSettings ForceCalibration
        {
            // Each read wraps the address of the ForceCalibration field of the native settings in
            // a new object. Nothing is cached, so two reads give two wrappers over the same field.
            get { return new GenericPiezoCLI.Settings.ForceCalibrationSettings(&NativePtr()->ForceCalibration); }
        }

        protected ThorlabsBenchtopPiezoSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        public static ThorlabsBenchtopPiezoSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // The settings name, serial number and device type come straight from the
            // configuration and are passed on unchanged.
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a benchtop piezo channel.
        /// </summary>
        public static ThorlabsBenchtopPiezoSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Registration for the device type runs on every call, before the native settings are
            // opened.
            PrivateInternal.Piezo.BenchtopPiezoDeviceSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                // The name buffer is freed as soon as this constructor returns, so the pointer is
                // valid only during construction.
                return new ThorlabsBenchtopPiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }
    }

    /// <summary>
    /// Lets the settings system create benchtop piezo settings through the DeviceSettingsFactory
    /// base type. Both overrides delegate to the static methods above.
    /// </summary>
    public class ThorlabsBenchtopPiezoSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsBenchtopPiezoSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsBenchtopPiezoSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    /// <summary>
    /// The configuration of a benchtop piezo channel, named by its identity (serial number and channel);
    /// one of the device type given is made when there is none yet.
    /// </summary>
    public class BenchtopPiezoConfiguration : PiezoConfiguration
    {
        public BenchtopPiezoConfiguration(string identity, uint deviceTypeID)
        {
            PrivateInternal.Settings.DeviceConfigurationManager manager = PrivateInternal.Settings.DeviceConfigurationManager.Instance;
            // A missing configuration is created first.
            if (manager.GetDeviceConfiguration(identity) == null)
            {
                manager.CreateDeviceConfiguration(deviceTypeID, identity, false);
            }
            // The second lookup returns either the configuration that already existed or the one
            // just created, so Internal is set in both cases.
            Internal = manager.GetDeviceConfiguration(identity);
        }
    }
}
