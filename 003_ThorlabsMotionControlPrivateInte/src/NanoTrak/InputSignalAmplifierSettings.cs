/*
 * Stores the settings of the device's input signal amplifier as one struct. The struct holds the
 * low-pass filter, the lower and upper range change limits, the settle sample count and the
 * odd/even change range mode. Properties change fields of _data, Copy and the copying constructor
 * take another section's data by value, and ResetSettings copies _defaults back. ReadSettings and
 * WriteSettings exchange the struct with a child XML element. The XML entries and log keys carry a
 * TIA prefix, while the property names do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    public class InputSignalAmplifierSettings : StdDeviceSettings<InputSignalAmplifierSettings.InputSignalAmplifierSettingsData>
    {
        #region Constructors
        internal InputSignalAmplifierSettings()
            : base(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, DeviceSettingsUseType.UseEitherSettings, "InputSignalAmplifierSettings", ReadWriteOptions.All)
        {
            // Defaults are a 100 Hz low-pass filter, range change limits of 15.0 and 85.0, 4
            // settle samples and the odd-and-even mode.
            _defaults = new InputSignalAmplifierSettingsData
            {
                LowPassFilter = NT_LowPassFrequency.NT_LowPass_100Hz,
                LowerRangeChangeLimit = 15.0M,
                UpperRangeChangeLimit = 85.0M,
                SettleSamples = 4,
                ChangeRangeMode = NT_OddOrEven.NT_OddAndEven
            };
            _data = _defaults;
        }

        internal InputSignalAmplifierSettings(InputSignalAmplifierSettings source) :
            base(DeviceSettingsSectionIDs.NanoTrakInputSignalAmplifierSettings, DeviceSettingsUseType.UseEitherSettings, "InputSignalAmplifierSettings", ReadWriteOptions.All)
        {
            _defaults = new InputSignalAmplifierSettingsData
            {
                LowPassFilter = NT_LowPassFrequency.NT_LowPass_100Hz,
                LowerRangeChangeLimit = 15.0M,
                UpperRangeChangeLimit = 85.0M,
                SettleSamples = 4,
                ChangeRangeMode = NT_OddOrEven.NT_OddAndEven
            };
            // Takes the source's current data by value; the defaults were just built fresh, not
            // taken from source.
            _data = source._data;
        }
        #endregion

        #region Public methods
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type fails the as-cast, and the data is left
            // unchanged.
            InputSignalAmplifierSettings section = source as InputSignalAmplifierSettings;
            if (null != section)
            {
                _data = section._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new InputSignalAmplifierSettings(this);
        }
        #endregion

        #region Public Properties                                                     
        /// <summary>
        /// Internal low-pass filter setting of the input signal amplifier
        /// </summary>
        public NT_LowPassFrequency LowPassFilter
        {
            get { return _data.LowPassFilter; }
            set
            {
                _data.LowPassFilter = value;
            }
        }

        /// <summary>
        /// No check keeps this below UpperRangeChangeLimit or inside any range; any decimal is
        /// stored as given.
        /// </summary>
        public Decimal LowerRangeChangeLimit
        {
            get { return _data.LowerRangeChangeLimit; }
            set
            {
                _data.LowerRangeChangeLimit = value;
            }
        }

        public decimal UpperRangeChangeLimit
        {
            get { return _data.UpperRangeChangeLimit; }
            set
            {
                _data.UpperRangeChangeLimit = value;
            }
        }

        /// <summary>
        /// Any int is accepted, including zero or a negative count.
        /// </summary>
        public int SettleSamples
        {
            get { return _data.SettleSamples; }
            set
            {
                _data.SettleSamples = value;
            }
        }

        public NT_OddOrEven ChangeRangeMode
        {
            get { return _data.ChangeRangeMode; }
            set
            {
                _data.ChangeRangeMode = value;
            }
        }
        #endregion Properties

        #region Internal methods

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // Log keys are prefixed with "TIA" and differ from the XML entry names, for
                // example "TIA SettleSamples" against "TIASettleSamples".
                logCollection.AddOrReplace("TIA ChangeRangingMode", _data.ChangeRangeMode);
                logCollection.AddOrReplace("TIA SettleSamples", _data.SettleSamples);
                logCollection.AddOrReplace("TIA LowerChangeLimit", _data.LowerRangeChangeLimit);
                logCollection.AddOrReplace("TIA UpperChangeLimit", _data.UpperRangeChangeLimit);
                logCollection.AddOrReplace("TIA LowPassFilter", _data.LowPassFilter);
            }
        }
        #endregion

        #region Object structures and Enums
        public struct InputSignalAmplifierSettingsData
        {
            public NT_LowPassFrequency LowPassFilter;
            public decimal LowerRangeChangeLimit;
            public decimal UpperRangeChangeLimit;
            public int SettleSamples;
            public NT_OddOrEven ChangeRangeMode;
        }

        /// <summary>
        /// The numeric values are positions, not frequencies: the 100 Hz default is stored as 5,
        /// and 0 means no filter.
        /// </summary>
        public enum NT_LowPassFrequency : ushort
        {
            NT_LowPassNone = 0,
            NT_LowPass_1Hz = 1,
            NT_LowPass_3Hz = 2,
            NT_LowPass_10Hz = 3,
            NT_LowPass_30Hz = 4,
            NT_LowPass_100Hz = 5,
        };

        /// <summary>
        /// Numbering starts at 1, so 0 is not a named member.
        /// </summary>
        public enum NT_OddOrEven : ushort
        {
            NT_OddAndEven = 1,
            NT_Odd = 2,
            NT_Even = 3,
        };
        #endregion

        #region Protected Methods
        protected internal override bool ReadSettings(XmlElement xmlElement, ref InputSignalAmplifierSettingsData data, InputSignalAmplifierSettingsData defaults, bool overrideSettings)
        {
            // A missing child element returns false with data untouched; otherwise all five fields
            // are replaced.
            XmlElement child = xmlElement.GetChildElement(Name);
            if (null != child)
            {
                data.ChangeRangeMode = ReadValue<NT_OddOrEven>(child, "TIAChangeRangeMode", defaults.ChangeRangeMode);
                // The limits are read as decimal and the sample count as int, each falling back to
                // the matching field of defaults.
                data.LowerRangeChangeLimit = ReadValue<decimal>(child, "TIALowerRangeChangeLimit", defaults.LowerRangeChangeLimit);
                data.LowPassFilter = ReadValue<NT_LowPassFrequency>(child, "TIALowPassFilter", defaults.LowPassFilter);
                data.SettleSamples = ReadValue<int>(child, "TIASettleSamples", defaults.SettleSamples);
                data.UpperRangeChangeLimit = ReadValue<decimal>(child, "TIAUpperRangeChangeLimit", defaults.UpperRangeChangeLimit);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, InputSignalAmplifierSettingsData data, InputSignalAmplifierSettingsData defaults, bool overrideSettings)
        {
            XmlElement child = xmlElement.GetChildElement(Name, true);
            if (null != child)
            {
                // Entry names must match those in ReadSettings; each value is written with its
                // default alongside.
                WriteValue(child, "TIAChangeRangeMode", data.ChangeRangeMode, defaults.ChangeRangeMode, 4);
                WriteValue(child, "TIALowerRangeChangeLimit", data.LowerRangeChangeLimit, defaults.LowerRangeChangeLimit, 4);
                WriteValue(child, "TIALowPassFilter", data.LowPassFilter, defaults.LowPassFilter, 4);
                WriteValue(child, "TIASettleSamples", data.SettleSamples, defaults.SettleSamples, 4);
                WriteValue(child, "TIAUpperRangeChangeLimit", data.UpperRangeChangeLimit, defaults.UpperRangeChangeLimit, 4);
            }

        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(InputSignalAmplifierSettingsData data, InputSignalAmplifierSettingsData defaults)
        {
            // Struct Equals compares all five fields, so any changed limit, count, filter or mode
            // makes the result false.
            return data.Equals(defaults);
        }
        #endregion

        #region Test methods
        /// <summary>
        /// Returns a copy of the struct, so editing the result leaves the section unchanged.
        /// </summary>
        internal InputSignalAmplifierSettingsData Data() { return _data; }
        #endregion
    }
}
