/*
 * Wraps sections of the stored position aligner settings for this library's callers. Each wrapper
 * keeps the internal section it was built with and reads and writes straight through to it, so a
 * change made through a wrapper changes that section. Enum properties are converted by number to
 * and from the internal enums with unchecked casts. PropertyList builds a new name-to-value
 * dictionary from the current values each time, and the keys match the property names.
 * FeedbackLoopSettings and PositionDemandingSettings supply the values KCubePositionAligner sends
 * to and reads from the device.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using PA = Thorlabs.MotionControl.PrivateInternal.PositionAligner;

namespace Thorlabs.MotionControl.KCube.PositionAlignerCLI
{
    /// <summary>
    /// How the detector's readings are shown.
    /// </summary>
    public class GUISettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// The detector fitted; the values are those of the settings, 255 for another detector.
        /// </summary>
        public enum Detectors
        {
            /// <summary>
            /// Zero is a named member here, unlike most enums in these files, so an unset detector
            /// reads as Undefined.
            /// </summary>
            Undefined = 0,
            PDQ80A = 1,
            PDQ30C = 2,
            LD_006 = 3,
            Unknown = 255,
        }

        /// <summary>
        /// Every property reads and writes this object, so nothing is cached in the wrapper.
        /// </summary>
        private readonly PA.GUISettings _internal;

        /// <summary>
        /// The section's use type is handed to the base from the internal settings.
        /// </summary>
        internal GUISettings(PA.GUISettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        public Detectors Detector
        {
            // The cast is by number and unchecked, so a value such as 7 is returned as
            // (Detectors)7, not as Unknown.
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

        /// <summary>
        /// The values are copied into a new dictionary, so editing it does not change the settings.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Detector", Detector }, { "NormalizeXYToSum", NormalizeXYToSum }, { "DisplayLabels", DisplayLabels }, { "OverlaySumMask", OverlaySumMask } };
        }
    }

    /// <summary>
    /// The front panel display.
    /// </summary>
    public class MMISettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Holds the display section; each value is a short written through unchanged.
        /// </summary>
        private readonly PA.MMISettings _internal;

        internal MMISettings(PA.MMISettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// No range is checked; the short is stored as given.
        /// </summary>
        public short DisplayIntensity
        {
            get { return _internal.DisplayIntensity; }
            set { _internal.DisplayIntensity = value; }
        }

        public short DisplayDimIntensity
        {
            get { return _internal.DisplayDimIntensity; }
            set { _internal.DisplayDimIntensity = value; }
        }

        public short DisplayTimeout
        {
            get { return _internal.DisplayTimeout; }
            set { _internal.DisplayTimeout = value; }
        }

        /// <summary>
        /// Lists the three display values under their property names.
        /// </summary>
        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "DisplayIntensity", DisplayIntensity }, { "DisplayDimIntensity", DisplayDimIntensity }, { "DisplayTimeout", DisplayTimeout } };
        }
    }

    /// <summary>
    /// The gains and filters of the loop.
    /// </summary>
    public class FeedbackLoopSettings : DeviceSettingsSectionBase
    {
        private readonly PA.FeedbackLoopSettings _internal;

        internal FeedbackLoopSettings(PA.FeedbackLoopSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// Exposed as DataVersion but stored in the internal Version field.
        /// </summary>
        public int DataVersion
        {
            get { return _internal.Version; }
            set { _internal.Version = value; }
        }

        /// <summary>
        /// Read by KCubePositionAligner.SetSettings and sent to the device with the integral and
        /// derivative gains.
        /// </summary>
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

        /// <summary>
        /// Kept in the settings but not sent by KCubePositionAligner.SetSettings, which sends only
        /// the PID, notch and demand values.
        /// </summary>
        public double LowPassFilterCutOffFrequency
        {
            get { return _internal.LowPassFilterCutOffFreq; }
            set { _internal.LowPassFilterCutOffFreq = value; }
        }

        /// <summary>
        /// Sent to the device with NotchFilterQ and NotchFilterEnable as one notch parameter group.
        /// </summary>
        public double NotchFilterCenterFrequency
        {
            get { return _internal.NotchFilterCenterFrequency; }
            set { _internal.NotchFilterCenterFrequency = value; }
        }

        public double NotchFilterQ
        {
            get { return _internal.NotchFilterQ; }
            set { _internal.NotchFilterQ = value; }
        }

        public bool NotchFilterEnable
        {
            // True only for the internal Enabled value; any other stored value reads as false.
            get { return _internal.NotchFilterEnabled == PA.FeedbackLoopSettings.FilterEnable.Enabled; }
            set { _internal.NotchFilterEnabled = value ? PA.FeedbackLoopSettings.FilterEnable.Enabled : PA.FeedbackLoopSettings.FilterEnable.Disabled; }
        }

        public bool LowPassFilterEnable
        {
            // Maps to the internal enable value the same way as NotchFilterEnable.
            get { return _internal.LowPassFilterEnabled == PA.FeedbackLoopSettings.FilterEnable.Enabled; }
            set { _internal.LowPassFilterEnabled = value ? PA.FeedbackLoopSettings.FilterEnable.Enabled : PA.FeedbackLoopSettings.FilterEnable.Disabled; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Lists all nine loop values, including those not sent to the device.
            return new Dictionary<string, object> { { "DataVersion", DataVersion }, { "ProportionalGain", ProportionalGain }, { "IntegralGain", IntegralGain }, { "DerivativeGain", DerivativeGain }, { "LowPassFilterCutOffFrequency", LowPassFilterCutOffFrequency }, { "NotchFilterCenterFrequency", NotchFilterCenterFrequency }, { "NotchFilterQ", NotchFilterQ }, { "NotchFilterEnable", NotchFilterEnable }, { "LowPassFilterEnable", LowPassFilterEnable } };
        }
    }

    /// <summary>
    /// The demand range, the low voltage outputs and the feedback gains.
    /// </summary>
    public class PositionDemandingSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Holds the demand range, the output route, the open-loop option and the feedback gains.
        /// </summary>
        private readonly PA.PositionDemandingSettings _internal;

        internal PositionDemandingSettings(PA.PositionDemandingSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The four limits are paired into the minimum and maximum corners sent as the demand
        /// range. For example, MinXDemand = -5 and MaxXDemand = 5 make SetPosition refuse X = 6.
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

        public PositionAlignerLVRoutes LowVoltageOutputRoute
        {
            // Unchecked cast: a stored route outside 1 and 2 stays a bare number.
            get { return (PositionAlignerLVRoutes)_internal.LVoutRoute; }
            set { _internal.LVoutRoute = (PA.PositionDemandingSettings.LowVoltageRoute)value; }
        }

        public PositionAlignerOpenLoopHoldValues OpenLoopOption
        {
            // Numbers pass through as stored, matching the settings values 1 and 2.
            get { return (PositionAlignerOpenLoopHoldValues)_internal.OpenLoopOption; }
            set { _internal.OpenLoopOption = (PA.PositionDemandingSettings.OpenLoopHoldValues)value; }
        }

        /// <summary>
        /// A signed gain is stored as given, with no check of sign or magnitude here.
        /// </summary>
        public double XFeedbackSignedGain
        {
            get { return _internal.XFeedbackSignedGain; }
            set { _internal.XFeedbackSignedGain = value; }
        }

        public double YFeedbackSignedGain
        {
            get { return _internal.YFeedbackSignedGain; }
            set { _internal.YFeedbackSignedGain = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Lists all eight values, including the route, option and gains not sent by
            // SetSettings.
            return new Dictionary<string, object> { { "MinXDemand", MinXDemand }, { "MinYDemand", MinYDemand }, { "MaxXDemand", MaxXDemand }, { "MaxYDemand", MaxYDemand }, { "LowVoltageOutputRoute", LowVoltageOutputRoute }, { "OpenLoopOption", OpenLoopOption }, { "XFeedbackSignedGain", XFeedbackSignedGain }, { "YFeedbackSignedGain", YFeedbackSignedGain } };
        }
    }

    /// <summary>
    /// The two trigger ports.
    /// </summary>
    public class TriggerConfigSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Holds two independent trigger ports, each with a mode, a polarity and thresholds.
        /// </summary>
        private readonly PA.TrigConfigSettings _internal;

        internal TriggerConfigSettings(PA.TrigConfigSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigModes Trig1Mode
        {
            // The mode numbers in the settings, including 0x0A to 0x0D, pass through unchanged in
            // both directions.
            get { return (PositionAlignerTriggerParameters.PositionAlignerTrigModes)_internal.Trig1Mode; }
            set { _internal.Trig1Mode = (PA.TrigConfigSettings.QD_KPA_TrigModes)value; }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigPolarities Trig1Polarity
        {
            get { return (PositionAlignerTriggerParameters.PositionAlignerTrigPolarities)_internal.Trig1Polarity; }
            set { _internal.Trig1Polarity = (PA.TrigConfigSettings.QD_KPA_TrigPolarities)value; }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigModes Trig2Mode
        {
            get { return (PositionAlignerTriggerParameters.PositionAlignerTrigModes)_internal.Trig2Mode; }
            set { _internal.Trig2Mode = (PA.TrigConfigSettings.QD_KPA_TrigModes)value; }
        }

        public PositionAlignerTriggerParameters.PositionAlignerTrigPolarities Trig2Polarity
        {
            get { return (PositionAlignerTriggerParameters.PositionAlignerTrigPolarities)_internal.Trig2Polarity; }
            set { _internal.Trig2Polarity = (PA.TrigConfigSettings.QD_KPA_TrigPolarities)value; }
        }

        /// <summary>
        /// Stored as a short and written through without any check that the minimum is below the
        /// maximum.
        /// </summary>
        public short Trig1SumMin
        {
            get { return _internal.Trig1SumMin; }
            set { _internal.Trig1SumMin = value; }
        }

        public short Trig1SumMax
        {
            get { return _internal.Trig1SumMax; }
            set { _internal.Trig1SumMax = value; }
        }

        public short Trig1DiffThreshold
        {
            get { return _internal.Trig1DiffThreshold; }
            set { _internal.Trig1DiffThreshold = value; }
        }

        public short Trig2SumMin
        {
            get { return _internal.Trig2SumMin; }
            set { _internal.Trig2SumMin = value; }
        }

        public short Trig2SumMax
        {
            get { return _internal.Trig2SumMax; }
            set { _internal.Trig2SumMax = value; }
        }

        public short Trig2DiffThreshold
        {
            get { return _internal.Trig2DiffThreshold; }
            set { _internal.Trig2DiffThreshold = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Lists the modes and polarities first, then the port 1 and port 2 thresholds.
            return new Dictionary<string, object> { { "Trig1Mode", Trig1Mode }, { "Trig1Polarity", Trig1Polarity }, { "Trig2Mode", Trig2Mode }, { "Trig2Polarity", Trig2Polarity }, { "Trig1SumMin", Trig1SumMin }, { "Trig1SumMax", Trig1SumMax }, { "Trig1DiffThreshold", Trig1DiffThreshold }, { "Trig2SumMin", Trig2SumMin }, { "Trig2SumMax", Trig2SumMax }, { "Trig2DiffThreshold", Trig2DiffThreshold } };
        }
    }

    /// <summary>
    /// The digital outputs.
    /// </summary>
    public class DigitalIOSettings : DeviceSettingsSectionBase
    {
        private readonly PA.DigitalIOSettings _internal;

        internal DigitalIOSettings(PA.DigitalIOSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The outputs are held as one short and written through as given.
        /// </summary>
        public short DigitalOutputs
        {
            get { return _internal.DigitalOutputs; }
            set { _internal.DigitalOutputs = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "DigitalOutputs", DigitalOutputs } };
        }
    }

    /// <summary>
    /// Whether the loop opens and closes by itself with the signal.
    /// </summary>
    public class AutoOpenCloseLoopSettings : DeviceSettingsSectionBase
    {
        private readonly PA.AutoOpenCloseLoopSettings _internal;

        internal AutoOpenCloseLoopSettings(PA.AutoOpenCloseLoopSettings settings) : base(settings.UseType)
        {
            _internal = settings;
        }

        /// <summary>
        /// The same flag that SetOperatingMode writes to the device as the AutoOpenCloseLoop
        /// parameter.
        /// </summary>
        public bool AutoOpenCloseLoop
        {
            get { return _internal.AutoOpenCloseLoop; }
            set { _internal.AutoOpenCloseLoop = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // A single entry, under the property's own name.
            return new Dictionary<string, object> { { "AutoOpenCloseLoop", AutoOpenCloseLoop } };
        }
    }
}
