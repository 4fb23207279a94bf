/*
 * Wraps the internal TEC settings objects in public sections, one per group: sensor, jog step,
 * current limit, display intensity, display mode and feedback gains. Each section keeps a
 * reference to its internal object, so setting a property writes straight into it. Each section
 * also passes the internal use type to DeviceSettingsSectionBase. PropertyList gives a section's
 * values under display labels, using the StringValue text where the value is an enum. Casts
 * between the public and internal types convert each value, narrowing ints to shorts or uints
 * where the internal field is smaller.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using TEC = Thorlabs.MotionControl.PrivateInternal.TEC;

namespace Thorlabs.MotionControl.TCube.TECCLI
{
    /// <summary>
    /// The sensor fitted to the controller.
    /// </summary>
    public class SensorSettings : DeviceSettingsSectionBase
    {
        /// <summary>
        /// Reads and writes of SensorType go to this object.
        /// </summary>
        private readonly TEC.SensorSettings _internal;

        internal SensorSettings(TEC.SensorSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public TECLimits.SensorTypes SensorType
        {
            get { return (TECLimits.SensorTypes)_internal.Sensor; }
            // Converted by numeric value, with no check that the number names a member of either
            // enum.
            set { _internal.Sensor = (TEC.SensorSettings.TC_SensorTypes)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Shows the StringValue text, so Thorlabs_LTC610_20K appears as 20kOhm Thermistor.
            return new Dictionary<string, object> { { "Sensor Type", SensorType.GetStringValue() } };
        }
    }

    /// <summary>
    /// The step a jog changes the set point by.
    /// </summary>
    public class ControlSettings : DeviceSettingsSectionBase
    {
        private readonly TEC.ControlSettings _internal;

        internal ControlSettings(TEC.ControlSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public decimal JogStep
        {
            get { return _internal.JogStepSize; }
            // The decimal is stored as given; range checks happen only in TCubeTEC.SetJogStepSize.
            set { _internal.JogStepSize = value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Jog Step", JogStep } };
        }
    }

    /// <summary>
    /// The limit of the drive current in mA.
    /// </summary>
    public class CurrentLimitSettings : DeviceSettingsSectionBase
    {
        private readonly TEC.CurrentLimitSetting _internal;

        internal CurrentLimitSettings(TEC.CurrentLimitSetting settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int CurrentLimit
        {
            get { return _internal.MaxCurrent; }
            // Narrowed to short: outside −32768 to 32767 an unchecked cast wraps, so 40000 becomes
            // −25536.
            set { _internal.MaxCurrent = (short)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Current Limit", CurrentLimit } };
        }
    }

    public class DisplayIntensitySettings : DeviceSettingsSectionBase
    {
        private readonly TEC.DisplaySettings _internal;

        internal DisplayIntensitySettings(TEC.DisplaySettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int DisplayIntensity
        {
            get { return (int)_internal.DisplayIntensity; }
            // An unchecked cast turns a negative int into a large uint, so −1 becomes 4294967295,
            // and the getter casts back to −1.
            set { _internal.DisplayIntensity = (uint)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            return new Dictionary<string, object> { { "Display Intensity", DisplayIntensity } };
        }
    }

    /// <summary>
    /// The display mode, numbered as the device stores it.
    /// </summary>
    public class DisplayModeSettings : DeviceSettingsSectionBase
    {
        public enum ControlDisplayModes : short
        {
            [StringValue("Actual Temperature")]
            ActualTemp = 0,

            [StringValue("Set Temperature")]
            SetTemp = 1,

            [StringValue("Temperature Difference")]
            TempDifference = 2,

            [StringValue("Actual Current")]
            ActualCurrent = 3,

            /// <summary>The controller's own default, the actual temperature.</summary>
            CLOSED_LOOP = ActualTemp,
        }

        private readonly TEC.DisplayModeSettings _internal;

        internal DisplayModeSettings(TEC.DisplayModeSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public ControlDisplayModes DisplayMode
        {
            get { return (ControlDisplayModes)_internal.DisplayMode; }
            // Converted by numeric value to the internal display-mode enum.
            set { _internal.DisplayMode = (TEC.DisplayModeSettings.TC_DisplayModes)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Shows the StringValue text, so TempDifference appears as Temperature Difference.
            return new Dictionary<string, object> { { "Display Mode", DisplayMode.GetStringValue() } };
        }
    }

    public class FeedbackLoopSettings : DeviceSettingsSectionBase
    {
        private readonly TEC.FeedbackLoopSettings _internal;

        internal FeedbackLoopSettings(TEC.FeedbackLoopSettings settings)
            : base((SettingsUseType)settings.UseType)
        {
            _internal = settings;
        }

        public int ProportionalGain
        {
            get { return _internal.ProportionalGain; }
            // Each gain is narrowed to short, matching the short array TCubeTEC sends to the
            // device.
            set { _internal.ProportionalGain = (short)value; }
        }

        public int IntegralGain
        {
            get { return _internal.IntegralGain; }
            set { _internal.IntegralGain = (short)value; }
        }

        public int DerivativeGain
        {
            get { return _internal.DerivativeGain; }
            set { _internal.DerivativeGain = (short)value; }
        }

        public override Dictionary<string, object> PropertyList()
        {
            // Labels are listed in proportional, integral, derivative order.
            return new Dictionary<string, object> { { "Proportional Gain", ProportionalGain }, { "Integral Gain", IntegralGain }, { "Derivative Gain", DerivativeGain } };
        }
    }
}
