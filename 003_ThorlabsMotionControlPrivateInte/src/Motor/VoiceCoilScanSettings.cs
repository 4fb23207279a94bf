using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>   The voice coil scan settings </summary>
    public class VoiceCoilScanSettings : StdDeviceSettings<VoiceCoilScanSettings.VoiceCoilScanSettingsData>
    {
        /// <summary>   The voice coil scan settings data </summary>
        public struct VoiceCoilScanSettingsData
        {
            /// <summary>   Enable </summary>
            public Boolean Enabled;

            /// <summary>   Scan frequency </summary>
            public Decimal ScanFrequency;

            /// <summary>   Scan center position </summary>
            public Decimal ScanCenterPosition;

            /// <summary>   Scan ampilitude </summary>
            public Decimal ScanAmplitude;
        }

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.VoiceCoilScanSettings class </summary>
        internal VoiceCoilScanSettings()
            : base(DeviceSettingsSectionIDs.VoiceCoilScan, DeviceSettingsUseType.UseEitherSettings,
                "VoiceCoilScan", ReadWriteOptions.All)
        {
            //   Defaults
            _defaults = new VoiceCoilScanSettingsData
            {
                Enabled = false,
                ScanFrequency = 1.0m,
                ScanCenterPosition = 0.0m,
                ScanAmplitude = 5.0m
            };

            // The data and defaults structs are value types, so this assignment copies them; later
            // property sets never alter the defaults that ResetSettings restores.
            _data = _defaults;
        }

        /// <summary>   Initializes a new instance of the Thorlabs.MotionControl.PrivateInternal.Motor.VoiceCoilScanSettings class </summary>
        ///
        /// <param name="source">   The source. </param>
        internal VoiceCoilScanSettings(VoiceCoilScanSettings source)
            : base(DeviceSettingsSectionIDs.VoiceCoilScan, DeviceSettingsUseType.UseEitherSettings,
                "VoiceCoilScan", ReadWriteOptions.All)
        {
            //   Defaults
            _defaults = new VoiceCoilScanSettingsData
            {
                Enabled = false,
                ScanFrequency = 1.0m,
                ScanCenterPosition = 0.0m,
                ScanAmplitude = 5.0m
            };

            // Only the source's current values are copied; the defaults are rebuilt here rather
            // than taken from the source, so a clone always resets to the fixed defaults.
            _data = source._data;
        }

        /// <summary>   Copies. </summary>
        ///
        /// <param name="source">   Source for the. </param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A section of another type yields null here and is ignored, leaving the current
            // values unchanged instead of throwing.
            var newSource = source as VoiceCoilScanSettings;

            if (newSource != null)
            {
                // Struct assignment copies every field, so this section and the source do not
                // share state afterwards.
                _data = newSource._data;
            }
        }

        /// <summary>   Clones this object. </summary>
        ///
        /// <returns>   A deep copy of this object. </returns>
        internal override DeviceSettingsSectionBase Clone()
        {
            // The copy constructor copies the value-type data, so the clone is independent of this
            // instance.
            return new VoiceCoilScanSettings(this);
        }

        /// <summary>   Gets or sets a value indicating whether this object is enabled. </summary>
        ///
        /// <value> true if enabled, false if not. </value>
        public Boolean Enabled
        {
            get
            {
                return _data.Enabled;
            }

            set
            {
                // Setters store the value as given with no range check; for example a zero
                // frequency or a negative amplitude is kept and written out as is.
                _data.Enabled = value;
            }
        }

        /// <summary>   Gets or sets the scan frequency. </summary>
        ///
        /// <value> The scan frequency. </value>
        public Decimal ScanFrequency
        {
            get
            {
                return _data.ScanFrequency;
            }

            set
            {
                _data.ScanFrequency = value;
            }
        }

        /// <summary>   Gets or sets the scan center position. </summary>
        ///
        /// <value> The scan center position. </value>
        public Decimal ScanCenterPosition
        {
            get
            {
                return _data.ScanCenterPosition;
            }

            set
            {
                _data.ScanCenterPosition = value;
            }
        }

        /// <summary>   Gets or sets the scan amplitude. </summary>
        ///
        /// <value> The scan amplitude. </value>
        public Decimal ScanAmplitude
        {
            get
            {
                return _data.ScanAmplitude;
            }

            set
            {
                _data.ScanAmplitude = value;
            }
        }

        /// <summary>   Log the settings. </summary>
        ///
        /// <param name="logCollection">    [in,out] Collection for the log. </param>
        /// <param name="overload">         true to overload. </param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is logged by this section.
            if (!overload)
            {
                // The log key "Enable" matches the XML element name rather than the property name
                // Enabled.
                logCollection.AddOrReplace("Enable", _data.Enabled);
                logCollection.AddOrReplace("ScanFrequency", _data.ScanFrequency);
                logCollection.AddOrReplace("ScanCenterPosition", _data.ScanCenterPosition);
                logCollection.AddOrReplace("ScanAmplitude", _data.ScanAmplitude);
            }
        }

        /// <summary>   Reads the settings. </summary>
        ///
        /// <param name="xmlElement">           [in,out] XML element </param>
        /// <param name="data">                 [in,out] </param>
        /// <param name="defaults">             The defaults. </param>
        /// <param name="overrideSettings">     true to override settings. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref VoiceCoilScanSettingsData data,
            VoiceCoilScanSettingsData defaults, bool overrideSettings)
        {
            // The child element is looked up without being created, so a file that lacks this
            // section leaves the data untouched and returns false.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (childElement != null)
            {
                // Each field falls back to its default when its element is absent, so a partly
                // filled section still reads in full.
                data.Enabled = ReadValue(childElement, "Enable", defaults.Enabled);
                data.ScanFrequency = ReadValue(childElement, "ScanFrequency", defaults.ScanFrequency);
                data.ScanCenterPosition = ReadValue(childElement, "ScanCenterPosition", defaults.ScanCenterPosition);
                data.ScanAmplitude = ReadValue(childElement, "ScanAmplitude", defaults.ScanAmplitude);
                return true;
            }
            return false;
        }

        /// <summary>   Writes the settings. </summary>
        ///
        /// <param name="xmlElement">           [in,out] XML element </param>
        /// <param name="data">                 The data. </param>
        /// <param name="defaults">             The defaults. </param>
        /// <param name="overrideSettings">     true to override settings. </param>
        protected internal override void WriteSettings(XmlElement xmlElement, VoiceCoilScanSettingsData data,
            VoiceCoilScanSettingsData defaults, bool overrideSettings)
        {
            // Passing true creates the child element when it is missing, so writing always
            // produces this section.
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (childElement != null)
            {
                // The default is passed alongside each value so the writer can compare the two;
                // the element names must match the ones ReadSettings looks for.
                WriteValue(childElement, "Enable", data.Enabled, defaults.Enabled);
                WriteValue(childElement, "ScanFrequency", data.ScanFrequency, defaults.ScanFrequency);
                WriteValue(childElement, "ScanCenterPosition", data.ScanCenterPosition, defaults.ScanCenterPosition);
                WriteValue(childElement, "ScanAmplitude", data.ScanAmplitude, defaults.ScanAmplitude);
            }
        }

        /// <summary>   Resets the settings. </summary>
        protected internal override void ResetSettings()
        {
            // Restores every field at once, because the struct is replaced as a whole.
            _data = _defaults;
        }

        /// <summary>   Compares. </summary>
        ///
        /// <param name="data">             The data. </param>
        /// <param name="defaults">         The defaults. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        protected internal override bool Compare(VoiceCoilScanSettingsData data, VoiceCoilScanSettingsData defaults)
        {
            // Uses the struct's field-by-field equality, so any field that differs, including a
            // decimal field, makes the result false.
            return data.Equals(defaults);
        }

        /// <summary>   Data. </summary>
        ///
        /// <returns>   A VoiceCoilScanSettingsData. </returns>
        internal VoiceCoilScanSettingsData Data()
        {
            return _data;
        }
    }
}
