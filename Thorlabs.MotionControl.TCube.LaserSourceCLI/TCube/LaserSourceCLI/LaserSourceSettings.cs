/*
 * Wraps the native laser source settings in four section classes, each holding one native section
 * in a field and reading or writing it through properties. ThorlabsLaserSourceSettings reaches the
 * native collection through the base class's _internal field and builds a fresh section wrapper on
 * every property read. The factory sends both lookup routes to the static GetSettings methods.
 * LaserSourceConfiguration registers the native settings factory for the laser source prefix each
 * time one is constructed, so settings can then be looked up for that device.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using LS = Thorlabs.MotionControl.PrivateInternal.LaserSource;

namespace Thorlabs.MotionControl.TCube.LaserSourceCLI
{
    /// <summary>
    /// The jog step of the power in mW.
    /// </summary>
    public class ControlSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Setters below write to this native section object, which the device class later sends to
        /// the device or persists.
        /// </summary>
        private readonly LS.ControlSettings _internal;

        /// <summary>
        /// The use type is carried over by a numeric cast between two enum types, so their values
        /// must line up.
        /// </summary>
        internal ControlSettings(LS.ControlSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public decimal JogStepSize
        {
            get { return _internal.JogStepSize; }
            // No range check here; the device class checks a jog step (above 0, at most 2.5 mW)
            // only when it is set through SetJogStepSize.
            set { _internal.JogStepSize = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // The key is a display label; the value is the raw decimal step.
            return new Dictionary<string, object> { { "Jog Step Size", JogStepSize } };
        }
    }

    public class InputSourceSettings : DeviceSettingsSectionBase
    {
        /// <summary>The sources of the power, numbered as the device stores them.</summary>
        public enum LaserSourceInputSourceFlags
        {
            /// <summary>
            /// Values are cast by number to and from the native input source flags, so 0, 1 and 4
            /// must match the native numbering; 2 and 3 have no member here.
            /// </summary>
            [StringValue("Software Only")]
            SoftwareOnly = 0,

            [StringValue("External Signal")]
            ExternalSignal = 1,

            [StringValue("Potentiometer")]
            Potentiometer = 4,
        }

        private readonly LS.InputSourceSettings _internal;

        internal InputSourceSettings(LS.InputSourceSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserSourceInputSourceFlags InputSource
        {
            // A native value with no member here still casts through and comes back as a bare
            // number.
            get { return (LaserSourceInputSourceFlags)_internal.InputSource; }
            set { _internal.InputSource = (LS.InputSourceSettings.LS_InputSourceFlags)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Input Source", InputSource.GetStringValue() } };
        }
    }

    /// <summary>
    /// What the display shows, numbered as the device stores it.
    /// </summary>
    public class DisplayModeSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Cast by value to and from the native display units; Percentage shares the value 2 with
        /// mW, so a read-back 2 compares equal to both.
        /// </summary>
        public enum ControlDisplayModes
        {
            [StringValue("mA")]
            mA = 1,

            [StringValue("mW")]
            mW = 2,

            [StringValue("dBm")]
            dBm = 3,

            /// <summary>The controller's own default, the power.</summary>
            Percentage = mW,
        }

        private readonly LS.DisplayModeSettings _internal;

        internal DisplayModeSettings(LS.DisplayModeSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public ControlDisplayModes DisplayMode
        {
            get { return (ControlDisplayModes)_internal.DisplayMode; }
            // The device class sends this value as an int when settings are pushed, and reads it
            // back through GetDisplayUnits.
            set { _internal.DisplayMode = (LS.DisplayModeSettings.LS_DisplayUnits)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Mode", DisplayMode.GetStringValue() } };
        }
    }

    public class DisplayIntensitySettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The native section is DisplaySettings; only its intensity is exposed here.
        /// </summary>
        private readonly LS.DisplaySettings _internal;

        internal DisplayIntensitySettings(LS.DisplaySettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int DisplayIntensity
        {
            // Converted between the native uint and int by cast, with no range check in either
            // direction.
            get { return (int)_internal.DisplayIntensity; }
            set { _internal.DisplayIntensity = (uint)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Intensity", DisplayIntensity } };
        }
    }

    /// <summary>
    /// Lets callers use the four sections without depending on the concrete settings class.
    /// </summary>
    public interface ILaserSourceDeviceSettings : IDeviceSettingsBase
    {
        ControlSettings Control { get; }

        DisplayModeSettings DisplayMode { get; }

        DisplayIntensitySettings DisplayIntensity { get; }

        InputSourceSettings InputSource { get; }
    }

    /// <summary>
    /// The settings a T-Cube laser source keeps, over the T-Cube laser source settings collection.
    /// </summary>
    public class ThorlabsLaserSourceSettings : DeviceSettings, ILaserSourceDeviceSettings
    {
        /// <summary>
        /// Not callable from outside the class hierarchy; the static GetSettings methods are the
        /// public way to get an instance.
        /// </summary>
        protected ThorlabsLaserSourceSettings()
        {
        }

        private LS.TCubeLaserSourceSettings InternalRef
        {
            // Null when the base holds no settings or settings of another type, which makes each
            // section property below return null.
            get { return _internal as LS.TCubeLaserSourceSettings; }
        }

        public static ThorlabsLaserSourceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Asks the configuration for its current settings as this type.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsLaserSourceSettings>();
        }

        public static ThorlabsLaserSourceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Looks up by name, serial number and type id through the shared settings manager.
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsLaserSourceSettings>(deviceName, serialNo, deviceTypeID);
        }

        public ControlSettings Control
        {
            // A new wrapper on every read; the native Control() is called twice, once for the null
            // test and once to wrap its result.
            get { return InternalRef?.Control() == null ? null : new ControlSettings(InternalRef.Control()); }
        }

        public InputSourceSettings InputSource
        {
            get { return InternalRef?.InputSource() == null ? null : new InputSourceSettings(InternalRef.InputSource()); }
        }

        public DisplayModeSettings DisplayMode
        {
            get { return InternalRef?.DisplayMode() == null ? null : new DisplayModeSettings(InternalRef.DisplayMode()); }
        }

        public DisplayIntensitySettings DisplayIntensity
        {
            get { return InternalRef?.DisplayIntensity() == null ? null : new DisplayIntensitySettings(InternalRef.DisplayIntensity()); }
        }
    }

    public class ThorlabsLaserSourceSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads forward to the static lookups, so the device manager can get laser source
        /// settings through the common factory type.
        /// </summary>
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
            // Runs on every construction; GetLaserSourceConfiguration relies on it before looking
            // up settings for the new configuration.
            LS.TCubeLaserSourceSettings.RegisterDeviceSettingsFactory(TCubeLaserSource.DevicePrefix);
        }
    }
}
