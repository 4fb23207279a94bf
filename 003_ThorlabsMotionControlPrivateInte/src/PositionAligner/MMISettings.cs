/*
 * Holds the four display settings of a position aligner section stored under QuadDisplaySettings,
 * kept in one value-type struct so that copying, resetting and comparing are whole-struct
 * assignments or Equals calls. The StdDeviceSettings base drives the generic flow, and this class
 * supplies the fixed defaults, the XML read and write of each field against a child element named
 * by Name, and the log entries. Fresh instances and copies both rebuild the same defaults, while
 * _data either starts from them or is taken from a source.
 */
using System;
using System.Collections.Generic;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    public class MMISettings : StdDeviceSettings<MMISettings.MMISettingsData>
    {
        #region MMISettingsData

        /// <summary>
        /// Because it is a struct of four shorts, assigning it copies every field, so instances
        /// never share display state, and Equals compares all four fields by value.
        /// </summary>
        public struct MMISettingsData
        {
            public short DisplayIntensity;
            public short DisplayMode;
            public short DisplayTimeout;
            public short DisplayDimIntensity;
        }
        #endregion

        #region Construction

        internal MMISettings()
            : base(DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            // Defaults are intensity 60, mode 0, dim intensity 2 and timeout 10, and ResetSettings
            // returns to exactly these values.
            _defaults = new MMISettingsData { DisplayIntensity = 60, DisplayMode = 0, DisplayDimIntensity = 2,  DisplayTimeout= 10 };

            // Initialise MMI settings from defaults
            _data = _defaults;
        }


        internal MMISettings(MMISettings source)
            : base(DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            // The defaults are rebuilt rather than taken from source, so only the current values
            // are copied.
            _defaults = new MMISettingsData { DisplayIntensity = 60, DisplayMode = 0 , DisplayDimIntensity = 2, DisplayTimeout = 10};

            // Initialise MMI settings from the source
            _data = source._data;
        }

        #endregion

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            MMISettings typeSource = source as MMISettings;

            // A source of any other type is ignored, and the current values stay as they are.
            if (typeSource != null)
            {
                // copy current data from the source filter
                _data = typeSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            // The clone gets its own copy of the struct, so later changes on either side don't
            // reach the other.
            return new MMISettings(this);
        }

        /// <summary>
        /// The setters store any Int16 without range checks.
        /// </summary>
        public Int16 DisplayMode
        {
            get { return _data.DisplayMode; }
            set { _data.DisplayMode = value; }
        }

        public Int16 DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        public Int16 DisplayTimeout
        {
            get { return _data.DisplayTimeout; }
            set
            { _data.DisplayTimeout = value; }
        }

        public Int16 DisplayDimIntensity
        {
            get { return _data.DisplayDimIntensity; }
            set
            { _data.DisplayDimIntensity = value; }
        }

        
        #region Parsing

        /// <summary>
        /// Append current device settings to dictionary
        /// </summary>
        /// <param name="logCollection">Log collection to populate</param>
        /// <param name="overload">True if called external to the device, false if self reporting device.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true; otherwise AddOrReplace overwrites keys left
            // by an earlier call.
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
                logCollection.AddOrReplace("DisplayTimeout", _data.DisplayTimeout);
                logCollection.AddOrReplace("DisplayDimIntensity", _data.DisplayDimIntensity);
                logCollection.AddOrReplace("DisplayMode", _data.DisplayMode);
            }
        }


        protected internal override bool ReadSettings(XmlElement xmlElement, ref MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // When the child element is absent, the method returns false and leaves data
            // unchanged; otherwise each field is read with its matching default passed in.
            XmlElement unitsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (unitsElement != null)
            {
                data.DisplayIntensity = ReadValue(unitsElement, "DisplayIntensity", defaults.DisplayIntensity);
                data.DisplayTimeout = ReadValue(unitsElement, "DisplayTimeout", defaults.DisplayTimeout);
                data.DisplayDimIntensity = ReadValue(unitsElement, "DisplayDimIntensity", defaults.DisplayDimIntensity);
                data.DisplayMode = ReadValue(unitsElement, "DisplayMode", defaults.DisplayMode);
                return (true);
            }

            return (false);
        }

        protected internal override void WriteSettings(XmlElement xmlElement, MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // The field names must match those ReadSettings looks for, or saved values are not
            // picked up on reload.
            XmlElement unitsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (unitsElement != null)
            {
                WriteValue(unitsElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity, 4);
                WriteValue(unitsElement, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout, 4);
                WriteValue(unitsElement, "DisplayDimIntensity", data.DisplayDimIntensity, defaults.DisplayDimIntensity, 4);
                WriteValue(unitsElement, "DisplayMode", data.DisplayMode, defaults.DisplayMode, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }


        /// <summary>
        /// Returns true only when all four fields equal the defaults; for example, intensity 60
        /// with timeout 11 gives false.
        /// </summary>
        protected internal override bool Compare(MMISettingsData data, MMISettingsData defaults)
        {
            return (data.Equals(defaults));
        }


        #endregion
    }
}
