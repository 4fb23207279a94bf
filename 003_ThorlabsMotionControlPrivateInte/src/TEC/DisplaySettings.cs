namespace Thorlabs.MotionControl.PrivateInternal.TEC
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Control settings for a Temperature controller.
    /// </summary>
    public class DisplaySettings : StdDeviceSettings<UInt32>
    {
        #region constructor

        /// <summary>
        /// Forward definition of the SettingsBase type, required for the DeviceSettingsFactory to work.
        /// </summary>
        internal DisplaySettings()
            : base(
                DeviceSettingsSectionIDs.TECDisplaySettings,
                DeviceSettingsUseType.UseEitherSettings,
                "DisplaySettings",
                ReadWriteOptions.All
            )
        {
            // The default display intensity is 100. The same constant seeds both the defaults and
            // the current value.
            _defaults = DISPLAY_INTENSITY;

            _data = DISPLAY_INTENSITY;
        }

        /// <summary>
        /// Copy constructor used by Clone. The section ID and the XML name must match the
        /// parameterless constructor's.
        /// </summary>
        internal DisplaySettings(DisplaySettings source)
            : base(
                DeviceSettingsSectionIDs.TECDisplaySettings,
                DeviceSettingsUseType.UseEitherSettings,
                "DisplaySettings",
                ReadWriteOptions.All
            )
        {
            _defaults = DISPLAY_INTENSITY;

            // Copies the intensity value. The default stays at 100.
            _data = source._data;
        }

        #endregion

        #region Cloning

        /// <summary>
        /// A source of another type, or null, leaves the intensity unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplaySettings s = source as DisplaySettings;
            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }
        #endregion

        #region Public Settings Properties

        // Public accessors to the settings data.

        /// <summary>
        /// Display intensity.
        /// </summary>
        public UInt32 DisplayIntensity {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
            }
        }
      #endregion            
        
        #region Public methods

        /// <summary>
        /// Writes the Device settings to the event log.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">true to overload the settings</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // The key matches the XML element name "DisplayIntensity".
                logCollection.AddOrReplace("DisplayIntensity", _data);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the device settings.
        /// </summary>
        protected internal override Boolean ReadSettings(XmlElement xmlElement, ref UInt32 data, UInt32 defaults, Boolean overrideSettings)
        {
            // Passing false means a missing "DisplaySettings" element is not created and the
            // method returns false.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, false);

            if (xmlChildElement != null)
            {
                // Uses the default when "DisplayIntensity" is absent. No range check is applied to
                // the value read.
                data = this.ReadValue<UInt32>(xmlChildElement, "DisplayIntensity", defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the device settings.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, UInt32 data, UInt32 defaults, Boolean overrideSettings)
        {
            // Passing true creates the section element when needed before writing.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, true);

            if (xmlChildElement != null)
            {
                this.WriteValue(xmlChildElement, "DisplayIntensity", data, defaults);
            }
        }

        /// <summary>
        /// Resets these settings to default.
        /// </summary>
        protected internal override void ResetSettings()
        {
            this._data = _defaults;
        }

        /// <summary>
        /// Compares the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns></returns>
        protected internal override bool Compare(UInt32 data, UInt32 defaults)
        {
            // Plain UInt32 equality.
            return data.Equals(defaults);
        }
        #endregion

        #region Private Data (private members and structures)

        /// <summary>
        /// The default display intensity.
        /// </summary>
        private const UInt32 DISPLAY_INTENSITY = 100;

        #endregion Private Data
    }
}
