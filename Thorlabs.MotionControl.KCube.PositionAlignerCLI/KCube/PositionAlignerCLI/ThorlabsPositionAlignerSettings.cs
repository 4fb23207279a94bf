/*
 * Exposes a position aligner's stored settings as typed sections by wrapping the internal K-Cube
 * position aligner settings object held in the inherited _internal field. The settings object is
 * found either through a device configuration or by device name, serial number and type id from
 * the settings manager. The factory forwards to those same two lookups.
 * PositionAlignerConfiguration registers the internal settings factory for the KPA101 prefix each
 * time one is constructed.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using PA = Thorlabs.MotionControl.PrivateInternal.PositionAligner;

namespace Thorlabs.MotionControl.KCube.PositionAlignerCLI
{
    public interface IPositionAlignerDeviceSettings : IDeviceSettingsBase
    {
        GUISettings GUI { get; }

        MMISettings MMI { get; }

        FeedbackLoopSettings FeedbackLoop { get; }

        PositionDemandingSettings PositionDemanding { get; }

        TriggerConfigSettings TriggerConfig { get; }

        DigitalIOSettings DigitalIO { get; }

        AutoOpenCloseLoopSettings AutoOpenCloseLoop { get; }
    }

    /// <summary>
    /// The settings a position aligner keeps, over the K-Cube position aligner settings collection.
    /// </summary>
    public class ThorlabsPositionAlignerSettings : DeviceSettings, IPositionAlignerDeviceSettings
    {
        protected ThorlabsPositionAlignerSettings()
        {
        }

        /// <summary>
        /// Null when _internal is not a K-Cube position aligner settings object, which makes every
        /// section property below return null.
        /// </summary>
        private PA.KCubePositionAlignerSettings InternalRef
        {
            get { return _internal as PA.KCubePositionAlignerSettings; }
        }

        /// <summary>
        /// Reads the settings the given configuration currently holds, typed as position aligner
        /// settings.
        /// </summary>
        public static ThorlabsPositionAlignerSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsPositionAlignerSettings>();
        }

        /// <summary>
        /// Looks the settings up in the shared DeviceSettingsManager instance by device name,
        /// serial number and device type id.
        /// </summary>
        public static ThorlabsPositionAlignerSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsPositionAlignerSettings>(deviceName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Each section property calls the internal accessor twice, once for the null check and
        /// once to build a new wrapper, so every read returns a fresh wrapper object. Null comes
        /// back when either the internal settings or that section is missing.
        /// </summary>
        public GUISettings GUI
        {
            get { return InternalRef?.GUI() == null ? null : new GUISettings(InternalRef.GUI()); }
        }

        public MMISettings MMI
        {
            get { return InternalRef?.MMISettings() == null ? null : new MMISettings(InternalRef.MMISettings()); }
        }

        public FeedbackLoopSettings FeedbackLoop
        {
            get { return InternalRef?.FeedbackLoop() == null ? null : new FeedbackLoopSettings(InternalRef.FeedbackLoop()); }
        }

        public PositionDemandingSettings PositionDemanding
        {
            get { return InternalRef?.PositionDemand() == null ? null : new PositionDemandingSettings(InternalRef.PositionDemand()); }
        }

        public TriggerConfigSettings TriggerConfig
        {
            get { return InternalRef?.TrigConfig() == null ? null : new TriggerConfigSettings(InternalRef.TrigConfig()); }
        }

        public DigitalIOSettings DigitalIO
        {
            get { return InternalRef?.DigitalIO() == null ? null : new DigitalIOSettings(InternalRef.DigitalIO()); }
        }

        public AutoOpenCloseLoopSettings AutoOpenCloseLoop
        {
            get { return InternalRef?.AutoOpenCloseLoop() == null ? null : new AutoOpenCloseLoopSettings(InternalRef.AutoOpenCloseLoop()); }
        }
    }

    /// <summary>
    /// Lets the settings infrastructure create position aligner settings through the
    /// DeviceSettingsFactory overrides, which forward to the two static lookups.
    /// </summary>
    public class ThorlabsPositionAlignerSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsPositionAlignerSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsPositionAlignerSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    /// <summary>
    /// The configuration of a position aligner; its settings are K-Cube position aligner settings.
    /// </summary>
    public class PositionAlignerConfiguration : DeviceConfiguration
    {
        public const string DefaultKPAName = "KPA101";
        public const string DefaultTPAName = "TPA101";

        public PositionAlignerConfiguration(string serialNo)
            : base(serialNo)
        {
            // Runs on every construction, after the base constructor has taken the serial number,
            // and registers under the KCubePositionAligner KPA101 prefix.
            PA.KCubePositionAlignerSettings.RegisterDeviceSettingsFactory(KCubePositionAligner.DevicePrefixKPA101);
        }
    }
}
