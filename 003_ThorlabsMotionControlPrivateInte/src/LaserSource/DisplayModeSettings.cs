using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// Holds which units the panel display shows. The default is milliwatts, and it is saved under
    /// "DisplayModeSettings".
    /// </summary>
    public class DisplayModeSettings : StdDeviceSettings<DisplayModeSettings.LS_DisplayUnits>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="DisplayModeSettings"/> class.
        /// </summary>
        internal DisplayModeSettings()
            : base(DeviceSettingsSectionIDs.LaserDisplayModeSetting,
                   DeviceSettingsUseType.UseEitherSettings,
                   "DisplayModeSettings",
                   ReadWriteOptions.All)
        {
            // The default is LS_mWatts, which has the value 2 because the enum starts counting at
            // 1.
            _defaults = LS_DisplayUnits.LS_mWatts;
            _data = LS_DisplayUnits.LS_mWatts;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="DisplayModeSettings"/> class as a copy from another instance.
        /// </summary>
        internal DisplayModeSettings(DisplayModeSettings source)
            : base(DeviceSettingsSectionIDs.LaserDisplayModeSetting,
                   DeviceSettingsUseType.UseEitherSettings,
                   "DisplayModeSettings",
                   ReadWriteOptions.All)
        {
            _defaults = LS_DisplayUnits.LS_mWatts;
            // Only the current value is copied; the defaults stay at milliwatts.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is of another type or is null, nothing happens.
            var opSource = source as DisplayModeSettings;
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
            return new DisplayModeSettings(this);
        }


        /// <summary>
        /// This is the display mode (Amps, Watts etc)
        /// </summary>
        public LS_DisplayUnits DisplayMode
        {
            get
            {
                return _data;
            }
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
                logCollection.AddOrReplace("DisplayMode", _data);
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
        protected internal override bool ReadSettings(XmlElement xmlElement, ref LS_DisplayUnits data, LS_DisplayUnits defaults, bool overrideSettings)
        {
            // A missing element gives false and leaves data unchanged.
            XmlElement clawControlSettings = xmlElement.GetChildElement(Name);
            if (clawControlSettings != null)
            {
                // The value is not checked, so 0 or 4 would be kept even
                // though they are not members.
                data = ReadValue(clawControlSettings, "DisplayMode", defaults);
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
        protected internal override void WriteSettings(XmlElement xmlElement, LS_DisplayUnits data, LS_DisplayUnits defaults, bool overrideSettings)
        {
            // The element is created when it does not already exist.
            XmlElement clawControlSettings = xmlElement.GetChildElement(Name, true);

            if (clawControlSettings != null)
            {
                WriteValue(clawControlSettings, "DisplayMode", data, defaults);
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
        protected internal override bool Compare(LS_DisplayUnits data, LS_DisplayUnits defaults)
        {
            return data.Equals(defaults);
        }


        /// <summary>
        /// Used to indicate the display unit modes for the top of the panel
        /// </summary>
        public enum LS_DisplayUnits : ushort
        {
            LS_mAmps = 1,
            LS_mWatts,
            LS_mDb
        };

    }
}
