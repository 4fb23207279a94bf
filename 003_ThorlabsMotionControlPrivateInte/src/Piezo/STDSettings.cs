/*
 * Holds four piezo device settings sections, each built on StdDeviceSettings with a plain value
 * struct whose current values live in _data beside a fixed _defaults copy. Properties read and
 * write single fields of _data. ReadSettings fills a struct from a child XML element named after
 * the section and WriteSettings emits one, while LogSettings copies fields into a dictionary under
 * readable labels. ResetSettings, Compare, Copy and Clone move or compare whole structs, and
 * because each data type is a struct, every assignment copies all fields, so sections never share
 * state. PIDConstSettings alone also keeps a stage value outside its struct.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Thorlabs.MotionControl.Tools.Logging;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    /// <summary>
    /// Summary description for IOSettings.
    /// </summary>
    public class IOSettings : StdDeviceSettings<IOSettings.IOSettingsData>
    {
        /// <summary>
        /// Control source values; this is the only enum in IOSettings that starts at 0, while the
        /// other four start at 1 and count up from there.
        /// </summary>
        public enum PPC_IOControlMode : short
        {
            SWOnly = 0,
            ExtBNC = 1,
            Joystick = 2,
            JoystickBnc = 3,
        }

        /// <summary>
        /// Dim and Off take 2 and 3 by implicit increment from Bright = 1.
        /// </summary>
        public enum PPC_DisplayIntensity : short
        {
            Bright = 1,
            Dim,
            Off,
        }

        public enum PPC_IOOutputBandwidth : short
        {
            OP_Unfiltered = 1,
            OP_200Hz,
        }

        public enum PPC_IOOutputMode : short
        {
            HV = 1,
            PosRaw,
            PosCorrected,
        }

        public enum PPC_IOFeedbackSourceDefinition : short
        {
            StrainGauge = 1,
            Capacitive,
            Optical,
        }

        /// <summary>
        /// One struct holds every IO field so Copy, Clone, ResetSettings and Compare can handle
        /// them as a single value; InvertFeedback is kept as a bool here although the XML carries
        /// it as an integer.
        /// </summary>
        public struct IOSettingsData
        {
            public PPC_IOControlMode ControlSource;
            public PPC_IOOutputMode MonitorOPSignal;
            public PPC_IOOutputBandwidth MonitorOPBandwidth;
            public PPC_IOFeedbackSourceDefinition FeedbackSource;
            public PPC_DisplayIntensity FPBrightness;
            public bool InvertFeedback;
        }

        /// <summary>
        /// Builds the defaults, then starts the live data as a copy of them; InvertFeedback is not
        /// named in the initializer, so its default is false.
        /// </summary>
        internal IOSettings()
            : base(DeviceSettingsSectionIDs.PiezoIOSettings, DeviceSettingsUseType.UseEitherSettings, "IOSettings", ReadWriteOptions.All)
        {
            _defaults = new IOSettingsData()
            {
                ControlSource = PPC_IOControlMode.SWOnly,
                MonitorOPBandwidth = PPC_IOOutputBandwidth.OP_Unfiltered,
                MonitorOPSignal = PPC_IOOutputMode.PosRaw,
                FPBrightness = PPC_DisplayIntensity.Bright,
                FeedbackSource = PPC_IOFeedbackSourceDefinition.StrainGauge
            };

            _data = _defaults;
        }

        /// <summary>
        /// Rebuilds the same default values rather than taking them from source, then copies
        /// source's current data; since IOSettingsData is a struct, the new object gets its own
        /// copy and later edits on either side stay separate.
        /// </summary>
        internal IOSettings(IOSettings source)
            : base(DeviceSettingsSectionIDs.PiezoIOSettings, DeviceSettingsUseType.UseEitherSettings, "IOSettings", ReadWriteOptions.All)
        {
            _defaults = new IOSettingsData()
            {
                ControlSource = PPC_IOControlMode.SWOnly,
                MonitorOPBandwidth = PPC_IOOutputBandwidth.OP_Unfiltered,
                MonitorOPSignal = PPC_IOOutputMode.PosRaw,
                FPBrightness = PPC_DisplayIntensity.Bright,
                FeedbackSource = PPC_IOFeedbackSourceDefinition.StrainGauge
            };

            _data = source._data;
        }

        /// <summary>
        /// Takes the current values of another IOSettings; a null source or a section of any other
        /// type fails the 'as' cast and leaves this object unchanged without an error. Defaults are
        /// not copied.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            IOSettings iOSettings = source as IOSettings;

            if (iOSettings != null)
            {
                _data = iOSettings._data;
            }
        }

        /// <summary>
        /// Returns a new, independent section built through the copy constructor.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new IOSettings(this);
        }

        /// <summary>
        /// Each property here reads or writes one field of _data directly; the setters only assign,
        /// with no range or enum check.
        /// </summary>
        public IOSettings.PPC_IOControlMode ControlSource
        {
            get { return _data.ControlSource; }
            set { _data.ControlSource = value; }
        }
        public IOSettings.PPC_DisplayIntensity FPBrightness
        {
            get { return _data.FPBrightness; }
            set { _data.FPBrightness = value; }
        }
        public IOSettings.PPC_IOFeedbackSourceDefinition FeedbackSource
        {
            get { return _data.FeedbackSource; }
            set { _data.FeedbackSource = value; }
        }
        public bool InvertFeedback
        {
            get { return _data.InvertFeedback; }
            set { _data.InvertFeedback = value; }
        }
        public IOSettings.PPC_IOOutputBandwidth MonitorOPBandwidth
        {
            get { return _data.MonitorOPBandwidth; }
            set { _data.MonitorOPBandwidth = value; }
        }
        public IOSettings.PPC_IOOutputMode MonitorOPSignal
        {
            get { return _data.MonitorOPSignal; }
            set { _data.MonitorOPSignal = value; }
        }

        /// <summary>
        /// Adds the six fields to the collection under display labels, and adds nothing when
        /// overload is true. FPBrightness goes under "Display Intensity", a different key from the
        /// "DisplayIntensity" used by DisplaySettings, so the two entries stay separate in one
        /// dictionary.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (false == overload)
            {
                logCollection.AddOrReplace("Control Source", _data.ControlSource);
                logCollection.AddOrReplace("Monitoring OP Signal", _data.MonitorOPSignal);
                logCollection.AddOrReplace("Monitoring OP Bandwidth", _data.MonitorOPBandwidth);
                logCollection.AddOrReplace("Feedback Source", _data.FeedbackSource);
                logCollection.AddOrReplace("Invert Feedback", _data.InvertFeedback);
                logCollection.AddOrReplace("Display Intensity", _data.FPBrightness);
            }
        }

        /// <summary>
        /// Looks for the child element named after this section; if it is missing, returns false
        /// and leaves data exactly as passed in. Otherwise each field is read from its own entry,
        /// falling back to the matching field of defaults, and the method returns true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref IOSettingsData data, IOSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (null != element)
            {
                data.ControlSource = ReadValue<IOSettings.PPC_IOControlMode>(element, "ControlSource", defaults.ControlSource);
                data.MonitorOPSignal = ReadValue<IOSettings.PPC_IOOutputMode>(element, "MonitorOPSignal", defaults.MonitorOPSignal);
                data.MonitorOPBandwidth = ReadValue<IOSettings.PPC_IOOutputBandwidth>(element, "MonitorOPBandwidth", defaults.MonitorOPBandwidth);
                data.FeedbackSource = ReadValue<IOSettings.PPC_IOFeedbackSourceDefinition>(element, "FeedbackSource", defaults.FeedbackSource);
                // The inversion flag is stored as an integer under "FeedbackPolarity": any nonzero
                // value reads as true, so the 65535 that WriteSettings emits or a plain 1 both
                // give true, and 0 gives false. The bool default is turned into 1 or 0 to fit the
                // integer read.
                data.InvertFeedback = ReadValue<int>(element, "FeedbackPolarity", defaults.InvertFeedback ? 1 : 0) != 0;
                data.FPBrightness = ReadValue<IOSettings.PPC_DisplayIntensity>(element, "DisplayIntensity", defaults.FPBrightness);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes all six fields under the same entry names ReadSettings reads, pairing each value
        /// with its default; the element lookup passes true where ReadSettings passes false.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, IOSettingsData data, IOSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                WriteValue<IOSettings.PPC_IOControlMode>(element, "ControlSource", data.ControlSource, defaults.ControlSource, 4);
                WriteValue<IOSettings.PPC_IOOutputMode>(element, "MonitorOPSignal", data.MonitorOPSignal, defaults.MonitorOPSignal, 4);
                WriteValue<IOSettings.PPC_IOOutputBandwidth>(element, "MonitorOPBandwidth", data.MonitorOPBandwidth, defaults.MonitorOPBandwidth, 4);
                WriteValue<IOSettings.PPC_IOFeedbackSourceDefinition>(element, "FeedbackSource", data.FeedbackSource, defaults.FeedbackSource, 4);
                // True is written as 65535 and false as 0; ReadSettings maps any nonzero back to
                // true, so a write then a read restores the flag: true -> 65535 -> 65535 != 0 ->
                // true.
                WriteValue<int>(element, "FeedbackPolarity", data.InvertFeedback ? 65535 : 0, defaults.InvertFeedback ? 65535 : 0, 4);
                WriteValue<IOSettings.PPC_DisplayIntensity>(element, "DisplayIntensity", data.FPBrightness, defaults.FPBrightness, 4);
            }
        }

        /// <summary>
        /// Restores every field from the defaults built in the constructor, discarding all edits.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct Equals compares every field by value, so this is true only when all six IO fields
        /// match, InvertFeedback included.
        /// </summary>
        protected internal override bool Compare(IOSettingsData data, IOSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the current struct; changing the returned value does not alter this
        /// section.
        /// </summary>
        internal IOSettingsData Data()
        {
            return _data;
        }
    }
    
    /// <summary>
    /// Summary description for NotchParamsSettings.
    /// </summary>
    public class NotchParamsSettings : StdDeviceSettings<NotchParamsSettings.NotchParamsSettingsData>
    {
        /// <summary>
        /// On is 1 and Off is 2, so a zero value of this enum matches neither named state.
        /// </summary>
        public enum PPC_NotchFilterState : short
        {
            NotchFilterOn = 1,
            NotchFilterOff,
        }

        /// <summary>
        /// Channel selector values 1, 2 and 3; Both (3) is the value ReadSettings always loads.
        /// </summary>
        public enum PPC_NotchFilterChannel : short
        {
            NotchFilter1 = 1,
            NotchFilter2,
            NotchFilterBoth,
        }
        
        /// <summary>
        /// Holds two notch filters, each with a center frequency Fc, a Q value and an on/off state,
        /// plus the channel selector FilterNo.
        /// </summary>
        public struct NotchParamsSettingsData
        {
            public NotchParamsSettings.PPC_NotchFilterChannel FilterNo;
            public float Filter1Fc;
            public float Filter1Q;
            public NotchParamsSettings.PPC_NotchFilterState NotchFilter1On;
            public float Filter2Fc;
            public float Filter2Q;
            public NotchParamsSettings.PPC_NotchFilterState NotchFilter2On;
        }

        /// <summary>
        /// Both filters start off, filter 1 with Fc 100 and filter 2 with Fc 200, each with Q 1.0,
        /// and FilterNo starts at Both.
        /// </summary>
        internal NotchParamsSettings()
            : base(DeviceSettingsSectionIDs.PiezoNotchSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "NotchParamsSettings", ReadWriteOptions.All)
        {
            _defaults = new NotchParamsSettingsData()
            {
                FilterNo = PPC_NotchFilterChannel.NotchFilterBoth,
                Filter1Fc = 100.0f,
                Filter1Q = 1.0f,
                NotchFilter1On = PPC_NotchFilterState.NotchFilterOff,
                Filter2Fc = 200.0f,
                Filter2Q = 1.0f,
                NotchFilter2On = PPC_NotchFilterState.NotchFilterOff
            };

            _data = _defaults;
        }

        /// <summary>
        /// As in the default constructor, the defaults are rebuilt, then the source's current
        /// struct is copied by value.
        /// </summary>
        internal NotchParamsSettings(NotchParamsSettings source)
            : base(DeviceSettingsSectionIDs.PiezoNotchSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "NotchParamsSettings", ReadWriteOptions.All)
        {
            _defaults = new NotchParamsSettingsData()
            {
                FilterNo = PPC_NotchFilterChannel.NotchFilterBoth,
                Filter1Fc = 100.0f,
                Filter1Q = 1.0f,
                NotchFilter1On = PPC_NotchFilterState.NotchFilterOff,
                Filter2Fc = 200.0f,
                Filter2Q = 1.0f,
                NotchFilter2On = PPC_NotchFilterState.NotchFilterOff
            };

            _data = source._data;
        }

        /// <summary>
        /// Copies only the current values from another NotchParamsSettings; any other source type
        /// is ignored silently.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            NotchParamsSettings notchParamsSettings = source as NotchParamsSettings;

            if (notchParamsSettings != null)
            {
                _data = notchParamsSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new NotchParamsSettings(this);
        }

        /// <summary>
        /// FilterNo can be set here, but ReadSettings overwrites it with Both and neither
        /// WriteSettings nor LogSettings emits it, so a set value lasts only until the next read.
        /// </summary>
        public NotchParamsSettings.PPC_NotchFilterChannel FilterNo
        {
            get { return _data.FilterNo; }
            set { _data.FilterNo = value; }
        }

        /// <summary>
        /// The float setters accept any value, including negatives or zero, with no check.
        /// </summary>
        public float Filter1Fc
        {
            get { return _data.Filter1Fc; }
            set { _data.Filter1Fc = value; }
        }

        public float Filter1Q
        {
            get { return _data.Filter1Q; }
            set { _data.Filter1Q = value; }
        }

        public NotchParamsSettings.PPC_NotchFilterState NotchFilter1On
        {
            get { return _data.NotchFilter1On; }
            set { _data.NotchFilter1On = value; }
        }

        public float Filter2Fc
        {
            get { return _data.Filter2Fc; }
            set { _data.Filter2Fc = value; }
        }

        public float Filter2Q
        {
            get { return _data.Filter2Q; }
            set { _data.Filter2Q = value; }
        }

        public NotchParamsSettings.PPC_NotchFilterState NotchFilter2On
        {
            get { return _data.NotchFilter2On; }
            set { _data.NotchFilter2On = value; }
        }

        /// <summary>
        /// Logs each filter's enable state, Fc and Q when overload is false; FilterNo is not
        /// logged.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (false == overload)
            {
                logCollection.AddOrReplace("Notch Filter 1 Enable", _data.NotchFilter1On);
                logCollection.AddOrReplace("Filter 1 Center Freq", _data.Filter1Fc);
                logCollection.AddOrReplace("Filter 1 Q Value", _data.Filter1Q);

                logCollection.AddOrReplace("Notch Filter 2 Enable", _data.NotchFilter2On);
                logCollection.AddOrReplace("Filter 2 Center Freq", _data.Filter2Fc);
                logCollection.AddOrReplace("Filter 2 Q Value", _data.Filter2Q);
            }
        }

        /// <summary>
        /// Returns false with data untouched when the section element is absent; otherwise fills
        /// each filter field from its entry or the matching default and returns true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref NotchParamsSettingsData data, NotchParamsSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (null != element)
            {
                // FilterNo is not read from XML; it is set to Both here whatever the stored or
                // previous value.
                data.FilterNo = PPC_NotchFilterChannel.NotchFilterBoth;
                data.NotchFilter1On = ReadValue<PPC_NotchFilterState>(element, "NotchFilter1Enable", defaults.NotchFilter1On);
                data.Filter1Fc = ReadValue<float>(element, "NotchFilter1Fc", defaults.Filter1Fc);
                data.Filter1Q = ReadValue<float>(element, "NotchFilter1Q", defaults.Filter1Q);
                data.NotchFilter2On = ReadValue<PPC_NotchFilterState>(element, "NotchFilter2Enable", defaults.NotchFilter2On);
                data.Filter2Fc = ReadValue<float>(element, "NotchFilter2Fc", defaults.Filter2Fc);
                data.Filter2Q = ReadValue<float>(element, "NotchFilter2Q", defaults.Filter2Q);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes six entries, filter 1 then filter 2, with names matching ReadSettings; FilterNo
        /// has no entry.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, NotchParamsSettingsData data, NotchParamsSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                WriteValue<PPC_NotchFilterState>(element, "NotchFilter1Enable", data.NotchFilter1On, defaults.NotchFilter1On, 4);
                WriteValue<float>(element, "NotchFilter1Fc", data.Filter1Fc, defaults.Filter1Fc, 4);
                WriteValue<float>(element, "NotchFilter1Q", data.Filter1Q, defaults.Filter1Q, 4);
                WriteValue<PPC_NotchFilterState>(element, "NotchFilter2Enable", data.NotchFilter2On, defaults.NotchFilter2On, 4);
                WriteValue<float>(element, "NotchFilter2Fc", data.Filter2Fc, defaults.Filter2Fc, 4);
                WriteValue<float>(element, "NotchFilter2Q", data.Filter2Q, defaults.Filter2Q, 4);
            }
        }

        /// <summary>
        /// Restores all seven fields, FilterNo included, from the constructor defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field value comparison of all seven fields; floats compare exactly, so an Fc of
        /// 100.5 differs from the default 100.
        /// </summary>
        protected internal override bool Compare(NotchParamsSettingsData data, NotchParamsSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the current struct.
        /// </summary>
        internal NotchParamsSettingsData Data()
        {
            return _data;
        }
    }
    
    /// <summary>
    /// Summary description for PIDConstSettings.
    /// </summary>
    public class PIDConstSettings : StdDeviceSettings<PIDConstSettings.PPC_PIDConsts>
    {
       
        // Devices
        public enum PPC_Stages : short
        {
            /// <summary>
            /// Stage codes are only stored, written and logged in this class; PPC_Other is the
            /// fallback when the XML has no stage entry.
            /// </summary>
            PPC_Other   = 0x0000,
            PPC_LPS710  = 0x0001,
            PPC_LPS710M = 0x0002,
            PPC_PGM1S   = 0x0011,
            PPC_PGM1SM  = 0x0012,
            PPC_PFM450  = 0x0021,
            PPC_PFM450M = 0x0022,
        }

        /// <summary>
        /// Byte-based state with On = 1 and Off = 2.
        /// </summary>
        public enum PPC_DerivFilterState : byte
        {
            DerivFilterOn = 1,
            DerivFilterOff,
        }

        public struct PPC_PIDConsts
        {
            public float PIDConstsP;
            public float PIDConstsI;
            public float PIDConstsD;
            public float PIDConstsDFc;
            public PIDConstSettings.PPC_DerivFilterState PIDDerivFilterOn;
            public byte PIDConstsIndex;
        }

        /// <summary>
        /// All four floats default to 100, the derivative filter to off and the index to 0; _stage
        /// is not assigned, so it holds its zero value, PPC_Other.
        /// </summary>
        internal PIDConstSettings()
            : base(DeviceSettingsSectionIDs.PiezoPIDConstSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PIDConstSettings", ReadWriteOptions.All)
        {
            _defaults = new PPC_PIDConsts()
            {
                PIDConstsP = 100.0f,
                PIDConstsI = 100.0f,
                PIDConstsD = 100.0f,
                PIDConstsDFc = 100.0f,
                PIDDerivFilterOn = PIDConstSettings.PPC_DerivFilterState.DerivFilterOff,
                PIDConstsIndex = 0,
            };

            _data = _defaults;
        }
        

        /// <summary>
        /// Returns a copy of the defaults struct, so callers can read the defaults but cannot
        /// change the stored ones through it.
        /// </summary>
        public PPC_PIDConsts Defaults
        {
            get
            {
                return _defaults;
            }
        }

        /// <summary>
        /// Copies both the current struct and _stage, since the stage lives outside the struct and
        /// would otherwise be lost in a clone.
        /// </summary>
        internal PIDConstSettings(PIDConstSettings source)
            : base(DeviceSettingsSectionIDs.PiezoPIDConstSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "PIDConstSettings", ReadWriteOptions.All)
        {
            _defaults = new PPC_PIDConsts()
            {
                PIDConstsP = 100.0f,
                PIDConstsI = 100.0f,
                PIDConstsD = 100.0f,
                PIDConstsDFc = 100.0f,
                PIDDerivFilterOn = PIDConstSettings.PPC_DerivFilterState.DerivFilterOff,
                PIDConstsIndex = 0,
            };

            _data = source._data;
            _stage = source._stage;
        }

        /// <summary>
        /// Copies the current values and the stage from another PIDConstSettings; any other source
        /// type leaves this object as it was.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            PIDConstSettings notchParamsSettings = source as PIDConstSettings;

            if (notchParamsSettings != null)
            {
                _data = notchParamsSettings._data;
                _stage = notchParamsSettings._stage;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new PIDConstSettings(this);
        }

        /// <summary>
        /// The setters only assign the field; no range check is applied to gains, filter value or
        /// index.
        /// </summary>
        public float PIDConstsI
        {
            get { return _data.PIDConstsI; }
            set { _data.PIDConstsI = value; }
        }

        public float PIDConstsD
        {
            get { return _data.PIDConstsD; }
            set { _data.PIDConstsD = value; }
        }

        public float PIDConstsP
        {
            get { return _data.PIDConstsP; }
            set { _data.PIDConstsP = value; }
        }

        public float PIDConstsDFc
        {
            get { return _data.PIDConstsDFc; }
            set { _data.PIDConstsDFc = value; }
        }

        public PIDConstSettings.PPC_DerivFilterState PIDDerivFilterOn
        {
            get { return _data.PIDDerivFilterOn; }
            set { _data.PIDDerivFilterOn = value; }
        }

        public byte PIDConstsIndex
        {
            get { return _data.PIDConstsIndex; }
            set { _data.PIDConstsIndex = value; }
        }

        /// <summary>
        /// Kept apart from _data, so ResetSettings, Compare, Data and SetData neither touch nor
        /// include it; only the constructors, Copy, the Stage setter and
        /// ReadSettingsFromParentElement change it.
        /// </summary>
        private PIDConstSettings.PPC_Stages _stage;

        public PIDConstSettings.PPC_Stages Stage
        {
            get { return _stage; }
            set { _stage = value; }
        }

        /// <summary>
        /// When overload is false, logs the stage first, then the gains, filter value, filter state
        /// and index.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (false == overload)
            {
                logCollection.AddOrReplace("Stage", _stage);
                logCollection.AddOrReplace("Proportional Gain", _data.PIDConstsP);
                logCollection.AddOrReplace("Integral Gain", _data.PIDConstsI);
                logCollection.AddOrReplace("Derivative Gain", _data.PIDConstsD);
                logCollection.AddOrReplace("Derivative LP Filter", _data.PIDConstsDFc);
                logCollection.AddOrReplace("Derivative Filter Enable", _data.PIDDerivFilterOn);
                logCollection.AddOrReplace("PID Index", _data.PIDConstsIndex);
            }
        }

        /// <summary>
        /// Finds this section's child element and hands it to ReadSettingsFromParentElement;
        /// returns false with data and _stage unchanged when the element is missing.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref PIDConstSettings.PPC_PIDConsts data, PIDConstSettings.PPC_PIDConsts defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (null != element)
            {
                ReadSettingsFromParentElement(element, ref data, defaults);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Public, so a caller can read the values from any element it already holds, not only this
        /// section's child. Besides filling data, it sets _stage on this object as a side effect,
        /// falling back to PPC_Other.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref PIDConstSettings.PPC_PIDConsts data, PIDConstSettings.PPC_PIDConsts defaults)
        {
            _stage = ReadValue<PIDConstSettings.PPC_Stages>(parent, "Stage", PIDConstSettings.PPC_Stages.PPC_Other);
            // Each struct field read also passes a second, underscore-prefixed name beside the
            // plain one, with the matching field of defaults as the fallback.
            data.PIDConstsP = ReadValue<float>(parent, "PIDConstsP", defaults.PIDConstsP, "_PIDConstsP");
            data.PIDConstsI = ReadValue<float>(parent, "PIDConstsI", defaults.PIDConstsI, "_PIDConstsI");
            data.PIDConstsD = ReadValue<float>(parent, "PIDConstsD", defaults.PIDConstsD, "_PIDConstsD");
            data.PIDConstsDFc = ReadValue<float>(parent, "PIDConstsDFc", defaults.PIDConstsDFc, "_PIDConstsDFc");
            data.PIDDerivFilterOn = ReadValue<PIDConstSettings.PPC_DerivFilterState>(parent, "PIDDerivFilterOn", defaults.PIDDerivFilterOn, "_PIDDerivFilterOn");
            data.PIDConstsIndex = ReadValue<byte>(parent, "PIDConstsIndex", defaults.PIDConstsIndex, "_PIDConstsIndex");
        }

        /// <summary>
        /// Gets this section's child element, passing true where ReadSettings passes false, and
        /// delegates all writing to WriteSettingsToParentElement.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, PIDConstSettings.PPC_PIDConsts data, PIDConstSettings.PPC_PIDConsts defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                WriteSettingsToParentElement(element, ref data, defaults);
            }
        }
        
        /// <summary>
        /// Writes the stage from _stage with PPC_Other as its default, then the struct fields; data
        /// is taken by ref but only read, never changed.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, ref PIDConstSettings.PPC_PIDConsts data, PIDConstSettings.PPC_PIDConsts defaults)
        {
            WriteValue<PIDConstSettings.PPC_Stages>(parent, "Stage", _stage, PIDConstSettings.PPC_Stages.PPC_Other, 4);
            WriteValue<float>(parent, "PIDConstsP", data.PIDConstsP, defaults.PIDConstsP, 4);
            WriteValue<float>(parent, "PIDConstsI", data.PIDConstsI, defaults.PIDConstsI, 4);
            WriteValue<float>(parent, "PIDConstsD", data.PIDConstsD, defaults.PIDConstsD, 4);
            WriteValue<float>(parent, "PIDConstsDFc", data.PIDConstsDFc, defaults.PIDConstsDFc, 4);
            WriteValue<PIDConstSettings.PPC_DerivFilterState>(parent, "PIDDerivFilterOn", data.PIDDerivFilterOn, defaults.PIDDerivFilterOn, 4);
            // The index is widened to int and paired with -1 instead of defaults.PIDConstsIndex; a
            // byte ranges from 0 to 255, so the value given never equals this default, even when
            // it is 0.
            WriteValue<int>(parent, "PIDConstsIndex", (int)data.PIDConstsIndex, -1, 4);
        }

        /// <summary>
        /// Resets the struct only; _stage keeps whatever value it had.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compares the six struct fields by value; the stage takes no part in the result.
        /// </summary>
        protected internal override bool Compare(PIDConstSettings.PPC_PIDConsts data, PIDConstSettings.PPC_PIDConsts defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Replaces all struct fields at once, the index included; _stage is left alone.
        /// </summary>
        internal void SetData(PIDConstSettings.PPC_PIDConsts data)
        {
            _data = data;
        }

        internal PIDConstSettings.PPC_PIDConsts Data()
        {
            return _data;
        }
    }
    
    /// <summary>
    /// Summary description for DisplaySettings.
    /// </summary>
    public class DisplaySettings : StdDeviceSettings<DisplaySettings.DisplaySettingsData>
    {
        /// <summary>
        /// A single int kept in a struct, so Copy, Clone, ResetSettings and Compare treat it as one
        /// value like the other sections.
        /// </summary>
        public struct DisplaySettingsData
        {
            public int DisplayIntensity;
        }

        /// <summary>
        /// The default intensity is 100; the property setter accepts any int.
        /// </summary>
        internal DisplaySettings()
            : base(DeviceSettingsSectionIDs.PiezoDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = new DisplaySettingsData()
            {
                DisplayIntensity = 100
            };

            _data = _defaults;
        }

        /// <summary>
        /// Rebuilds the default of 100 and copies the source's current value.
        /// </summary>
        internal DisplaySettings(DisplaySettings source)
            : base(DeviceSettingsSectionIDs.PiezoDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = new DisplaySettingsData()
            {
                DisplayIntensity = 100
            };

            _data = source._data;
        }

        /// <summary>
        /// Copies the intensity from another DisplaySettings; any other section type is ignored.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplaySettings displaySettings = source as DisplaySettings;

            if (displaySettings != null)
            {
                _data = displaySettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplaySettings(this);
        }

        public int DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        /// <summary>
        /// Logs under "DisplayIntensity" with no space, a key distinct from the "Display Intensity"
        /// label IOSettings uses.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (false == overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
            }
        }

        /// <summary>
        /// Returns false with data unchanged if this section's element is missing; otherwise reads
        /// the intensity, falling back to the default's field.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (null != element)
            {
                data.DisplayIntensity = ReadValue<int>(element, "DisplayIntensity", defaults.DisplayIntensity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the single intensity entry beside its default, under the same name ReadSettings
        /// reads.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                WriteValue<int>(element, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when the intensity equals the default, for example 100 against 100.
        /// </summary>
        protected internal override bool Compare(DisplaySettingsData data, DisplaySettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the current struct.
        /// </summary>
        internal DisplaySettingsData Data()
        {
            return _data;
        }
    }
}
