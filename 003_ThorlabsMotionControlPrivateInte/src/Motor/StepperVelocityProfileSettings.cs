/*
 * Keeps one stepper setting, BowIndex, in a small struct and maps it to and from an XML element
 * named StepperVelocityProfileSetting. The current values and the defaults are separate copies of
 * the struct, so Reset, Compare and the XML read and write can all measure against the defaults.
 * Copy and Clone move data between instances by struct assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class StepperVelocityProfileSettings : StdDeviceSettings<StepperVelocityProfileSettings.StepperVelocityProfileSettingsData>
    {
        internal StepperVelocityProfileSettings()
            : base(DeviceSettingsSectionIDs.StepperVelocityProfileSetting, DeviceSettingsUseType.UseEitherSettings, "StepperVelocityProfileSetting", ReadWriteOptions.All)
        {
            // _defaults is a struct, so assigning it to _data copies it; later edits to _data
            // leave _defaults intact, which ResetSettings relies on.
            _defaults = new StepperVelocityProfileSettingsData()
            {
                BowIndex = 0
            };
            _data = _defaults;
        }

        internal StepperVelocityProfileSettings(StepperVelocityProfileSettings source)
            : base(DeviceSettingsSectionIDs.StepperVelocityProfileSetting, DeviceSettingsUseType.UseEitherSettings, "StepperVelocityProfileSetting", ReadWriteOptions.All)
        {
            _defaults = new StepperVelocityProfileSettingsData()
            {
                BowIndex = 0
            };
            // The source's data is copied by value, so the clone and the source change
            // independently, while the defaults are rebuilt and not taken from the source.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            StepperVelocityProfileSettings motSource = source as StepperVelocityProfileSettings;
            // A source section of any other type is ignored silently and the current data is kept.
            if (motSource != null)
            {
                _data = motSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new StepperVelocityProfileSettings(this);
        }

        public short BowIndex { get { return _data.BowIndex; } set { _data.BowIndex = value; } }

        // Public methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("BowIndex", _data.BowIndex);
            }
        }

        // Overriden Methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref StepperVelocityProfileSettingsData data, StepperVelocityProfileSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            // With no matching child element, it returns false and leaves data unchanged;
            // otherwise the default is passed to ReadValue as a fallback.
            if (element != null)
            {
                data.BowIndex = ReadValue(element, "BowIndex", defaults.BowIndex);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, StepperVelocityProfileSettingsData data, StepperVelocityProfileSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                WriteValue(element, "BowIndex", data.BowIndex, defaults.BowIndex);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(StepperVelocityProfileSettingsData data, StepperVelocityProfileSettingsData defaults)
        {
            // Struct Equals compares BowIndex by value, so this is true exactly when the current
            // value equals the default.
            return data.Equals(defaults);
        }

        internal StepperVelocityProfileSettingsData Data() { return _data; }

        public struct StepperVelocityProfileSettingsData
        {
            public short BowIndex;
        }
    }
}
