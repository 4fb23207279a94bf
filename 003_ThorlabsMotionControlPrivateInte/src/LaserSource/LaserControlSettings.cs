using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;


namespace Thorlabs.MotionControl.PrivateInternal.LaserSource
{
    /// <summary>
    /// This class handles the saving and retrieval of the device operation mode (constant current or power)
    /// </summary>
    public class LaserControlSettings : StdDeviceSettings<LaserControlSettings.KLS_LaserControlModes>
    {
        /// <summary>
        /// initialises a new instance of the <see cref="LaserControlSettings"/> class.
        /// </summary>
        internal LaserControlSettings()
            : base(DeviceSettingsSectionIDs.LaserControlSettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "ControlSettings",
                   ReadWriteOptions.All)
        {
            // Constant power is the default, and the mode goes back to it on ResetSettings.
            _defaults = KLS_LaserControlModes.KLS_ConstantPower;
            _data = KLS_LaserControlModes.KLS_ConstantPower;
        }

        /// <summary>
        /// initialises a new instance of the <see cref="LaserControlSettings"/> class as a copy from another instance.
        /// </summary>
        internal LaserControlSettings(LaserControlSettings source)
            : base(DeviceSettingsSectionIDs.LaserControlSettings,
                   DeviceSettingsUseType.UseEitherSettings,
                   "ControlSettings",
                   ReadWriteOptions.All)
        {
            _defaults = KLS_LaserControlModes.KLS_ConstantPower;
            // Only the current mode is copied; the defaults are always set back to constant power
            // and are never taken from the source.
            _data = source._data;
        }

        /// <summary>
        /// Makes a copy of a source SettingsData subsection
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // If the source is not a LaserControlSettings, including when it is null, nothing
            // happens and the current mode stays as it was.
            var opSource = source as LaserControlSettings;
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
            return new LaserControlSettings(this);
        }


        /// <summary>
        /// This is the property that the controller uses to get / set the operating mode
        /// </summary>
        public KLS_LaserControlModes OperatingMode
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
            // The mode is logged only when a full listing is asked for. An overload-only listing
            // leaves this section out entirely, even if the mode differs from the default.
            if (!overload)
            {
                logCollection.AddOrReplace("Operating mode", _data);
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
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KLS_LaserControlModes data, KLS_LaserControlModes defaults, bool overrideSettings)
        {
            // If there is no element named after this section, the method returns false and data
            // is left unchanged.
            XmlElement controlSettings = xmlElement.GetChildElement(Name);
            if (controlSettings != null)
            {
                // The value read is not checked, so a number that has no matching
                // member stays in data as an undefined mode.
                data = ReadValue(controlSettings, "OperatingMode", defaults);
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
        protected internal override void WriteSettings(XmlElement xmlElement, KLS_LaserControlModes data, KLS_LaserControlModes defaults, bool overrideSettings)
        {
            // Passing true makes GetChildElement create the section element when it is absent.
            XmlElement controlSettings = xmlElement.GetChildElement(Name, true);

            if (controlSettings != null)
            {
                WriteValue(controlSettings, "OperatingMode", data, defaults);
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
        protected internal override bool Compare(KLS_LaserControlModes data, KLS_LaserControlModes defaults)
        {
            // Returns true only when the two modes are equal.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Used when setting the operating mode
        /// </summary>
        public enum KLS_LaserControlModes : ushort
        {
            /// <summary>
            /// These numeric values are written to and read back from the settings file, so they
            /// must not be changed.
            /// </summary>
            KLS_ConstantPower = 0x00,
            KLS_ConstantCurrent = 0x01
        }
    }
}
