/*
 * Holds the maximum output voltage for a piezo in a one-field struct whose default is supplied by
 * the constructor rather than fixed. The default is also kept in _defaultMaxOutputVoltage so the
 * copy constructor can rebuild _defaults for a clone. Reading, writing, logging and reset follow
 * the same section pattern as the other settings, under the name "MaxOutputVoltage".
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class OutputVoltageRangeSettings : StdDeviceSettings<OutputVoltageRangeSettings.OutputVoltageRangeSettingsData>
    {
        /// <summary>
        /// Holds the caller-supplied default and carries it across Clone and Copy; ResetSettings
        /// uses _defaults instead.
        /// </summary>
        private decimal _defaultMaxOutputVoltage;

        public struct OutputVoltageRangeSettingsData
        {
            public decimal MaxOutputVoltage;
        }

        /// <summary>
        /// Both _data and _defaults end up holding defaultMaxOutputVoltage. For an argument of 150,
        /// MaxOutputVoltage reads 150 until it is set or loaded.
        /// </summary>
        internal OutputVoltageRangeSettings(decimal defaultMaxOutputVoltage)
            : base(DeviceSettingsSectionIDs.PiezoOutputVoltageSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "OutputVoltageRangeSettings", ReadWriteOptions.All)
        {
            _defaultMaxOutputVoltage = defaultMaxOutputVoltage;
            _data.MaxOutputVoltage = defaultMaxOutputVoltage;
            _defaults = new OutputVoltageRangeSettingsData()
            {
                MaxOutputVoltage = _defaultMaxOutputVoltage
            };
            _data = _defaults;
        }

        /// <summary>
        /// Builds _defaults from the source's stored default and copies its current value. A clone
        /// of a section built with 150 and later set to 100 reports 100 and resets to 150.
        /// </summary>
        internal OutputVoltageRangeSettings(OutputVoltageRangeSettings source)
            : base(DeviceSettingsSectionIDs.PiezoOutputVoltageSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "OutputVoltageRangeSettings", ReadWriteOptions.All)
        {
            _defaults = new OutputVoltageRangeSettingsData()
            {
                MaxOutputVoltage = source._defaultMaxOutputVoltage
            };
            _data = source._data;
            _defaultMaxOutputVoltage = source._defaultMaxOutputVoltage;
        }
        /// <summary>
        /// Updates _defaultMaxOutputVoltage and _data but not _defaults. After copying from a
        /// section whose default is 100 into one built with 150, ResetSettings still restores 150.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            OutputVoltageRangeSettings s = source as OutputVoltageRangeSettings;
            if (s != null)
            {
                this._defaultMaxOutputVoltage = s._defaultMaxOutputVoltage;
                _data = s._data;
            }
        }
        internal override DeviceSettingsSectionBase Clone()
        {
            return new OutputVoltageRangeSettings(this);
        }
        /// <summary>
        /// Has no range check on set, so any decimal is stored.
        /// </summary>
        public decimal MaxOutputVoltage
        {
            get { return _data.MaxOutputVoltage; }
            set { _data.MaxOutputVoltage = value; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("MaxOutputVoltage", this._data.MaxOutputVoltage);
            }
        }
        /// <summary>
        /// When no child element named Name is found, returns false and keeps data. Otherwise it
        /// reads the value with the default as fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref OutputVoltageRangeSettingsData data, OutputVoltageRangeSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                data.MaxOutputVoltage = ReadValue<decimal>(childElement, "MaxOutputVoltage", defaults.MaxOutputVoltage);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, OutputVoltageRangeSettingsData data, OutputVoltageRangeSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (childElement != null)
            {
                WriteValue(childElement, "MaxOutputVoltage", data.MaxOutputVoltage, defaults.MaxOutputVoltage);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Uses the struct's inherited Equals on its single decimal field.
        /// </summary>
        protected internal override bool Compare(OutputVoltageRangeSettingsData data, OutputVoltageRangeSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        internal OutputVoltageRangeSettingsData Data()
        {
            return _data;
        }
    }
}
