/*
 * Keeps two presets, each with a voltage and a frequency, in a dictionary keyed by preset, next to
 * a defaults dictionary of the same shape. The entries are mutable class instances. Every place
 * that fills or copies _data therefore builds new entries with the copy constructor, so edits made
 * through the properties never reach _defaults or another instance. The properties and the
 * base-class hooks index the dictionary directly by Preset1 and Preset2, so both keys must always
 * be present. ReadSettings and WriteSettings map each of the four values to its own XML key, and
 * Compare checks both entries against the defaults.
 */
namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    using Internal;
    using System.Xml;
    using System.Linq;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Tools.Common;

    public class PresetSettings : StdDeviceSettings<Dictionary<LiquidCrystal.Presets, PresetSettings.PresetSettingsData>>
    {
        #region public members

        /// <summary>
        /// Voltage limits and per-preset defaults; the property setters store any ushort without
        /// checking it against these limits.
        /// </summary>
        public const string Voltage_BASEUNIT = "V";
        public const ushort Voltage_MIN = 0;
        public const ushort Voltage_MAX = 25000;
        public const ushort Voltage_STEPSIZE = 1;
        public const ushort VoltagePreset1_DEFAULT = 1000;
        public const ushort VoltagePreset2_DEFAULT = 2000;
        /// <summary>
        /// Frequency limits of 500 to 10000 Hz; both presets default to 2000.
        /// </summary>
        public const ushort Frequency_MIN = 500;
        public const ushort Frequency_MAX = 10000;
        public const ushort Frequency_STEPSIZE = 1;
        public const string Frequency_BASEUNIT = "Hz";
        public const ushort FrequencyPreset1_DEFAULT = 2000;
        public const ushort FrequencyPreset2_DEFAULT = 2000;

        public class PresetSettingsData : System.IEquatable<PresetSettingsData>
        {
            public ushort Voltage;
            public ushort Frequency;

            /// <summary>
            /// Preset number 1 gets voltage 1000 and frequency 2000. Any other number, such as 2 or
            /// 0, gets the preset 2 defaults of 2000 and 2000.
            /// </summary>
            public PresetSettingsData(ushort presetNumber)
            {
                if (presetNumber == 1)
                {
                    Voltage = VoltagePreset1_DEFAULT;
                    Frequency = FrequencyPreset1_DEFAULT;
                    return;
                }
                Voltage = VoltagePreset2_DEFAULT;
                Frequency = FrequencyPreset2_DEFAULT;
            }

            /// <summary>
            /// Field-by-field copy that keeps dictionaries from sharing entry objects.
            /// </summary>
            public PresetSettingsData(PresetSettingsData source)
            {
                Voltage = source.Voltage;
                Frequency = source.Frequency;
            }

            /// <summary>
            /// Explicit implementation, so it is reached only through an IEquatable cast. Because
            /// Equals(object) is not overridden, a plain Equals call on the class falls back to
            /// reference equality.
            /// </summary>
            bool System.IEquatable<PresetSettingsData>.Equals(PresetSettingsData other)
            {
                if (other == null) return false;
                return (other.Voltage == Voltage && other.Frequency == Frequency);
            }
        }

        #endregion

        #region constructors

        internal PresetSettings()
            : base(DeviceSettingsSectionIDs.LiquidCrystalPresets, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "Presets", ReadWriteOptions.All)
        {
            _defaults = new Dictionary<LiquidCrystal.Presets, PresetSettingsData>
            {
                { LiquidCrystal.Presets.Preset1, new PresetSettingsData(1) },
                { LiquidCrystal.Presets.Preset2, new PresetSettingsData(2) }
            };
            // Each default entry is copied, so changing Preset1Voltage later leaves the value in
            // _defaults at 1000.
            _data = _defaults.ToDictionary(item => item.Key, item => new PresetSettingsData(item.Value));
        }

        internal PresetSettings(PresetSettings source)
            : base(DeviceSettingsSectionIDs.LiquidCrystalPresets, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "Presets", ReadWriteOptions.All)
        {
            _defaults = new Dictionary<LiquidCrystal.Presets, PresetSettingsData>
            {
                { LiquidCrystal.Presets.Preset1, new PresetSettingsData(1) },
                { LiquidCrystal.Presets.Preset2, new PresetSettingsData(2) }
            };
            // Copy replaces _data with copies of the source's entries; the defaults are built
            // again here rather than shared with the source.
            Copy(source);
        }

        #endregion

        #region public properties

        public ushort Preset1Voltage
        {
            // Dictionary indexer lookup, which throws KeyNotFoundException if the preset key is
            // missing from _data.
            get { return _data[LiquidCrystal.Presets.Preset1].Voltage; }
            // Changes the entry in place, which is why _data must never hold the same objects as
            // _defaults.
            set { _data[LiquidCrystal.Presets.Preset1].Voltage = value; }
        }

        public ushort Preset2Voltage
        {
            get { return _data[LiquidCrystal.Presets.Preset2].Voltage; }
            set { _data[LiquidCrystal.Presets.Preset2].Voltage = value; }
        }

        public ushort Preset1Frequency
        {
            get { return _data[LiquidCrystal.Presets.Preset1].Frequency; }
            set { _data[LiquidCrystal.Presets.Preset1].Frequency = value; }
        }

        public ushort Preset2Frequency
        {
            get { return _data[LiquidCrystal.Presets.Preset2].Frequency; }
            set { _data[LiquidCrystal.Presets.Preset2].Frequency = value; }
        }

        #endregion

        #region public methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Preset1Voltage", _data[LiquidCrystal.Presets.Preset1].Voltage);
                logCollection.AddOrReplace("Preset1Frequency", _data[LiquidCrystal.Presets.Preset1].Frequency);
                logCollection.AddOrReplace("Preset2Voltage", _data[LiquidCrystal.Presets.Preset2].Voltage);
                logCollection.AddOrReplace("Preset2Frequency", _data[LiquidCrystal.Presets.Preset2].Frequency);
            }
        }
        #endregion

        #region internal methods

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            var settings = source as PresetSettings;
            if (settings != null)
            {
                // Builds a new dictionary of copied entries, so source and target stay
                // independent; a source of any other type is ignored.
                _data = settings._data.ToDictionary(item => item.Key, item => new PresetSettingsData(item.Value));
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PresetSettings(this);
        }

        /// <summary>
        /// Returns the live entry, not a copy, so changes made to it alter these settings.
        /// </summary>
        internal PresetSettingsData GetData(LiquidCrystal.Presets preset)
        {
            PresetSettingsData data;
            if (_data.TryGetValue(preset, out data))
            {
                return data;
            }
            // A missing preset is reported as IndexOutOfRangeException rather than as the
            // dictionary's own exception.
            throw new System.IndexOutOfRangeException();
        }

        #endregion

        #region protected methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref Dictionary<LiquidCrystal.Presets, PresetSettingsData> data, Dictionary<LiquidCrystal.Presets, PresetSettingsData> defaults, bool overrideSettings)
        {
            // If there is no child element named after this section, false is returned and data is
            // left alone.
            var childElement = xmlElement.GetChildElement(Name);
            //check if correct node
            if (childElement != null)
            {
                // Writes into the existing entries of data, so data must already hold both
                // presets. Each read falls back to the matching default.
                data[LiquidCrystal.Presets.Preset1].Voltage = ReadValue(childElement, "Preset1Voltage", defaults[LiquidCrystal.Presets.Preset1].Voltage);
                data[LiquidCrystal.Presets.Preset1].Frequency = ReadValue(childElement, "Preset1Frequency", defaults[LiquidCrystal.Presets.Preset1].Frequency);
                data[LiquidCrystal.Presets.Preset2].Voltage = ReadValue(childElement, "Preset2Voltage", defaults[LiquidCrystal.Presets.Preset2].Voltage);
                data[LiquidCrystal.Presets.Preset2].Frequency = ReadValue(childElement, "Preset2Frequency", defaults[LiquidCrystal.Presets.Preset2].Frequency);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, Dictionary<LiquidCrystal.Presets, PresetSettingsData> data, Dictionary<LiquidCrystal.Presets, PresetSettingsData> defaults, bool overrideSettings)
        {
            var childElement = xmlElement.GetChildElement(Name, true);
            //check if correct node
            if (childElement != null)
            {
                // Each of the four values is written with its default, under the same keys that
                // ReadSettings reads.
                WriteValue(childElement, "Preset1Voltage", data[LiquidCrystal.Presets.Preset1].Voltage, defaults[LiquidCrystal.Presets.Preset1].Voltage);
                WriteValue(childElement, "Preset1Frequency", data[LiquidCrystal.Presets.Preset1].Frequency, defaults[LiquidCrystal.Presets.Preset1].Frequency);
                WriteValue(childElement, "Preset2Voltage", data[LiquidCrystal.Presets.Preset2].Voltage, defaults[LiquidCrystal.Presets.Preset2].Voltage);
                WriteValue(childElement, "Preset2Frequency", data[LiquidCrystal.Presets.Preset2].Frequency, defaults[LiquidCrystal.Presets.Preset2].Frequency);
            }
        }

        protected internal override void ResetSettings()
        {
            // Builds fresh copies of the defaults, so an edit made after a reset cannot change
            // _defaults.
            _data = _defaults.ToDictionary(item => item.Key, item => new PresetSettingsData(item.Value));
        }

        protected internal override bool Compare(Dictionary<LiquidCrystal.Presets, PresetSettingsData> data, Dictionary<LiquidCrystal.Presets, PresetSettingsData> defaults)
        {
            // The casts are needed to reach the explicit IEquatable Equals. The result is true
            // only when all four values match the defaults.
            return (((System.IEquatable<PresetSettingsData>)data[LiquidCrystal.Presets.Preset1]).Equals(defaults[LiquidCrystal.Presets.Preset1])
                && ((System.IEquatable<PresetSettingsData>)data[LiquidCrystal.Presets.Preset2]).Equals(defaults[LiquidCrystal.Presets.Preset2]));
        }
        #endregion
    }
}
