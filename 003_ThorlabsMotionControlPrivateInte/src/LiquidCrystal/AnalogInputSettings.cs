/*
 * Keeps one setting, the analog input mode (Disabled or ModIn), as a settings section stored under
 * the LiquidCrystalAnalogInput section ID and passed the name "AnalogInput". A defaults object
 * holding Disabled sits beside a working data object. Construction and ResetSettings make the
 * working object a fresh copy of the defaults, Copy and Clone copy another section's working
 * object, and the Mode property edits the working object in place. ReadSettings and WriteSettings
 * move Mode between that object and a child XML element looked up by Name, and Compare tells
 * whether the working data still matches the defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    public class AnalogInputSettings : StdDeviceSettings<AnalogInputSettings.AnalogInputSettingsData>
    {
        public enum Modes
        {
            [StringValue("Disabled")]
            Disabled = 0,
            [StringValue("MOD IN")]
            ModIn = 1,
        };

        public const AnalogInputSettings.Modes DEFAULT_Mode = Modes.Disabled;

        internal AnalogInputSettings() : base(DeviceSettingsSectionIDs.LiquidCrystalAnalogInput, DeviceSettingsUseType.UseEitherSettings, "AnalogInput", ReadWriteOptions.All)
        {
            _defaults = new AnalogInputSettingsData
            {
                Mode = AnalogInputSettings.Modes.Disabled,
            };

            _data = new AnalogInputSettingsData(_defaults);
        }

        /// <summary>
        /// Only the data comes from source; _defaults is rebuilt as Disabled, so the copy's
        /// defaults never follow the source's.
        /// </summary>
        internal AnalogInputSettings(AnalogInputSettings source) : base(DeviceSettingsSectionIDs.LiquidCrystalAnalogInput, DeviceSettingsUseType.UseEitherSettings, "AnalogInput", ReadWriteOptions.All)
        {
            _defaults = new AnalogInputSettingsData
            {
                Mode = AnalogInputSettings.Modes.Disabled,
            };

            Copy(source);
        }

        /// <summary>
        /// A source of any other section type is ignored, and the current data stays as it was.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is AnalogInputSettings src)
            {
                // Copies the source's data object, so changing Mode on the copy leaves the source
                // untouched.
                _data = new AnalogInputSettingsData(src._data);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new AnalogInputSettings(this);
        }
        public AnalogInputSettings.Modes Mode
        {
            get { return _data.Mode; }
            // Writes into the current data object, which is a copy of the defaults after
            // construction or reset.
            set { _data.Mode = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true, nothing is added to logCollection.
            if (!overload)
            {
                logCollection.AddOrReplace("Mode", _data.Mode);
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref AnalogInputSettingsData data, AnalogInputSettingsData defaults, bool overrideSettings)
        {
            XmlElement localElement = xmlElement.GetChildElement(Name, false);
            // With no child element, data is left as passed in and false tells the caller nothing
            // was read.
            if (localElement != null)
            {
                // defaults.Mode is supplied alongside the "Mode" key as the default value for
                // ReadValue.
                data.Mode = ReadValue(localElement, "Mode", defaults.Mode);

                return true;
            }

            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, AnalogInputSettingsData data, AnalogInputSettingsData defaults, bool overrideSettings)
        {
            XmlElement localElement = xmlElement.GetChildElement(Name, true);
            if (localElement != null)
            {
                WriteValue(localElement, "Mode", data.Mode, defaults.Mode, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            // This assigns a new object, so a reference taken earlier from GetData keeps its old
            // Mode after a reset.
            _data = new AnalogInputSettingsData(_defaults);
        }

        /// <summary>
        /// Goes through the IEquatable Mode comparison, not the object's own reference equality.
        /// </summary>
        protected internal override bool Compare(AnalogInputSettingsData data, AnalogInputSettingsData defaults)
        {
            // A null defaults gives false, because Equals returns false when other is null.
            return ((IEquatable<AnalogInputSettingsData>)data).Equals(defaults);
        }

        internal AnalogInputSettingsData GetData()
        {
            // Returns the live working object, so changing its Mode changes this section's setting
            // directly.
            return _data;
        }

        public class AnalogInputSettingsData : IEquatable<AnalogInputSettingsData>
        {
            public Modes Mode;

            public AnalogInputSettingsData()
            {
                Mode = AnalogInputSettings.Modes.Disabled;
            }
            public AnalogInputSettingsData(AnalogInputSettingsData source)
            {
                Mode = source.Mode;
            }

            /// <summary>
            /// This is an explicit implementation, so it runs only through an IEquatable reference,
            /// as Compare uses it; equality means only that Mode matches.
            /// </summary>
            bool IEquatable<AnalogInputSettingsData>.Equals(AnalogInputSettingsData other)
            {
                if (other == null) { return false; }
                return (other.Mode == Mode);
            }
        }
    }
}
