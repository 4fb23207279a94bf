namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.PrivateInternal.Internal;

    /// <summary>
    /// Device settings manager for control settings.
    /// </summary>
    public class ControlSettings : StdDeviceSettings<ControlSettings.ControlSettingsData>
    {
        #region local variables
        /// <summary>
        /// All three values are decimals. They are written to and read from XML under their field
        /// names.
        /// </summary>
        public struct ControlSettingsData
        {
            public decimal DefMinVel;      // TmMmVel.
            public decimal DefAccn;        // TmMmVel/s.
            public decimal DefMaxVel;      // TmMmVel.
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        internal ControlSettings()
            : base
              (
                  DeviceSettingsSectionIDs.ControlSettings,
                  DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                  "Control",
                  ReadWriteOptions.All
              )
        {
            // Factory values: minimum velocity 0, acceleration 0.5, maximum velocity 1.0.
            // DriveButtonArraySettings takes DefMaxVel as a cap when it derives its button speeds.
            _defaults = new ControlSettingsData()
            {
                DefMinVel = 0,
                DefAccn = 0.5M,
                DefMaxVel = 1.0M
            };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">Source object.</param>
        internal ControlSettings(ControlSettings source)
            : base
            (
                DeviceSettingsSectionIDs.ControlSettings,
                DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings,
                "Control",
                ReadWriteOptions.All
            )
        {
            // Defaults are rebuilt rather than copied, so a clone never carries changed defaults
            // from its source.
            _defaults = new ControlSettingsData()
            {
                DefMinVel = 0,
                DefAccn = 0.5M,
                DefMaxVel = 1.0M
            };
            _data = source._data;
        }

        /// <summary>
        /// Copy to this object.
        /// </summary>
        /// <param name="source">Source object.</param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type is ignored without error.
            ControlSettings src = source as ControlSettings;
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
            return new ControlSettings(this);
        }


        #region Device Settings

        //v17 firmware(instrument v15) and higher - Control settings are now in encoder cnts so that they remain constant for different axis(ie TDC, t-CUBE)
        /// <summary>
        /// Default minimum velocity to use for stage.
        /// <para>This is used in jogging and any command that doesn't specify velocity.</para>
        /// <para>Velocity not stored in device, value is kept in local settings file.</para>
        /// </summary>
        public decimal DefMinVel
        {
            get
            {
                return _data.DefMinVel;
            }
            set
            {
                _data.DefMinVel = value;
            }
        }

        //v17 firmware(instrument v15) and higher - Control settings are now in encoder cnts so that they remain constant for different axis(ie TDC, t-CUBE)
        /// <summary>
        /// Default accelleration to use for stage.
        /// <para>This is used in jogging and any command that doesn't specify velocity.</para>
        /// <para>Value not set in device.</para>
        /// </summary>
        public decimal DefAccn
        {
            get
            {
                return _data.DefAccn;
            }
            set
            {
                _data.DefAccn = value;
            }
        }

        //v17 firmware(instrument v15) and higher - Control settings are now in encoder cnts so that they remain constant for different axis(ie TDC, t-CUBE)
        /// <summary>
        /// Default maximum velocity to use for stage.
        /// <para>This is used in jogging and any command that doesn't specify velocity.</para>
        /// <para>Velocity not stored in device, value is kept in local settings file.</para>
        /// </summary>
        public decimal DefMaxVel
        {
            get
            {
                return _data.DefMaxVel;
            }
            set
            {
                _data.DefMaxVel = value;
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
            // Skipped entirely in overload logging.
            if (!overload)
            {
                logCollection.AddOrReplace("DefMinVel", _data.DefMinVel);
                logCollection.AddOrReplace("DefAccn", _data.DefAccn);
                logCollection.AddOrReplace("DefMaxVel", _data.DefMaxVel);
            }
        }


        /// <summary>
        /// Parse xml to get our settings.
        /// </summary>
        /// <param name="xmlElement">xml section that contains our settings information.</param>
        /// <param name="data">Current settings</param>
        /// <param name="defaults">Default settings</param>
        /// <param name="overrideSettings">When set all members are updated with a value either from settings or default</param>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
        {
            // A missing "Control" element returns false and leaves every field as it was.
            XmlElement element = xmlElement.GetChildElement(Name, false);
            if (element != null)
            {
                // A missing child takes its default, so an older file lacking one value still
                // loads.
                data.DefMinVel = ReadValue<decimal>(element, "DefMinVel", defaults.DefMinVel);
                data.DefAccn = ReadValue<decimal>(element, "DefAccn", defaults.DefAccn);
                data.DefMaxVel = ReadValue<decimal>(element, "DefMaxVel", defaults.DefMaxVel);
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
        protected internal override void WriteSettings(XmlElement xmlElement, ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
        {
            // Creates the "Control" element when absent.
            XmlElement element = xmlElement.GetChildElement(Name, true);
            if (element != null)
            {
                WriteValue(element, "DefMinVel", data.DefMinVel, defaults.DefMinVel);
                WriteValue(element, "DefAccn", data.DefAccn, defaults.DefAccn);
                WriteValue(element, "DefMaxVel", data.DefMaxVel, defaults.DefMaxVel);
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
        protected internal override bool Compare(ControlSettingsData data, ControlSettingsData defaults)
        {
            // Value equality over all three decimals. Values such as 1.0 and 1.00 compare equal.
            return data.Equals(defaults);
        }


        /// <summary>
        /// Struct copy. The caller cannot change this section through it.
        /// </summary>
        internal ControlSettingsData Data()
        {
            return _data;
        }


        #endregion

    }
}
