using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// Holds the jog step size as a decimal, with a default of 0.1. It uses the same section ID and
    /// element name ("ControlSettings") as LaserControlSettings.
    /// </summary>
    public class ControlSettings : StdDeviceSettings<decimal>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="ControlSettings"/> class.
        /// </summary>
        internal ControlSettings()
            : base(DeviceSettingsSectionIDs.LaserControlSettings,
                   DeviceSettingsUseType.OnlyUseFileSettings,
                   "ControlSettings",
                   ReadWriteOptions.All)
        {
            // Because the value is a decimal, 0.1 is held exactly, with no binary rounding.
            _defaults = 0.1m;
            _data = 0.1m;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="ControlSettings"/> class as a copy from another instance.
        /// </summary>
        internal ControlSettings(ControlSettings source)
            : base(DeviceSettingsSectionIDs.LaserControlSettings,
                   DeviceSettingsUseType.OnlyUseFileSettings,
                   "ControlSettings",
                   ReadWriteOptions.All)
        {
            _defaults = 0.1m;
            // Only the current step size is copied; the defaults stay at 0.1.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is of another type or is null, nothing happens.
            var opSource = source as ControlSettings;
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
            return new ControlSettings(this);
        }


        /// <summary>
        /// This is the jog step Increment in mA
        /// </summary>
        public decimal JogStepSize
        {
            get
            {
                return _data;
            }
            // The value is accepted without a check, so zero and negative step sizes are stored.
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
                logCollection.AddOrReplace("JogStepSize", _data);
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
        protected internal override bool ReadSettings(XmlElement xmlElement, ref decimal data, decimal defaults, bool overrideSettings)
        {
            // A missing element gives false and leaves data unchanged.
            XmlElement laserControlSettings = xmlElement.GetChildElement(Name);
            if (laserControlSettings != null)
            {
                data = ReadValue(laserControlSettings, "JogStepSize", defaults);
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
        protected internal override void WriteSettings(XmlElement xmlElement, decimal data, decimal defaults, bool overrideSettings)
        {
            // The element is created when it does not already exist.
            XmlElement laserControlSettings = xmlElement.GetChildElement(Name, true);

            if (laserControlSettings != null)
            {
                WriteValue(laserControlSettings, "JogStepSize", data, defaults);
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
        protected internal override bool Compare(decimal data, decimal defaults)
        {
            return data.Equals(defaults);
        }
    }
}
