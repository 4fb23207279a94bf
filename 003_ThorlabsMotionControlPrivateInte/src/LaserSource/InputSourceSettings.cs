using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// Stores which input source is in use. The default is software only, and it is saved under the
    /// "InputSourceSettings" element.
    /// </summary>
    public class InputSourceSettings : StdDeviceSettings<InputSourceSettings.LS_InputSourceFlags>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="InputSourceSettings"/> class.
        /// </summary>
        internal InputSourceSettings()
            : base(DeviceSettingsSectionIDs.LaserInputSourceSettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "InputSourceSettings",
                   ReadWriteOptions.All)
        {
            _defaults = LS_InputSourceFlags.LS_SoftwareOnly;
            _data = LS_InputSourceFlags.LS_SoftwareOnly;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="InputSourceSettings"/> class as a copy from another instance.
        /// </summary>
        internal InputSourceSettings(InputSourceSettings source)
            : base(DeviceSettingsSectionIDs.LaserInputSourceSettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "InputSourceSettings",
                   ReadWriteOptions.All)
        {
            _defaults = LS_InputSourceFlags.LS_SoftwareOnly;
            // Only the current value is copied; the defaults are always reset to software only.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is of a different type or is null, nothing happens.
            var opSource = source as InputSourceSettings;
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
            return new InputSourceSettings(this);
        }


        /// <summary>
        /// This is the input source
        /// </summary>
        public LS_InputSourceFlags InputSource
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
            // This section writes no log entry when only overloaded values are wanted.
            if (!overload)
            {
                logCollection.AddOrReplace("InputSource", _data);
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
        protected internal override bool ReadSettings(XmlElement xmlElement, ref LS_InputSourceFlags data, LS_InputSourceFlags defaults, bool overrideSettings)
        {
            // A missing element gives false and leaves data unchanged; a missing value inside an
            // element that exists falls back to defaults.
            XmlElement clawControlSettings = xmlElement.GetChildElement(Name);
            if (clawControlSettings != null)
            {
                // The value is not checked, so a number outside the members below is
                // kept as it is.
                data = ReadValue(clawControlSettings, "InputSource", defaults);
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
        protected internal override void WriteSettings(XmlElement xmlElement, LS_InputSourceFlags data, LS_InputSourceFlags defaults, bool overrideSettings)
        {
            // The element is created when it does not already exist.
            XmlElement clawControlSettings = xmlElement.GetChildElement(Name, true);

            if (clawControlSettings != null)
            {
                WriteValue(clawControlSettings, "InputSource", data, defaults);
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
        protected internal override bool Compare(LS_InputSourceFlags data, LS_InputSourceFlags defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Used to indicate which device we should look for Input Source event triggers
        /// </summary>
        public enum LS_InputSourceFlags : ushort
        {
            LS_SoftwareOnly = 0x00,
            LS_ExternalSignal = 0x01,
            LS_WheelAndSoftware = 0x04
        };
    }
}
