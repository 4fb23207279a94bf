/*
 * Wraps the internal T-Cube laser diode settings collection in public sections: control step
 * sizes, set point input source, laser polarity and photo diode calibration. Each section keeps
 * the internal section it was built from and reads and writes its properties through to that
 * object, holding no values of its own. ThorlabsLaserDiodeSettings builds a new section wrapper on
 * every property read. The factory and the configuration route settings lookups for device prefix
 * 64 to that class. Each section also lists its values by display name through PropertyList.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using LD = Thorlabs.MotionControl.PrivateInternal.LaserDiode;

namespace Thorlabs.MotionControl.TCube.LaserDiodeCLI
{
    /// <summary>
    /// The jog steps of the set point: in mA in constant current, in mW in constant power.
    /// </summary>
    public class ControlSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The internal section every property here reads and writes; it is set once, in the
        /// constructor.
        /// </summary>
        private readonly LD.ControlSettings _internal;

        internal ControlSettings(LD.ControlSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public decimal MAmpStepSize
        {
            get { return _internal.AmpStepSize; }
            set { _internal.AmpStepSize = value; }
        }

        public decimal MWattStepSize
        {
            get { return _internal.WattStepSize; }
            set { _internal.WattStepSize = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Keys are display names; the values are the current step sizes as decimals.
            return new Dictionary<string, object> { { "mA Step Size", MAmpStepSize }, { "mW Step Size", MWattStepSize } };
        }
    }

    public class InputSourceSettings : DeviceSettingsSectionBase
    {
        /// <summary>The sources of the set point, numbered as the device stores them.</summary>
        [System.Flags]
        public enum LaserDiodeInputSourceFlags
        {
            [StringValue("Software")]
            LASERDIODEINPUTSOURCE_SOFTWAREONLY = 1,

            [StringValue("External Signal")]
            LASERDIODEINPUTSOURCE_EXTERNALSIGNAL = 2,

            [StringValue("Potentiometer")]
            LASERDIODEINPUTSOURCE_POTENTIOMETER = 4,
        }

        private readonly LD.InputSourceSettings _internal;

        internal InputSourceSettings(LD.InputSourceSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserDiodeInputSourceFlags InputSource
        {
            // Converts by number in both directions, so combined bits pass through unchanged.
            get { return (LaserDiodeInputSourceFlags)_internal.InputSource; }
            set { _internal.InputSource = (LD.InputSourceSettings.LD_InputSourceFlags)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // ToString gives the member names, joined by commas for combined flags, rather than
            // the StringValue text that polarity shows.
            return new Dictionary<string, object> { { "Input Source", InputSource.ToString() } };
        }
    }

    public class LaserPolaritySettings : DeviceSettingsSectionBase
    {
        private readonly LD.LaserPolaritySettings _internal;

        internal LaserPolaritySettings(LD.LaserPolaritySettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public LaserDiodeStatus.PolarityModes LaserPolarity
        {
            // Converted by number to and from the internal polarity enum, so its values must match
            // PolarityModes 1 and 2.
            get { return (LaserDiodeStatus.PolarityModes)_internal.Polarity; }
            set { _internal.Polarity = (LD.LaserPolaritySettings.LD_POLARITY)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // GetStringValue shows the attribute text, e.g. "Cathode Grounded" for
            // POLARITY_POSITIVE.
            return new Dictionary<string, object> { { "Polarity", LaserPolarity.GetStringValue() } };
        }
    }

    /// <summary>
    /// The photo diode's calibration factor in mA/W.
    /// </summary>
    public class PowerCalibFactorSettings : DeviceSettingsSectionBase
    {
        private readonly LD.PowerCalibFactorSettings _internal;

        internal PowerCalibFactorSettings(LD.PowerCalibFactorSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public decimal WACalibFactor
        {
            get { return _internal.WACalibFactor; }
            set { _internal.WACalibFactor = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "WA Calibration Factor", WACalibFactor } };
        }
    }

    /// <summary>
    /// The four sections a laser diode settings object exposes; TCubeLaserDiode reads Polarity,
    /// PowerCalib and InputSource when sending or fetching settings.
    /// </summary>
    public interface ILaserDiodeDeviceSettings : IDeviceSettingsBase
    {
        ControlSettings Control { get; }

        InputSourceSettings InputSource { get; }

        LaserPolaritySettings Polarity { get; }

        PowerCalibFactorSettings PowerCalib { get; }
    }

    /// <summary>
    /// The settings a T-Cube laser diode keeps, over the T-Cube laser diode settings collection.
    /// </summary>
    public class ThorlabsLaserDiodeSettings : DeviceSettings, ILaserDiodeDeviceSettings
    {
        /// <summary>
        /// Not constructed from outside; the static GetSettings methods fetch instances.
        /// </summary>
        protected ThorlabsLaserDiodeSettings()
        {
        }

        private LD.TCubeLaserDiodeSettings InternalRef
        {
            // The base class's internal collection cast to the T-Cube type; it is null when
            // missing or of another type, which makes every section property below return null.
            get { return _internal as LD.TCubeLaserDiodeSettings; }
        }

        public static ThorlabsLaserDiodeSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Looks the settings up through the configuration's current device settings.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsLaserDiodeSettings>();
        }

        public static ThorlabsLaserDiodeSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Looks them up in the shared settings manager by name, serial number and device type.
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsLaserDiodeSettings>(deviceName, serialNo, deviceTypeID);
        }

        public ControlSettings Control
        {
            // Builds a fresh wrapper on each read and returns null when the collection or its
            // section is missing; the three properties below follow the same pattern.
            get { return InternalRef?.Control() == null ? null : new ControlSettings(InternalRef.Control()); }
        }

        public InputSourceSettings InputSource
        {
            get { return InternalRef?.InputSource() == null ? null : new InputSourceSettings(InternalRef.InputSource()); }
        }

        public LaserPolaritySettings Polarity
        {
            get { return InternalRef?.LaserPolarity() == null ? null : new LaserPolaritySettings(InternalRef.LaserPolarity()); }
        }



        public PowerCalibFactorSettings PowerCalib
        {
            get { return InternalRef?.PowerCalib() == null ? null : new PowerCalibFactorSettings(InternalRef.PowerCalib()); }
        }

    }

    public class ThorlabsLaserDiodeSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads hand over to the static lookups on ThorlabsLaserDiodeSettings.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsLaserDiodeSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsLaserDiodeSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    public class LaserDiodeConfiguration : DeviceConfiguration
    {
        public LaserDiodeConfiguration(string serialNo)
            : base(serialNo)
        {
            // Registers the settings factory for device prefix 64 on every construction, before
            // any settings are looked up through this configuration.
            LD.TCubeLaserDiodeSettings.RegisterDeviceSettingsFactory(TCubeLaserDiode.DevicePrefix);
        }
    }
}
