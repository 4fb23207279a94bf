/*
 * Holds a trigger input mode in a one-field mutable class beside a defaults instance, with
 * Disabled as the default. Every path that fills _data creates a new object with the copy
 * constructor, so a mode set through the property never reaches _defaults or a cloned instance.
 * The XML hooks store the mode under the Mode key in this section's child element. Compare checks
 * the mode against the default.
 */
namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    using Internal;
    using System.Xml;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Tools.Common;

    public class TriggerInputSettings : StdDeviceSettings<TriggerInputSettings.TriggerInputSettingsData>
    {
        #region public members

        public const Modes DEFAULT_Mode = Modes.Disabled;

        /// <summary>
        /// Members start at 1, so the enum's zero value is not a named mode; each member carries a
        /// StringValue attribute with its text.
        /// </summary>
        public enum Modes
        {
            [StringValue("Disabled")]
            Disabled = 1,
            [StringValue("TRIG1")]
            TRIG1 = 2,
            [StringValue("TRIG2")]
            TRIG2 = 3,
        }

        public class TriggerInputSettingsData : System.IEquatable<TriggerInputSettingsData>
        {
            public Modes Mode;

            /// <summary>
            /// Explicit implementation, used by Compare through an IEquatable cast.
            /// </summary>
            bool System.IEquatable<TriggerInputSettingsData>.Equals(TriggerInputSettingsData other)
            {
                if (other == null) return false;
                return (other.Mode == Mode);
            }

            public TriggerInputSettingsData()
            {
                // Sets Disabled explicitly, because an unset field would hold the unnamed value 0.
                Mode = Modes.Disabled;
            }

            public TriggerInputSettingsData(TriggerInputSettingsData source)
            {
                Mode = source.Mode;
            }
        }

        #endregion

        #region constructors

        internal TriggerInputSettings()
            : base(DeviceSettingsSectionIDs.LiquidCrystalTriggerInput, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "TriggerInput", ReadWriteOptions.All)
        {
            _defaults = new TriggerInputSettingsData { Mode = DEFAULT_Mode };
            // A separate object, so changing Mode does not alter _defaults.
            _data = new TriggerInputSettingsData(_defaults);
        }

        internal TriggerInputSettings(TriggerInputSettings source)
            : base(DeviceSettingsSectionIDs.LiquidCrystalTriggerInput, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "TriggerInput", ReadWriteOptions.All)
        {
            _defaults = new TriggerInputSettingsData { Mode = DEFAULT_Mode };
            // Copy gives this instance its own data object, built from the source's.
            Copy(source);
        }

        #endregion

        #region public properties

        public Modes Mode
        {
            get { return _data.Mode; }
            set { _data.Mode = value; }
        }

        #endregion

        #region public methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // Logs the enum value itself, not a string.
                logCollection.AddOrReplace("Mode", _data.Mode);
            }
        }
        #endregion

        #region internal methods

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            var settings = source as TriggerInputSettings;
            if (settings != null)
            {
                // Creates a new object holding the source's mode; a source of any other type is
                // ignored.
                _data = new TriggerInputSettingsData(settings._data);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerInputSettings(this);
        }

        internal TriggerInputSettingsData GetData()
        {
            // Returns the live object, so changes made to it alter these settings.
            return _data;
        }

        #endregion

        #region protected methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerInputSettingsData data, TriggerInputSettingsData defaults, bool overrideSettings)
        {
            // If this section's child element is absent, false is returned and data is left
            // unchanged.
            var childElement = xmlElement.GetChildElement(Name);
            //check if correct node
            if (childElement != null)
            {
                // Reads into the existing data object, falling back to the default mode of
                // Disabled.
                data.Mode = ReadValue(childElement, "Mode", defaults.Mode);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, TriggerInputSettingsData data, TriggerInputSettingsData defaults, bool overrideSettings)
        {
            var childElement = xmlElement.GetChildElement(Name, true);
            //check if correct node
            if (childElement != null)
            {
                WriteValue(childElement, "Mode", data.Mode, defaults.Mode);
            }
        }

        protected internal override void ResetSettings()
        {
            // A fresh copy of the defaults, so later edits cannot reach _defaults.
            _data = new TriggerInputSettingsData(_defaults);
        }

        protected internal override bool Compare(TriggerInputSettingsData data, TriggerInputSettingsData defaults)
        {
            // True only when the mode equals the default, Disabled.
            return (((System.IEquatable<TriggerInputSettingsData>)data).Equals(defaults));
        }
        #endregion
    }
}
