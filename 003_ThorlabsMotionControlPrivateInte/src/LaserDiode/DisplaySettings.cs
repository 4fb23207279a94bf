/*
 * Keeps a single unsigned display intensity for a laser diode device as a settings section named
 * "DisplaySettings", stored in that element's "DisplayIntensity" attribute. The base
 * StdDeviceSettings reads and writes the value through ReadSettings and WriteSettings, resets it
 * with ResetSettings and tests it with Compare, using _defaults as the reference. Copy and Clone
 * copy only the current intensity.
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
    //settings file equivilent
    //	<StdPD Driver_V2>
    //	    <DisplaySettings DisplayIntensity="75"/>
    //	</StdPD_Driver_V2>



    public class DisplaySettings : StdDeviceSettings<uint>
    {
        internal DisplaySettings()
            :
            base(DeviceSettingsSectionIDs.LaserDisplaySettings, DeviceSettingsUseType.UseEitherSettings,
                "DisplaySettings", ReadWriteOptions.All)
        {
            // The default and the starting value differ. A new section holds 75 while its default
            // is 100, so Compare(_data, _defaults) is false until the value changes, and
            // ResetSettings moves it to 100 rather than back to 75.
            _defaults = 100;
            _data = 75;
        }

        internal DisplaySettings(DisplaySettings source)
            :
            base(DeviceSettingsSectionIDs.LaserDisplaySettings, DeviceSettingsUseType.UseEitherSettings,
                "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = 100;
            // The copy takes the source's intensity; its default is the literal 100, not the
            // source's default.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplaySettings src = source as DisplaySettings;
            // Any section that is not a DisplaySettings fails the cast and changes nothing.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }

        /// <summary>
        /// The setter applies no range limit; any uint from 0 upward is stored as given and later
        /// written to XML as is.
        /// </summary>
        public uint DisplayIntensity
        {
            get { return _data; }
            set { _data = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref uint data,
                                                      uint defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // A missing element leaves data as passed and returns false; otherwise the attribute
            // is read with the default handed to ReadValue.
            if (settingsRoot != null)
            {
                data = this.ReadValue(settingsRoot, "DisplayIntensity", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, uint data,
                                                       uint defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "DisplayIntensity", data, defaults);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(uint data, uint defaults)
        {
            // Plain uint equality, so only an intensity of exactly 100 matches the default.
            return data.Equals(defaults);
        }
    }
}
