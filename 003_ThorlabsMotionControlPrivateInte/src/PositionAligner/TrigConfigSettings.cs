/*
 * Holds the configuration of two triggers for the position aligner as one settings section. For
 * each trigger it keeps a mode, a polarity, a sum window given by a minimum and a maximum, and a
 * difference threshold. All ten values sit in one struct, so Copy, Clone, ResetSettings and
 * Compare move or compare the whole set at once, while the properties read and write single fields
 * of the working copy. ReadSettings and WriteSettings exchange each field with the XML under its
 * own "TriggerN…" key, and LogSettings uses the same keys.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{ 
    public class TrigConfigSettings : StdDeviceSettings<TrigConfigSettings.TrigConfigSettingsData>
    {
        #region Construction
        internal TrigConfigSettings() : base(DeviceSettingsSectionIDs.QuadTriggerConfigSettings, DeviceSettingsUseType.UseEitherSettings, "TrigConfigSettings", ReadWriteOptions.All)
        {
            // Both triggers get identical defaults: mode disabled, polarity KD_Trig_High, a sum
            // window of 10 to 90 and a difference threshold of 90.
            _defaults.Trig1Mode = QD_KPA_TrigModes.QD_Trig_Disabled;
            _defaults.Trig1Polarity = QD_KPA_TrigPolarities.KD_Trig_High;
            _defaults.Trig1SumMin = 10;
            _defaults.Trig1SumMax = 90;
            _defaults.Trig1DiffThreshold = 90;
            _defaults.Trig2Mode = QD_KPA_TrigModes.QD_Trig_Disabled;
            _defaults.Trig2Polarity = QD_KPA_TrigPolarities.KD_Trig_High;
            _defaults.Trig2SumMin = 10;
            _defaults.Trig2SumMax = 90;
            _defaults.Trig2DiffThreshold = 90;
            // The struct is a value type, so this copies all ten fields. Later changes to _data
            // leave _defaults as they were, and ResetSettings relies on that.
            _data = _defaults;
        }
        internal TrigConfigSettings(TrigConfigSettings source) : base(DeviceSettingsSectionIDs.QuadTriggerConfigSettings, DeviceSettingsUseType.UseEitherSettings, "TrigConfigSettings", ReadWriteOptions.All)
        {
            // The defaults are rebuilt here rather than copied from the source, so a clone always
            // carries these fixed default values; only _data comes from the source.
            _defaults.Trig1Mode = QD_KPA_TrigModes.QD_Trig_Disabled;
            _defaults.Trig1Polarity = QD_KPA_TrigPolarities.KD_Trig_High;
            _defaults.Trig1SumMin = 10;
            _defaults.Trig1SumMax = 90;
            _defaults.Trig1DiffThreshold = 90;
            _defaults.Trig2Mode = QD_KPA_TrigModes.QD_Trig_Disabled;
            _defaults.Trig2Polarity = QD_KPA_TrigPolarities.KD_Trig_High;
            _defaults.Trig2SumMin = 10;
            _defaults.Trig2SumMax = 90;
            _defaults.Trig2DiffThreshold = 90;
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // Sources of other section types are ignored, and the current values remain.
            if (source is TrigConfigSettings mySource)
            {
                _data = mySource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new TrigConfigSettings(this);
        }

        #endregion
        #region Public types
        /// <summary>
        /// Backed by Int16, so each mode is stored as the listed 16-bit number: 0 is
        /// QD_Trig_Disabled, 0x01 and 0x02 are the TrigIn members, and 0x0A to 0x0D are the TrigOut
        /// members.
        /// </summary>
        public enum QD_KPA_TrigModes : Int16
        {
            QD_Trig_Disabled = 0x00,
            QD_TrigIn_GPI = 0x01,
            QD_TrigIn_LoopOpenClose = 0x02,
            KD_TrigOut_GPO = 0x0A,
            KD_TrigOut_Sum = 0x0B,
            KD_TrigOut_Diff = 0x0C,
            KD_TrigOut_SumDiff = 0x0D
        };
        /// <summary>
        /// No member has the value 0, so a zero-initialised struct would hold an unnamed polarity;
        /// both constructors set it explicitly to KD_Trig_High.
        /// </summary>
        public enum QD_KPA_TrigPolarities : Int16
        {
            KD_Trig_High = 0x01,
            GD_Trig_Low = 0x02
        };

        /// <summary>
        /// The struct holds only value-type fields, so assignment copies it whole and the inherited
        /// Equals compares it field by field. Adding a field means updating both constructors,
        /// ReadSettings, WriteSettings and LogSettings as well, since each lists the fields one by
        /// one.
        /// </summary>
        public struct TrigConfigSettingsData
        {
            public QD_KPA_TrigModes Trig1Mode;
            public QD_KPA_TrigPolarities Trig1Polarity;
            public Int16 Trig1SumMin;
            public Int16 Trig1SumMax;
            public Int16 Trig1DiffThreshold;
            public QD_KPA_TrigModes Trig2Mode;
            public QD_KPA_TrigPolarities Trig2Polarity;
            public Int16 Trig2SumMin;
            public Int16 Trig2SumMax;
            public Int16 Trig2DiffThreshold;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Setting a property changes only that field inside _data. This alters what WriteSettings
        /// and Compare see, but leaves _defaults unchanged.
        /// </summary>
        public QD_KPA_TrigModes Trig1Mode
        {
            get { return _data.Trig1Mode; }
            set { _data.Trig1Mode = value; }
        }
        public QD_KPA_TrigPolarities Trig1Polarity
        {
            get { return _data.Trig1Polarity; }
            set { _data.Trig1Polarity = value; }
        }
        public Int16 Trig1SumMin
        {
            get { return _data.Trig1SumMin; }
            set { _data.Trig1SumMin = value; }
        }
        public Int16 Trig1SumMax
        {
            get { return _data.Trig1SumMax; }
            set { _data.Trig1SumMax = value; }
        }
        public Int16 Trig1DiffThreshold
        {
            get { return _data.Trig1DiffThreshold; }
            set { _data.Trig1DiffThreshold = value; }
        }
        public QD_KPA_TrigModes Trig2Mode
        {
            get { return _data.Trig2Mode; }
            set { _data.Trig2Mode = value; }
        }
        public QD_KPA_TrigPolarities Trig2Polarity
        {
            get { return _data.Trig2Polarity; }
            set { _data.Trig2Polarity = value; }
        }
        public Int16 Trig2SumMin
        {
            get { return _data.Trig2SumMin; }
            set { _data.Trig2SumMin = value; }
        }
        public Int16 Trig2SumMax
        {
            get { return _data.Trig2SumMax; }
            set { _data.Trig2SumMax = value; }
        }
        public Int16 Trig2DiffThreshold
        {
            get { return _data.Trig2DiffThreshold; }
            set { _data.Trig2DiffThreshold = value; }
        }
        #endregion

        #region Protected Methods
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                // These keys match the XML keys used by ReadSettings and WriteSettings. The values
                // are stored as the enum and Int16 values themselves.
                logCollection.AddOrReplace("Trigger1Mode", _data.Trig1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trig1Polarity);
                logCollection.AddOrReplace("Trigger1DiffThreshold", _data.Trig1DiffThreshold);
                logCollection.AddOrReplace("Trigger1SumMin", _data.Trig1SumMin);
                logCollection.AddOrReplace("Trigger1SumMax", _data.Trig1SumMax);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trig2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trig2Polarity);
                logCollection.AddOrReplace("Trigger2DiffThreshold", _data.Trig2DiffThreshold);
                logCollection.AddOrReplace("Trigger2SumMin", _data.Trig2SumMin);
                logCollection.AddOrReplace("Trigger2SumMax", _data.Trig2SumMax);
            }
        }
        protected internal override bool ReadSettings(XmlElement xmlElement, ref TrigConfigSettingsData data, TrigConfigSettingsData defaults, bool overrideSettings)
        {
            // When the section's element is absent, the method returns false and leaves every
            // field of data as it was. Otherwise all ten fields are assigned, each with the
            // matching field of defaults as its fallback.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                data.Trig1Mode = ReadValue<QD_KPA_TrigModes>(element, "Trigger1Mode", defaults.Trig1Mode);
                data.Trig1Polarity = ReadValue<QD_KPA_TrigPolarities>(element, "Trigger1Polarity", defaults.Trig1Polarity);
                data.Trig1SumMin = ReadValue<Int16>(element, "Trigger1SumMin", defaults.Trig1SumMin);
                data.Trig1SumMax = ReadValue<Int16>(element, "Trigger1SumMax", defaults.Trig1SumMax);
                data.Trig1DiffThreshold = ReadValue<Int16>(element, "Trigger1DiffThreshold", defaults.Trig1DiffThreshold);
                data.Trig2Mode = ReadValue<QD_KPA_TrigModes>(element, "Trigger2Mode", defaults.Trig2Mode);
                data.Trig2Polarity = ReadValue<QD_KPA_TrigPolarities>(element, "Trigger2Polarity", defaults.Trig2Polarity);
                data.Trig2SumMin = ReadValue<Int16>(element, "Trigger2SumMin", defaults.Trig2SumMin);
                data.Trig2SumMax = ReadValue<Int16>(element, "Trigger2SumMax", defaults.Trig2SumMax);
                data.Trig2DiffThreshold = ReadValue<Int16>(element, "Trigger2DiffThreshold", defaults.Trig2DiffThreshold);
                return true;
            }
            return false;
        }
        protected internal override void WriteSettings(XmlElement xmlElement, TrigConfigSettingsData data, TrigConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                // Fields are matched by key, not position, so the write order can differ from
                // ReadSettings. Each key must stay identical to the one read there, or the value
                // written would not be read back.
                WriteValue<QD_KPA_TrigModes>(element, "Trigger1Mode", data.Trig1Mode, defaults.Trig1Mode, 4);
                WriteValue<QD_KPA_TrigPolarities>(element, "Trigger1Polarity", data.Trig1Polarity, defaults.Trig1Polarity, 4);
                WriteValue<Int16>(element, "Trigger1DiffThreshold", data.Trig1DiffThreshold, defaults.Trig1DiffThreshold, 4);
                WriteValue<Int16>(element, "Trigger1SumMin", data.Trig1SumMin, defaults.Trig1SumMin, 4);
                WriteValue<Int16>(element, "Trigger1SumMax", data.Trig1SumMax, defaults.Trig1SumMax, 4);
                WriteValue<QD_KPA_TrigModes>(element, "Trigger2Mode", data.Trig2Mode, defaults.Trig2Mode, 4);
                WriteValue<QD_KPA_TrigPolarities>(element, "Trigger2Polarity", data.Trig2Polarity, defaults.Trig2Polarity, 4);
                WriteValue<Int16>(element, "Trigger2DiffThreshold", data.Trig2DiffThreshold, defaults.Trig2DiffThreshold, 4);
                WriteValue<Int16>(element, "Trigger2SumMin", data.Trig2SumMin, defaults.Trig2SumMin, 4);
                WriteValue<Int16>(element, "Trigger2SumMax", data.Trig2SumMax, defaults.Trig2SumMax, 4);
            }
        }
        protected internal override void ResetSettings()
        {
            _data = _defaults;

        }
        /// <summary>
        /// Relies on the struct's Equals, so the result is true only when all ten fields match. For
        /// example, defaults with Trig1SumMax changed from 90 to 80 give false.
        /// </summary>
        protected internal override bool Compare(TrigConfigSettingsData data, TrigConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion
    }
}
