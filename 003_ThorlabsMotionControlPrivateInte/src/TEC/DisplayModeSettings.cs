namespace Thorlabs.MotionControl.PrivateInternal.TEC
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Control settings for a Temperature controller.
    /// </summary>
    public class DisplayModeSettings : StdDeviceSettings<DisplayModeSettings.TC_DisplayModes>
    {
        #region constructor

        /// <summary>
        /// Forward definition of the SettingsBase type, required for the DeviceSettingsFactory to work.
        /// </summary>
        internal DisplayModeSettings()
            : base(
                DeviceSettingsSectionIDs.TECDisplayModeSetting,
                DeviceSettingsUseType.UseEitherSettings,
                "DisplayModeSetting",
                ReadWriteOptions.All
            )
        {
            // The display shows the actual temperature by default, enum value 0.
            _defaults = TC_DisplayModes.TC_ActualTemperature;

            // Enum values are copied, so _data and _defaults never share state.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone. The section ID and the XML name "DisplayModeSetting"
        /// must stay identical to the parameterless constructor's.
        /// </summary>
        internal DisplayModeSettings(DisplayModeSettings source)
            : base(
                DeviceSettingsSectionIDs.TECDisplayModeSetting,
                DeviceSettingsUseType.UseEitherSettings,
                "DisplayModeSetting",
                ReadWriteOptions.All
            )
        {
            _defaults = TC_DisplayModes.TC_ActualTemperature;

            // Takes the source's current mode. The default is always TC_ActualTemperature
            // regardless of the source.
            _data = source._data;
        }

        #endregion

        #region Cloning

        /// <summary>
        /// A source of another type, or null, is ignored and the current mode is kept.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplayModeSettings s = source as DisplayModeSettings;
            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplayModeSettings(this);
        }
        #endregion

        #region Public Settings Properties

        // Public accessors to the settings data.

        /// <summary>
        /// Display mode of the TEC controller.
        /// </summary>
        public TC_DisplayModes DisplayMode {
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
                // The key matches the XML element name "DisplayMode".
                logCollection.AddOrReplace("DisplayMode", _data);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Reads the device settings.
        /// </summary>
        protected internal override Boolean ReadSettings(XmlElement xmlElement, ref TC_DisplayModes data, TC_DisplayModes defaults, Boolean overrideSettings)
        {
            // Passing false means a missing section is not created and the method returns false
            // without changing data.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, false);

            if (xmlChildElement != null)
            {
                // Falls back to the default mode when the "DisplayMode" element is absent.
                data = this.ReadValue<TC_DisplayModes>(xmlChildElement, "DisplayMode", defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the device settings.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, TC_DisplayModes data, TC_DisplayModes defaults, Boolean overrideSettings)
        {
            // Passing true creates the section element when needed before writing.
            XmlElement xmlChildElement = xmlElement.GetChildElement(this.Name, true);

            if (xmlChildElement != null)
            {
                this.WriteValue(xmlChildElement, "DisplayMode", data, defaults);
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
        protected internal override bool Compare(TC_DisplayModes data, TC_DisplayModes defaults)
        {
            // Compares the enum values. Two modes are equal only when their underlying Int16
            // values match.
            return data.Equals(defaults);
        }
        #endregion

        #region Private Data (private members and structures)

        /// <summary>
        /// Display View mode enumerator.
        /// </summary>
        public enum TC_DisplayModes : Int16 {
            /// <summary>
            /// The tc actual temperature
            /// </summary>
            TC_ActualTemperature = 0,
            /// <summary>
            /// Target Temperature.
            /// </summary>
            TC_TargetTemperature = 1,
            /// <summary>
            /// Temperature difference
            /// </summary>
            TC_TempDifference = 2,
            /// <summary>
            /// Drive Current amperage.
            /// </summary>
            TC_Current = 3
        }
        #endregion Private Data
    }
}
