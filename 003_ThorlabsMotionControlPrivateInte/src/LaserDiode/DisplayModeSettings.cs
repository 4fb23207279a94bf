/*
 * Stores which LD_DisplayUnits member a laser diode device uses, as one enum-valued settings
 * section named "DisplayModeSettings", with LD_ILD as both the starting value and the default. The
 * base StdDeviceSettings calls ReadSettings and WriteSettings to move the value through the single
 * "DisplayMode" attribute of that element. It calls ResetSettings to restore LD_ILD and Compare to
 * test a value against it. Copy and Clone duplicate only the current mode, never the default.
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
    //	<StdPMD_Driver_V2>
    //		<DisplayModeSettings DisplayMode = "LD_IPD"/>
    //	</ StdPMD_Driver_V2>



    public class DisplayModeSettings : StdDeviceSettings<DisplayModeSettings.LD_DisplayUnits>
    {
        /// <summary>
        /// Backed by ushort with values 0x01 to 0x04 and no member at 0, so an unassigned field of
        /// this type would hold a value that matches no name; both constructors set _data
        /// explicitly.
        /// </summary>
        public enum LD_DisplayUnits : ushort
        {
            LD_ILim = 0x01,
            LD_ILD = 0x02,
            LD_IPD = 0x03,
            LD_PLD = 0x04,
        }


        internal DisplayModeSettings()
            :
            base(DeviceSettingsSectionIDs.LaserDisplayModeSetting, DeviceSettingsUseType.UseEitherSettings,
                "DisplayModeSettings", ReadWriteOptions.All)
        {
            _defaults = LD_DisplayUnits.LD_ILD;
            _data = LD_DisplayUnits.LD_ILD;
        }

        internal DisplayModeSettings(DisplayModeSettings source)
            : 
            base(DeviceSettingsSectionIDs.LaserDisplayModeSetting, DeviceSettingsUseType.UseEitherSettings,
                "DisplayModeSettings", ReadWriteOptions.All)
        {
            _defaults = LD_DisplayUnits.LD_ILD;
            // Takes the source's current mode; the default is set to LD_ILD here rather than
            // copied from the source.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplayModeSettings src = source as DisplayModeSettings;
            // A section of another type is ignored silently and the current mode stays.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplayModeSettings(this);
        }

        public LD_DisplayUnits DisplayMode
        {
            get { return _data; }
            set { _data = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // The enum value is boxed into the log collection under the same key as the XML
                // attribute; with overload true nothing is logged.
                logCollection.AddOrReplace("DisplayMode", _data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref LD_DisplayUnits data,
                                                      LD_DisplayUnits defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // When the element is missing, data keeps whatever the caller passed in and the method
            // returns false.
            if (settingsRoot != null)
            {
                data = this.ReadValue(settingsRoot, "DisplayMode", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, LD_DisplayUnits data,
                                                       LD_DisplayUnits defaults, bool overrideSettings)
        {
            // Unlike the read path, this lookup passes true; the write is skipped only if no
            // element comes back.
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                this.WriteValue(settingsRoot, "DisplayMode", data, defaults);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(LD_DisplayUnits data, LD_DisplayUnits defaults)
        {
            // Enum equality compares the underlying ushort values, so this is true only for
            // LD_ILD.
            return data.Equals(defaults);
        }
    }
}
