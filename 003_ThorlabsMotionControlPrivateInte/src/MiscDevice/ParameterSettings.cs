/*
 * Holds the polarizer's parameter section: velocity, home position and three jog sizes, kept in a
 * value-type struct so that every assignment copies the fields. The section is stored under the
 * polarizer settings ID with XML element name "Parameters" and the use type OnlyUseFileSettings.
 * Properties edit the live copy. ReadSettings and WriteSettings move it to and from XML,
 * ResetSettings and Compare use the hard-coded defaults, and Data hands out a copy.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.MiscDevice
{
    // ATTENTION: When changing this class also update the DeviceSettings.chm file!!!

    /// <summary>
    /// This class contains the configuration data for the Polarizer Paddle.
    /// </summary>
    public class ParameterSettings : StdDeviceSettings<ParameterSettings.ParameterSettingsData>
    {
        internal ParameterSettings()
            : base(DeviceSettingsSectionIDs.PolarizerSettings, 
                DeviceSettingsUseType.OnlyUseFileSettings, "Parameters", ReadWriteOptions.All)
        {
            // Defaults are Velocity 10, HomePosition 80.0 and each jog size 3.1, held as decimals
            // so that 3.1 is stored exactly.
            _defaults = new ParameterSettingsData()
            {
                Velocity = 10,
                HomePosition = 80.0M,
                JogSize1 = 3.1M,
                JogSize2 = 3.1M,
                JogSize3 = 3.1M
            };

            _data = _defaults;
        }

        /// <summary>
        /// Used by Clone: defaults come from the literals again, and only the live values are
        /// copied from source.
        /// </summary>
        internal ParameterSettings(ParameterSettings source)
            : base(DeviceSettingsSectionIDs.PolarizerSettings, 
                DeviceSettingsUseType.OnlyUseFileSettings, "Parameters", ReadWriteOptions.All)
        {
            _defaults = new ParameterSettingsData()
            {
                Velocity = 10,
                HomePosition = 80.0M,
                JogSize1 = 3.1M,
                JogSize2 = 3.1M,
                JogSize3 = 3.1M
            };

            _data = source._data;
        }
        /// <summary>
        /// Copy.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // Any other section type, or null, leaves this instance unchanged.
            ParameterSettings setting = source as ParameterSettings;
            if (setting != null)
            {
                _data = setting._data;
            }
        }
        /// <summary>
        /// Clone.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            // The clone gets its own struct copy, so later edits on either instance do not affect
            // the other.
            return new ParameterSettings(this);
        }
        /// <summary>
        /// The velocity of the shaft in device units.
        /// </summary>
        public ushort Velocity
        {
            get { return _data.Velocity; }
            // Writes to the live copy only, so ResetSettings still restores 10.
            set { _data.Velocity = value;}
        }
        /// <summary>
        /// The home position in device units.
        /// </summary>
        public decimal HomePosition
        {
            get { return _data.HomePosition; }
            set { _data.HomePosition = value; }
        }
        /// <summary>
        /// Paddle number 1
        /// </summary>
        public decimal JogSize1
        {
            // The log label for this value is "Paddle 1 Jog Size", but the XML element it is read
            // from and written to is "JogSize1".
            get { return _data.JogSize1; }
            set { _data.JogSize1 = value; }
        }
        /// <summary>
        /// Paddle number 2
        /// </summary>
        public decimal JogSize2
        {
            get { return _data.JogSize2; }
            set { _data.JogSize2 = value; }
        }
        /// <summary>
        /// Paddle number 3
        /// </summary>
        public decimal JogSize3
        {
            get { return _data.JogSize3; }
            set { _data.JogSize3 = value; }
        }
        /// <summary>
        /// Logs Settings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if set to <c>true</c> [overload].</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Adds nothing when overload is true.
            if (!overload)
            {
                logCollection.AddOrReplace("Velocity", _data.Velocity);
                logCollection.AddOrReplace("Home Position", _data.HomePosition);
                logCollection.AddOrReplace("Paddle 1 Jog Size", _data.JogSize1);
                logCollection.AddOrReplace("Paddle 2 Jog Size", _data.JogSize2);
                logCollection.AddOrReplace("Paddle 3 Jog Size", _data.JogSize3);
            }
        }
        /// <summary>
        /// Reads the Polarizer Parameter Settings.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ParameterSettingsData data,
            ParameterSettingsData defaults, bool overrideSettings)
        {
            // With false here, a missing "Parameters" child makes the method return false and
            // leave data as passed in.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                // Each field is read with its default as the fallback value.
                data.Velocity = ReadValue(element, "Velocity", defaults.Velocity);
                data.HomePosition = ReadValue(element, "HomePosition", defaults.HomePosition);
                data.JogSize1 = ReadValue(element, "JogSize1", defaults.JogSize1);
                data.JogSize2 = ReadValue(element, "JogSize2", defaults.JogSize2);
                data.JogSize3 = ReadValue(element, "JogSize3", defaults.JogSize3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the Polarizer Parameter Settings
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, ParameterSettingsData data,
            ParameterSettingsData defaults, bool overrideSettings)
        {
            // Passes true here, whereas ReadSettings passes false, and writes all five fields
            // together with their defaults.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue(element, "Velocity", data.Velocity, defaults.Velocity, 4);
                WriteValue(element, "HomePosition", data.HomePosition, defaults.HomePosition, 4);
                WriteValue(element, "JogSize1", data.JogSize1, defaults.JogSize1, 4);
                WriteValue(element, "JogSize2", data.JogSize2, defaults.JogSize2, 4);
                WriteValue(element, "JogSize3", data.JogSize3, defaults.JogSize3, 4);
            }
        }

        /// <summary>
        /// Reset the settings.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Restores all five fields at once by struct copy.
            _data = _defaults;
        }

        protected internal override bool Compare(ParameterSettingsData data, ParameterSettingsData defaults)
        {
            // Field-by-field value equality: JogSize1 3.2 against 3.1 gives false, while 80.0 and
            // 80.00 compare equal as decimals.
            return data.Equals(defaults);
        }

        internal ParameterSettingsData Data()
        {
            // Returns a copy of the struct, so changing the returned value does not alter this
            // instance; use the properties to change it.
            return _data;
        }

        /// <summary>
        /// Polarizer parameter settings data that may be saved and loaded from the device settings file.
        /// </summary>
        public struct ParameterSettingsData
        {
            /// <summary>
            /// Any added field must also be added by hand to the defaults, the properties,
            /// LogSettings, ReadSettings and WriteSettings.
            /// </summary>
            public UInt16 Velocity;
            public decimal HomePosition;
            public decimal JogSize1;
            public decimal JogSize2;
            public decimal JogSize3;
        }
    }
}
