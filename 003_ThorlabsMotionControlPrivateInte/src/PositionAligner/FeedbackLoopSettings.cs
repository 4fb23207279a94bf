/*
 * Keeps the feedback loop's PID gains and its low-pass and notch filter settings as one value-type
 * record, with a Version number that decides which fields are in use. Two gain sets exist as
 * constants: set 1 forms the built-in defaults, and set 2 supplies the read fallbacks when a
 * file's Version is above 1. ReadSettings reads Version first because the gain fallbacks depend on
 * it, and the filter fields take part in reading and writing only for versions above 1 (logging
 * only at exactly 2). FeedbackLoopSettingsData is a struct, so each assignment between _data,
 * _defaults and a source copies the whole record.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    #region FeedbackLoopSettings
    public class FeedbackLoopSettings : StdDeviceSettings<FeedbackLoopSettings.FeedbackLoopSettingsData>
    {

        #region constructors

        /// <summary>
        /// Filter values shared by both versions' defaults; the filter enable flags themselves
        /// start as Undefined.
        /// </summary>
        private const double FILTER_CENTER_FREQ = 300;
        private const double NOTCH_FILTER_Q = 15;
        private const double LOW_PASS_FILTER_FREQ = 1000;
        /// <summary>
        /// Gain set 1: the built-in defaults, and the read fallbacks when Version is 0 or 1.
        /// </summary>
        private const double PROP_GAIN1 = 5E-03;
        private const double INT_GAIN1 = 4E-03;
        private const double DIFF_GAIN1 = 0.6;
        /// <summary>
        /// Gain set 2: the read fallbacks when Version is above 1; neither constructor uses these
        /// for _defaults.
        /// </summary>
        private const double PROP_GAIN2 = 1;
        private const double INT_GAIN2 = 0.75;
        /// <summary>
        /// Declared as int; in the conditional with DIFF_GAIN1 it is converted to the double 0.0.
        /// </summary>
        private const int DIFF_GAIN2 = 0;




        internal FeedbackLoopSettings() :
            base(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            // Version 0 with gain set 1; the filter values are kept in the record but are only
            // read or written when the instance's Version is above 1.
            _defaults = new FeedbackLoopSettingsData
            {
                Version = 0,
                ProportionalGain = PROP_GAIN1,
                IntegralGain = INT_GAIN1,
                DerivativeGain = DIFF_GAIN1,
                LowPassFilterCutOffFreq = LOW_PASS_FILTER_FREQ,
                NotchFilterCenterFrequency = FILTER_CENTER_FREQ,
                NotchFilterQ = NOTCH_FILTER_Q,
                NotchFilterEnabled = FilterEnable.Undefined,
                LowPassFilterEnabled = FilterEnable.Undefined
            };
            // Struct assignment copies, so later edits to _data leave _defaults intact for
            // ResetSettings to restore.
            _data = _defaults;
        }

        /// <summary>
        /// Rebuilds the defaults from the constants and copies the source's current record, so a
        /// clone and its source can be changed independently.
        /// </summary>
        internal FeedbackLoopSettings(FeedbackLoopSettings source) :
            base(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            _defaults = new FeedbackLoopSettingsData
            {
                Version = 0,
                ProportionalGain = PROP_GAIN1,
                IntegralGain = INT_GAIN1,
                DerivativeGain = DIFF_GAIN1,
                LowPassFilterCutOffFreq = LOW_PASS_FILTER_FREQ,
                NotchFilterCenterFrequency = FILTER_CENTER_FREQ,
                NotchFilterQ = NOTCH_FILTER_Q,
                NotchFilterEnabled = FilterEnable.Undefined,
                LowPassFilterEnabled = FilterEnable.Undefined
            };
            _data = source._data;
        }

        #endregion constructors

        #region abstract base virtual function overrides

        /// <summary>
        /// A source of another type is ignored silently and the current record is kept.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            FeedbackLoopSettings sourceSettings = source as FeedbackLoopSettings;
            if (sourceSettings != null)
            {
                _data = sourceSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new FeedbackLoopSettings(this);
        }
        #endregion

        #region public members 


        /// <summary>
        /// Each setter writes straight into the matching _data field; none of these values is
        /// range-checked.
        /// </summary>
        public int Version
        {
            get { return _data.Version; }
            set { _data.Version = value; }
        }
        public double ProportionalGain
        {
            get { return _data.ProportionalGain; }
            set { _data.ProportionalGain = value; }
        }
        public double IntegralGain
        {
            get { return _data.IntegralGain; }
            set { _data.IntegralGain = value; }
        }
        public double DerivativeGain
        {
            get { return _data.DerivativeGain; }
            set { _data.DerivativeGain = value; }
        }
        public double LowPassFilterCutOffFreq
        {
            get { return _data.LowPassFilterCutOffFreq; }
            set { _data.LowPassFilterCutOffFreq = value; }
        }
        public double NotchFilterCenterFrequency
        {
            get { return _data.NotchFilterCenterFrequency; }
            set { _data.NotchFilterCenterFrequency = value; }
        }
        public double NotchFilterQ
        {
            get { return _data.NotchFilterQ; }
            set { _data.NotchFilterQ = value; }
        }
        public FilterEnable NotchFilterEnabled
        {
            get { return _data.NotchFilterEnabled; }
            set { _data.NotchFilterEnabled = value; }
        }
        public FilterEnable LowPassFilterEnabled
        {
            get { return _data.LowPassFilterEnabled; }
            set { _data.LowPassFilterEnabled = value; }
        }
        #endregion public members 

        #region public enumerations
        /// <summary>
        /// Stored as short; Undefined is 0, so a zero-initialised FeedbackLoopSettingsData has both
        /// filters Undefined.
        /// </summary>
        public enum FilterEnable : short
        {
            Undefined = 0,
            Enabled = 1,
            Disabled = 2
        }
        #endregion

        #region public struct
        public struct FeedbackLoopSettingsData
        {
            /// <summary>
            /// Version of the input and output data; the default is 0.
            /// </summary>
            public int Version;

            /// <summary>
            /// Proportional Tuning Gain.
            /// </summary>
            public double ProportionalGain;

            /// <summary>
            /// Integral Tuning Gain.
            /// </summary>
            public double IntegralGain;

            /// <summary>
            /// Differential Tuning Gain.
            /// </summary>
            public double DerivativeGain;

            /// <summary>
            /// Low Pass Filter Frequency
            /// </summary>
            public double LowPassFilterCutOffFreq;

            /// <summary>
            /// Notch Filter Center Frequency
            /// </summary>
            public double NotchFilterCenterFrequency;

            /// <summary>
            /// Notch Filter Q Factor
            /// </summary>
            public double NotchFilterQ;

            public FilterEnable NotchFilterEnabled;

            public FilterEnable LowPassFilterEnabled;
        }
        #endregion

        #region Virtual function overrides
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {

                // The log keys reuse the XML element names, e.g. ProportionalIndex for the
                // proportional gain.
                logCollection.AddOrReplace("ProportionalIndex", this._data.ProportionalGain);
                logCollection.AddOrReplace("IntegralIndex", this._data.IntegralGain);
                logCollection.AddOrReplace("DerivativeIndex", this._data.DerivativeGain);
                // Filter fields are logged only when Version is exactly 2, so a Version of 3 logs
                // the gains alone.
                if (_data.Version == 2)
                {
                    logCollection.AddOrReplace("LowPassFilterCutOffFreq", this._data.LowPassFilterCutOffFreq);
                    logCollection.AddOrReplace("LowPassFilterEnabled", this._data.LowPassFilterEnabled);

                    logCollection.AddOrReplace("NotchFilterCenterFrequency", this._data.NotchFilterCenterFrequency);
                    logCollection.AddOrReplace("NotchFilterEnabled", this._data.NotchFilterEnabled);
                    logCollection.AddOrReplace("NotchFilterQ", this._data.NotchFilterQ);
                }
            }
        }

        protected internal override bool ReadSettings(XmlElement xmlElement, ref FeedbackLoopSettingsData data,
                                                      FeedbackLoopSettingsData defaults, bool overrideSettings)
        {
            // When no child element named Name is found, returns false and leaves data as it was.
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (currentElement != null)
            {
                // Version must be read first because the three gain fallbacks below depend on it,
                // e.g. the fallback passed for IntegralIndex is 4E-03 at Version 0 or 1 and 0.75
                // at Version 2; 0 is the fallback for Version itself.
                data.Version = ReadValue(currentElement, "Version", 0);
                data.IntegralGain = ReadValue(currentElement, "IntegralIndex", data.Version > 1 ? INT_GAIN2 : INT_GAIN1);
                data.ProportionalGain = ReadValue(currentElement, "ProportionalIndex", data.Version > 1 ? PROP_GAIN2 : PROP_GAIN1);
                // This is the only field read with an extra name, DifferentialIndex, passed
                // alongside DerivativeIndex.
                data.DerivativeGain = ReadValue(currentElement, "DerivativeIndex", data.Version > 1 ? DIFF_GAIN2 : DIFF_GAIN1, "DifferentialIndex");
                if (_data.Version > 1)
                {
                    // Filter fallbacks come from the defaults argument, not from the
                    // version-dependent constants.
                    data.LowPassFilterCutOffFreq = ReadValue(currentElement, "LowPassFilterCutOffFreq", defaults.LowPassFilterCutOffFreq);
                    data.LowPassFilterEnabled = ReadValue(currentElement, "LowPassFilterEnabled", defaults.LowPassFilterEnabled);
                    data.NotchFilterCenterFrequency = ReadValue(currentElement, "NotchFilterCenterFrequency", defaults.NotchFilterCenterFrequency);
                    data.NotchFilterEnabled = ReadValue(currentElement, "NotchFilterEnabled", defaults.NotchFilterEnabled);
                    data.NotchFilterQ = ReadValue(currentElement, "NotchFilterQ", defaults.NotchFilterQ);
                }
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, FeedbackLoopSettingsData data,
                                                       FeedbackLoopSettingsData defaults, bool overrideSettings)
        {
            // Precision handed to every WriteValue call in this method.
            const int CurrentPrecision = 4;
            XmlElement currentElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (currentElement != null)
            {
                // Version is written against a literal default of 0, not defaults.Version.
                WriteValue(currentElement, "Version", data.Version, 0, CurrentPrecision);
                // Gains are written against the defaults argument; for this class's own defaults
                // those are the set-1 constants whatever the Version.
                WriteValue(currentElement, "DerivativeIndex", data.DerivativeGain, defaults.DerivativeGain, CurrentPrecision);
                WriteValue(currentElement, "IntegralIndex", data.IntegralGain, defaults.IntegralGain, CurrentPrecision);
                WriteValue(currentElement, "ProportionalIndex", data.ProportionalGain, defaults.ProportionalGain, CurrentPrecision);
                if (_data.Version > 1)
                {
                    WriteValue(currentElement, "LowPassFilterCutOffFreq", data.LowPassFilterCutOffFreq, defaults.LowPassFilterCutOffFreq, CurrentPrecision);
                    WriteValue(currentElement, "LowPassFilterEnabled", data.LowPassFilterEnabled, defaults.LowPassFilterEnabled, CurrentPrecision);

                    WriteValue(currentElement, "NotchFilterCenterFrequency", data.NotchFilterCenterFrequency, defaults.NotchFilterCenterFrequency, CurrentPrecision);
                    WriteValue(currentElement, "NotchFilterEnabled", data.NotchFilterEnabled, defaults.NotchFilterEnabled, CurrentPrecision);
                    WriteValue(currentElement, "NotchFilterQ", data.NotchFilterQ, defaults.NotchFilterQ, CurrentPrecision);
                }
            }
        }

        /// <summary>
        /// Struct assignment, so _data gets its own copy of the default record.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// ValueType.Equals compares every field of the struct, doubles exactly, so a gain that
        /// differs by any amount makes the record non-default.
        /// </summary>
        protected internal override bool Compare(FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

    }
    #endregion
}
