using System;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
    /// <summary>
    /// Device-wide display options, not per channel. DisplaySettingsData is a struct, so every
    /// assignment between _data, _defaults and a source copies the values, and no two sections
    /// share state.
    /// </summary>
    public class DisplaySettings : StdDeviceSettings<DisplaySettings.DisplaySettingsData>
    {
        public struct DisplaySettingsData
        {
            public bool PairChannels;
            public int DisplayMask;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal DisplaySettings() :
            base(DeviceSettingsSectionIDs.InertialMotorDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            // PairChannels defaults to off and DisplayMask to 15. Assigning _defaults to _data
            // copies the struct, so later edits to _data leave the defaults intact.
            _defaults = new DisplaySettingsData{ PairChannels = false, DisplayMask = 15 };
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        internal DisplaySettings(DisplaySettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            // Defaults are rebuilt rather than copied from the source.
            _defaults = new DisplaySettingsData { PairChannels = false, DisplayMask = 15 };
            _data = source._data;

        }
        
        /// <summary>
        /// Copies the settings of the source section into this section.
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplaySettings fbsSource = source as DisplaySettings;
            if (fbsSource != null)
            {
                _data = fbsSource._data;
            }
        }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }



        /// <summary>
        /// Gets or sets whether the channels are paired.
        /// </summary>
        public bool PairChannels
        {
            get { return _data.PairChannels; }
            // This writes into the stored struct in place. Changing a local copy of _data instead
            // would leave the setting unchanged.
            set { _data.PairChannels = value; }
        }

        /// <summary>
        /// Gets or sets the display mask.
        /// </summary>
        public int DisplayMask
        {
            get { return _data.DisplayMask; }
            set { _data.DisplayMask = value; }
        }


        /// <summary>
        /// Gets a dictionary containing all parameter settings and values.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"></param>
        public override void LogSettings(Dictionary<string, Object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true. These keys carry no channel prefix.
            if (overload == false)
            {
                logCollection.AddOrReplace("DisplayMask", _data.DisplayMask);
                logCollection.AddOrReplace("PairChannels", _data.PairChannels);
            }
        }

        /// <summary>
        /// Reads device settings from XML data.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            XmlElement dataElement = xmlElement.GetChildElement(Name, false);
            // When the section element is absent, data is untouched and false is returned.
            if (dataElement != null)
            { // DisplaySettings element exists.
                data.DisplayMask = ReadValue(dataElement, "DisplayMask", defaults.DisplayMask);
                data.PairChannels = ReadValue(dataElement, "PairChannels", defaults.PairChannels);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes device settings to XML data.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="overrideSettings">if set to <c>true</c> [override settings].</param>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            XmlElement dataElement = xmlElement.GetChildElement(Name, true);
            if (dataElement != null)
            {
                WriteValue(dataElement, "DisplayMask", data.DisplayMask, defaults.DisplayMask, 4);
                WriteValue(dataElement, "PairChannels", data.PairChannels, defaults.PairChannels, 4);
            }
        }

        /// <summary>
        /// Resets the settings.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Struct assignment copies, so later edits do not reach _defaults.
            _data = _defaults;
        }

        /// <summary>
        /// Compares this object to the source object.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="defaults"></param>
        /// <returns></returns>
        protected internal override bool Compare(DisplaySettingsData data, DisplaySettingsData defaults)
        {
            // ValueType.Equals compares the fields by value, so this returns true only when both
            // PairChannels and DisplayMask match.
            return data.Equals(defaults);
        }
    }
}
