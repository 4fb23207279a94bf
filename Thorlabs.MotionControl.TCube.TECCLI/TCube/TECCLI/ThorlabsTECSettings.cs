/*
 * Exposes the settings of a T-Cube TEC controller as wrapper objects over an internal settings
 * collection. ThorlabsTECSettings is obtained either from a DeviceConfiguration or by device name,
 * serial number and type through the settings manager. ThorlabsTECSettingsFactory forwards its two
 * overrides to those same two lookups. TECConfiguration registers the internal TEC settings
 * factory under the TEC device prefix each time it is constructed.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using TEC = Thorlabs.MotionControl.PrivateInternal.TEC;

namespace Thorlabs.MotionControl.TCube.TECCLI
{
    /// <summary>
    /// The sections of TEC settings; ThorlabsTECSettings returns null for any section its internal
    /// collection lacks.
    /// </summary>
    public interface ITECDeviceSettings : IDeviceSettingsBase
    {
        SensorSettings SensorType { get; }

        ControlSettings Control { get; }

        CurrentLimitSettings CurrentLimit { get; }

        DisplayIntensitySettings DisplayIntensity { get; }

        DisplayModeSettings DisplayMode { get; }

        FeedbackLoopSettings FeedbackLoop { get; }
    }

    /// <summary>
    /// The settings a TEC controller keeps, over the T-Cube TEC settings collection.
    /// </summary>
    public class ThorlabsTECSettings : DeviceSettings, ITECDeviceSettings
    {
        protected ThorlabsTECSettings()
        {
        }

        /// <summary>
        /// The as cast yields null when the base object is not a TCubeTECSettings, so every section
        /// getter below then returns null instead of throwing.
        /// </summary>
        private TEC.TCubeTECSettings InternalRef
        {
            get { return _internal as TEC.TCubeTECSettings; }
        }

        /// <summary>
        /// Reads the settings current in the given configuration; a null configuration throws
        /// NullReferenceException here.
        /// </summary>
        public static ThorlabsTECSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsTECSettings>();
        }

        public static ThorlabsTECSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsTECSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Each section getter asks the internal collection twice, once for the null test and once
        /// to build the wrapper, and returns a new wrapper object on every call.
        /// </summary>
        public SensorSettings SensorType
        {
            get { return InternalRef?.Sensor() == null ? null : new SensorSettings(InternalRef.Sensor()); }
        }

        public ControlSettings Control
        {
            get { return InternalRef?.Control() == null ? null : new ControlSettings(InternalRef.Control()); }
        }

        public CurrentLimitSettings CurrentLimit
        {
            get { return InternalRef?.CurrentLimit() == null ? null : new CurrentLimitSettings(InternalRef.CurrentLimit()); }
        }

        public DisplayIntensitySettings DisplayIntensity
        {
            get { return InternalRef?.DisplayIntensity() == null ? null : new DisplayIntensitySettings(InternalRef.DisplayIntensity()); }
        }

        public DisplayModeSettings DisplayMode
        {
            get { return InternalRef?.DisplayMode() == null ? null : new DisplayModeSettings(InternalRef.DisplayMode()); }
        }

        public FeedbackLoopSettings FeedbackLoop
        {
            get { return InternalRef?.FeedbackLoop() == null ? null : new FeedbackLoopSettings(InternalRef.FeedbackLoop()); }
        }
    }

    public class ThorlabsTECSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsTECSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsTECSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    /// <summary>
    /// The configuration of a TEC controller; its settings are T-Cube TEC settings.
    /// </summary>
    public class TECConfiguration : DeviceConfiguration
    {
        public TECConfiguration(string serialNo)
            : base(serialNo)
        {
            // Runs after the base constructor, on every new configuration, registering the TEC
            // settings factory under TCubeTEC.DevicePrefix.
            TEC.TCubeTECSettings.RegisterDeviceSettingsFactory(TCubeTEC.DevicePrefix);
        }
    }
}
