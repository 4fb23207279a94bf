/*
 * Wraps the laser source's internal settings sections in public classes. Each section class keeps
 * the internal object it was built on and forwards every property get and set to it, casting
 * between public and internal enums by number. Its PropertyList turns the values into label/value
 * pairs, with enum values shown as their StringValue text. ThorlabsLaserSourceSettings builds a
 * new section wrapper on each property read over the internal K-Cube settings collection. The
 * factory and LaserSourceConfiguration connect this class to the device settings system: the
 * configuration registers the settings factory when it is constructed.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using LS = Thorlabs.MotionControl.PrivateInternal.LaserSource;

namespace Thorlabs.MotionControl.KCube.LaserSourceCLI
{
    /// <summary>
    /// The jog step of the power in mW.
    /// </summary>
    public class ControlSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The internal section that every property of this class reads from and writes to.
        /// </summary>
        private readonly LS.ControlSettings _internal;

        /// <summary>
        /// The internal section's UseType is cast by number to SettingsUseType and passed to the
        /// base section.
        /// </summary>
        internal ControlSettings(LS.ControlSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The value goes to the internal section without any range check here.
        /// </summary>
        public decimal JogStepSize
        {
            get { return _internal.JogStepSize; }
            set { _internal.JogStepSize = value; }
        }

        /// <summary>
        /// The key is a display label, not the property name.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Jog Step Size", JogStepSize } };
        }
    }

    /// <summary>
    /// Wraps the internal input source section and exposes its stored number as
    /// LaserSourceInputSourceFlags.
    /// </summary>
    public class InputSourceSettings : DeviceSettingsSectionBase
    {
        /// <summary>The sources of the power, numbered as the device stores them.</summary>
        public enum LaserSourceInputSourceFlags
        {
            /// <summary>
            /// The numbers 0, 1 and 4 must match the internal LS_InputSourceFlags, since both
            /// directions convert by numeric value; 2 and 3 have no name here.
            /// </summary>
            [StringValue("Software Only")]
            InputSourceNone = 0,

            [StringValue("External Signal")]
            ExternalSignal = 1,

            [StringValue("Wheel and Software")]
            WheelAndSoftware = 4,
        }

        private readonly LS.InputSourceSettings _internal;

        internal InputSourceSettings(LS.InputSourceSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserSourceInputSourceFlags InputSource
        {
            // A stored number other than 0, 1 or 4 still converts, but gives an enum value with no
            // name.
            get { return (LaserSourceInputSourceFlags)_internal.InputSource; }
            set { _internal.InputSource = (LS.InputSourceSettings.LS_InputSourceFlags)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Shows the StringValue text rather than the enum name, so a stored 4 lists as "Wheel
            // and Software".
            return new Dictionary<string, object> { { "Input Source", InputSource.GetStringValue() } };
        }
    }

    /// <summary>
    /// The display brightness in percent.
    /// </summary>
    public class MMISettings : DeviceSettingsSectionBase
    {
        private readonly LS.MMISettings _internal;

        internal MMISettings(LS.MMISettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int DisplayIntensity
        {
            get { return _internal.DisplayIntensity; }
            // Converts int to ushort. In an unchecked context only the low 16 bits are kept, so
            // 65536 is stored as 0 and -1 as 65535.
            set { _internal.DisplayIntensity = (ushort)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Intensity", DisplayIntensity } };
        }
    }

    /// <summary>
    /// Exposes the operating mode from the internal laser control section.
    /// </summary>
    public class OpModeSettings : DeviceSettingsSectionBase
    {
        private readonly LS.LaserControlSettings _internal;

        internal OpModeSettings(LS.LaserControlSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserSourceOPMode.OpModes OperatingMode
        {
            get { return (LaserSourceOPMode.OpModes)_internal.OperatingMode; }
            // ConstantPower (0) and ConstantCurrent (1) reach KLS_LaserControlModes by number, so
            // the two enums must stay numbered alike.
            set { _internal.OperatingMode = (LS.LaserControlSettings.KLS_LaserControlModes)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Operating Mode", OperatingMode.GetStringValue() } };
        }
    }

    /// <summary>
    /// Holds the mode and polarity of trigger ports 1 and 2, each converted by number to and from
    /// the internal TriggerConfigSettings enums.
    /// </summary>
    public class TriggerIOSettings : DeviceSettingsSectionBase
    {
        private readonly LS.TriggerConfigSettings _internal;

        internal TriggerIOSettings(LS.TriggerConfigSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserSourceTriggerIO.TriggerIOModes TriggerMode1
        {
            get { return (LaserSourceTriggerIO.TriggerIOModes)_internal.Trigger1Mode; }
            set { _internal.Trigger1Mode = (LS.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public LaserSourceTriggerIO.TriggerPolarities TriggerPolarity1
        {
            get { return (LaserSourceTriggerIO.TriggerPolarities)_internal.Trigger1Polarity; }
            set { _internal.Trigger1Polarity = (LS.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public LaserSourceTriggerIO.TriggerIOModes TriggerMode2
        {
            get { return (LaserSourceTriggerIO.TriggerIOModes)_internal.Trigger2Mode; }
            set { _internal.Trigger2Mode = (LS.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public LaserSourceTriggerIO.TriggerPolarities TriggerPolarity2
        {
            get { return (LaserSourceTriggerIO.TriggerPolarities)_internal.Trigger2Polarity; }
            set { _internal.Trigger2Polarity = (LS.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Gives four entries, a mode and a polarity for each port, each shown as its
            // StringValue text.
            return new Dictionary<string, object>
            {
                { "Trigger 1 Mode", TriggerMode1.GetStringValue() }, { "Trigger 1 Polarity", TriggerPolarity1.GetStringValue() },
                { "Trigger 2 Mode", TriggerMode2.GetStringValue() }, { "Trigger 2 Polarity", TriggerPolarity2.GetStringValue() }
            };
        }
    }

    /// <summary>
    /// Control is not listed here, so it can only be reached through ThorlabsLaserSourceSettings.
    /// </summary>
    public interface ILaserSourceDeviceSettings : IDeviceSettingsBase
    {
        InputSourceSettings InputSource { get; }

        MMISettings MMI { get; }

        OpModeSettings OpMode { get; }

        TriggerIOSettings TriggerIO { get; }
    }

    /// <summary>
    /// The settings a K-Cube laser source keeps, over the K-Cube laser source settings collection.
    /// </summary>
    public class ThorlabsLaserSourceSettings : DeviceSettings, ILaserSourceDeviceSettings
    {
        /// <summary>
        /// Protected, so outside code gets instances through the static GetSettings methods, which
        /// delegate to the device configuration or to DeviceSettingsManager.
        /// </summary>
        protected ThorlabsLaserSourceSettings()
        {
        }

        /// <summary>
        /// Null when the base _internal is null or is not a KCubeLaserSourceSettings; the section
        /// getters below then return null.
        /// </summary>
        private LS.KCubeLaserSourceSettings InternalRef
        {
            get { return _internal as LS.KCubeLaserSourceSettings; }
        }

        public static ThorlabsLaserSourceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsLaserSourceSettings>();
        }

        public static ThorlabsLaserSourceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsLaserSourceSettings>(deviceName, serialNo, deviceTypeID);
        }

        public ControlSettings Control
        {
            // Calls Control() once for the null check and again for the wrapper, and builds a new
            // ControlSettings on each get; the four getters below follow the same pattern.
            get { return InternalRef?.Control() == null ? null : new ControlSettings(InternalRef.Control()); }
        }

        public InputSourceSettings InputSource
        {
            get { return InternalRef?.InputSource() == null ? null : new InputSourceSettings(InternalRef.InputSource()); }
        }

        public MMISettings MMI
        {
            get { return InternalRef?.MMI() == null ? null : new MMISettings(InternalRef.MMI()); }
        }

        public OpModeSettings OpMode
        {
            get { return InternalRef?.OPMode() == null ? null : new OpModeSettings(InternalRef.OPMode()); }
        }

        public TriggerIOSettings TriggerIO
        {
            get { return InternalRef?.TriggerIO() == null ? null : new TriggerIOSettings(InternalRef.TriggerIO()); }
        }
    }

    /// <summary>
    /// Lets the settings system create laser source settings by forwarding both lookups to the
    /// static ThorlabsLaserSourceSettings.GetSettings overloads.
    /// </summary>
    public class ThorlabsLaserSourceSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsLaserSourceSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsLaserSourceSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class LaserSourceConfiguration : DeviceConfiguration
    {
        public LaserSourceConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registers the internal settings factory under the cube device prefix each time a
            // configuration is constructed.
            LS.KCubeLaserSourceSettings.RegisterDeviceSettingsFactory(KCubeLaserSourceCLI.Cube_DevicePrefix);
        }
    }
}
