/*
 * Holds two decimal step sizes for a laser diode device as one settings section, with the working
 * values in _data and a fixed reference copy in _defaults, both of the ControlSettingsData struct.
 * The base StdDeviceSettings drives the section through the overrides here. ReadSettings fills a
 * struct from the XML child element named "ControlSettings", and WriteSettings stores one back
 * there. ResetSettings restores the defaults, and Compare tests a struct against them. Copy and
 * Clone move values between sections; because the data is a struct, each assignment copies both
 * fields, so two sections never share state.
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
    public class ControlSettings : StdDeviceSettings<ControlSettings.ControlSettingsData>
    {
        /// <summary>
        /// Value type, so assigning it to _data, or passing it to the read and write overrides,
        /// copies both step sizes; Compare relies on its field-by-field value equality.
        /// </summary>
        public struct ControlSettingsData
        {
            public decimal AmpStepSize;
            public decimal WattStepSize;
        }

        internal ControlSettings()
            : base(DeviceSettingsSectionIDs.LaserControlSettings, DeviceSettingsUseType.OnlyUseFileSettings,
                "ControlSettings", ReadWriteOptions.All)
        {
            // The defaults are built first so that _data can start as a copy of them: AmpStepSize
            // 1.0 and WattStepSize 100.0.
            _defaults = new ControlSettingsData()
            {
                AmpStepSize = 1.0m,
                WattStepSize = 100.0m
            };
            _data = _defaults;
        }

        internal ControlSettings(ControlSettings source)
            : base(DeviceSettingsSectionIDs.LaserControlSettings, DeviceSettingsUseType.OnlyUseFileSettings,
                "ControlSettings", ReadWriteOptions.All)
        {
            _defaults = new ControlSettingsData()
            {
                AmpStepSize = 1.0m,
                WattStepSize = 100.0m
            };
            // Only the source's working values are taken; _defaults comes from the literals above,
            // so a clone resets to 1.0 and 100.0 whatever the source's defaults were.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ControlSettings src = source as ControlSettings;
            // A source of any other section type fails the as-cast and leaves this section
            // unchanged, with no error.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ControlSettings(this);
        }

        public decimal AmpStepSize
        {
            get { return _data.AmpStepSize; }
            set { _data.AmpStepSize = value; }
        }

        public decimal WattStepSize
        {
            get { return _data.WattStepSize; }
            set { _data.WattStepSize = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // With overload true nothing is added. The keys are the same names as the XML
            // attributes used by ReadSettings and WriteSettings.
            if (!overload)
            {
                logCollection.AddOrReplace("mAmpStepSize", AmpStepSize);
                logCollection.AddOrReplace("mWattStepSize", WattStepSize);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref ControlSettingsData data,
                                                      ControlSettingsData defaults, bool overrideSettings)
        {
            // The read passes false and the write passes true as the last argument of
            // GetChildElement; a null result here means the section is absent, so data keeps the
            // caller's values and false is returned.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (settingsRoot != null)
            {
                // Each field is read on its own with its matching default handed to ReadValue, so
                // one attribute does not affect the other.
                data.AmpStepSize = this.ReadValue(settingsRoot, "mAmpStepSize", defaults.AmpStepSize);
                data.WattStepSize = this.ReadValue(settingsRoot, "mWattStepSize", defaults.WattStepSize);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, ControlSettingsData data,
                                                       ControlSettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "mAmpStepSize", data.AmpStepSize, defaults.AmpStepSize);
                this.WriteValue(settingsRoot, "mWattStepSize", data.WattStepSize, defaults.WattStepSize);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(ControlSettingsData data, ControlSettingsData defaults)
        {
            // Struct equality compares both decimal fields by value, and decimal equality ignores
            // trailing zeros. So AmpStepSize 1.00 with WattStepSize 100 still counts as equal to
            // the defaults.
            return data.Equals(defaults);
        }
    }
}
