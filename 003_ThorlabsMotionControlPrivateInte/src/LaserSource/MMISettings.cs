using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// Holds the MMI display intensity inside a struct, saved under the "KCubeMMI" element. The
    /// default is 60.
    /// </summary>
    public class MMISettings : StdDeviceSettings<MMISettings.MMISettingsData>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="MMISettings"/> class.
        /// </summary>
        internal MMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI,
                   DeviceSettingsUseType.UseEitherSettings,
                   "KCubeMMI",
                   ReadWriteOptions.All)
        {
            // MMISettingsData is a struct, so the field is set on the default in place, and the
            // assignment below copies the whole default into _data.
            _defaults._displayIntensity = 60;
            _data = _defaults;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="MMISettings"/> class as a copy from another instance.
        /// </summary>
        internal MMISettings(MMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI,
                   DeviceSettingsUseType.UseEitherSettings,
                   "KCubeMMI",
                   ReadWriteOptions.All)
        {
            _defaults._displayIntensity = 60;
            // Only the data is copied; the defaults are reset to 60.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is of another type or is null, nothing happens.
            var opSource = source as MMISettings;
            if (opSource != null)
            {
                _data = opSource._data;
            }
        }

        /// <summary>
        /// Create a copy of a SettingsData subsection
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new MMISettings(this);
        }


        /// <summary>
        /// This is the display intensity in percentage
        /// </summary>
        public ushort DisplayIntensity
        {
            get
            {
                return _data._displayIntensity;
            }
            // Because _data is a struct field, this changes the stored value directly rather than
            // a copy of it.
            set
            {
                _data._displayIntensity = value;
            }
        }

        /// <summary>
        /// Allow the device settings to write into the specified log dictionary
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if true then subsection should only print details of
        /// settings have been overloaded from the config file default e.g. its not worth writing the values
        /// to a log if they match those that a device was initialised from</param>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection, bool overload)
        {
            // No log entry is written when only overloaded values are wanted.
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data._displayIntensity);
            }
        }

        /// <summary>
        /// Read the settings for this instance from the settings file.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the instance settings.</param>
        /// <param name="data">Instance to update with read data</param>
        /// <param name="defaults">The defaults to fallback on if individual values can't be read.</param>
        /// <param name="overrideSettings">Reads the settings as override in an ini file.</param>
        /// <returns>true if settings read.</returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // A missing element gives false and leaves data unchanged; otherwise only the
            // intensity field is updated.
            XmlElement mmiSettings = xmlElement.GetChildElement(Name);
            if (mmiSettings != null)
            {
                data._displayIntensity = ReadValue(mmiSettings, "DisplayIntensity", defaults._displayIntensity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Write the settings for this instance to the settings file.
        /// </summary>
        /// <param name="xmlElement">The XmlElement containing the instance settings.</param>
        /// <param name="data">Data to write</param>
        /// <param name="defaults">Default data to compare against or fallback on</param>
        /// <param name="overrideSettings">Reads the settings as override in an ini file.</param>
        /// <remarks>This method does nothing if the write-settings are off in the UserSettings.config file.</remarks>
        protected internal override void WriteSettings(XmlElement xmlElement, MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // The element is created when it does not already exist.
            XmlElement mmiSettings = xmlElement.GetChildElement(Name, true);

            if (mmiSettings != null)
            {
                WriteValue(mmiSettings, "DisplayIntensity", data._displayIntensity, defaults._displayIntensity);
            }
        }

        /// <summary>
        /// Reset the SettingsData instance to its default values.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compare the data with another instance to see if they are the same or not.
        /// </summary>
        protected internal override bool Compare(MMISettingsData data, MMISettingsData defaults)
        {
            // This uses the default struct Equals, which compares the fields one by one; at
            // present there is only the intensity field.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Gets the MMI settings data
        /// </summary>
        internal MMISettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// structure for storing MMI settings
        /// </summary>
        public struct MMISettingsData
        {
            public ushort _displayIntensity;
        }

    }
}
