/*
 * Provides the benchtop NanoTrak settings, their factory and the benchtop configuration. The
 * settings properties find the native settings block through the device handle and wrap pointers
 * to its sections. The static GetSettings overloads create a settings object for a device name,
 * registering the benchtop settings factory first. The factory and the configuration class pass
 * lookups on to these methods and to the configuration manager.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericNanoTrak;
using Thorlabs.MotionControl.GenericNanoTrakCLI;

namespace Thorlabs.MotionControl.Benchtop.NanoTrakCLI
{
    /// <summary>
    /// Benchtop NanoTrak settings: the generic sections, input/output, amplifiers and control mode.
    /// </summary>
    public unsafe class ThorlabsNanoTrakSettings : NanoTrakDeviceSettings
    {
        protected internal ThorlabsNanoTrakSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
        }

        private CNanoTrakSettings* Block()
        {
            // Reads the first 8 bytes at NativePtr as the device handle and asks NativeNanoTrak
            // for that device's settings block.
            return NativeNanoTrak.Settings(*(long*)NativePtr());
        }

        public virtual IOSettingsSettings IOSettings
        {
            // Block is called on each read, and the wrapper gets the address of the IO field
            // inside the native block, so it refers to native memory rather than a copy.
            // HVAmplifier and ControlMode work the same way.
            get { return new IOSettingsSettings(&Block()->IO); }
        }

        public virtual HVAmplifierSettings HVAmplifier
        {
            get { return new HVAmplifierSettings(&Block()->HVAmplifier); }
        }

        public virtual ControlModeSettings ControlMode
        {
            get { return new ControlModeSettings(&Block()->ControlMode); }
        }

        public static ThorlabsNanoTrakSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Forwards the configuration's settings name, serial number and type ID to the
            // overload below.
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        /// <summary>
        /// Settings under the name given, holding the defaults of a benchtop NanoTrak.
        /// </summary>
        public static ThorlabsNanoTrakSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // The benchtop settings factory is registered for this type ID before the settings are
            // opened.
            PrivateInternal.NanoTrak.BenchtopNanoTrakSettingsCollection.RegisterDeviceSettingsFactory(deviceTypeID);
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                // The settings are opened with OpenSettings(0); deviceName is passed as an ANSI
                // string, and serialNo is not used.
                return new ThorlabsNanoTrakSettings(NativeNanoTrak.OpenSettings(0), (sbyte*)name);
            }
            finally
            {
                // The finally block frees the unmanaged name even if the constructor throws, so
                // the name pointer is valid only during the constructor call.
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

    public class BenchtopNanoTrakConfiguration : NanoTrakConfiguration
    {
        public BenchtopNanoTrakConfiguration(string serialNo)
        {
            // Looks the configuration up by serial number only; unlike the modular configurations,
            // it does not create one when none exists.
            Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
        }
    }
}
