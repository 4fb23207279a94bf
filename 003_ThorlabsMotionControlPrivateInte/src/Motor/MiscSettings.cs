/*
 * Stores a three-field settings section as a struct and moves it between memory, XML and a log
 * dictionary. The base is given OnlyUseFileSettings, unlike the trigger parameters section, which
 * passes UseEitherSettings. Defaults live in their own struct so ResetSettings can restore them,
 * while Clone, Copy and Data all work on by-value copies of the live struct.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class MiscSettings : StdDeviceSettings<MiscSettings.MiscSettingsData>
    {
        #region Constructors


        internal MiscSettings()
            : base(DeviceSettingsSectionIDs.MiscSettings, DeviceSettingsUseType.OnlyUseFileSettings, "Misc", ReadWriteOptions.All)
        {
            // The defaults are a backlash distance of 1000, a move factor of 1000 and a rest
            // factor of 10000. The assignment below copies them into _data, so later setters never
            // alter _defaults.
            _defaults = new MiscSettingsData
            {
                BacklashDist = 1000,
                MoveFactor = 1000,
                RestFactor = 10000
            };
            _data = _defaults;
        }

        /// <summary>
        /// This constructor, used by Clone, gives the same defaults, but _data becomes a by-value
        /// copy of the source's current settings.
        /// </summary>
        internal MiscSettings(MiscSettings source)
            : base(DeviceSettingsSectionIDs.MiscSettings, DeviceSettingsUseType.OnlyUseFileSettings, "Misc", ReadWriteOptions.All)
        {
            _defaults = new MiscSettingsData
            {
                BacklashDist = 1000,
                MoveFactor = 1000,
                RestFactor = 10000
            };
            _data = source._data;
        }

        /// <summary>
        /// Only another MiscSettings is copied from; any other section type, or null, is ignored.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            MiscSettings settings = source as MiscSettings;
            if (settings != null)
            {
                _data = settings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new MiscSettings(this);
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Setters modify _data in place, so a change shows in later LogSettings, Data and
        /// ResetSettings-free reads of this instance.
        /// </summary>
        public decimal BacklashDist
        {
            get { return _data.BacklashDist; }
            set { _data.BacklashDist = value; }
        }

        public int MoveFactor
        {
            get { return _data.MoveFactor; }
            set { _data.MoveFactor = value; }
        }

        public int RestFactor
        {
            get { return _data.RestFactor; }
            set { _data.RestFactor = value; }
        }

        #endregion // Properties
        #region StdDeviceSettingsMethods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("BacklashDist", _data.BacklashDist);
                logCollection.AddOrReplace("MoveFactor", _data.MoveFactor);
                logCollection.AddOrReplace("RestFactor", _data.RestFactor);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref MiscSettingsData data, MiscSettingsData defaults, bool overrideSettings)
        {
            // When the section element is missing, the method returns false and data is left
            // untouched. Otherwise each field is taken through ReadValue with its own default.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (null != element)
            {
                data.BacklashDist = ReadValue(element, "BacklashDist", defaults.BacklashDist);
                data.MoveFactor = ReadValue(element, "MoveFactor", defaults.MoveFactor);
                data.RestFactor = ReadValue(element, "RestFactor", defaults.RestFactor);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, MiscSettingsData data, MiscSettingsData defaults, bool overrideSettings)
        {
            // Don't know of the section exists.  For now, assume it doesn't and we need to create it, otherwise we're just doing more writes than we have to do
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                // Each value is written together with its default.
                WriteValue(element, "BacklashDist", data.BacklashDist, defaults.BacklashDist);
                WriteValue(element, "MoveFactor", data.MoveFactor, defaults.MoveFactor);
                WriteValue(element, "RestFactor", data.RestFactor, defaults.RestFactor);
            }
        }

        protected internal override void ResetSettings()
        {
            // The stored defaults are copied back by value, replacing all three fields at once.
            _data = _defaults;
        }

        protected internal override bool Compare(MiscSettingsData data, MiscSettingsData defaults)
        {
            // This returns true only when all three fields equal the defaults, by the struct's
            // value equality.
            return data.Equals(defaults);
        }
        #endregion // StdDeviceSettingsMethods

        #region Internal Members

        internal MiscSettingsData Data()
        {
            // A copy is returned, so edits to the result do not change this section.
            return _data;
        }
        #endregion // Internal Members


        #region iDataSettings Section Specific Structs

        public struct MiscSettingsData
        {
            public decimal BacklashDist;
            public int MoveFactor;
            public int RestFactor;
        }
        #endregion // iDataSettings Section Specific Structs
    }
}
