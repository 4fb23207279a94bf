/*
 * Holds a single switching-mode frequency in a small mutable class, with a separate defaults
 * instance. The constructors, Copy and ResetSettings each build a new data object through the copy
 * constructor, so _data never shares an instance with _defaults or with another settings object.
 * The property reads and writes that object in place. The XML hooks store its single value under
 * the Frequency key in this section's child element.
 */
namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    using Internal;
    using System.Xml;
    using System.Collections.Generic;
    using Thorlabs.MotionControl.Tools.Common;

    public class SwitchingModeSettings : StdDeviceSettings<SwitchingModeSettings.SwitchingModeSettingsData>
    {
        #region public members

        /// <summary>
        /// Frequency range of 1 to 1500 Hz with a default of 150; the setter does not enforce the
        /// range.
        /// </summary>
        public const string Frequency_BASEUNIT = "Hz";
        public const ushort Frequency_MIN = 1;
        public const ushort Frequency_MAX = 1500;
        public const ushort Frequency_STEPSIZE = 1;
        public const ushort Frequency_DEFAULT = 150;

        public class SwitchingModeSettingsData : System.IEquatable<SwitchingModeSettingsData>
        {
            public ushort Frequency;

            /// <summary>
            /// Explicit implementation, reachable only through an IEquatable cast such as the one
            /// in Compare.
            /// </summary>
            bool System.IEquatable<SwitchingModeSettingsData>.Equals(SwitchingModeSettingsData other)
            {
                if (other == null) return false;
                return (other.Frequency == Frequency);
            }

            public SwitchingModeSettingsData()
            {
                Frequency = Frequency_DEFAULT;
            }

            public SwitchingModeSettingsData(SwitchingModeSettingsData source)
            {
                Frequency = source.Frequency;
            }
        }

        #endregion

        #region constructors

        internal SwitchingModeSettings()
            : base(DeviceSettingsSectionIDs.LiquidCrystalSwitchingMode, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "SwitchingMode", ReadWriteOptions.All)
        {
            _defaults = new SwitchingModeSettingsData { Frequency = Frequency_DEFAULT };
            // Made as a copy, so editing Frequency leaves _defaults at 150.
            _data = new SwitchingModeSettingsData(_defaults);
        }

        internal SwitchingModeSettings(SwitchingModeSettings source)
            : base(DeviceSettingsSectionIDs.LiquidCrystalSwitchingMode, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "SwitchingMode", ReadWriteOptions.All)
        {
            _defaults = new SwitchingModeSettingsData { Frequency = Frequency_DEFAULT };
            // Copy gives this instance its own data object, built from the source's.
            Copy(source);
        }

        #endregion

        #region public properties

        public ushort Frequency
        {
            get { return _data.Frequency; }
            set { _data.Frequency = value; }
        }

        #endregion

        #region public methods
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Frequency", _data.Frequency);
            }
        }
        #endregion

        #region internal methods

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            var settings = source as SwitchingModeSettings;
            if (settings != null)
            {
                // Creates a new instance from the source's data, so the two settings objects stay
                // independent; a source of any other type is ignored.
                _data = new SwitchingModeSettingsData(settings._data);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new SwitchingModeSettings(this);
        }

        internal SwitchingModeSettingsData GetData()
        {
            // Returns the live object, so writes to it change these settings.
            return _data;
        }

        #endregion

        #region protected methods

        protected internal override bool ReadSettings(XmlElement xmlElement, ref SwitchingModeSettingsData data, SwitchingModeSettingsData defaults, bool overrideSettings)
        {
            // If this section's child element is absent, false is returned without touching data.
            var childElement = xmlElement.GetChildElement(Name);
            //check if correct node
            if (childElement != null)
            {
                // Assigns into the existing data object, with the default passed as the fallback.
                data.Frequency = ReadValue(childElement, "Frequency", defaults.Frequency);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, SwitchingModeSettingsData data, SwitchingModeSettingsData defaults, bool overrideSettings)
        {
            var childElement = xmlElement.GetChildElement(Name, true);
            //check if correct node
            if (childElement != null)
            {
                WriteValue(childElement, "Frequency", data.Frequency, defaults.Frequency);
            }
        }

        protected internal override void ResetSettings()
        {
            // Creates a new object from the defaults, so later edits cannot change _defaults.
            _data = new SwitchingModeSettingsData(_defaults);
        }

        protected internal override bool Compare(SwitchingModeSettingsData data, SwitchingModeSettingsData defaults)
        {
            // The cast reaches the explicit Equals; the result is true only when the frequency
            // equals the default of 150.
            return (((System.IEquatable<SwitchingModeSettingsData>)data).Equals(defaults));
        }
        #endregion
    }
}
