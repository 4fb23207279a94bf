/*
 * Declares the strain gauge settings interfaces and a managed wrapper over a native strain gauge
 * settings block. GetSettings opens a fresh block with id 0 and wraps it under the given settings
 * name. Each section property then looks the block up again through the handle stored at the
 * wrapper's native pointer, and hands out a view over one field of that block.
 */
using System;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericPiezo;
using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    /// <summary>
    /// The settings every strain gauge reader has.
    /// </summary>
    public interface ICommonStrainGaugeDeviceSettings : ICommonPiezoDeviceSettings, IDisplayModeSettings, IAnalogOutputSettings
    {
    }

    public interface IStrainGaugeDeviceSettings : ICommonStrainGaugeDeviceSettings
    {
    }

    public unsafe partial class StrainGaugeDeviceSettings : IForceCalibrationSettings
    {
        /// <summary>
        /// Settings named as the configuration names them; a new block holds the defaults.
        /// </summary>
        public static StrainGaugeDeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return GetSettings(deviceConfiguration.DeviceSettingsName, deviceConfiguration.SerialNo, deviceConfiguration.DeviceTypeID);
        }

        public static StrainGaugeDeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // The name is marshalled to ANSI bytes because the constructor takes an sbyte pointer.
            IntPtr name = Marshal.StringToHGlobalAnsi(deviceName);
            try
            {
                // An id of 0 opens a block that belongs to no connected device.
                return new StrainGaugeDeviceSettings(NativePiezo.OpenStrainGaugeSettings(0), (sbyte*)name);
            }
            finally
            {
                // The buffer is freed in finally, so it is released once the constructor returns
                // or throws.
                Marshal.FreeHGlobal(name);
            }
        }

        /// <summary>
        /// The edit count is held only in managed memory and never written to the native block.
        /// </summary>
        private int _internalVersion;

        /// <summary>
        /// A native settings block carries no stored details: it is neither custom nor uploaded
        /// but the default, and its edit count is kept here.
        /// </summary>
        public override bool IsCustomSettings
        {
            get { return false; }
        }

        public override bool IsUploadedSettings
        {
            get { return false; }
        }

        public override bool IsDefaultSettings
        {
            get { return true; }
        }

        public override int InternalVersion
        {
            get { return _internalVersion; }
            set { _internalVersion = value; }
        }

        private CStrainGaugeSettings* Block()
        {
            // The first eight bytes at NativePtr hold the block's id, and each call looks the
            // block up from that id anew.
            return NativePiezo.StrainGaugeSettings(*(long*)this.NativePtr());
        }

        public virtual DisplaySettings Display
        {
            // Each access builds a new view over a pointer to the field, so reads and writes go to
            // the native block itself.
            get { return new DisplaySettings(&Block()->Display); }
        }

        public virtual DisplayModeSettings DisplayMode
        {
            get { return new DisplayModeSettings(&Block()->DisplayMode); }
        }

        public virtual AnalogOutputSettings AnalogOutput
        {
            get { return new AnalogOutputSettings(&Block()->AnalogOutput); }
        }

        public virtual ForceCalibrationSettings ForceCalibration
        {
            get { return new ForceCalibrationSettings(&Block()->ForceCalibration); }
        }
    }
}
