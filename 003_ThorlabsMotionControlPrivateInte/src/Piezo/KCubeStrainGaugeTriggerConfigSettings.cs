/*
 * Stores the trigger setup of a KCube strain gauge in one struct. It holds a mode and a polarity
 * for each of two ports, a lower and an upper limit, and a smoothing sample count. The section id
 * and XML name `KCubeTriggerConfig` are the same ones `KCubeTriggerConfigSettings` uses, though
 * that class holds only the four port fields. Both constructors set the defaults. `ReadSettings`
 * and `WriteSettings` map each field to a named value under that element. `ResetSettings` and
 * `Compare` work against the defaults. `Copy`, `Clone` and `Data` move the struct by value.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class KCubeStrainGaugeTriggerConfigSettings : StdDeviceSettings<KCubeStrainGaugeTriggerConfigSettings.KCubeStrainGaugeTriggerConfigSettingsData>
    {
        /// <summary>
        /// All fields are value types, so assigning the struct copies it whole and instances never
        /// share it.
        /// </summary>
        public struct KCubeStrainGaugeTriggerConfigSettingsData
        {
            public KSG_TriggerPortMode Trigger1Mode;
            public KSG_TriggerPortPolarity Trigger1Polarity;
            public KSG_TriggerPortMode Trigger2Mode;
            public KSG_TriggerPortPolarity Trigger2Polarity;
            /// <summary>
            /// `LowerLimit` and `UpperLimit` are ints, while `SmoothingSamples` is a short.
            /// </summary>
            public int LowerLimit;
            public int UpperLimit;
            public short SmoothingSamples;
        }

        /// <summary>
        /// The numbering jumps from 0x01 to 0x0a. The output modes from 0x0b to 0x10 are named for
        /// comparisons against `LowerLimit` and `UpperLimit`.
        /// </summary>
        public enum KSG_TriggerPortMode : short
        {
            KSG_TrigDisabled = 0x00,
            KSG_TrigIn_GPI = 0x01,
            KSG_TrigOut_GPO = 0x0a,
            KSG_TrigOut_LessThanLowerLimit = 0x0b,
            KSG_TrigOut_MoreThanLowerLimit = 0x0c,
            KSG_TrigOut_LessThanUpperLimit = 0x0d,
            KSG_TrigOut_MoreThanUpperLimit = 0x0e,
            KSG_TrigOut_BetweenLimits = 0x0f,
            KSG_TrigOut_OutsideLimits = 0x10
        }

        /// <summary>
        /// There is no member for 0. A zeroed struct therefore holds a polarity that matches
        /// neither name until defaults or read values replace it.
        /// </summary>
        public enum KSG_TriggerPortPolarity : short
        {
            KSG_TrigPolarityHigh = 0x01,
            KSG_TrigPolarityLow = 0x02,
        }

        /// <summary>
        /// Both ports start disabled with high polarity. The limits default to -32768 and 32767,
        /// the ends of the 16-bit signed range, even though they are stored as int. Smoothing
        /// defaults to 100.
        /// </summary>
        internal KCubeStrainGaugeTriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig")
        {
            _defaults.Trigger1Mode = KSG_TriggerPortMode.KSG_TrigDisabled;
            _defaults.Trigger1Polarity = KSG_TriggerPortPolarity.KSG_TrigPolarityHigh;
            _defaults.Trigger2Mode = KSG_TriggerPortMode.KSG_TrigDisabled;
            _defaults.Trigger2Polarity = KSG_TriggerPortPolarity.KSG_TrigPolarityHigh;
            _defaults.LowerLimit = -32768;
            _defaults.UpperLimit = 32767;
            _defaults.SmoothingSamples = 100;
            _data = _defaults;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor, so a clone compares and resets
        /// against the same baseline. Only `_data` is copied from `source`.
        /// </summary>
        internal KCubeStrainGaugeTriggerConfigSettings(KCubeStrainGaugeTriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig")
        {
            _defaults.Trigger1Mode = KSG_TriggerPortMode.KSG_TrigDisabled;
            _defaults.Trigger1Polarity = KSG_TriggerPortPolarity.KSG_TrigPolarityHigh;
            _defaults.Trigger2Mode = KSG_TriggerPortMode.KSG_TrigDisabled;
            _defaults.Trigger2Polarity = KSG_TriggerPortPolarity.KSG_TrigPolarityHigh;
            _defaults.LowerLimit = -32768;
            _defaults.UpperLimit = 32767;
            _defaults.SmoothingSamples = 100;
            _data = source._data;
        }

        /// <summary>
        /// If `source` is not this exact section type, the as-cast gives null and nothing is
        /// copied.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubeStrainGaugeTriggerConfigSettings copySource = source as KCubeStrainGaugeTriggerConfigSettings;
            if ( copySource != null )
            {
                _data = copySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeStrainGaugeTriggerConfigSettings(this);
        }

        public KSG_TriggerPortMode Trigger1Mode
        {
            get { return _data.Trigger1Mode; }
            set { _data.Trigger1Mode = value; }
        }

        public KSG_TriggerPortPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set { _data.Trigger1Polarity = value; }
        }

        public KSG_TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set { _data.Trigger2Mode = value; }
        }

        public KSG_TriggerPortPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set { _data.Trigger2Polarity = value; }
        }

        /// <summary>
        /// Nothing here keeps `LowerLimit` at or below `UpperLimit`. Each setter changes only its
        /// own field.
        /// </summary>
        public int LowerLimit
        {
            get { return _data.LowerLimit; }
            set { _data.LowerLimit = value; }
        }

        public int UpperLimit
        {
            get { return _data.UpperLimit; }
            set { _data.UpperLimit = value; }
        }

        /// <summary>
        /// Short range, so values above 32767 cannot be stored.
        /// </summary>
        public short SmoothingSamples
        {
            get { return _data.SmoothingSamples; }
            set { _data.SmoothingSamples = value; }
        }

        /// <summary>
        /// Smoothing is logged under the key `Smoothing`, while the XML name is `SmoothingSamples`.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if ( !overload )
            {
                logCollection.AddOrReplace("Trigger1Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trigger2Polarity);
                logCollection.AddOrReplace("LowerLimit", _data.LowerLimit);
                logCollection.AddOrReplace("UpperLimit", _data.UpperLimit);
                logCollection.AddOrReplace("Smoothing", _data.SmoothingSamples);
            }
        }

        /// <summary>
        /// The explicit type arguments make `ReadValue` return the enum, int or short type of each
        /// field. Each field is passed its matching default. If the section is absent, this returns
        /// false and leaves `data` unchanged.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeStrainGaugeTriggerConfigSettingsData data, KCubeStrainGaugeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if ( element != null )
            {
                data.Trigger1Mode = ReadValue<KSG_TriggerPortMode>(element, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue<KSG_TriggerPortPolarity>(element, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue<KSG_TriggerPortMode>(element, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue<KSG_TriggerPortPolarity>(element, "Trigger2Polarity", defaults.Trigger2Polarity);
                data.LowerLimit = ReadValue<int>(element, "LowerLimit", defaults.LowerLimit);
                data.UpperLimit = ReadValue<int>(element, "UpperLimit", defaults.UpperLimit);
                data.SmoothingSamples = ReadValue<short>(element, "SmoothingSamples", defaults.SmoothingSamples);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the seven fields in the same order and under the same names that `ReadSettings`
        /// reads.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeStrainGaugeTriggerConfigSettingsData data, KCubeStrainGaugeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if ( element != null )
            {
                WriteValue(element, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(element, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                WriteValue(element, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(element, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
                WriteValue(element, "LowerLimit", data.LowerLimit, defaults.LowerLimit);
                WriteValue(element, "UpperLimit", data.UpperLimit, defaults.UpperLimit);
                WriteValue(element, "SmoothingSamples", data.SmoothingSamples, defaults.SmoothingSamples);
            }
        }

        /// <summary>
        /// Copies the default struct over the live values, so all seven fields return to their
        /// defaults together.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field struct equality, so one changed limit is enough to make this false.
        /// </summary>
        protected internal override bool Compare(KCubeStrainGaugeTriggerConfigSettingsData data, KCubeStrainGaugeTriggerConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the current struct, not a reference to it.
        /// </summary>
        internal KCubeStrainGaugeTriggerConfigSettingsData Data()
        {
            return _data;
        }
    }
}
