using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// Holds the laser display intensity as a bare uint; the comment on the property below
    /// describes it as a percentage. The default is 75.
    /// </summary>
    public class DisplaySettings : StdDeviceSettings<uint>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="DisplaySettings"/> class.
        /// </summary>
        internal DisplaySettings()
            : base(DeviceSettingsSectionIDs.LaserDisplaySettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "DisplaySettings",
                   ReadWriteOptions.All)
        {
            // Default of 75; ResetSettings goes back to this value.
            _defaults = 75;
            _data = 75;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="DisplaySettings"/> class as a copy from another instance.
        /// </summary>
        internal DisplaySettings(DisplaySettings source)
            : base(DeviceSettingsSectionIDs.LaserDisplaySettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "DisplaySettings",
                   ReadWriteOptions.All)
        {
            _defaults = 75;
            // Only the current intensity is copied, and the defaults are fixed at 75.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is of another type or is null, nothing happens.
            var opSource = source as DisplaySettings;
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
            return new DisplaySettings(this);
        }


        /// <summary>
        /// This is the display LED intensity in percentages
        /// </summary>
        public uint DisplayIntensity
        {
            get
            {
                return _data;
            }
            // The value is stored without a range check, so values above 100 are kept.
            set
            {
                _data = value;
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
                logCollection.AddOrReplace("DisplayIntensity", _data);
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
        protected internal override bool ReadSettings(XmlElement xmlElement, ref uint data, uint defaults, bool overrideSettings)
        {
            // A missing element gives false and leaves data unchanged.
            XmlElement laserControlSettings = xmlElement.GetChildElement(Name);
            if (laserControlSettings != null)
            {
                // The read value is kept without a range check.
                data = ReadValue(laserControlSettings, "DisplayIntensity", defaults);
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
        protected internal override void WriteSettings(XmlElement xmlElement, uint data, uint defaults, bool overrideSettings)
        {
            // The element is created when it does not already exist.
            XmlElement laserControlSettings = xmlElement.GetChildElement(Name, true);

            if (laserControlSettings != null)
            {
                WriteValue(laserControlSettings, "DisplayIntensity", data, defaults);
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
        protected internal override bool Compare(uint data, uint defaults)
        {
            return data.Equals(defaults);
        }
    }
}
