/*
 * Wraps the native solenoid settings so the rest of the program sees a single cycle section with
 * int properties. ThorlabsTCubeSolenoidSettings builds that section on demand. The factory routes
 * the device manager's lookups to its static methods, and SolenoidConfiguration registers the
 * native settings factory for prefix 85 each time it is constructed.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Solenoid = Thorlabs.MotionControl.PrivateInternal.Solenoid;

namespace Thorlabs.MotionControl.TCube.SolenoidCLI
{
    /// <summary>
    /// The cycle a solenoid runs in its cycling modes: times in ms, 0 cycles for no end.
    /// </summary>
    public class CycleSettings : DeviceSettingsSectionBase
    {
        private readonly Solenoid.CycleSettings _internal;

        internal CycleSettings(Solenoid.CycleSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The native fields are uint and values are cast each way. In the default unchecked
        /// context, a stored value above int.MaxValue reads back negative, and setting -1 stores
        /// 4294967295.
        /// </summary>
        public int OpenTime
        {
            get { return (int)_internal.OpenTime; }
            set { _internal.OpenTime = (uint)value; }
        }

        public int ClosedTime
        {
            get { return (int)_internal.ClosedTime; }
            set { _internal.ClosedTime = (uint)value; }
        }

        public int NumberOfCycles
        {
            get { return (int)_internal.NumberOfCycles; }
            set { _internal.NumberOfCycles = (uint)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Open Time", OpenTime }, { "Closed Time", ClosedTime }, { "Number Of Cycles", NumberOfCycles } };
        }
    }

    public interface ITCubeSolenoidDeviceSettings : IDeviceSettingsBase
    {
        CycleSettings Cycle { get; }
    }

    /// <summary>
    /// The settings a T-Cube solenoid keeps, over the T-Cube solenoid settings collection.
    /// </summary>
    public class ThorlabsTCubeSolenoidSettings : DeviceSettings, ITCubeSolenoidDeviceSettings
    {
        protected ThorlabsTCubeSolenoidSettings()
        {
        }

        public static ThorlabsTCubeSolenoidSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsTCubeSolenoidSettings>();
        }

        public static ThorlabsTCubeSolenoidSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsTCubeSolenoidSettings>(deviceName, serialNo, deviceTypeID);
        }

        public CycleSettings Cycle
        {
            get
            {
                // This is null when _internal is not a solenoid collection or has no cycle
                // section. Otherwise each access returns a new wrapper over the native section.
                Solenoid.CycleSettings cycle = (_internal as Solenoid.TCubeSolenoidSettings)?.Cycle();
                return cycle == null ? null : new CycleSettings(cycle);
            }
        }
    }

    public class ThorlabsTCubeSolenoidSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Both overloads forward to the matching static lookups on
            // ThorlabsTCubeSolenoidSettings.
            return ThorlabsTCubeSolenoidSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsTCubeSolenoidSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class SolenoidConfiguration : DeviceConfiguration
    {
        /// <summary>The settings name every solenoid's settings are stored under.</summary>
        public const string DefaultName = "Solenoid";

        public SolenoidConfiguration(string serialNo)
            : base(serialNo)
        {
            // Runs on each new configuration, before its settings are looked up.
            Solenoid.TCubeSolenoidSettings.RegisterDeviceSettingsFactory(TCubeSolenoid.DevicePrefix);
        }
    }
}
