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
    public class SensorSettings : StdDeviceSettings<SensorSettings.TC_SensorTypes>
    {
        /// <summary>
        /// Sensor type enum.
        /// </summary>
        public enum TC_SensorTypes : Int16 {
            /// <summary>
            /// User selectable transducer.
            /// </summary>
            TC_Transducer = 0,
            /// <summary>
            /// 20kOhm thermistor sensor.
            /// </summary>
            TC_TH20kOhm = 1,
            /// <summary>
            /// 200kOhm sensor.
            /// </summary>
            TC_TH200kOhm = 2
        }
        #region constructor

        /// <summary>
        /// Forward definition of the SettingsBase type, required for the DeviceSettingsFactory to work.
        /// </summary>
        internal SensorSettings()
            : base(
                DeviceSettingsSectionIDs.TECSensorSetting,
                DeviceSettingsUseType.OnlyUseFileSettings,
                "SensorSettings",
                ReadWriteOptions.All
            )
        {
            // The default sensor is TC_Transducer, value 0. It is used both as the reset value and
            // as the initial value.
            _defaults = TC_SensorTypes.TC_Transducer;

            _data = TC_SensorTypes.TC_Transducer;
        }

        /// <summary>
        /// Copy constructor for Clone. It keeps OnlyUseFileSettings, which the other TEC sections
        /// do not use.
        /// </summary>
        internal SensorSettings(SensorSettings source)
            : base(
                DeviceSettingsSectionIDs.TECSensorSetting,
                DeviceSettingsUseType.OnlyUseFileSettings,
                "SensorSettings",
                ReadWriteOptions.All
            )
        {
            _defaults = TC_SensorTypes.TC_Transducer;

            // Copies the selected sensor type. The default stays TC_Transducer.
            _data = source._data;
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Sources that are not SensorSettings, or null, leave the current sensor type unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            SensorSettings s = source as SensorSettings;
            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new SensorSettings(this);
        }
        #endregion

        #region Public Settings Properties

        // Public accessors to the settings data.

        /// <summary>
        /// Type of sensor attached to the TEC controller.
        /// </summary>
        public TC_SensorTypes Sensor {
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
                // The key matches the XML element name "Sensor".
                logCollection.AddOrReplace("Sensor", _data);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the device settings.
        /// </summary>
        protected internal override Boolean ReadSettings(XmlElement xmlElement, ref TC_SensorTypes data, TC_SensorTypes defaults, Boolean overrideSettings)
        {
            // Passing false means a missing "SensorSettings" element is not created, and the
            // method returns false so the caller knows nothing was read.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, false);

            if (xmlChildElement != null)
            {
                // An absent "Sensor" element yields the default, TC_Transducer.
                data = this.ReadValue<TC_SensorTypes>(xmlChildElement, "Sensor", defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the device settings.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, TC_SensorTypes data, TC_SensorTypes defaults, Boolean overrideSettings)
        {
            // Passing true creates the section element when needed before writing.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, true);

            if (xmlChildElement != null)
            {
                this.WriteValue(xmlChildElement, "Sensor", data, defaults);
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
        protected internal override bool Compare(TC_SensorTypes data, TC_SensorTypes defaults)
        {
            // Equal only when both sensor types have the same enum value.
            return data.Equals(defaults);
        }
        #endregion            
    }
}
