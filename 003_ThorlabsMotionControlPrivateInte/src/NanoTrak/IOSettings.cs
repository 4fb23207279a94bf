/*
 * Holds the input/output routing settings on top of the settings kept by IOBaseSettings. These
 * cover the SMA units, feedback input source, output routing and output voltage range. The class
 * keeps two data sets, its own _data/_defaults and the base class's _baseData/_baseDefaults, and
 * the copy, read, write, reset and log steps handle both. The parameterless XmlElement overrides
 * wrap the typed ReadSettings and WriteSettings overloads and choose between writing and deleting
 * the child element. They record exceptions in the event log instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    public class IOSettings : IOBaseSettings
    {
        #region Constructors
        /// <summary>
        /// These are this level's own settings, kept apart from the base part in _baseData; each
        /// operation below must handle both together.
        /// </summary>
        protected IOSettingsData _data;
        protected IOSettingsData _defaults;
        internal IOSettings() : base()
        {
            // Defaults are voltage SMA units, TIA input, SMA-only output routing and the 10 V
            // output range.
            _defaults = new IOSettingsData
            {
                SMAUnits = NT_SMA_Units.NT_Voltage,
                InputSource = NT_FeedbackSource.NT_TIA,
                OutputRouting = NT_OutputVoltageRoute.NT_SMAOnly,
                OutputRange = NT_VoltageRange.NT_VoltageRange_10v,
            };
            _data = _defaults;
        }

        /// <summary>
        /// This section's own data and the base part are both taken from source.
        /// </summary>
        internal IOSettings(IOSettings source) :  base()
        {
            _defaults = new IOSettingsData
            {
                SMAUnits = NT_SMA_Units.NT_Voltage,
                InputSource = NT_FeedbackSource.NT_TIA,
                OutputRouting = NT_OutputVoltageRoute.NT_SMAOnly,
                OutputRange = NT_VoltageRange.NT_VoltageRange_10v,
            };
            // Takes the source's own data by value before the base part is copied.
            _data = source._data;
            base.Copy(source);
        }
        #endregion
        
        #region Public methods
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            IOSettings section = source as IOSettings;
            // A source that is not IOSettings is ignored, so neither this level's part nor the
            // base part is copied in that case.
            if (null != section)
            {
                _data = section._data;
                base.Copy(source);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new IOSettings(this);
        }
        #endregion

        #region Public properties

        public NT_SMA_Units SMAUnits
        {
            get { return _data.SMAUnits; }
            set
            {
                _data.SMAUnits = value;
            }
        }

        public NT_FeedbackSource InputSource
        {
            get { return _data.InputSource; }
            set
            {
                _data.InputSource = value;
            }
        }

        public NT_OutputVoltageRoute OutputRouting
        {
            get { return _data.OutputRouting; }
            set
            {
                _data.OutputRouting = value;
            }
        }

        public NT_VoltageRange OutputRange
        {
            get { return _data.OutputRange; }
            set
            {
                _data.OutputRange = value;
            }
        }

        #endregion Properties

        #region Internal methods

        /// <summary>
        /// The base entries are added after this class's four, with overload passed as false, so
        /// the base part is logged whenever this part is.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("SMAUnits", _data.SMAUnits);
                logCollection.AddOrReplace("InputSource", _data.InputSource);
                logCollection.AddOrReplace("OutputRange", _data.OutputRange);
                logCollection.AddOrReplace("OutputRouting", _data.OutputRouting);

                base.LogSettings(logCollection, false);
            }
        }
        #endregion

        #region Object structures and Enums
        public struct IOSettingsData
        {
            public NT_SMA_Units SMAUnits;
            public NT_FeedbackSource InputSource;
            public NT_OutputVoltageRoute OutputRouting;
            public NT_VoltageRange OutputRange;
        }

        public enum NT_FeedbackSource : ushort
        {
            NT_FeedbackSourceUndefined = 0,
            NT_TIA = 1,
            NT_BNC_1v = 2,
            NT_BNC_2v = 3,
            NT_BNC_5v = 4,
            NT_BNC_10v = 5
        };
        public enum NT_OutputVoltageRoute : ushort
        {
            NT_SMAOnly = 1,
            NT_HubOrSMA = 2
        };
        public enum NT_SMA_Units : ushort
        {
            NT_Voltage = 0,
            NT_FullRange = 1,
            NT_UserDefined = 2
        };
        public enum NT_VoltageRange : ushort
        {
            NT_VoltageRangeUndefined = 0,
            NT_VoltageRange_5v = 1,
            NT_VoltageRange_10v = 2
        }

        #endregion

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // The || short-circuits: if this section's element is missing, the base part is
                // not read and Reset() is called instead. If a read throws, the exception is
                // logged and swallowed. Fields already assigned through the ref argument keep
                // their new values.
                if (!ReadSettings(xmlElement, ref _data, _defaults, false) || !ReadSettings(xmlElement, ref _baseData, _baseDefaults, false))
                {
                    Reset();
                }
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " + Name, ex);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                if (UseType == DeviceSettingsUseType.OnlyUseDeviceSettings)
                {
                    // A section restricted to device settings keeps nothing in the file, so any
                    // existing element is removed.
                    xmlElement.DeleteChild(Name);
                }
                else if (!_data.Equals(_defaults) || !_baseData.Equals(_baseDefaults))
                {
                    // When either part differs from its defaults, both parts are written, the base
                    // part first.
                    WriteSettings(xmlElement, _baseData, _baseDefaults, false);
                    WriteSettings(xmlElement, _data, _defaults, false);
                }
                else
                {
                    // When every value is at its default, the element is deleted, so the file
                    // holds only changed sections.
                    xmlElement.DeleteChild(Name);
                }
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: " + Name, ex);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // Current data is passed as its own fallback, so a value missing from the override
                // element keeps its present value instead of returning to the factory default.
                ReadSettings(xmlElement, ref _data, _data, true);
                ReadSettings(xmlElement, ref _baseData, _baseData, true);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadOverrideSettings failed: " + Name, ex);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                IOSettings defaults = defaultSettings as IOSettings;
                // Compares against the data of the given default section rather than this
                // section's own defaults, so only differences from that section are written.
                if (!_data.Equals(defaults._data) || !_baseData.Equals(defaults._baseData))
                {
                    WriteSettings(xmlElement, _baseData, defaults._baseData, false);
                    WriteSettings(xmlElement, _data, defaults._data, false);
                }
                else
                {
                    xmlElement.DeleteChild(Name);
                }
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), "WriteOverrideSettings failed: " + Name, ex);
            }
        }

        #region Protected Methods
        protected internal virtual bool ReadSettings(XmlElement xmlElement, ref IOSettingsData data, IOSettingsData defaults, bool overrideSettings)
        {
            // Entry names match those written by WriteSettings below. The method returns false
            // without changing data when no child called Name exists.
            XmlElement child = xmlElement.GetChildElement(Name);
            if (null != child)
            {
                data.InputSource = ReadValue<NT_FeedbackSource>(child, "InputSource", defaults.InputSource);
                data.OutputRange = ReadValue<NT_VoltageRange>(child, "OutputRange", defaults.OutputRange);
                data.OutputRouting = ReadValue<NT_OutputVoltageRoute>(child, "OutputRouting", defaults.OutputRouting);
                data.SMAUnits = ReadValue<NT_SMA_Units>(child, "SMAUnits", defaults.SMAUnits);
                return true;
            }
            return false;
        }

        protected internal virtual void WriteSettings(XmlElement xmlElement, IOSettingsData data, IOSettingsData defaults, bool overrideSettings)
        {
            XmlElement child = xmlElement.GetChildElement(Name, true);
            if (null != child)
            {
                WriteValue(child, "InputSource", data.InputSource, defaults.InputSource, 4);
                WriteValue(child, "OutputRange", data.OutputRange, defaults.OutputRange, 4);
                WriteValue(child, "OutputRouting", data.OutputRouting, defaults.OutputRouting, 4);
                WriteValue(child, "SMAUnits", data.SMAUnits, defaults.SMAUnits, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            // Both parts are reset, the base part first.
            base.ResetSettings();
            _data = _defaults;
        }
        #endregion

        #region Test methods
        /// <summary>
        /// Returns a copy of this level's struct only; the base part is not included.
        /// </summary>
        internal IOSettingsData Data() { return _data; }
        #endregion
    }
}
