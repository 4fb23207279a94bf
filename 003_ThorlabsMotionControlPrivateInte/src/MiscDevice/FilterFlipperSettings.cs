/*
 * Holds the filter flipper's settings section: a transit time and, for each of two digital IO
 * lines, an operating mode, a signal mode and a pulse width. The values sit in a value-type
 * struct, so every assignment between the live data, the defaults and another instance copies the
 * fields rather than sharing them. The public properties read and write the live copy.
 * ReadSettings and WriteSettings move it to and from a child XML element named "Settings".
 * ResetSettings and Compare measure it against the hard-coded defaults, and LogSettings exposes it
 * under readable labels.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.MiscDevice
{
    // ATTENTION: When changing this class also update the DeviceSettings.chm file!!!

    /// <summary>
    /// This class contains the configuration data for the Filter Flipper.
    /// </summary>
    public class FilterFlipperSettings : StdDeviceSettings<FilterFlipperSettings.FilterFlipperSettingsData>
    {
        /// <summary>
        /// Registers this section under the filter flipper section ID with the name "Settings",
        /// which is the child element name ReadSettings and WriteSettings later look up.
        /// </summary>
        internal FilterFlipperSettings()
            : base(DeviceSettingsSectionIDs.FilterFlipperSettings, 
                    DeviceSettingsUseType.UseEitherSettings, "Settings", ReadWriteOptions.All)
        {
            // Fixed defaults, for example TransitTime 500 and both pulse widths 200; ResetSettings
            // and Compare both measure against this struct.
            _defaults = new FilterFlipperSettingsData()
            {
                TransitTime = 500,
                DigIO1OperMode = 1,
                DigIO1SignalMode = 1,
                DigIO1PulseWidth = 200,
                DigIO2OperMode = 1,
                DigIO2SignalMode = 1,
                DigIO2PulseWidth = 200
            };

            // Copies the struct, so later property writes change _data only and leave _defaults at
            // 500, 1, 1, 200.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone: the defaults are rebuilt from the literals, not taken
        /// from source, and only the live values come over.
        /// </summary>
        internal FilterFlipperSettings(FilterFlipperSettings source)
            : base(DeviceSettingsSectionIDs.FilterFlipperSettings, 
                        DeviceSettingsUseType.UseEitherSettings, "Settings", ReadWriteOptions.All)
        {
            _defaults = new FilterFlipperSettingsData()
            {
                TransitTime = 500,
                DigIO1OperMode = 1,
                DigIO1SignalMode = 1,
                DigIO1PulseWidth = 200,
                DigIO2OperMode = 1,
                DigIO2SignalMode = 1,
                DigIO2PulseWidth = 200
            };

            // Struct assignment gives the new instance its own copy, so editing the clone does not
            // change source.
            _data = source._data;
        }
        /// <summary>
        /// Copy.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type, or null, makes the cast yield null, and the call
            // leaves this instance unchanged.
            FilterFlipperSettings setting = source as FilterFlipperSettings;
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
            // The result has the same current values as this instance but is independent of it,
            // because the copy constructor copies the struct.
            return new FilterFlipperSettings(this);
        }
        /// <summary>
        /// The transit time.
        /// </summary>
        public ushort TransitTime
        {
            get { return _data.TransitTime; }
            // Changes only the live copy; _defaults still holds 500, so after ResetSettings the
            // value goes back to 500.
            set { _data.TransitTime = value; }
        }

        public short DigIO1OperMode
        {
            get { return _data.DigIO1OperMode; }
            set { _data.DigIO1OperMode = value; }
        }

        public short DigIO1SignalMode
        {
            get { return _data.DigIO1SignalMode; }
            set { _data.DigIO1SignalMode = value; }
        }

        public ushort DigIO1PulseWidth
        {
            get { return _data.DigIO1PulseWidth; }
            set { _data.DigIO1PulseWidth = value; }
        }

        public short DigIO2OperMode
        {
            get { return _data.DigIO2OperMode; }
            set { _data.DigIO2OperMode = value; }
        }

        public short DigIO2SignalMode
        {
            get { return _data.DigIO2SignalMode; }
            set { _data.DigIO2SignalMode = value; }
        }

        public ushort DigIO2PulseWidth
        {
            get { return _data.DigIO2PulseWidth; }
            set { _data.DigIO2PulseWidth = value; }
        }

        /// <summary>
        /// Logs Settings.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">if set to <c>true</c> [overload].</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Nothing is added when overload is true.
            if (!overload)
            {
                // AddOrReplace lets repeated calls overwrite earlier entries. The labels contain
                // spaces and differ from the XML element names, so renaming one does not require
                // renaming the other.
                logCollection.AddOrReplace("TransitTime", _data.TransitTime);
                logCollection.AddOrReplace("Dig IO 1 OperMode", _data.DigIO1OperMode);
                logCollection.AddOrReplace("Dig IO 1 SignalMode", _data.DigIO1SignalMode);
                logCollection.AddOrReplace("Dig IO 1 pulse width", _data.DigIO1PulseWidth);
                logCollection.AddOrReplace("Dig IO 2 OperMode", _data.DigIO2OperMode);
                logCollection.AddOrReplace("Dig IO 2 SignalMode", _data.DigIO2SignalMode);
                logCollection.AddOrReplace("Dig IO 2 pulse width", _data.DigIO2PulseWidth);
            }
        }
        /// <summary>
        /// Reads the Filter Flipper Settings.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref FilterFlipperSettingsData data,
            FilterFlipperSettingsData defaults, bool overrideSettings)
        {
            // Passes false, unlike WriteSettings, and if no "Settings" child exists the method
            // returns false with data untouched.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                // Each ReadValue call is given the matching default as its fallback value.
                data.TransitTime = ReadValue(element, "TransitTime", defaults.TransitTime);
                data.DigIO1OperMode = ReadValue(element, "Dig_IO_1_OperMode", defaults.DigIO1OperMode);
                data.DigIO1SignalMode = ReadValue(element, "Dig_IO_1_SignalMode", defaults.DigIO1SignalMode);
                data.DigIO1PulseWidth = ReadValue(element, "Dig_IO_1_PulseWidth", defaults.DigIO1PulseWidth);
                data.DigIO2OperMode = ReadValue(element, "Dig_IO_2_OperMode", defaults.DigIO2OperMode);
                data.DigIO2SignalMode = ReadValue(element, "Dig_IO_2_SignalMode", defaults.DigIO2SignalMode);
                data.DigIO2PulseWidth = ReadValue(element, "Dig_IO_2_PulseWidth", defaults.DigIO2PulseWidth);
                // True signals that the section element was found, even if some of its child
                // values were taken from the defaults.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the Filter Flipper Settings
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, FilterFlipperSettingsData data,
            FilterFlipperSettingsData defaults, bool overrideSettings)
        {
            // Passes true, whereas ReadSettings passes false.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                // Passes both the current value and its default for each field, the same pair used
                // by Compare.
                WriteValue(element, "TransitTime", data.TransitTime, defaults.TransitTime, 4);
                WriteValue(element, "Dig_IO_1_OperMode", data.DigIO1OperMode, defaults.DigIO1OperMode, 4);
                WriteValue(element, "Dig_IO_1_SignalMode", data.DigIO1SignalMode, defaults.DigIO1SignalMode, 4);
                WriteValue(element, "Dig_IO_1_PulseWidth", data.DigIO1PulseWidth, defaults.DigIO1PulseWidth, 4);
                WriteValue(element, "Dig_IO_2_OperMode", data.DigIO2OperMode, defaults.DigIO2OperMode, 4);
                WriteValue(element, "Dig_IO_2_SignalMode", data.DigIO2SignalMode, defaults.DigIO2SignalMode, 4);
                WriteValue(element, "Dig_IO_2_PulseWidth", data.DigIO2PulseWidth, defaults.DigIO2PulseWidth, 4);
            }
        }

        /// <summary>
        /// Reset the settings.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // Struct copy of the defaults. For example, a TransitTime set to 700 reads 500 again
            // after this call.
            _data = _defaults;
        }

        protected internal override bool Compare(FilterFlipperSettingsData data, FilterFlipperSettingsData defaults)
        {
            // Struct Equals compares all seven fields by value, so one differing field, such as
            // TransitTime 700 against 500, gives false.
            return data.Equals(defaults);
        }

        /// <summary>
        /// Filter flipper settings data that may be saved and loaded from the device settings file.
        /// </summary>
        public struct FilterFlipperSettingsData
        {
            /// <summary>
            /// The field set here must stay in step with the defaults, the properties, LogSettings,
            /// ReadSettings and WriteSettings, because each of them lists every field by hand.
            /// </summary>
            public ushort TransitTime;
            public short DigIO1OperMode;
            public short DigIO1SignalMode;
            public ushort DigIO1PulseWidth;
            public short DigIO2OperMode;
            public short DigIO2SignalMode;
            public ushort DigIO2PulseWidth;
        }
    }
}
