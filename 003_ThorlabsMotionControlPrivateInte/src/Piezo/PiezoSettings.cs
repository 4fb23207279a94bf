/*
 * Five settings sections for piezo devices, each holding a small struct of values alongside a
 * matching struct of defaults. Each constructor fills the defaults and starts the current data
 * equal to them, and the public properties edit the current data directly. ReadSettings fills a
 * caller-supplied struct from a child XML element named after the section, and WriteSettings
 * writes values together with their defaults under that element. LogSettings copies the current
 * values into a dictionary, ResetSettings restores the defaults, and Compare tests a data struct
 * against defaults. Copy and Clone move data between sections of the same type;
 * ForceCalibrationSettings also carries a strain-gauge flag that decides whether ForceEnabled
 * takes part.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// Holds one value, the hub analogue mode, under section ID PiezoHubInputSettings. Its XML
    /// element and base-class name is "HubInputSettings", not the class name, so any settings file
    /// must use that element name.
    /// </summary>
    public class HubInputSourceSettings : StdDeviceSettings<HubInputSourceSettings.HubInputSourceSettingsData>
    {
        /// <summary>
        /// Sets the defaults first and then starts the current data equal to them, so a new section
        /// compares equal to its defaults until a property is changed.
        /// </summary>
        internal HubInputSourceSettings()
            : base(DeviceSettingsSectionIDs.PiezoHubInputSettings, DeviceSettingsUseType.UseEitherSettings, "HubInputSettings", ReadWriteOptions.All)
        {
            // HubAnalogueModes has no member with value 0, so a zero-initialised struct would hold
            // an unnamed mode. This initializer is what gives the default a named value,
            // AnalogueCh1.
            _defaults = new HubInputSourceSettingsData
            {
                HubMode = HubAnalogueModes.AnalogueCh1
            };
            _data = _defaults;
        }

        /// <summary>
        /// Used by Clone. It rebuilds the defaults from the same literals instead of reading them
        /// from the source, then takes the source's current data. The two constructors must stay in
        /// step if a default is changed.
        /// </summary>
        internal HubInputSourceSettings(HubInputSourceSettings source)
            : base(DeviceSettingsSectionIDs.PiezoHubInputSettings, DeviceSettingsUseType.UseEitherSettings, "HubInputSettings", ReadWriteOptions.All)
        {
            _defaults = new HubInputSourceSettingsData
            {
                HubMode = HubAnalogueModes.AnalogueCh1
            };
            _data = source._data;
        }

        /// <summary>
        /// Takes the data only when the source is a HubInputSourceSettings. The "as" cast yields
        /// null for a null source or any other section type, and in that case the call silently
        /// leaves the current data unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            HubInputSourceSettings typedSource = source as HubInputSourceSettings;
            if (typedSource != null)
            {
                _data = typedSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new HubInputSourceSettings(this);
        }

        /// <summary>
        /// Backed by short, with values 1 to 3. None of the members is zero.
        /// </summary>
        public enum HubAnalogueModes : short
        {
            AnalogueCh1 = 1,
            AnalogueCh2 = 2,
            ExtSignalSMA = 3
        }

        public struct HubInputSourceSettingsData
        {
            public HubAnalogueModes HubMode;
        }

        /// <summary>
        /// Writes straight into the current data with no range check, so any short cast to the enum
        /// is accepted and later logged and written as-is.
        /// </summary>
        public HubAnalogueModes HubMode
        {
            set { _data.HubMode = value; }
            get { return _data.HubMode; }
        }

        /// <summary>
        /// Adds nothing when overload is true. Otherwise AddOrReplace stores the value under
        /// "HubMode", so calling it again updates that entry instead of adding a second one.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("HubMode", _data.HubMode);
            }
        }

        /// <summary>
        /// Fills the caller's ref struct rather than the section's own data. It looks for a child
        /// element named Name, passing false. If none is found it returns false and leaves data
        /// exactly as the caller passed it. overrideSettings is not used.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref HubInputSourceSettingsData data, HubInputSourceSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (deviceElement != null)
            {
                // The matching default is passed along with the element name, so ReadValue has the
                // default value available for this field.
                data.HubMode = ReadValue(deviceElement, "HubMode", defaults.HubMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requests the child element with true and writes only if an element comes back. Both the
        /// current and the default value go to WriteValue, and overrideSettings is not used.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, HubInputSourceSettingsData data, HubInputSourceSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (deviceElement != null)
            {
                WriteValue(deviceElement, "HubMode", data.HubMode, defaults.HubMode, 4);
            }
        }

        /// <summary>
        /// Restores every field at once by assigning the whole defaults struct.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct Equals compares field by field, so this returns true only when every field of
        /// data matches defaults.
        /// </summary>
        protected internal override bool Compare(HubInputSourceSettingsData data, HubInputSourceSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// The return type is a struct, so the caller gets a copy. Changing that copy does not
        /// alter the section; use the properties for that.
        /// </summary>
        internal HubInputSourceSettingsData Data()
        {
            return _data;
        }
    }
    
    /// <summary>
    /// Holds the proportional and integral index as shorts, both defaulting to 100, under section
    /// ID PiezoFeedbackSettings and element "FeedbackLoopSettings".
    /// </summary>
    public class FeedbackLoopSettings : StdDeviceSettings<FeedbackLoopSettings.FeedbackLoopSettingsData>
    {
        internal FeedbackLoopSettings()
            : base(DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            _defaults = new FeedbackLoopSettingsData
            {
                ProportionalIndex = 100,
                IntegralIndex = 100
            };
            _data = _defaults;
        }

        internal FeedbackLoopSettings(FeedbackLoopSettings source)
            : base(DeviceSettingsSectionIDs.PiezoFeedbackSettings, DeviceSettingsUseType.UseEitherSettings, "FeedbackLoopSettings", ReadWriteOptions.All)
        {
            _defaults = new FeedbackLoopSettingsData
            {
                ProportionalIndex = 100,
                IntegralIndex = 100
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            FeedbackLoopSettings typedSource = source as FeedbackLoopSettings;
            if (typedSource != null)
            {
                _data = typedSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new FeedbackLoopSettings(this);
        }

        public struct FeedbackLoopSettingsData
        {
            public short ProportionalIndex;
            public short IntegralIndex;
        }

        /// <summary>
        /// No range check is made, so any short from -32768 to 32767 is stored. The same holds for
        /// IntegralIndex.
        /// </summary>
        public short ProportionalIndex
        {
            set { _data.ProportionalIndex = value; }
            get { return _data.ProportionalIndex; }
        }

        public short IntegralIndex
        {
            set { _data.IntegralIndex = value; }
            get { return _data.IntegralIndex; }
        }

        /// <summary>
        /// When overload is false, both indices are logged under keys equal to their XML names.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("ProportionalIndex", _data.ProportionalIndex);
                logCollection.AddOrReplace("IntegralIndex", _data.IntegralIndex);
            }
        }

        /// <summary>
        /// Each index is read on its own and given its own default. A file that holds only one of
        /// the two still updates both fields of data.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (deviceElement != null)
            {
                data.ProportionalIndex = ReadValue(deviceElement, "ProportionalIndex", defaults.ProportionalIndex);
                data.IntegralIndex = ReadValue(deviceElement, "IntegralIndex", defaults.IntegralIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the two indices in the same order and under the same names that ReadSettings
        /// reads.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (deviceElement != null)
            {
                WriteValue(deviceElement, "ProportionalIndex", data.ProportionalIndex, defaults.ProportionalIndex, 4);
                WriteValue(deviceElement, "IntegralIndex", data.IntegralIndex, defaults.IntegralIndex, 4);
            }
        }
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when both indices equal their defaults, for example 100 and 100 in a fresh
        /// section.
        /// </summary>
        protected internal override bool Compare(FeedbackLoopSettingsData data, FeedbackLoopSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal FeedbackLoopSettingsData Data()
        {
            return _data;
        }
    }

    /// <summary>
    /// Holds the input source under section ID PiezoInputSourceSettings and element
    /// "InputSourceSettings". It defaults to PZ_SoftwareOnly, the member whose value is 0.
    /// </summary>
    public class InputSourceSettings : StdDeviceSettings<InputSourceSettings.InputSourceSettingsData>
    {
        internal InputSourceSettings()
            : base(DeviceSettingsSectionIDs.PiezoInputSourceSettings, DeviceSettingsUseType.UseEitherSettings, "InputSourceSettings", ReadWriteOptions.All)
        {
            _defaults = new InputSourceSettingsData
            {
                InputSource = PZ_InputSourceFlags.PZ_SoftwareOnly
            };
            _data = _defaults;
        }

        internal InputSourceSettings(InputSourceSettings source)
            : base(DeviceSettingsSectionIDs.PiezoInputSourceSettings, DeviceSettingsUseType.UseEitherSettings, "InputSourceSettings", ReadWriteOptions.All)
        {
            _defaults = new InputSourceSettingsData
            {
                InputSource = PZ_InputSourceFlags.PZ_SoftwareOnly
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            InputSourceSettings typedSource = source as InputSourceSettings;
            if (typedSource != null)
            {
                _data = typedSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new InputSourceSettings(this);
        }

        /// <summary>
        /// The values act as bits: PZ_All, 0x03, equals PZ_ExternalSignal | PZ_Potentiometer (0x01
        /// | 0x02). PZ_SoftwareOnly, 0x00, has no bits set.
        /// </summary>
        public enum PZ_InputSourceFlags : short
        {
            PZ_SoftwareOnly = 0x00,
            PZ_ExternalSignal = 0x01,
            PZ_Potentiometer = 0x02,
            PZ_All = 0x03
        }

        public struct InputSourceSettingsData
        {
            public PZ_InputSourceFlags InputSource;
        }

        /// <summary>
        /// Accepts any short value, including bit combinations other than the named ones, with no
        /// check.
        /// </summary>
        public PZ_InputSourceFlags InputSource
        {
            set { _data.InputSource = value; }
            get { return _data.InputSource; }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("InputSource", _data.InputSource);
            }
        }

        /// <summary>
        /// Reads the input source only when the element named Name exists. It returns false
        /// otherwise, leaving the caller's data unchanged.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref InputSourceSettingsData data, InputSourceSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (deviceElement != null)
            {
                data.InputSource = ReadValue(deviceElement, "InputSource", defaults.InputSource);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, InputSourceSettingsData data, InputSourceSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (deviceElement != null)
            {
                WriteValue(deviceElement, "InputSource", data.InputSource, defaults.InputSource, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(InputSourceSettingsData data, InputSourceSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal InputSourceSettingsData Data()
        {
            return _data;
        }
    }

    /// <summary>
    /// Unlike the other four sections, this one uses section ID StrainGaugeForceCalibrationSettings
    /// with DeviceSettingsUseType.OnlyUseFileSettings. IsStrainGauge decides whether ForceEnabled
    /// is logged, read and written.
    /// </summary>
    public class ForceCalibrationSettings : StdDeviceSettings<ForceCalibrationSettings.ForceCalibrationSettingsData>
    {
        /// <summary>
        /// The strain-gauge flag is fixed here and can change afterwards only through Copy, because
        /// its setter is private. Defaults are a force factor of 30 and ForceEnabled false.
        /// </summary>
        internal ForceCalibrationSettings(bool isStrainGauge)
            : base(DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, DeviceSettingsUseType.OnlyUseFileSettings, "ForceCalibrationSettings", ReadWriteOptions.All)
        {
            IsStrainGauge = isStrainGauge;
            _defaults = new ForceCalibrationSettingsData
            {
                ForceFactor = 30M,
                ForceEnabled = false
            };
            _data = _defaults;
        }

        /// <summary>
        /// Copies IsStrainGauge as well as the data, so a clone logs, reads and writes the same set
        /// of fields as its source.
        /// </summary>
        internal ForceCalibrationSettings(ForceCalibrationSettings source)
            : base(DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, DeviceSettingsUseType.OnlyUseFileSettings, "ForceCalibrationSettings", ReadWriteOptions.All)
        {
            _defaults = new ForceCalibrationSettingsData
            {
                ForceFactor = 30M,
                ForceEnabled = false
            };
            _data = source._data;
            IsStrainGauge = source.IsStrainGauge;
        }

        /// <summary>
        /// Like the copy constructor, this also takes the source's IsStrainGauge. Copying from a
        /// strain-gauge section therefore turns this section into one too.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ForceCalibrationSettings typedSource = source as ForceCalibrationSettings;
            if (typedSource != null)
            {
                _data = typedSource._data;
                IsStrainGauge = typedSource.IsStrainGauge;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ForceCalibrationSettings(this);
        }

        public struct ForceCalibrationSettingsData
        {
            /// <summary>
            /// Held as a decimal and written through WriteValue as a decimal, with no range check
            /// anywhere in this class.
            /// </summary>
            public decimal ForceFactor;
            public bool ForceEnabled;
        }

        public decimal ForceFactor
        {
            set { _data.ForceFactor = value; }
            get { return _data.ForceFactor; }
        }

        public bool ForceEnabled
        {
            set { _data.ForceEnabled = value; }
            get { return _data.ForceEnabled; }
        }

        public bool IsStrainGauge
        {
            private set; get;
        }

        /// <summary>
        /// The factor is logged as "ForceCalibrationFactor", while XML uses "ForceCalibration". A
        /// search for one name will not find the other.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("ForceCalibrationFactor", _data.ForceFactor);
                if (!IsStrainGauge)
                {
                    logCollection.AddOrReplace("ForceEnabled", _data.ForceEnabled);
                }
            }
        }

        /// <summary>
        /// For a strain-gauge section, ForceEnabled is never read, so it keeps whatever the
        /// caller's ref data held. For example, if data came in with ForceEnabled true, it stays
        /// true whatever the file contains.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ForceCalibrationSettingsData data, ForceCalibrationSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, this.Name, false);
            if (deviceElement != null)
            {
                data.ForceFactor = ReadValue(deviceElement, "ForceCalibration", defaults.ForceFactor);
                if (!IsStrainGauge)
                {
                    data.ForceEnabled = ReadValue(deviceElement, "ForceEnabled", defaults.ForceEnabled);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors ReadSettings. ForceEnabled is written only when IsStrainGauge is false, so files
        /// from strain-gauge sections carry only "ForceCalibration".
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, ForceCalibrationSettingsData data, ForceCalibrationSettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, this.Name, true);
            if (deviceElement != null)
            {
                WriteValue(deviceElement, "ForceCalibration", data.ForceFactor, defaults.ForceFactor, 4);
                if (!IsStrainGauge)
                {
                    WriteValue(deviceElement, "ForceEnabled", data.ForceEnabled, defaults.ForceEnabled, 4);
                }
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// ForceEnabled is part of the struct, so it is still compared even for a strain-gauge
        /// section, where it is never written or logged.
        /// </summary>
        protected internal override bool Compare(ForceCalibrationSettingsData data, ForceCalibrationSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal ForceCalibrationSettingsData Data()
        {
            return _data;
        }
    }

    /// <summary>
    /// Holds wheel and display settings under section ID KCubeMMI and element "KCubeMMI". There are
    /// nine fields, each with a default set in both constructors.
    /// </summary>
    public class KCubeMMISettings : StdDeviceSettings<KCubeMMISettings.KCubeMMISettingsData>
    {
        /// <summary>
        /// Defaults: set-voltage wheel mode, medium rate, voltage step 100, positive direction,
        /// both presets 0, display intensity 60, timeout 10 and dim intensity 2.
        /// </summary>
        internal KCubeMMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            _defaults = new KCubeMMISettingsData
            {
                WheelMode = KPZ_WheelMode.KPZ_WM_SetVoltage,
                WheelAdjustRate = KPZ_WheelChangeRate.KPZ_WM_Medium,
                VoltageStep = 100,
                WheelDirectionSense = KPZ_WheelDirectionSense.KPZ_WM_Positive,
                PresetPos1 = 0,
                PresetPos2 = 0,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };
            _data = _defaults;
        }

        /// <summary>
        /// Uses the same nine default literals as the constructor above; keep the two lists
        /// identical when changing either one.
        /// </summary>
        internal KCubeMMISettings(KCubeMMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI", ReadWriteOptions.All)
        {
            _defaults = new KCubeMMISettingsData
            {
                WheelMode = KPZ_WheelMode.KPZ_WM_SetVoltage,
                WheelAdjustRate = KPZ_WheelChangeRate.KPZ_WM_Medium,
                VoltageStep = 100,
                WheelDirectionSense = KPZ_WheelDirectionSense.KPZ_WM_Positive,
                PresetPos1 = 0,
                PresetPos2 = 0,
                DisplayIntensity = 60,
                DisplayTimeout = 10,
                DisplayDimIntensity = 2
            };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubeMMISettings typedSource = source as KCubeMMISettings;
            if (typedSource != null)
            {
                this._data = typedSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeMMISettings(this);
        }

        /// <summary>
        /// These three enums all start at 1, so a zero-initialised struct holds unnamed values in
        /// these fields. The explicit defaults avoid that.
        /// </summary>
        public enum KPZ_WheelMode : short
        {
            KPZ_WM_MoveAtVoltage = 0x01,
            KPZ_WM_JogVoltage = 0x02,
            KPZ_WM_SetVoltage = 0x03
        }

        public enum KPZ_WheelChangeRate : short
        {
            KPZ_WM_High = 0x01,
            KPZ_WM_Medium = 0x02,
            KPZ_WM_Low = 0x03
        }

        public enum KPZ_WheelDirectionSense : short
        {
            KPZ_WM_Positive = 0x01,
            KPZ_WM_Negative = 0x02
        }

        public struct KCubeMMISettingsData
        {
            public KPZ_WheelMode WheelMode;
            public KPZ_WheelChangeRate WheelAdjustRate;
            public int VoltageStep;
            public KPZ_WheelDirectionSense WheelDirectionSense;
            public int PresetPos1;
            public int PresetPos2;
            public short DisplayIntensity;
            public short DisplayTimeout;
            public short DisplayDimIntensity;
        }

        public KPZ_WheelMode WheelMode
        {
            set { _data.WheelMode = value; }
            get { return _data.WheelMode; }
        }

        public KPZ_WheelChangeRate WheelAdjustRate
        {
            set { _data.WheelAdjustRate = value; }
            get { return _data.WheelAdjustRate; }
        }

        public int VoltageStep
        {
            set { _data.VoltageStep = value; }
            get { return _data.VoltageStep; }
        }

        public KPZ_WheelDirectionSense WheelDirectionSense
        {
            set { _data.WheelDirectionSense = value; }
            get { return _data.WheelDirectionSense; }
        }

        public int PresetPos1
        {
            set { _data.PresetPos1 = value; }
            get { return _data.PresetPos1; }
        }

        public int PresetPos2
        {
            set { _data.PresetPos2 = value; }
            get { return _data.PresetPos2; }
        }

        public short DisplayIntensity
        {
            set { _data.DisplayIntensity = value; }
            get { return _data.DisplayIntensity; }
        }

        public short DisplayTimeout
        {
            set { _data.DisplayTimeout = value; }
            get { return _data.DisplayTimeout; }
        }

        public short DisplayDimIntensity
        {
            set { _data.DisplayDimIntensity = value; }
            get { return _data.DisplayDimIntensity; }
        }

        /// <summary>
        /// Several log keys differ from the property names. WheelDirectionSense is logged as
        /// "DirectionSense", the presets as "PresetPosition1" and "PresetPosition2", and the last
        /// two display values carry an "MMI_Params." prefix.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("WheelMode", _data.WheelMode);
                logCollection.AddOrReplace("WheelAdjustRate", _data.WheelAdjustRate);
                logCollection.AddOrReplace("VoltageStep", _data.VoltageStep);
                logCollection.AddOrReplace("DirectionSense", _data.WheelDirectionSense);
                logCollection.AddOrReplace("PresetPosition1", _data.PresetPos1);
                logCollection.AddOrReplace("PresetPosition2", _data.PresetPos2);
                logCollection.AddOrReplace("DisplayIntensity", _data.DisplayIntensity);
                logCollection.AddOrReplace("MMI_Params.DisplayTimeout", _data.DisplayTimeout);
                logCollection.AddOrReplace("MMI_Params.DisplayDimIntensity", _data.DisplayDimIntensity);
            }
        }

        /// <summary>
        /// Only WheelMode and WheelAdjustRate pass a second name to ReadValue, "JoystickMode" and
        /// "JoystickAdjustRate". The other seven fields are read by one name each, with the
        /// matching default supplied.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (deviceElement != null)
            {
                data.WheelMode = ReadValue(deviceElement, "WheelMode", defaults.WheelMode, "JoystickMode");
                data.WheelAdjustRate = ReadValue(deviceElement, "WheelAdjustRate", defaults.WheelAdjustRate, "JoystickAdjustRate");
                data.VoltageStep = ReadValue(deviceElement, "VoltageStep", defaults.VoltageStep);
                data.WheelDirectionSense = ReadValue(deviceElement, "DirectionSense", defaults.WheelDirectionSense);
                data.PresetPos1 = ReadValue(deviceElement, "PresetPosition1", defaults.PresetPos1);
                data.PresetPos2 = ReadValue(deviceElement, "PresetPosition2", defaults.PresetPos2);
                data.DisplayIntensity = ReadValue(deviceElement, "DisplayIntensity", defaults.DisplayIntensity);
                data.DisplayTimeout = ReadValue(deviceElement, "DisplayTimeout", defaults.DisplayTimeout);
                data.DisplayDimIntensity = ReadValue(deviceElement, "DisplayDimIntensity", defaults.DisplayDimIntensity);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes all nine values under the first names that ReadSettings uses. The second names
        /// "JoystickMode" and "JoystickAdjustRate" are never written.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubeMMISettingsData data, KCubeMMISettingsData defaults, bool overrideSettings)
        {
            XmlElement deviceElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (deviceElement != null)
            {
                WriteValue(deviceElement, "WheelMode", data.WheelMode, defaults.WheelMode, 4);
                WriteValue(deviceElement, "WheelAdjustRate", data.WheelAdjustRate, defaults.WheelAdjustRate, 4);
                WriteValue(deviceElement, "VoltageStep", data.VoltageStep, defaults.VoltageStep, 4);
                WriteValue(deviceElement, "DirectionSense", data.WheelDirectionSense, defaults.WheelDirectionSense, 4);
                WriteValue(deviceElement, "PresetPosition1", data.PresetPos1, defaults.PresetPos1, 4);
                WriteValue(deviceElement, "PresetPosition2", data.PresetPos2, defaults.PresetPos2, 4);
                WriteValue(deviceElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity, 4);
                WriteValue(deviceElement, "DisplayTimeout", data.DisplayTimeout, defaults.DisplayTimeout, 4);
                WriteValue(deviceElement, "DisplayDimIntensity", data.DisplayDimIntensity, defaults.DisplayDimIntensity, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compares all nine fields, so changing any one of them, such as VoltageStep from 100 to
        /// 50, makes this return false.
        /// </summary>
        protected internal override bool Compare(KCubeMMISettingsData data, KCubeMMISettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the nine-field struct. Edits to it do not reach the section.
        /// </summary>
        internal KCubeMMISettingsData Data()
        {
            return _data;
        }
    }
}
