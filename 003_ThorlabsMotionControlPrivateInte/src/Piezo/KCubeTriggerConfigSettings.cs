/*
 * Stores the trigger setup of a KCube piezo in one struct: a mode and a polarity for each of two
 * ports. Both constructors set the defaults to both ports disabled with high polarity.
 * `ReadSettings` and `WriteSettings` map the four fields to named values under a child XML element
 * called `KCubeTriggerConfig`. `ResetSettings` and `Compare` use the defaults as the baseline.
 * `Copy`, `Clone` and `Data` pass the struct by value, so no state is shared between instances.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class KCubeTriggerConfigSettings : StdDeviceSettings<KCubeTriggerConfigSettings.KCubeTriggerConfigSettingsData>
    {
        /// <summary>
        /// This is a value-type struct, so every assignment copies all four fields at once.
        /// </summary>
        public struct KCubeTriggerConfigSettingsData
        {
            public KPZ_TriggerPortMode Trigger1Mode;
            public KPZ_TriggerPortPolarity Trigger1Polarity;
            public KPZ_TriggerPortMode Trigger2Mode;
            public KPZ_TriggerPortPolarity Trigger2Polarity;
        }

        /// <summary>
        /// Backed by short. The input modes run from 0x01 to 0x03, and the only output mode is
        /// 0x0a, with no members between them.
        /// </summary>
        public enum KPZ_TriggerPortMode : short
        {
            KPZ_TrigDisabled = 0x00,
            KPZ_TrigIn_GPI = 0x01,
            KPZ_TrigIn_VoltageStepUp = 0x02,
            KPZ_TrigIn_VoltageStepDown = 0x03,
            KPZ_TrigOut_GPO = 0x0a
        }

        /// <summary>
        /// There is no member for 0, so a zeroed value matches neither name until defaults or read
        /// values are assigned.
        /// </summary>
        public enum KPZ_TriggerPortPolarity : short
        {
            KPZ_TrigPolarityHigh = 0x01,
            KPZ_TrigPolarityLow = 0x02,
        }

        /// <summary>
        /// Uses the same section id and XML name as `KCubeStrainGaugeTriggerConfigSettings`, so
        /// both read and write an element of the same name.
        /// </summary>
        internal KCubeTriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig")
        {
            _defaults.Trigger1Mode = KPZ_TriggerPortMode.KPZ_TrigDisabled;
            _defaults.Trigger1Polarity = KPZ_TriggerPortPolarity.KPZ_TrigPolarityHigh;
            _defaults.Trigger2Mode = KPZ_TriggerPortMode.KPZ_TrigDisabled;
            _defaults.Trigger2Polarity = KPZ_TriggerPortPolarity.KPZ_TrigPolarityHigh;
            _data = _defaults;
        }

        /// <summary>
        /// Rebuilds the defaults so a clone resets and compares against the same baseline. Only
        /// `_data` is copied from `source`.
        /// </summary>
        internal KCubeTriggerConfigSettings(KCubeTriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig")
        {
            _defaults.Trigger1Mode = KPZ_TriggerPortMode.KPZ_TrigDisabled;
            _defaults.Trigger1Polarity = KPZ_TriggerPortPolarity.KPZ_TrigPolarityHigh;
            _defaults.Trigger2Mode = KPZ_TriggerPortMode.KPZ_TrigDisabled;
            _defaults.Trigger2Polarity = KPZ_TriggerPortPolarity.KPZ_TrigPolarityHigh;
            _data = source._data;
        }

        /// <summary>
        /// A source of a different section type turns the as-cast into null, and the current values
        /// are kept.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubeTriggerConfigSettings copySource = source as KCubeTriggerConfigSettings;
            if ( copySource != null )
            {
                _data = copySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeTriggerConfigSettings(this);
        }

        public KPZ_TriggerPortMode Trigger1Mode
        {
            get { return _data.Trigger1Mode; }
            set { _data.Trigger1Mode = value; }
        }

        public KPZ_TriggerPortPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set { _data.Trigger1Polarity = value; }
        }

        public KPZ_TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set { _data.Trigger2Mode = value; }
        }

        public KPZ_TriggerPortPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set { _data.Trigger2Polarity = value; }
        }


        /// <summary>
        /// When `overload` is true, nothing is added to `logCollection`.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if ( !overload )
            {
                logCollection.AddOrReplace("Trigger1Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trigger2Polarity);
            }
        }

        /// <summary>
        /// Each field is read under its own XML name with a default argument. When no child matches
        /// `Name`, this returns false and `data` keeps its earlier values.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if ( element != null )
            {
                data.Trigger1Mode = ReadValue<KPZ_TriggerPortMode>(element, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue<KPZ_TriggerPortPolarity>(element, "Trigger1Polarity", defaults.Trigger2Polarity);
                data.Trigger2Mode = ReadValue<KPZ_TriggerPortMode>(element, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue<KPZ_TriggerPortPolarity>(element, "Trigger2Polarity", defaults.Trigger2Polarity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the four fields under the same names and in the same order that `ReadSettings`
        /// uses. `GetChildElement` is called with true here, where `ReadSettings` passes false.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if ( element != null )
            {
                WriteValue(element, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(element, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger2Polarity);
                WriteValue(element, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(element, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
            }
        }

        /// <summary>
        /// Copies the whole default struct back over the live values.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Uses field-by-field struct equality. For example, with port 1 set to GPI and everything
        /// else at its default, this returns false.
        /// </summary>
        protected internal override bool Compare(KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy. Changes the caller makes do not affect this section.
        /// </summary>
        internal KCubeTriggerConfigSettingsData Data()
        {
            return _data;
        }
    }
}
