/*
 * Wraps the internal solenoid settings collection in typed sections for the cycle, the display and
 * the two trigger ports. Each section reads and writes straight through to the internal section
 * object it was given. ThorlabsKCubeSolenoidSettings hands out these wrappers, while the factory
 * and the two static GetSettings methods locate the settings object. SolenoidConfiguration
 * registers the internal settings factory for the solenoid prefix when it is created. Public
 * values are ints and public enums, converted by cast to the internal unsigned fields and internal
 * enums, so the two enum sets must keep the same numbers.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Solenoid = Thorlabs.MotionControl.PrivateInternal.Solenoid;

namespace Thorlabs.MotionControl.KCube.SolenoidCLI
{
    /// <summary>
    /// The cycle a solenoid runs in its cycling modes: times in ms, 0 cycles for no end.
    /// </summary>
    public class CycleSettings : DeviceSettingsSectionBase
    {
        private readonly Solenoid.CycleSettings _internal;

        /// <summary>
        /// The internal section's use type becomes the base section's use type by cast. The wrapper
        /// keeps a reference rather than a copy, so its setters change the internal section.
        /// </summary>
        internal CycleSettings(Solenoid.CycleSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int OpenTime
        {
            get { return (int)_internal.OpenTime; }
            // The int is cast to uint, so in the default unchecked context -1 is stored as
            // 4294967295 and reads back as -1 through the getter's int cast.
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
            // Keys are display names and values are the current numbers.
            return new Dictionary<string, object> { { "Open Time", OpenTime }, { "Closed Time", ClosedTime }, { "Number Of Cycles", NumberOfCycles } };
        }
    }

    /// <summary>
    /// The display of the cube: intensity and dimmed intensity in percent, the dimming timeout in
    /// minutes (0 for never).
    /// </summary>
    public class MMISettings : DeviceSettingsSectionBase
    {
        private readonly Solenoid.MMISettings _internal;

        internal MMISettings(Solenoid.MMISettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int DisplayIntensity
        {
            get { return _internal.DisplayIntensity; }
            // Values are stored as ushort and so wrap modulo 65536: 70000 is stored and read back
            // as 4464.
            set { _internal.DisplayIntensity = (ushort)value; }
        }

        public int DisplayTimeout
        {
            get { return _internal.DisplayTimeout; }
            set { _internal.DisplayTimeout = (ushort)value; }
        }

        public int DisplayDimIntensity
        {
            get { return _internal.DisplayDimIntensity; }
            set { _internal.DisplayDimIntensity = (ushort)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Intensity", DisplayIntensity }, { "Display Timeout", DisplayTimeout }, { "Display Dim Intensity", DisplayDimIntensity } };
        }
    }

    /// <summary>
    /// The two trigger ports, numbered as the device stores them.
    /// </summary>
    public class TriggerConfigSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The numbers match the internal polarity enum, because values are converted by cast in
        /// both directions.
        /// </summary>
        public enum TriggerPolarity
        {
            [StringValue("Active High")]
            PortInputsHighLogic = 1,

            [StringValue("Active Low")]
            PortInputsLowLogic = 2,
        }

        public enum TriggerPortMode
        {
            [StringValue("Disabled")]
            TriggerDisabled = 0,

            [StringValue("Digital Input")]
            TriggerInput = 1,

            /// <summary>
            /// TriggerOutput is 10, not 2, and must match the internal enum's number because
            /// conversion is by cast.
            /// </summary>
            [StringValue("Digital Output")]
            TriggerOutput = 10,
        }

        private readonly Solenoid.TriggerConfigSettings _internal;

        internal TriggerConfigSettings(Solenoid.TriggerConfigSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public TriggerPortMode Trigger1Mode
        {
            get { return (TriggerPortMode)_internal.Trigger1Mode; }
            // Converts by number between the public and internal enums in both directions.
            set { _internal.Trigger1Mode = (Solenoid.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public TriggerPolarity Trigger1Polarity
        {
            get { return (TriggerPolarity)_internal.Trigger1Polarity; }
            set { _internal.Trigger1Polarity = (Solenoid.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public TriggerPortMode Trigger2Mode
        {
            get { return (TriggerPortMode)_internal.Trigger2Mode; }
            set { _internal.Trigger2Mode = (Solenoid.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public TriggerPolarity Trigger2Polarity
        {
            get { return (TriggerPolarity)_internal.Trigger2Polarity; }
            set { _internal.Trigger2Polarity = (Solenoid.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Enum values appear as their StringValue text, such as "Active High", instead of the
            // member name.
            return new Dictionary<string, object>
            {
                { "Trigger 1 Mode", Trigger1Mode.GetStringValue() }, { "Trigger 1 Polarity", Trigger1Polarity.GetStringValue() },
                { "Trigger 2 Mode", Trigger2Mode.GetStringValue() }, { "Trigger 2 Polarity", Trigger2Polarity.GetStringValue() }
            };
        }
    }

    public interface IKCubeSolenoidDeviceSettings : IDeviceSettingsBase
    {
        CycleSettings Cycle { get; }

        MMISettings MMI { get; }

        TriggerConfigSettings TriggerConfig { get; }
    }

    /// <summary>
    /// The settings a K-Cube solenoid keeps, over the K-Cube solenoid settings collection.
    /// </summary>
    public class ThorlabsKCubeSolenoidSettings : DeviceSettings, IKCubeSolenoidDeviceSettings
    {
        protected ThorlabsKCubeSolenoidSettings()
        {
        }

        /// <summary>
        /// Null when _internal is not solenoid settings, which turns every section property into
        /// null.
        /// </summary>
        private Solenoid.KCubeSolenoidSettings InternalRef
        {
            get { return _internal as Solenoid.KCubeSolenoidSettings; }
        }

        public static ThorlabsKCubeSolenoidSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsKCubeSolenoidSettings>();
        }

        public static ThorlabsKCubeSolenoidSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsKCubeSolenoidSettings>(deviceName, serialNo, deviceTypeID);
        }

        public CycleSettings Cycle
        {
            // Each read builds a new wrapper around the section the internal accessor returns,
            // calling that accessor twice, and gives null when either is missing.
            get { return InternalRef?.Cycle() == null ? null : new CycleSettings(InternalRef.Cycle()); }
        }

        public MMISettings MMI
        {
            get { return InternalRef?.MMISettings() == null ? null : new MMISettings(InternalRef.MMISettings()); }
        }

        public TriggerConfigSettings TriggerConfig
        {
            get { return InternalRef?.TriggerConfigSettings() == null ? null : new TriggerConfigSettings(InternalRef.TriggerConfigSettings()); }
        }
    }

    /// <summary>
    /// Lets the settings infrastructure create solenoid settings through the DeviceSettingsFactory
    /// overrides, which forward to the two static lookups.
    /// </summary>
    public class ThorlabsKCubeSolenoidSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsKCubeSolenoidSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsKCubeSolenoidSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class SolenoidConfiguration : DeviceConfiguration
    {
        /// <summary>The settings name every solenoid's settings are stored under.</summary>
        public const string DefaultName = "Solenoid";

        public SolenoidConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registers under KCubeSolenoid.DevicePrefix, which is 68, on every construction.
            Solenoid.KCubeSolenoidSettings.RegisterDeviceSettingsFactory(KCubeSolenoid.DevicePrefix);
        }
    }
}
