/*
 * Records which LD_InputSourceFlags source a laser diode device takes its input from, as one
 * enum-valued settings section named "InputSourceSettings". LD_SoftwareOnly is both the starting
 * value and the default. The base StdDeviceSettings moves the value through the element's
 * "InputSource" attribute with ReadSettings and WriteSettings, restores it with ResetSettings and
 * checks it with Compare. Copy and Clone carry only the current source between sections.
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
    // settings file equivilent ...
    //	<StdPD_Driver_V2>
    //		<InputSourceSettings InputSource = "LD_SoftwareOnly"/>
    //	</ StdPD_Driver_V2>


    public class InputSourceSettings
        :
            StdDeviceSettings<InputSourceSettings.LD_InputSourceFlags>
    {

        /// <summary>
        /// ushort values 0x00, 0x01 and 0x04, with nothing defined at 0x02 or 0x03. Since
        /// LD_SoftwareOnly is 0, an unassigned field of this type already equals the default.
        /// </summary>
        public enum LD_InputSourceFlags : ushort
        {
            LD_SoftwareOnly = 0x00,
            LD_ExternalSignal = 0x01,
            LD_WheelAndSoftware = 0x04
        }

        internal InputSourceSettings()
            :
            base(DeviceSettingsSectionIDs.LaserInputSourceSettings, DeviceSettingsUseType.UseEitherSettings,
                "InputSourceSettings", ReadWriteOptions.All)
        {
            // Both the default and the starting value are LD_SoftwareOnly, so a new section
            // compares equal to its defaults.
            _defaults = LD_InputSourceFlags.LD_SoftwareOnly;
            _data = LD_InputSourceFlags.LD_SoftwareOnly;
        }

        internal InputSourceSettings(InputSourceSettings source)
            :
            base(DeviceSettingsSectionIDs.LaserInputSourceSettings, DeviceSettingsUseType.UseEitherSettings,
                "InputSourceSettings", ReadWriteOptions.All)
        {
            _defaults = LD_InputSourceFlags.LD_SoftwareOnly;
            // The source's current value is copied; the default comes from the literal above.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            InputSourceSettings src = source as InputSourceSettings;
            // A mismatched section type makes the cast yield null and the call does nothing.
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new InputSourceSettings(this);
        }

        public LD_InputSourceFlags InputSource
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>logs the defined settings</summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true the collection is left alone; otherwise the current source is
            // boxed under "InputSource", the same name as the XML attribute.
            if (!overload)
            {
                logCollection.AddOrReplace("InputSource", _data);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref LD_InputSourceFlags data,
            LD_InputSourceFlags defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, false);
            // Read looks up the element with false and write with true. A null here returns false
            // and leaves data as the caller supplied it.
            if (settingsRoot != null)
            {
                data = this.ReadValue(settingsRoot, "InputSource", defaults);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, LD_InputSourceFlags data,
            LD_InputSourceFlags defaults, bool overrideSettings)
        {
            XmlElement settingsRoot = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsRoot != null)
            {
                // WriteValue receives the default along with the value; how it uses the pair is up
                // to the shared helper.
                this.WriteValue(settingsRoot, "InputSource", data, defaults);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(LD_InputSourceFlags data, LD_InputSourceFlags defaults)
        {
            // Compares the underlying ushort values, so only LD_SoftwareOnly matches.
            return data.Equals(defaults);
        }
    }
}
