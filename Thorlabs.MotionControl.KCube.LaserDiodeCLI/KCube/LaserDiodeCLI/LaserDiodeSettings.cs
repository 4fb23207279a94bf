/*
 * Wraps the K-Cube laser diode's internal settings objects in public section classes, one per
 * group of settings. Each section holds the internal object it is built on and reads and writes
 * its properties straight through to it. ThorlabsLaserDiodeSettings reaches the internal K-Cube
 * settings collection through the base field _internal and builds a new section wrapper on every
 * property read. The factory and the two static GetSettings overloads fetch that collection from a
 * DeviceConfiguration, or from DeviceSettingsManager by device name, serial number and type ID.
 * LaserDiodeConfiguration registers the internal settings factory under the K-Cube device prefix
 * when it is constructed.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using LD = Thorlabs.MotionControl.PrivateInternal.LaserDiode;

namespace Thorlabs.MotionControl.KCube.LaserDiodeCLI
{
    /// <summary>
    /// The jog steps of the set point: in mA in constant current, in mW in constant power.
    /// </summary>
    public class ControlSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The internal section this wrapper reads and writes. The wrapper keeps no values of its
        /// own, so a change through a property lands in this object at once.
        /// </summary>
        private readonly LD.ControlSettings _internal;

        /// <summary>
        /// The internal use type is cast to the public SettingsUseType, so the two enums have to
        /// keep the same numbering; every section constructor below does the same.
        /// </summary>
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

        /// <summary>
        /// Keys are display labels; the values are the step sizes as unformatted decimals.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "mA Step Size", MAmpStepSize }, { "mW Step Size", MWattStepSize } };
        }
    }

    public class InputSourceSettings : DeviceSettingsSectionBase
    {
        /// <summary>The sources of the set point, numbered as the device stores them.</summary>
        public enum LaserDiodeInputSourceFlags
        {
            [StringValue("Software Only")]
            EN = 0,

            [StringValue("External Signal")]
            ExternalSignal = 1,

            [StringValue("Wheel and Software")]
            WheelAndSoftware = 4,
        }

        private readonly LD.InputSourceSettings _internal;

        internal InputSourceSettings(LD.InputSourceSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Both directions are plain casts, so the public and internal flag values must match
        /// number for number (0, 1 and 4). A number with no name passes through the cast as that
        /// number.
        /// </summary>
        public LaserDiodeInputSourceFlags InputSource
        {
            get { return (LaserDiodeInputSourceFlags)_internal.InputSource; }
            set { _internal.InputSource = (LD.InputSourceSettings.LD_InputSourceFlags)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // The value stored is the flag passed through GetStringValue, not the enum itself.
            return new Dictionary<string, object> { { "Input Source", InputSource.GetStringValue() } };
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

        /// <summary>
        /// Uses the polarity enum from LaserDiodeStatus, so its values 1 and 2 must equal the
        /// internal LD_POLARITY numbering for the casts in both directions to hold.
        /// </summary>
        public LaserDiodeStatus.PolarityModes LaserPolarity
        {
            get { return (LaserDiodeStatus.PolarityModes)_internal.Polarity; }
            set { _internal.Polarity = (LD.LaserPolaritySettings.LD_POLARITY)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Polarity", LaserPolarity.GetStringValue() } };
        }
    }

    public class LaserRampUpSettings : DeviceSettingsSectionBase
    {
        public enum LaserRampUpModes
        {
            [StringValue("Immediate")]
            Immediate = 0,

            [StringValue("Ramped")]
            Ramped = 1,
        }

        private readonly LD.LaserRampUpSettings _internal;

        internal LaserRampUpSettings(LD.LaserRampUpSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// A cast in each direction; the internal value is read as 0 for Immediate and 1 for
        /// Ramped.
        /// </summary>
        public LaserRampUpModes LaserRampUp
        {
            get { return (LaserRampUpModes)_internal.RampUp; }
            set { _internal.RampUp = (LD.LaserRampUpSettings.LD_RAMPUP)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Ramp Up", LaserRampUp.GetStringValue() } };
        }
    }

    /// <summary>
    /// The display brightness in percent.
    /// </summary>
    public class MMISettings : DeviceSettingsSectionBase
    {
        private readonly LD.MMISettings _internal;

        internal MMISettings(LD.MMISettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Exposed as int, though the setter narrows to short with a cast. In an unchecked context,
        /// 70000 is stored as 4464 (70000 − 65536), and reading it back returns 4464.
        /// </summary>
        public int DisplayIntensity
        {
            get { return _internal.DisplayIntensity; }
            set { _internal.DisplayIntensity = (short)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Intensity", DisplayIntensity } };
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

        /// <summary>
        /// Passed through unchanged in both directions; no range is checked here.
        /// </summary>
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

    public class TriggerIOSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// One internal object holds both trigger ports, so the four properties below share it.
        /// </summary>
        private readonly LD.TriggerConfigSettings _internal;

        internal TriggerIOSettings(LD.TriggerConfigSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Port 1 and port 2 each have a mode and a polarity, each cast to and from the internal
        /// enums. Their numbers, such as Output 10 or TriggerLow 2, must therefore match the
        /// internal ones.
        /// </summary>
        public LaserDiodeTriggerIO.TriggerIOModes TriggerMode1
        {
            get { return (LaserDiodeTriggerIO.TriggerIOModes)_internal.Trigger1Mode; }
            set { _internal.Trigger1Mode = (LD.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public LaserDiodeTriggerIO.TriggerPolarities TriggerPolarity1
        {
            get { return (LaserDiodeTriggerIO.TriggerPolarities)_internal.Trigger1Polarity; }
            set { _internal.Trigger1Polarity = (LD.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public LaserDiodeTriggerIO.TriggerIOModes TriggerMode2
        {
            get { return (LaserDiodeTriggerIO.TriggerIOModes)_internal.Trigger2Mode; }
            set { _internal.Trigger2Mode = (LD.TriggerConfigSettings.TriggerPortMode)value; }
        }

        public LaserDiodeTriggerIO.TriggerPolarities TriggerPolarity2
        {
            get { return (LaserDiodeTriggerIO.TriggerPolarities)_internal.Trigger2Polarity; }
            set { _internal.Trigger2Polarity = (LD.TriggerConfigSettings.TriggerPolarity)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object>
            {
                { "Trigger 1 Mode", TriggerMode1.GetStringValue() }, { "Trigger 1 Polarity", TriggerPolarity1.GetStringValue() },
                { "Trigger 2 Mode", TriggerMode2.GetStringValue() }, { "Trigger 2 Polarity", TriggerPolarity2.GetStringValue() }
            };
        }
    }

    /// <summary>
    /// The sections a laser diode settings object offers; ThorlabsLaserDiodeSettings answers each
    /// with null when the section is missing.
    /// </summary>
    public interface ILaserDiodeDeviceSettings : IDeviceSettingsBase
    {
        ControlSettings Control { get; }

        InputSourceSettings InputSource { get; }

        LaserPolaritySettings Polarity { get; }

        LaserRampUpSettings RampUp { get; }

        MMISettings MMI { get; }

        PowerCalibFactorSettings PowerCalib { get; }

        TriggerIOSettings TriggerIO { get; }
    }

    /// <summary>
    /// The settings a K-Cube laser diode keeps, over the K-Cube laser diode settings collection.
    /// </summary>
    public class ThorlabsLaserDiodeSettings : DeviceSettings, ILaserDiodeDeviceSettings
    {
        /// <summary>
        /// Protected, so outside code cannot construct one directly; the static GetSettings
        /// overloads obtain one instead.
        /// </summary>
        protected ThorlabsLaserDiodeSettings()
        {
        }

        /// <summary>
        /// The base field _internal cast to the K-Cube collection. When it holds anything else, the
        /// cast gives null, and then every section property below returns null.
        /// </summary>
        private LD.KCubeLaserDiodeSettings InternalRef
        {
            get { return _internal as LD.KCubeLaserDiodeSettings; }
        }

        /// <summary>
        /// Takes the settings the configuration currently holds, typed as this class.
        /// </summary>
        public static ThorlabsLaserDiodeSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsLaserDiodeSettings>();
        }

        /// <summary>
        /// Looks the settings up in the shared DeviceSettingsManager by name, serial number and
        /// device type ID, without a configuration.
        /// </summary>
        public static ThorlabsLaserDiodeSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsLaserDiodeSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Each read calls Control() twice, once for the null test and once for the wrapper, and
        /// returns a new ControlSettings. A wrapper kept by the caller goes on writing to the
        /// object it was built on. The other section properties follow the same pattern.
        /// </summary>
        public ControlSettings Control
        {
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

        public LaserRampUpSettings RampUp
        {
            get { return InternalRef?.LaserRampUp() == null ? null : new LaserRampUpSettings(InternalRef.LaserRampUp()); }
        }

        public MMISettings MMI
        {
            get { return InternalRef?.MMI() == null ? null : new MMISettings(InternalRef.MMI()); }
        }

        public PowerCalibFactorSettings PowerCalib
        {
            get { return InternalRef?.PowerCalib() == null ? null : new PowerCalibFactorSettings(InternalRef.PowerCalib()); }
        }

        public TriggerIOSettings TriggerIO
        {
            get { return InternalRef?.TriggerIO() == null ? null : new TriggerIOSettings(InternalRef.TriggerIO()); }
        }
    }

    public class ThorlabsLaserDiodeSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads hand straight to the static GetSettings methods and return the result as
        /// the base DeviceSettings type.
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
        /// <summary>
        /// The base constructor runs first. Then the internal K-Cube laser diode settings factory
        /// is registered under the cube's device prefix, and this happens again on every
        /// construction.
        /// </summary>
        public LaserDiodeConfiguration(string serialNo)
            : base(serialNo)
        {
            LD.KCubeLaserDiodeSettings.RegisterDeviceSettingsFactory(KCubeLaserDiodeCLI.Cube_DevicePrefix);
        }
    }
}
