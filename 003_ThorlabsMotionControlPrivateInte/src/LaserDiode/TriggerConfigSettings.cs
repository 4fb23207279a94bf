/*
 * Describes how two trigger ports of a laser diode device are set up, each with a TriggerPortMode
 * and a TriggerPolarity. The four values are held together in the TriggerConfigSettingsData struct
 * as one settings section named "TriggerConfig". The base StdDeviceSettings reads and writes the
 * four values through four attributes of that element with ReadSettings and WriteSettings. It
 * restores them all at once with ResetSettings and tests the whole struct against the defaults
 * with Compare. Both ports default to Disabled and TriggerHigh. Copy, Clone and Data hand the
 * struct around by value, so callers always get an independent copy of all four fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using XmlUtilities = Thorlabs.MotionControl.Tools.Common.XmlUtilities;

namespace Thorlabs.MotionControl.PrivateInternal.LaserDiode
{
    // trigger settings are of the format 
    //<StdStage>
    //  <TriggerConfig Trigger1Mode="Disabled" Trigger1Polarity="TriggerHigh" Trigger2Mode="Disabled" Trigger2Polarity="TriggerHigh"/>
    //</StdStage>



    public class TriggerConfigSettings : StdDeviceSettings<TriggerConfigSettings.TriggerConfigSettingsData>
    {
        /// <summary>
        /// Values are not contiguous: 0x00 and 0x01, then 0x0A to 0x0F, so code must not assume the
        /// members form a continuous numeric range. Each member has a StringValue text next to its
        /// identifier.
        /// </summary>
        public enum TriggerPortMode
        {
            [StringValue("Disabled")] Disabled = 0x00,
            [StringValue("Digital Input")] TrigIN_GPI = 0x01,
            [StringValue("Digital Output")] TrigOUT_GPO = 0x0A,
            [StringValue("Laser On")] TrigLaserOn = 0x0B,
            [StringValue("Interlock Enabled")] TrigInterlockEnabled = 0x0C,
            [StringValue("Set Point")] TrigSetPointChange = 0x0D,
            [StringValue("High Stability")] TrigHighStability = 0x0E,
            [StringValue("Low Stability")] TrigLowStability = 0x0F,
        }

        /// <summary>
        /// Only 0x01 and 0x02 are defined and there is no member at 0. So an all-default
        /// TriggerConfigSettingsData would hold a polarity of 0 that matches no name, and the
        /// constructors fill every field explicitly.
        /// </summary>
        public enum TriggerPolarity
        {
            [StringValue("Active High")] TriggerHigh = 0x01,
            [StringValue("Active Low")] TriggerLow = 0x02
        }

        internal TriggerConfigSettings()
            :
            base(DeviceSettingsSectionIDs.LaserTrigIOSettings, DeviceSettingsUseType.UseEitherSettings,
                "TriggerConfig", ReadWriteOptions.All)
        {
            // Both ports start Disabled with TriggerHigh polarity, and _data is then copied from
            // these defaults so a new section equals them.
            _defaults = new TriggerConfigSettingsData()
            {
                Trigger1Mode = TriggerPortMode.Disabled,
                Trigger1Polarity = TriggerPolarity.TriggerHigh,
                Trigger2Mode = TriggerPortMode.Disabled,
                Trigger2Polarity = TriggerPolarity.TriggerHigh,
            };
            _data = _defaults;
        }

        internal TriggerConfigSettings(TriggerConfigSettings source)
            :
            base(DeviceSettingsSectionIDs.LaserTrigIOSettings, DeviceSettingsUseType.UseEitherSettings,
                "TriggerConfig", ReadWriteOptions.All)
        {
            _defaults = new TriggerConfigSettingsData()
            {
                Trigger1Mode = TriggerPortMode.Disabled,
                Trigger1Polarity = TriggerPolarity.TriggerHigh,
                Trigger2Mode = TriggerPortMode.Disabled,
                Trigger2Polarity = TriggerPolarity.TriggerHigh

            };
            // All four of the source's values are copied as one struct; the defaults are rebuilt
            // from the same literals, not taken from the source.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            TriggerConfigSettings src = source as TriggerConfigSettings;
            // A section of another type fails the cast and leaves all four values unchanged.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerConfigSettings(this);
        }

        public TriggerPortMode Trigger1Mode
        {
            // Each property reads or writes one field of _data in place, so setting Trigger1Mode
            // leaves the other three fields as they were.
            get { return _data.Trigger1Mode; }
            set { _data.Trigger1Mode = value; }
        }

        public TriggerPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set { _data.Trigger1Polarity = value; }
        }

        public TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set { _data.Trigger2Mode = value; }
        }

        public TriggerPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set { _data.Trigger2Polarity = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // These log keys contain spaces and differ from the XML attribute names, so the
                // log and the settings file name the same value differently. With overload true
                // nothing is logged.
                logCollection.AddOrReplace("Trigger 1 Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger 1 Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger 2 Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger 2 Polarity", _data.Trigger2Polarity);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerConfigSettingsData data,
            TriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // With no element, false is returned and data keeps the caller's values for all four
            // fields.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (settingsRoot != null)
            {
                // Each field is read on its own with its own default. With one attribute absent,
                // the other three are still read.
                data.Trigger1Mode = ReadValue(settingsRoot, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue(settingsRoot, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue(settingsRoot, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue(settingsRoot, "Trigger2Polarity", defaults.Trigger2Polarity);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, TriggerConfigSettingsData data,
            TriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // Here the lookup passes true, unlike the read path, and all four attributes are
            // written with their matching defaults.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                this.WriteValue(settingsRoot, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                this.WriteValue(settingsRoot, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                this.WriteValue(settingsRoot, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(TriggerConfigSettingsData data, TriggerConfigSettingsData defaults)
        {
            // Struct equality checks all four enum fields, so changing any single port's mode or
            // polarity makes this false.
            return data.Equals(defaults);
        }

        internal TriggerConfigSettingsData Data()
        {
            // Returns a copy of the struct, so changes a caller makes to the result do not reach
            // this section.
            return _data;
        }


        /// <summary>
        /// Value type carrying both ports' settings. Assignment copies all four fields, which Copy,
        /// Clone, ResetSettings and Data rely on to keep sections independent.
        /// </summary>
        public struct TriggerConfigSettingsData
        {
            public TriggerPortMode Trigger1Mode;
            public TriggerPolarity Trigger1Polarity;
            public TriggerPortMode Trigger2Mode;
            public TriggerPolarity Trigger2Polarity;
        }
    }
}
