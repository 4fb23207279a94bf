/*
 * Holds the stored configuration of a two-channel high-voltage amplifier as one struct. The struct
 * covers, per channel, the current limit, output low-pass filter, feedback signal and BNC mode.
 * Both constructors build the same factory defaults: the parameterless one starts from them, and
 * the copying one takes the source's current data. Properties read and write fields of the struct
 * held in _data. ReadSettings and WriteSettings move that struct to and from a child XML element,
 * ResetSettings copies the defaults back, and Compare tests equality with them. LogSettings
 * flattens the same eight values into a dictionary with channel-indexed keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Section data is the nested HVAmplifierSettingsData struct, so every assignment of _data or
    /// _defaults copies all eight fields at once rather than sharing a reference.
    /// </summary>
    public class HVAmplifierSettings : StdDeviceSettings<HVAmplifierSettings.HVAmplifierSettingsData>
    {
        #region Constructors
        internal HVAmplifierSettings()
            : base(DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings, DeviceSettingsUseType.UseEitherSettings, "HVAmplifier", ReadWriteOptions.All)
        {
            // Both channels default to a 500 mA limit, no output filter, AC feedback and the BNC
            // used as low-voltage output.
            _defaults = new HVAmplifierSettingsData
            {
                AmplifierCurrentLimit1 = BNT_CurrentLimit.NT_CurrentLimit_500mA, 
                AmplifierLowPassFilter1 = BNT_OutputLowPassFilter.NT_OutputFilter_None, 
                FeedbackSignal1 = BNT_FeedbackSignalSelection.NT_FeedbackSignalAC, 
                BNCtriggerOrLowVoltageOut1 = BNT_BNCTriggerModes.NT_BNCModeLVOut,
                AmplifierCurrentLimit2 = BNT_CurrentLimit.NT_CurrentLimit_500mA, 
                AmplifierLowPassFilter2 = BNT_OutputLowPassFilter.NT_OutputFilter_None, 
                FeedbackSignal2 = BNT_FeedbackSignalSelection.NT_FeedbackSignalAC, 
                BNCtriggerOrLowVoltageOut2 = BNT_BNCTriggerModes.NT_BNCModeLVOut
            };
            // This is a struct copy, so later property writes change _data without touching
            // _defaults, which ResetSettings relies on.
            _data = _defaults;
        }

        internal HVAmplifierSettings(HVAmplifierSettings source) :
            base(DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings, DeviceSettingsUseType.UseEitherSettings, "HVAmplifier", ReadWriteOptions.All)
        {
            // The defaults are rebuilt here rather than taken from source, so the clone resets to
            // this factory set.
            _defaults = new HVAmplifierSettingsData
            {
                AmplifierCurrentLimit1 = BNT_CurrentLimit.NT_CurrentLimit_500mA,
                AmplifierLowPassFilter1 = BNT_OutputLowPassFilter.NT_OutputFilter_None,
                FeedbackSignal1 = BNT_FeedbackSignalSelection.NT_FeedbackSignalAC, 
                BNCtriggerOrLowVoltageOut1 = BNT_BNCTriggerModes.NT_BNCModeLVOut,
                AmplifierCurrentLimit2 = BNT_CurrentLimit.NT_CurrentLimit_500mA, 
                AmplifierLowPassFilter2 = BNT_OutputLowPassFilter.NT_OutputFilter_None, 
                FeedbackSignal2 = BNT_FeedbackSignalSelection.NT_FeedbackSignalAC, 
                BNCtriggerOrLowVoltageOut2 = BNT_BNCTriggerModes.NT_BNCModeLVOut
            };
            // Copies all eight fields of the source's current data by value; the clone and the
            // source change independently afterwards.
            _data = source._data;
        }
        #endregion

        #region Public methods
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other section type fails the as-cast, and the call does nothing,
            // leaving this section's data unchanged.
            HVAmplifierSettings section = source as HVAmplifierSettings;
            if (null != section)
            {
                _data = section._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            // Delegates to the copying constructor, so the clone carries the current data and
            // freshly built defaults.
            return new HVAmplifierSettings(this);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The maximum current the HV Amplifier can source before faulting.
        /// </summary>
        public BNT_CurrentLimit AmplifierCurrentLimit1
        {
            get { return _data.AmplifierCurrentLimit1; }
            // No range check is made: any BNT_CurrentLimit value, including a number that is not a
            // named member, is stored as given.
            set
            {
                _data.AmplifierCurrentLimit1 = value;
            }
        }

        /// <summary>
        /// Low-pass filter setting for the HV amplifier output
        /// </summary>
        public BNT_OutputLowPassFilter AmplifierLowPassFilter1
        {
            get { return _data.AmplifierLowPassFilter1; }
            set
            {
                _data.AmplifierLowPassFilter1 = value;
            }
        }

        /// <summary>
        /// Select the signal (AC or DC) to use when feedback is enabled.  The PID loop in the TIA is fed with this signal 
        /// which is a processed version of the raw feedback signal.
        /// </summary>
        public BNT_FeedbackSignalSelection FeedbackSignal1
        {
            get { return _data.FeedbackSignal1; }
            set
            {
                _data.FeedbackSignal1 = value;
            }
        }

        /// <summary>
        /// HVA200 Channel 1 BNT connection mode selection.  When set to NT_BNCModeLVOut the BNC input becomes
        /// a low voltage scalar output.  When set to NT_BNCModeTrigger BNC is a trigger connection for the HVA200 Channel 1.
        /// </summary>
        public BNT_BNCTriggerModes BNCtriggerOrLowVoltageOut1
        {
            get { return _data.BNCtriggerOrLowVoltageOut1; }
            set
            {
                _data.BNCtriggerOrLowVoltageOut1 = value;
            }
        }

        /// <summary>
        /// These are the channel 2 counterparts of the channel 1 properties above, backed by the
        /// second group of struct fields.
        /// </summary>
        public BNT_CurrentLimit AmplifierCurrentLimit2
        {
            get { return _data.AmplifierCurrentLimit2; }
            set
            {
                _data.AmplifierCurrentLimit2 = value;
            }
        }

        public BNT_OutputLowPassFilter AmplifierLowPassFilter2
        {
            get { return _data.AmplifierLowPassFilter2; }
            set
            {
                _data.AmplifierLowPassFilter2 = value;
            }
        }

        public BNT_FeedbackSignalSelection FeedbackSignal2
        {
            get {return _data.FeedbackSignal2; }
            set
            {
                _data.FeedbackSignal2 = value;
            }
        }

        public BNT_BNCTriggerModes BNCtriggerOrLowVoltageOut2
        {
            get { return _data.BNCtriggerOrLowVoltageOut2; }
            set
            {
                _data.BNCtriggerOrLowVoltageOut2 = value;
            }
        }

        #endregion Properties

        #region Internal methods
        /// <summary>
        /// Nothing is added when overload is true. Keys use bracketed channel numbers such as
        /// "CurrentLimit[1]", which differ from the XML entry names such as "CurrentLimit1".
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("CurrentLimit[1]", _data.AmplifierCurrentLimit1);
                logCollection.AddOrReplace("LowPassFilter[1]", _data.AmplifierLowPassFilter1);
                logCollection.AddOrReplace("BNCMode[1]", _data.BNCtriggerOrLowVoltageOut1);
                logCollection.AddOrReplace("FeedbackSignal[1]", _data.FeedbackSignal1);

                logCollection.AddOrReplace("CurrentLimit[2]", _data.AmplifierCurrentLimit2);
                logCollection.AddOrReplace("LowPassFilter[2]", _data.AmplifierLowPassFilter2);
                logCollection.AddOrReplace("BNCMode[2]", _data.BNCtriggerOrLowVoltageOut2);
                logCollection.AddOrReplace("FeedbackSignal[2]", _data.FeedbackSignal2);
            }
        }
        #endregion

        #region Object structures and Enums
        /// <summary>
        /// The field order here differs from the order of XML and log entries; those address each
        /// value by its own name.
        /// </summary>
        public struct HVAmplifierSettingsData
        {
            public BNT_CurrentLimit AmplifierCurrentLimit1;
            public BNT_OutputLowPassFilter AmplifierLowPassFilter1;
            public BNT_FeedbackSignalSelection FeedbackSignal1;
            public BNT_BNCTriggerModes BNCtriggerOrLowVoltageOut1;
            public BNT_CurrentLimit AmplifierCurrentLimit2;
            public BNT_OutputLowPassFilter AmplifierLowPassFilter2;
            public BNT_FeedbackSignalSelection FeedbackSignal2;
            public BNT_BNCTriggerModes BNCtriggerOrLowVoltageOut2;
        }
        public enum KNA_Channels : short
        {
            KNA_Channel1 = 1,
            KNA_Channel2 = 2,
        };
        /// <summary>
        /// The numeric values are indices, not milliamps: the 500 mA default is stored as 2.
        /// </summary>
        public enum BNT_CurrentLimit : ushort
        {
            NT_CurrentLimit_100mA = 0,
            NT_CurrentLimit_250mA = 1,
            NT_CurrentLimit_500mA = 2,
        };
        public enum BNT_OutputLowPassFilter : ushort
        {
            NT_OutputFilter_10Hz = 0,
            NT_OutputFilter_100Hz = 1,
            NT_OutputFilter_5kHz = 2,
            NT_OutputFilter_None = 3,
        };
        /// <summary>
        /// Only two values are named, DC as 0 and AC as 0xffff, so the AC default is stored as
        /// 0xffff.
        /// </summary>
        public enum BNT_FeedbackSignalSelection : ushort
        {
            NT_FeedbackSignalDC = 0,
            NT_FeedbackSignalAC = 0xffff
        };
        /// <summary>
        /// As with the feedback selection, only 0 (trigger) and 0xffff (low-voltage output) are
        /// named; the default is 0xffff.
        /// </summary>
        public enum BNT_BNCTriggerModes : ushort
        {
            NT_BNCModeTrigger = 0,
            NT_BNCModeLVOut = 0xffff
        };

        #endregion

        #region Protected Methods
        /// <summary>
        /// Returns false and leaves data untouched when no child called Name exists, so the caller
        /// decides the fallback. Otherwise all eight fields are overwritten, each from its own
        /// named entry, with the matching field of defaults passed as that entry's fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref HVAmplifierSettingsData data, HVAmplifierSettingsData defaults, bool overrideSettings)
        {
            XmlElement child = xmlElement.GetChildElement(Name);
            if (null != child)
            {
                data.AmplifierCurrentLimit1 = ReadValue<BNT_CurrentLimit>(child, "CurrentLimit1", defaults.AmplifierCurrentLimit1);
                data.AmplifierLowPassFilter1 = ReadValue<BNT_OutputLowPassFilter>(child, "LowPassFilter1", defaults.AmplifierLowPassFilter1);
                data.BNCtriggerOrLowVoltageOut1 = ReadValue<BNT_BNCTriggerModes>(child, "TriggerMode1", defaults.BNCtriggerOrLowVoltageOut1);
                data.FeedbackSignal1 = ReadValue<BNT_FeedbackSignalSelection>(child, "FeedbackSignal1", defaults.FeedbackSignal1);

                data.AmplifierCurrentLimit2 = ReadValue<BNT_CurrentLimit>(child, "CurrentLimit2", defaults.AmplifierCurrentLimit2);
                data.AmplifierLowPassFilter2 = ReadValue<BNT_OutputLowPassFilter>(child, "LowPassFilter2", defaults.AmplifierLowPassFilter2);
                data.BNCtriggerOrLowVoltageOut2 = ReadValue<BNT_BNCTriggerModes>(child, "TriggerMode2", defaults.BNCtriggerOrLowVoltageOut2);
                data.FeedbackSignal2 = ReadValue<BNT_FeedbackSignalSelection>(child, "FeedbackSignal2", defaults.FeedbackSignal2);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, HVAmplifierSettingsData data, HVAmplifierSettingsData defaults, bool overrideSettings)
        {
            // Unlike the read path, the lookup here passes true as a second argument; the writes
            // run only when a child element comes back.
            XmlElement child = xmlElement.GetChildElement(Name, true);
            if (null != child)
            {
                // Each value is written with its default alongside, under the same names that
                // ReadSettings reads. Renaming an entry in one method without the other breaks the
                // round trip.
                WriteValue(child, "CurrentLimit1", data.AmplifierCurrentLimit1, defaults.AmplifierCurrentLimit1, 4);
                WriteValue(child, "LowPassFilter1", data.AmplifierLowPassFilter1, defaults.AmplifierLowPassFilter1, 4);
                WriteValue(child, "TriggerMode1", data.BNCtriggerOrLowVoltageOut1, defaults.BNCtriggerOrLowVoltageOut1, 4);
                WriteValue(child, "FeedbackSignal1", data.FeedbackSignal1, defaults.FeedbackSignal1, 4);

                WriteValue(child, "CurrentLimit2", data.AmplifierCurrentLimit2, defaults.AmplifierCurrentLimit2, 4);
                WriteValue(child, "LowPassFilter2", data.AmplifierLowPassFilter2, defaults.AmplifierLowPassFilter2, 4);
                WriteValue(child, "TriggerMode2", data.BNCtriggerOrLowVoltageOut2, defaults.BNCtriggerOrLowVoltageOut2, 4);
                WriteValue(child, "FeedbackSignal2", data.FeedbackSignal2, defaults.FeedbackSignal2, 4);
            }

        }

        protected internal override void ResetSettings()
        {
            // Restores all eight fields at once by copying the defaults struct.
            _data = _defaults;
        }

        protected internal override bool Compare(HVAmplifierSettingsData data, HVAmplifierSettingsData defaults)
        {
            // Struct Equals compares every field, so a single differing setting on either channel
            // makes the result false.
            return data.Equals(defaults);
        }
        #endregion

        #region Test methods
        /// <summary>
        /// Returns a copy of the struct, so changing the result does not alter the section.
        /// </summary>
        internal HVAmplifierSettingsData Data() { return _data; }
        #endregion

    }
}
