/*
 * Stores which quantity a strain gauge display shows, as a single short-backed enum inside a
 * struct, with TSG_Voltage as the default. It follows the same pattern as the other settings
 * sections: values live in _data, defaults live in _defaults, and the framework moves them to and
 * from a child XML element named by Name under the key "DisplayMode". Unlike the piezo step sizes,
 * this section is registered with UseEitherSettings.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class DisplayModeSetting : StdDeviceSettings<DisplayModeSetting.DisplayModeSettingData>
    {
        /// <summary>
        /// Backed by short, so each member is a 16-bit value. TSG_Undefined is 0, which is also
        /// what a default-initialized struct holds.
        /// </summary>
        public enum TSG_Display_Modes : short
        {
            TSG_Undefined = 0,
            TSG_Position = 1,
            TSG_Voltage = 2,
            TSG_Force = 3
        }

        public struct DisplayModeSettingData
        {
            public TSG_Display_Modes DisplayMode;
        }

        internal DisplayModeSetting()
            : base(DeviceSettingsSectionIDs.StrainGaugeDisplayModeSetting, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplayModeSetting",ReadWriteOptions.All)
        {
            _defaults = new DisplayModeSettingData()
            {
                DisplayMode = TSG_Display_Modes.TSG_Voltage
            };
            _data = _defaults;
        }
        /// <summary>
        /// Copies the source's current mode but rebuilds the TSG_Voltage default instead of reading
        /// the source's.
        /// </summary>
        internal DisplayModeSetting(DisplayModeSetting source)
            : base(DeviceSettingsSectionIDs.StrainGaugeDisplayModeSetting, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplayModeSetting", ReadWriteOptions.All)
        {
            _defaults = new DisplayModeSettingData()
            {
                DisplayMode = TSG_Display_Modes.TSG_Voltage
            };
            _data = source._data;
        }
        /// <summary>
        /// Ignores a null source or a source of another section type.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplayModeSetting s = source as DisplayModeSetting;
            if (s != null)
            {
                _data = s._data;
            }
        }
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplayModeSetting(this);
        }

        // DisplayMode
        public TSG_Display_Modes DisplayMode
        {
            get { return _data.DisplayMode; }
            set { _data.DisplayMode = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayMode", this._data.DisplayMode);
            }
        }
        /// <summary>
        /// With no matching child element, returns false and leaves data as it was. Otherwise it
        /// reads the mode with defaults.DisplayMode as fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplayModeSettingData data, DisplayModeSettingData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                data.DisplayMode = ReadValue<TSG_Display_Modes>(childElement, "DisplayMode", defaults.DisplayMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The explicit type argument fixes the enum type used for the write, matching the
        /// ReadValue call in ReadSettings.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplayModeSettingData data, DisplayModeSettingData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (childElement != null)
            {
                WriteValue<TSG_Display_Modes>(childElement, "DisplayMode", data.DisplayMode, defaults.DisplayMode);
            }
        }

        /// <summary>
        /// Puts the mode back to TSG_Voltage.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(DisplayModeSettingData data, DisplayModeSettingData defaults)
        {
            return data.Equals(defaults);
        }
        /// <summary>
        /// Returns the struct by value, so the caller gets a copy.
        /// </summary>
        internal DisplayModeSettingData Data()
        {
            return _data;
        }
    }
}
