namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.PrivateInternal.Internal;

    /// <summary>
    /// Device settings manager for calibration settings. 
    /// </summary>
    public class CalibrationSettings : StdDeviceSettings<CalibrationSettings.CalibrationSettingsData>
    {
        #region local variables
        /// <summary>
        /// Value type, so the assignments in the copy constructor, Copy and ResetSettings copy both
        /// fields. The string is shared by reference, and strings cannot be changed in place.
        /// </summary>
        public struct CalibrationSettingsData
        {
            public bool Enabled; // {0 - False, 1 - True}.
            public String Path; // The location where the system should search for calibration files
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        internal CalibrationSettings()
            : base
              (
                  DeviceSettingsSectionIDs.CalibrationData,
                  DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings,
                  "Calibration",
                  ReadWriteOptions.All
              )
        {
            // Defaults are held per instance. ResetSettings restores exactly these values:
            // calibration off and an empty search path.
            _defaults = new CalibrationSettingsData() {Enabled=false, Path="" };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source object.</param>
        internal CalibrationSettings(CalibrationSettings source)
            : base
            (
                DeviceSettingsSectionIDs.CalibrationData,
                DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings,
                "Calibration",
                ReadWriteOptions.All
            )
        {
            _defaults = new CalibrationSettingsData() { Enabled = false, Path = "" };
            // Only the data is copied from the source. Defaults are rebuilt above, so a clone
            // starts from the same factory values as a fresh instance.
            _data = source._data;
        }

        /// <summary>
        /// Copy to this object.
        /// </summary>
        /// <param name="source">Source object.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The "as" cast yields null for any other section type. The copy is then skipped
            // silently, leaving this object unchanged.
            CalibrationSettings src = source as CalibrationSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns><see cref="DeviceSettingsSectionBase"/></returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new CalibrationSettings(this);
        }


        #region Device Settings

        //Parameter only available in Calibration mode
        /// <summary>
        /// Is Calibration mode enabled
        /// <para>When enabled the calibration data is used to convert from the device internal units and real world values</para>
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _data.Enabled;
            }
            set
            {
                _data.Enabled = value;
            }
        }

        //Parameter only available in Calibration mode
        /// <summary>
        /// The path to the directory that is searched to find calibration files associated with attached devices. 
        /// </summary>
        public String Path
        {
            get
            {
                return _data.Path;
            }
            set
            {
                _data.Path = value;
            }
        }


        #endregion

        #region DeviceSettingsSectionBase implementation

        /// <summary>
        /// Log our settings to the provided log collection.
        /// </summary>
        /// <param name="logCollection"><see cref="Dictionary<string, object>"/> of settings to be logged.</param>
        /// <param name="overload">When <c>true</c> add "overload" to the name of the device being logged.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is logged when overload is true, so these keys appear only in the plain log.
            if (!overload)
            {
                logCollection.AddOrReplace("Enabled", _data.Enabled);
                logCollection.AddOrReplace("Path", _data.Path);
            }
        }


        /// <summary>
        /// Parse xml to get our settings.
        /// </summary>
        /// <param name="xmlElement">xml section that contains our settings information.</param>
        /// <param name="data">Current settings</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set all members are updated with a value either from settings or default</param>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref CalibrationSettingsData data, CalibrationSettingsData defaults, bool overrideSettings)
        {
            // With false, no element is created. A file without a "Calibration" section leaves
            // data untouched and returns false.
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if (element != null)
            {
                // Each missing child falls back to the default on its own, so a partial section
                // still fills every field.
                data.Enabled = ReadValue<bool>(element, "Enabled", defaults.Enabled);
                data.Path = ReadString(element, "Path", defaults.Path);

                return true;
            }
            return false;
        }


        /// <summary>
        /// Write our settings to XML.
        /// </summary>
        /// <param name="xmlElement">xml section that will hold our our settings.</param>
        /// <param name="data">Current data</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set then write all information.</param>
        protected internal override void WriteSettings(XmlElement xmlElement, CalibrationSettingsData data, CalibrationSettingsData defaults, bool overrideSettings)
        {
            // With true, the section element is created if absent, so writing always has a target.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                // Defaults are passed beside the value so the writer can compare the two when
                // deciding what to emit.
                WriteValue<bool>(element, "Enabled", data.Enabled, defaults.Enabled);
                WriteValue(element, "Path", data.Path, defaults.Path);
            }
        }

        /// <summary>
        /// Reset all settings back to factory defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }


        /// <summary>
        /// Compare current data to provided data.
        /// </summary>
        /// <param name="data">Data being compared to current data.</param>
        /// <param name="defaults">Default data</param>
        /// <returns></returns>
        protected internal override bool Compare(CalibrationSettingsData data, CalibrationSettingsData defaults)
        {
            // Field-by-field value equality of the two structs. Path is compared as string
            // content.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Returns a copy of the struct. Changing the result does not change this section.
        /// </summary>
        internal CalibrationSettingsData Data()
        {
            return _data;
        }


        #endregion

    }
}
