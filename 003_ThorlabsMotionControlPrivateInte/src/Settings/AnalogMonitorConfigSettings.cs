/*
 * Keeps one analog monitor configuration record as a device settings section, with a working copy
 * in _data and a defaults copy in _defaults. Its fields move between that record and a child XML
 * element named after the section, and they are logged by key. Copy, ResetSettings and both
 * constructors swap in a new _data object rather than editing the old one. In this class only the
 * constructors assign _defaults, always from the data type's own defaults.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    using Internal;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Common;

    public class AnalogMonitorConfigSettings : StdDeviceSettings<AnalogMonitorConfigSettingsData>, IArraySettingsItem<AnalogMonitorConfigSettingsData>
    {
        /// <summary>
        /// Builds _defaults from the data type's default values, then starts _data as a separate
        /// clone so that later edits to _data leave the defaults intact for ResetSettings.
        /// </summary>
        public AnalogMonitorConfigSettings()
            : base(DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "AnalogMonitorConfig", ReadWriteOptions.All)
        {
            _defaults = new AnalogMonitorConfigSettingsData().GetDefaultValues();
            _data = _defaults.Clone();
        }

        /// <summary>
        /// Copy constructor that takes only the source's working data, cloned so the two sections
        /// don't share one record; the defaults are rebuilt rather than taken from the source.
        /// </summary>
        public AnalogMonitorConfigSettings(AnalogMonitorConfigSettings source)
            : base(DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsItem, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "AnalogMonitorConfig", ReadWriteOptions.All)
        {
            _defaults = new AnalogMonitorConfigSettingsData().GetDefaultValues();
            _data = source._data.Clone();
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The as-cast yields null for any other section type, and then Copy leaves _data
            // unchanged.
            AnalogMonitorConfigSettings src = source as AnalogMonitorConfigSettings;
            if (src != null)
            {
                _data = src._data.Clone();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AnalogMonitorConfigSettings(this);
        }

        /// <summary>
        /// Returns the base section name, which is also the name ReadSettings and WriteSettings use
        /// to find their child element.
        /// </summary>
        public string ElementName
        {
            get
            {
                return Name;
            }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // With overload set nothing is logged; otherwise each field goes in under its bare
            // name and replaces any earlier entry with that key.
            if (!overload)
            {
                logCollection.AddOrReplace("MonitorVariable", _data.MonitorVariable);
                logCollection.AddOrReplace("MonitorNo", _data.MonitorNo);
                logCollection.AddOrReplace("MotorChannelNo", _data.MotorChannelNo);
                logCollection.AddOrReplace("Offset", _data.Offset);
                logCollection.AddOrReplace("Scale", _data.Scale);
                logCollection.AddOrReplace("Index", _data.Index);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref AnalogMonitorConfigSettingsData data, AnalogMonitorConfigSettingsData defaults, bool overrideSettings)
        {
            // The child element is looked up with the flag cleared; when it is absent, data is
            // left as passed in and false reports that nothing was read.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (parent != null)
            {
                ReadSettingsFromParentElement(parent, ref data, defaults);
                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, AnalogMonitorConfigSettingsData data, AnalogMonitorConfigSettingsData defaults, bool overrideSettings)
        {
            // The child is requested with the flag set, unlike ReadSettings; the null check still
            // guards the write.
            XmlElement parent = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (parent != null)
            {
                WriteSettingsToParentElement(parent, ref data, defaults);
            }
        }

        public void WriteSettingsToParentElement(XmlElement parent, ref AnalogMonitorConfigSettingsData data, AnalogMonitorConfigSettingsData defaults)
        {
            WriteValue(parent, "MonitorVariable", data.MonitorVariable, defaults.MonitorVariable);
            WriteValue(parent, "MonitorNo", data.MonitorNo, defaults.MonitorNo);
            WriteValue(parent, "MotorChannelNo", data.MotorChannelNo, defaults.MotorChannelNo);
            WriteValue(parent, "Offset", data.Offset, defaults.Offset);
            WriteValue(parent, "Scale", data.Scale, defaults.Scale);
            // Index is cast to int and paired with -1 rather than with defaults.Index, unlike
            // every other field here.
            WriteValue(parent, "Index", (int)data.Index, -1); 
        }

        protected internal override void ResetSettings()
        {
            // Replaces _data with a fresh clone instead of overwriting it, so anyone holding the
            // old object keeps the old values.
            _data = _defaults.Clone();
        }

        protected internal override bool Compare(AnalogMonitorConfigSettingsData data, AnalogMonitorConfigSettingsData defaults)
        {
            // Equality is the data type's own Equals, called on data, so data must not be null.
            return data.Equals(defaults);
        }

        /// <summary>
        /// Hides the base Data() and hands back the live _data object, not a copy, so edits made
        /// through it change this section directly.
        /// </summary>
        new public AnalogMonitorConfigSettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Returns a new defaults record on each call, so the caller can change it without touching
        /// any section's _defaults.
        /// </summary>
        internal static AnalogMonitorConfigSettingsData GetDefaultValues()
        {
            return new AnalogMonitorConfigSettingsData().GetDefaultValues();
        }

        /// <summary>
        /// Reads the same field names, in the same order, that WriteSettingsToParentElement writes;
        /// each read is given the matching field of defaults, and the result is stored into data.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref AnalogMonitorConfigSettingsData data, AnalogMonitorConfigSettingsData defaults)
        {
            data.MonitorVariable = ReadValue(parent, "MonitorVariable", defaults.MonitorVariable);
            data.MonitorNo = ReadValue(parent, "MonitorNo", defaults.MonitorNo);
            data.MotorChannelNo = ReadValue(parent, "MotorChannelNo", defaults.MotorChannelNo);
            data.Offset = ReadValue(parent, "Offset", defaults.Offset);
            data.Scale = ReadValue(parent, "Scale", defaults.Scale);
            data.Index = ReadValue(parent, "Index", defaults.Index);
        }
    }
}
