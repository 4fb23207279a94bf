/*
 * Keeps the velocity profile mode and jerk value for a motor in a small struct and maps them to
 * and from an XML element named VelocityProfile. The defaults are a trapezoidal profile with jerk
 * 0, held as a separate copy so that reset and compare can use them. Copy and Clone move data
 * between instances by struct assignment, so no two instances share state.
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
    public class VelocityProfileSettings : StdDeviceSettings<VelocityProfileSettings.VelocityProfileSettingsData>
    {
        internal VelocityProfileSettings()
            : base(DeviceSettingsSectionIDs.VelocityProfileSettings, DeviceSettingsUseType.UseEitherSettings, "VelocityProfile", ReadWriteOptions.All)
        {
            // Trapezoidal with jerk 0 is the starting state; _data gets its own copy of this
            // struct, so edits never alter the defaults.
            _defaults = new VelocityProfileSettingsData()
            {
                Profile = MOT_VelocityProfileModes.MOT_Trapezoidal,
                Jerk = 0
            };
            _data = _defaults;
        }

        internal VelocityProfileSettings(VelocityProfileSettings source)
            : base(DeviceSettingsSectionIDs.VelocityProfileSettings, DeviceSettingsUseType.UseEitherSettings, "VelocityProfile", ReadWriteOptions.All)
        {
            _defaults = new VelocityProfileSettingsData()
            {
                Profile = MOT_VelocityProfileModes.MOT_Trapezoidal,
                Jerk = 0
            };
            // The clone takes the source's current values by value and rebuilds its defaults
            // rather than copying them.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            VelocityProfileSettings motSource = source as VelocityProfileSettings;
            // A source of another section type is ignored, and the current values stay.
            if (motSource != null)
            {
                _data = motSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new VelocityProfileSettings(this);
        }

        /// <summary>
        /// Stored as a short; only 0 and 2 are defined, so a read value of 1 matches neither named
        /// mode.
        /// </summary>
        public enum MOT_VelocityProfileModes : short
        {
            MOT_Trapezoidal = 0,
            MOT_SCurve = 2
        }

        public MOT_VelocityProfileModes Profile { get { return _data.Profile; } set { _data.Profile = value; } }

        public uint Jerk { get { return _data.Jerk; } set { _data.Jerk = value; } }

        // Public methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Both values are logged only when overload is false.
            if (!overload)
            {
                logCollection.AddOrReplace("VelocityProfile", _data.Profile);
                logCollection.AddOrReplace("Jerk", _data.Jerk);
            }
        }

        // Overriden Methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref VelocityProfileSettingsData data, VelocityProfileSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = xmlElement.GetChildElement(Name, false);
            // If the element is missing, it returns false and changes nothing; otherwise each
            // field is read with its default as fallback.
            if (element != null)
            {
                data.Profile = ReadValue(element, "Profile", defaults.Profile);
                data.Jerk = ReadValue(element, "Jerk", defaults.Jerk);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, VelocityProfileSettingsData data, VelocityProfileSettingsData defaults, bool overrideSettings)
        {
            // The write path passes true to GetChildElement, while the read path passes false and
            // treats a null result as an absent section.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                WriteValue(element, "Profile", data.Profile, defaults.Profile);
                WriteValue(element, "Jerk", data.Jerk, defaults.Jerk);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(VelocityProfileSettingsData data, VelocityProfileSettingsData defaults)    // this function is effectively the same as structure's 'Equals' function
        {
            // Struct Equals compares Profile and Jerk by value, so both must match their defaults
            // for this to return true.
            return data.Equals(defaults);
        }

        internal VelocityProfileSettingsData Data() { return _data; }

        public struct VelocityProfileSettingsData
        {
            public MOT_VelocityProfileModes Profile;
            public uint Jerk;
        }
    }
}
