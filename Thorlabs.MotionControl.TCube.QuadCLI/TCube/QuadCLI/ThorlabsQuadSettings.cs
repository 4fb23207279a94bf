/*
 * Presents the native position-aligner settings as three sections: display, demand range and
 * feedback loop. Each section is a thin wrapper whose properties read and write straight through
 * to the native section object. ThorlabsQuadSettings hands out a new wrapper on each section
 * access. The factory routes the device manager's lookups to the static GetSettings methods.
 * QuadConfiguration registers the native settings factory for prefix 89 each time it is
 * constructed, and TCubeQuad reads and writes these sections to copy values to and from the
 * device.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using PA = Thorlabs.MotionControl.PrivateInternal.PositionAligner;

namespace Thorlabs.MotionControl.TCube.QuadCLI
{
    /// <summary>
    /// The sections that a quad device's settings expose; ThorlabsQuadSettings implements them
    /// here.
    /// </summary>
    public interface IQuadDeviceSettings : IDeviceSettingsBase
    {
        GUISettings GUI { get; }

        PositionDemandingSettings PositionDemanding { get; }

        FeedbackLoopSettings FeedbackLoop { get; }
    }

    /// <summary>
    /// How the detector's readings are shown.
    /// </summary>
    public class GUISettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The values are those of the position aligner's detector types.
        /// </summary>
        public enum Detectors
        {
            QuadCelltype1 = 1,
            QuadCelltype2 = 2,
            QuadCelltype3 = 3,
        }

        /// <summary>
        /// Keeps the native object passed in, so each setter changes that native section directly.
        /// </summary>
        private readonly PA.GUISettings _internal;

        internal GUISettings(PA.GUISettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        public Detectors Detector
        {
            // The values 1 to 3 are cast straight to and from the native detector type, so both
            // enums must keep the same numbers.
            get { return (Detectors)_internal.Detector; }
            set { _internal.Detector = (PA.GUISettings.Detector_Types)value; }
        }

        public bool NormalizeXYToSum
        {
            get { return _internal.NormalizeXYtoSum; }
            set { _internal.NormalizeXYtoSum = value; }
        }

        public bool DisplayLabels
        {
            get { return _internal.DisplayLabels; }
            set { _internal.DisplayLabels = value; }
        }

        public bool OverlaySumMask
        {
            get { return _internal.OverlaySumMask; }
            set { _internal.OverlaySumMask = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Only Detector and NormalizeXYToSum are listed; DisplayLabels and OverlaySumMask do
            // not appear.
            return new Dictionary<string, object> { { "Detector", Detector }, { "Normalize XY To Sum", NormalizeXYToSum } };
        }
    }

    /// <summary>
    /// The range the demanded position is kept within.
    /// </summary>
    public class PositionDemandingSettings : DeviceSettingsSectionBase
    {
        private readonly PA.PositionDemandingSettings _internal;

        internal PositionDemandingSettings(PA.PositionDemandingSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Each limit maps to a native field of the same name spelled with a lower-case d.
        /// </summary>
        public double MinXDemand
        {
            get { return _internal.MinXdemand; }
            set { _internal.MinXdemand = value; }
        }

        public double MinYDemand
        {
            get { return _internal.MinYdemand; }
            set { _internal.MinYdemand = value; }
        }

        public double MaxXDemand
        {
            get { return _internal.MaxXdemand; }
            set { _internal.MaxXdemand = value; }
        }

        public double MaxYDemand
        {
            get { return _internal.MaxYdemand; }
            set { _internal.MaxYdemand = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // The keys are display names, with the X limits listed first and the Y limits after
            // them.
            return new Dictionary<string, object> { { "Min X Demand", MinXDemand }, { "Max X Demand", MaxXDemand }, { "Min Y Demand", MinYDemand }, { "Max Y Demand", MaxYDemand } };
        }
    }

    /// <summary>
    /// The gains and the notch filter of the loop.
    /// </summary>
    public class FeedbackLoopSettings : DeviceSettingsSectionBase
    {
        private readonly PA.FeedbackLoopSettings _internal;

        internal FeedbackLoopSettings(PA.FeedbackLoopSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        public double ProportionalGain
        {
            get { return _internal.ProportionalGain; }
            set { _internal.ProportionalGain = value; }
        }

        public double IntegralGain
        {
            get { return _internal.IntegralGain; }
            set { _internal.IntegralGain = value; }
        }

        public double DerivativeGain
        {
            get { return _internal.DerivativeGain; }
            set { _internal.DerivativeGain = value; }
        }

        public double NotchFilterCenterFrequency
        {
            get { return _internal.NotchFilterCenterFrequency; }
            set { _internal.NotchFilterCenterFrequency = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // The gains come first and the notch frequency last, each under a display name with
            // spaces.
            return new Dictionary<string, object> { { "Proportional Gain", ProportionalGain }, { "Integral Gain", IntegralGain }, { "Derivative Gain", DerivativeGain }, { "Notch Filter Center Frequency", NotchFilterCenterFrequency } };
        }
    }

    /// <summary>
    /// The settings a quad detector keeps, over the T-Cube position aligner settings collection.
    /// </summary>
    public class ThorlabsQuadSettings : DeviceSettings, IQuadDeviceSettings
    {
        protected ThorlabsQuadSettings()
        {
        }

        /// <summary>
        /// _internal comes from the base. When it is not a position-aligner collection, this is
        /// null and each section below returns null.
        /// </summary>
        private PA.TCubePositionAlignerSettings InternalRef
        {
            get { return _internal as PA.TCubePositionAlignerSettings; }
        }

        public static ThorlabsQuadSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            // Asks the configuration for its current settings of this type.
            return deviceConfiguration.GetCurrentDeviceSettings<ThorlabsQuadSettings>();
        }

        public static ThorlabsQuadSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            // Looks the settings up by name, serial number and device type in the shared
            // DeviceSettingsManager.
            return DeviceSettingsManager.Instance.GetDeviceSettings<ThorlabsQuadSettings>(deviceName, serialNo, deviceTypeID);
        }

        public GUISettings GUI
        {
            // The native section is fetched twice, once for the null test and once for the
            // wrapper. A missing collection or section gives a null GUI.
            get { return InternalRef?.GUI() == null ? null : new GUISettings(InternalRef.GUI()); }
        }

        public PositionDemandingSettings PositionDemanding
        {
            get { return InternalRef?.PositionDemand() == null ? null : new PositionDemandingSettings(InternalRef.PositionDemand()); }
        }

        public FeedbackLoopSettings FeedbackLoop
        {
            get { return InternalRef?.FeedbackLoop() == null ? null : new FeedbackLoopSettings(InternalRef.FeedbackLoop()); }
        }
    }

    public class ThorlabsQuadSettingsFactory : DeviceSettingsFactory
    {
        /// <summary>
        /// Both overloads forward to the matching static lookups on ThorlabsQuadSettings.
        /// </summary>
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return ThorlabsQuadSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return ThorlabsQuadSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }

    /// <summary>
    /// The configuration of a quad detector; its settings are T-Cube position aligner settings.
    /// </summary>
    public class QuadConfiguration : DeviceConfiguration
    {
        public const string DefaultTQDName = "TQD001";
        public const string DefaultTPAName = "TPA101";

        public QuadConfiguration(string serialNo)
            : base(serialNo)
        {
            // Every new configuration repeats this registration for prefix 89 before any settings
            // are read through it.
            PA.TCubePositionAlignerSettings.RegisterDeviceSettingsFactory(TCubeQuad.DevicePrefix);
        }
    }
}
