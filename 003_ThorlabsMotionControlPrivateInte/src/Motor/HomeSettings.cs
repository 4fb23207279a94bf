/*
 * Holds the homing parameters of a motor axis (direction, limit switch, velocity and zero offset)
 * as one value-type record in _data, alongside a fixed set of _defaults. It moves them between
 * XML, another section and a log dictionary. The UsePersistedValues flag is fixed at construction
 * and splits the fields into two groups. HomeVel always follows the XML or file source, while
 * direction, limit switch and zero offset are read, written or merged from the file only when the
 * flag is false, or during a MergeModifiedSettings merge. ResetSettings and Compare both work
 * against _defaults, so the section counts as unchanged exactly when every field equals the
 * built-in defaults.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class HomeSettings
      : StdDeviceSettings<HomeSettings.HomeSettingsData>
    {
        /// <summary>
        /// Starts with _data equal to the built-in defaults. Because HomeSettingsData is a struct,
        /// _data is an independent copy, so later edits through the properties leave _defaults
        /// untouched.
        /// </summary>
        internal HomeSettings(bool usePersistedValues)
         : base(DeviceSettingsSectionIDs.HomeSettings, DeviceSettingsUseType.UseEitherSettings, "Home", ReadWriteOptions.All)
        {
            UsePersistedValues = usePersistedValues;

            _defaults = new HomeSettingsData
            {
                HomeDir = MOT_TravelDirection.MOT_Forwards,
                HomeLimitSwitch = MOT_HomeLimitSwitchDirection.MOT_ReverseLimitSwitch,
                HomeVel = 1m,
                HomeZeroOffset = 0.5m
            };

            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone. It carries over the flag and the current values but
        /// rebuilds _defaults from the fixed literals, so defaults are never taken from the source.
        /// </summary>
        internal HomeSettings(HomeSettings source)
         : base(DeviceSettingsSectionIDs.HomeSettings, DeviceSettingsUseType.UseEitherSettings, "Home", ReadWriteOptions.All)
        {
            UsePersistedValues = source.UsePersistedValues;

            _defaults = new HomeSettingsData
            {
                HomeDir = MOT_TravelDirection.MOT_Forwards,
                HomeLimitSwitch = MOT_HomeLimitSwitchDirection.MOT_ReverseLimitSwitch,
                HomeVel = 1m,
                HomeZeroOffset = 0.5m
            };

            _data = source._data;
        }

        internal bool UsePersistedValues
        {
            get;
            private set;
        }

        /// <summary>
        /// Acts only when mergeType is UseFileSettings and the stored section is a HomeSettings;
        /// any other type or option leaves _data unchanged. With UsePersistedValues true and a
        /// MergeLoadedSettings merge, only HomeVel is replaced, and the current direction, limit
        /// switch and zero offset survive.
        /// </summary>
        internal override void MergeSettings(DeviceSettingsSectionBase storedDeviceSettings, DeviceSettingsUseOptionType mergeType, MergeMode mergeMode)
        {
            if (DeviceSettingsUseOptionType.UseFileSettings == mergeType)
            {
                HomeSettings fileSettings = storedDeviceSettings as HomeSettings;
                if (fileSettings != null)
                {
                    // HomeVelocity is always taken from the file.
                    _data.HomeVel = fileSettings._data.HomeVel;

                    // User may want to override persisted HomeOffsetDistance
                    if (!UsePersistedValues || mergeMode == MergeMode.MergeModifiedSettings)
                    {
                        _data.HomeZeroOffset = fileSettings._data.HomeZeroOffset;
                        _data.HomeDir = fileSettings._data.HomeDir;
                        _data.HomeLimitSwitch = fileSettings._data.HomeLimitSwitch;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all four values at once from another HomeSettings and ignores its
        /// UsePersistedValues flag. A source of any other type leaves this section as it is.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            HomeSettings sourceHome = source as HomeSettings;
            if (null != sourceHome)
            {
                _data = sourceHome._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new HomeSettings(this);
        }

        public enum MOT_TravelDirection
            : short
        {
            MOT_TravelDirectionDisabled = 0,
            MOT_Forwards = 1,
            MOT_Reverse = 2,
        };


        public enum MOT_HomeLimitSwitchDirection
            : short
        {
            MOT_LimitSwitchDirectionUndefined = 0,
            MOT_ReverseLimitSwitch = 1,
            MOT_ForwardLimitSwitch = 4,
        };

        public MOT_TravelDirection HomeDir { get { return _data.HomeDir; } set { _data.HomeDir = value; } }
        public MOT_HomeLimitSwitchDirection HomeLimitSwitch { get { return _data.HomeLimitSwitch; } set { _data.HomeLimitSwitch = value; } }
        public decimal HomeVel { get { return _data.HomeVel; } set { _data.HomeVel = value; } }
        public decimal HomeZeroOffset { get { return _data.HomeZeroOffset; } set { _data.HomeZeroOffset = value; } }

        /// <summary>
        /// Value type: assigning it copies all four fields, which is what keeps the copies made by
        /// Copy, Clone, ResetSettings and Data independent of each other.
        /// </summary>
        public struct HomeSettingsData
        {
            public MOT_TravelDirection HomeDir;
            public MOT_HomeLimitSwitchDirection HomeLimitSwitch;
            public decimal HomeVel;
            public decimal HomeZeroOffset;
        }

        /// <summary>
        /// When overload is true nothing is added. Otherwise each of the four values goes to
        /// AddOrReplace under its field name.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("HomeDir", _data.HomeDir);
                logCollection.AddOrReplace("HomeLimitSwitch", _data.HomeLimitSwitch);
                logCollection.AddOrReplace("HomeVel", _data.HomeVel);
                logCollection.AddOrReplace("HomeZeroOffset", _data.HomeZeroOffset);
            }
        }

        /// <summary>
        /// Returns false and leaves data untouched when the child element named by Name ("Home") is
        /// absent. When UsePersistedValues is true, only HomeVel is read, so direction, limit
        /// switch and zero offset keep whatever data held on entry.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref HomeSettingsData data, HomeSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementHome = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (elementHome != null)
            {
                if (!UsePersistedValues)
                {
                    // User may want to not use the persisted values
                    data.HomeDir = ReadValue<MOT_TravelDirection>(elementHome, "HomeDir", defaults.HomeDir);
                    data.HomeLimitSwitch = ReadValue<MOT_HomeLimitSwitchDirection>(elementHome, "HomeLimitSwitch", defaults.HomeLimitSwitch);
                    data.HomeZeroOffset = ReadValue<decimal>(elementHome, "HomeZeroOffset", defaults.HomeZeroOffset);
                }

                data.HomeVel = ReadValue<decimal>(elementHome, "HomeVel", defaults.HomeVel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors ReadSettings: with UsePersistedValues true, only HomeVel is handed to
        /// WriteValue, and the other three fields are not written by this call.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, HomeSettingsData data, HomeSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementHome = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (elementHome != null)
            {
                if (!UsePersistedValues)
                {
                    WriteValue(elementHome, "HomeDir", data.HomeDir, defaults.HomeDir);
                    WriteValue(elementHome, "HomeLimitSwitch", data.HomeLimitSwitch, defaults.HomeLimitSwitch);
                    WriteValue(elementHome, "HomeZeroOffset", data.HomeZeroOffset, defaults.HomeZeroOffset);
                }

                WriteValue(elementHome, "HomeVel", data.HomeVel, defaults.HomeVel);
            }
        }

        /// <summary>
        /// Restores every field from _defaults, including HomeVel, regardless of
        /// UsePersistedValues.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct Equals compares field by field, and decimal equality ignores scale, so 1.0 and 1
        /// count as equal.
        /// </summary>
        protected internal override bool Compare(HomeSettingsData data, HomeSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the current values; changing the result does not change this section.
        /// </summary>
        internal HomeSettingsData Data() { return _data; }

    }
}
