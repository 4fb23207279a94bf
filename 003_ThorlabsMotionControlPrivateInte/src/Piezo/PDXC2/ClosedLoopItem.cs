/*
 * Wraps a ClosedLoopData as the PDXC2 closed-loop settings section, registered as
 * OnlyUseDeviceSettings under the PDXC2ClosedLoopSettings ID. An all-zero defaults object sits
 * beside a working data object. The working object is cloned whenever it is created, reset or
 * copied, so the two never share an instance; the exception is SetData, which stores the caller's
 * object as it is. ReadSettings finds the section's child element and passes it to
 * ReadSettingsFromParentElement, and WriteSettings does the same with
 * WriteSettingsToParentElement. Both helpers are public, so the five values can be read or written
 * under any parent element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo.PDXC2
{
    public class ClosedLoopItem : StdDeviceSettings<ClosedLoopData>
    {
        internal ClosedLoopItem() : base(DeviceSettingsSectionIDs.PDXC2ClosedLoopSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PDXC2ClosedLoopSettings", ReadWriteOptions.All)
        {
            _defaults = new ClosedLoopData().GetDefaultValues();
            // _data starts as a copy of _defaults, so editing Data() leaves the defaults untouched.
            _data = _defaults.Clone();
        }

        internal ClosedLoopItem(ClosedLoopItem source) : base(DeviceSettingsSectionIDs.PDXC2ClosedLoopSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PDXC2ClosedLoopSettings", ReadWriteOptions.All)
        {
            // Defaults are rebuilt as all zeros rather than taken from source; only the working
            // values are cloned.
            _defaults = new ClosedLoopData().GetDefaultValues();
            _data = source._data.Clone();
        }


        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source that is not a ClosedLoopItem leaves the current data untouched.
            if (source is ClosedLoopItem src)
            {
                // Copies the source's data object, so later edits on either side stay separate.
                _data = src._data.Clone();
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ClosedLoopItem(this);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // With overload set, nothing is logged; otherwise all five values are added under
            // their property names.
            if (!overload)
            {
                logCollection.AddOrReplace("Differential", _data.Differential);
                logCollection.AddOrReplace("Integral", _data.Integral);
                logCollection.AddOrReplace("Proportional", _data.Proportional);
                logCollection.AddOrReplace("RefSpeed", _data.RefSpeed);
                logCollection.AddOrReplace("Acceleration", _data.Acceleration);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref ClosedLoopData data, ClosedLoopData defaults, bool overrideSettings)
        {
            XmlElement localElement = xmlElement.GetChildElement(Name, false);
            // When the child element is missing, data keeps its incoming values and false is
            // returned.
            if (localElement != null)
            {
                ReadSettingsFromParentElement(localElement, ref data, defaults);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each of the five values is read under its own property name, with the matching field of
        /// defaults supplied as its default.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref ClosedLoopData data, ClosedLoopData defaults)
        {
            data.Acceleration = ReadValue(parent, "Acceleration", defaults.Acceleration);
            data.Differential = ReadValue(parent, "Differential", defaults.Differential);
            data.Integral = ReadValue(parent, "Integral", defaults.Integral);
            data.Proportional = ReadValue(parent, "Proportional", defaults.Proportional);
            data.RefSpeed = ReadValue(parent, "RefSpeed", defaults.RefSpeed);
        }

        protected internal override void WriteSettings(XmlElement xmlElement, ClosedLoopData data, ClosedLoopData defaults, bool overrideSettings)
        {
            XmlElement localElement = xmlElement.GetChildElement(Name, true);
            if (localElement != null)
            {
                WriteSettingsToParentElement(localElement, data, defaults);
            }
        }
        /// <summary>
        /// Writes the five values in the same order and under the same keys that
        /// ReadSettingsFromParentElement reads, each one alongside its default.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, ClosedLoopData data, ClosedLoopData defaults)
        {
            WriteValue(parent, "Acceleration", data.Acceleration, defaults.Acceleration, 4);
            WriteValue(parent, "Differential", data.Differential, defaults.Differential, 4);
            WriteValue(parent, "Integral", data.Integral, defaults.Integral, 4);
            WriteValue(parent, "Proportional", data.Proportional, defaults.Proportional, 4);
            WriteValue(parent, "RefSpeed", data.RefSpeed, defaults.RefSpeed, 4);
        }

        protected internal override void ResetSettings()
        {
            // Takes a copy of the defaults object.
            _data = _defaults.Clone();
        }

        protected internal override bool Compare(ClosedLoopData data, ClosedLoopData defaults)
        {
            // ClosedLoopData does not override Equals, so the values are compared one by one.
            return data.Acceleration.Equals(defaults.Acceleration)
                && data.Differential.Equals(defaults.Differential)
                && data.Integral.Equals(defaults.Integral)
                && data.Proportional.Equals(defaults.Proportional)
                && data.RefSpeed.Equals(defaults.RefSpeed);
        }

        internal  void SetData(ClosedLoopData data)
        {
            // The object is stored without cloning, so later edits the caller makes to data show
            // up through Data() and in the settings that are written.
            _data = data;
        }

        public ClosedLoopData Data()
        {
            // Returns the live working object; changing its properties changes this section's
            // settings directly.
            return _data;
        }

    }
}
