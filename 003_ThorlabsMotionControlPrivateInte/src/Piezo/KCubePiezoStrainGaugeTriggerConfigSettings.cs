/*
 * Holds one settings section describing two trigger ports, a pair of limits, a smoothing sample
 * count and a monitor output setup. All values live in a single value-type struct, _data, next to
 * a matching _defaults struct. The public properties read and write fields of _data. ReadSettings
 * and WriteSettings move each field to and from an XML child element named after the section,
 * passing the matching default with each value. ResetSettings and Compare work by whole-struct
 * assignment and equality against _defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// The settings used to configure the strain gauge trigger config dialog.
    /// </summary>
    /// <seealso cref="Thorlabs.MotionControl.PrivateInternal.Internal.StdDeviceSettings{Thorlabs.MotionControl.PrivateInternal.Piezo.KCubePiezoStrainGaugeTriggerConfigSettings.KCubePiezoStrainGaugeTriggerConfigSettingsData}" />
    public class KCubePiezoStrainGaugeTriggerConfigSettings : StdDeviceSettings<KCubePiezoStrainGaugeTriggerConfigSettings.KCubePiezoStrainGaugeTriggerConfigSettingsData>
    {
        /// <summary>
        /// Stored as a short. The disabled and input modes sit at 0x00–0x03 and the output modes at
        /// 0x0A–0x10, so the numeric values are not contiguous.
        /// </summary>
        public enum KPC_TriggerPortMode: short
        {
            KPC_TrigDisabled = 0x00,
            KPC_TrigIn_GPI = 0x01,
            KPC_TrigIn_VoltageStepUp = 0x02,
            KPC_TrigIn_VoltageStepDown = 0x03,

            KPC_TrigOut_GPO = 0x0A,
            KPC_TrigOut_LessThanLowerLimit = 0x0B,
            KPC_TrigOut_MoreThanLowerLimit = 0x0C,
            KPC_TrigOut_LessThanUpperLimit = 0x0D,
            KPC_TrigOut_MoreThanUpperLimit = 0x0E,
            KPC_TrigOut_BetweenLimits = 0x0F,
            KPC_TrigOut_OutsideLimits = 0x10,
        }
        /// <summary>
        /// There is no member with value 0, so a zero-initialised struct holds a polarity that
        /// matches no named value; both constructors therefore set polarity explicitly in
        /// _defaults.
        /// </summary>
        public enum KPC_TriggerPortPolarity: short
        {
            KPC_TrigPolarityHigh = 0x01,
            KPC_TrigPolarityLow = 0x02
        }

        public enum KPC_MonitorOutputMode : short
        {
            KPC_Software = 0x00,
            KPC_Voltage = 0x01,
            KPC_Position = 0x02,
        }

        /// <summary>
        /// Because this is a struct, every assignment such as _data = _defaults copies all ten
        /// fields, and the default Equals compares them field by field; Compare and ResetSettings
        /// rely on both behaviours.
        /// </summary>
        public struct KCubePiezoStrainGaugeTriggerConfigSettingsData
        {
            public KPC_TriggerPortMode Trigger1Mode;
            public KPC_TriggerPortPolarity Trigger1Polarity;
            public KPC_TriggerPortMode Trigger2Mode;
            public KPC_TriggerPortPolarity Trigger2Polarity;
            public Int32 LowerLimit;
            public Int32 UpperLimit;
            public Int16 SmoothingSamples;
            public KPC_MonitorOutputMode MonitorOutput;
            public Int16 MonitorFilterFrequency;
            public Int32 MonitorOutputSoftwareValue;
        }

        /// <summary>
        /// Registers the section under PiezoStrainGaugeTriggerConfig with XML name
        /// "KCubeTriggerConfig". The limit defaults are 0 - 0x8000 = -32768 and 0 + 0x7fff = 32767,
        /// the full signed 16-bit span, even though the fields are Int32.
        /// </summary>
        internal KCubePiezoStrainGaugeTriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.PiezoStrainGaugeTriggerConfig, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig", ReadWriteOptions.All)
        {
            // set default properties for this settings type
            _defaults = new KCubePiezoStrainGaugeTriggerConfigSettingsData()
            {
                Trigger1Mode = KPC_TriggerPortMode.KPC_TrigDisabled,
                Trigger1Polarity = KPC_TriggerPortPolarity.KPC_TrigPolarityHigh,
                Trigger2Mode = KPC_TriggerPortMode.KPC_TrigDisabled,
                Trigger2Polarity = KPC_TriggerPortPolarity.KPC_TrigPolarityHigh,
                LowerLimit = (0 - 0x8000),
                UpperLimit = (0 + 0x7fff),
                SmoothingSamples = 100,
                MonitorOutput = KPC_MonitorOutputMode.KPC_Software,
                MonitorFilterFrequency = 0,
                MonitorOutputSoftwareValue = 0
            };

            // Copies the struct, so _data starts equal to _defaults and Compare returns true until
            // a property is changed; later edits to _data never alter _defaults.
            _data = _defaults;
        }

        /// <summary>
        /// Builds the same defaults as the parameterless constructor, then takes the source's
        /// current values, so a clone keeps the source's edits but still compares against the
        /// standard defaults.
        /// </summary>
        internal KCubePiezoStrainGaugeTriggerConfigSettings(KCubePiezoStrainGaugeTriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.PiezoStrainGaugeTriggerConfig, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig", ReadWriteOptions.All)
        {
            // set default properties for this settings type
            _defaults = new KCubePiezoStrainGaugeTriggerConfigSettingsData()
            {
                Trigger1Mode = KPC_TriggerPortMode.KPC_TrigDisabled,
                Trigger1Polarity = KPC_TriggerPortPolarity.KPC_TrigPolarityHigh,
                Trigger2Mode = KPC_TriggerPortMode.KPC_TrigDisabled,
                Trigger2Polarity = KPC_TriggerPortPolarity.KPC_TrigPolarityHigh,
                LowerLimit = (0 - 0x8000),
                UpperLimit = (0 + 0x7fff),
                SmoothingSamples = 100,
                MonitorOutput = KPC_MonitorOutputMode.KPC_Software,
                MonitorFilterFrequency = 0,
                MonitorOutputSoftwareValue = 0
            };

            // Struct assignment gives the new instance its own copy; changing the clone's
            // properties leaves the source unchanged.
            _data = source._data;
        }

        /// <summary>
        /// Only _data is taken from the source; _defaults stay as they are. A source of any other
        /// type fails the cast and the call does nothing, without an error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KCubePiezoStrainGaugeTriggerConfigSettings sourceSettings = source as KCubePiezoStrainGaugeTriggerConfigSettings;
            if (sourceSettings != null)
            {
                this._data = sourceSettings._data;
            }
        }

        /// <summary>
        /// Delegates to the copy constructor, so the returned section is independent of this one.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubePiezoStrainGaugeTriggerConfigSettings(this);
        }

        /// <summary>
        /// Each property accesses a field of the _data field directly, so a setter changes the
        /// stored struct in place rather than a temporary copy.
        /// </summary>
        public KPC_TriggerPortMode Trigger1Mode
        {
            get { return _data.Trigger1Mode; }
            set { _data.Trigger1Mode = value; }
        }

        public KPC_TriggerPortPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set { _data.Trigger1Polarity = value; }
        }

        public KPC_TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set { _data.Trigger2Mode = value; }
        }

        public KPC_TriggerPortPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set { _data.Trigger2Polarity = value; }
        }

        public Int32 LowerLimit
        {
            get { return _data.LowerLimit; }
            set { _data.LowerLimit = value; }
        }

        public Int32 UpperLimit
        {
            get { return _data.UpperLimit; }
            set { _data.UpperLimit = value; }
        }

        public Int16 SmoothingSamples
        {
            get { return _data.SmoothingSamples; }
            set { _data.SmoothingSamples = value; }
        }

        public KPC_MonitorOutputMode MonitorOutput
        {
            get { return _data.MonitorOutput; }
            set { _data.MonitorOutput = value; }
        }

        public Int16 MonitorFilterFrequency
        {
            get { return _data.MonitorFilterFrequency; }
            set { _data.MonitorFilterFrequency = value; }
        }

        public Int32 MonitorOutputSoftwareValue
        {
            get { return _data.MonitorOutputSoftwareValue; }
            set { _data.MonitorOutputSoftwareValue = value; }
        }

        /// <summary>
        /// Fills the collection only when overload is false. AddOrReplace overwrites keys already
        /// present, so logging twice does not duplicate entries. SmoothingSamples is logged under
        /// "Smoothing", which differs from its XML element name.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // add any relevant details to the passed in collection when overload is false
            if (!overload)
            {
                logCollection.AddOrReplace("Trigger1Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trigger2Polarity);
                logCollection.AddOrReplace("LowerLimit", _data.LowerLimit);
                logCollection.AddOrReplace("UpperLimit", _data.UpperLimit);
                logCollection.AddOrReplace("Smoothing", _data.SmoothingSamples);
                logCollection.AddOrReplace("MonitorOutput", _data.MonitorOutput);
                logCollection.AddOrReplace("MonitorFilterFrequency", _data.MonitorFilterFrequency);
                logCollection.AddOrReplace("MonitorOutputSoftwareValue", _data.MonitorOutputSoftwareValue);
            }
        }

        /// <summary>
        /// Looks up the section element without creating it. If it is absent, the method returns
        /// false and leaves data exactly as passed in.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubePiezoStrainGaugeTriggerConfigSettingsData data, KCubePiezoStrainGaugeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // read the section for settings
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                // either populate the data or use default values
                data.Trigger1Mode = ReadValue(childElement, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue(childElement, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue(childElement, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue(childElement, "Trigger2Polarity", defaults.Trigger2Polarity);
                data.LowerLimit = ReadValue(childElement, "LowerLimit", defaults.LowerLimit);
                data.UpperLimit = ReadValue(childElement, "UpperLimit", defaults.UpperLimit);
                data.SmoothingSamples = ReadValue(childElement, "SmoothingSamples", defaults.SmoothingSamples);
                data.MonitorOutput = ReadValue(childElement, "MonitorOutput", defaults.MonitorOutput);
                data.MonitorFilterFrequency = ReadValue(childElement, "MonitorFilterFrequency", defaults.MonitorFilterFrequency);
                data.MonitorOutputSoftwareValue = ReadValue(childElement, "MonitorOutputSoftwareValue", defaults.MonitorOutputSoftwareValue);
                // True tells the caller the section was found in the XML, even if some individual
                // values came from defaults.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike ReadSettings, this passes true to GetChildElement so the section element can be
        /// created when writing.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, KCubePiezoStrainGaugeTriggerConfigSettingsData data, KCubePiezoStrainGaugeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // pass the section for settings and options about how to write the data out
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (childElement != null)
            {
                // Element names here must match those read in ReadSettings. Renaming one side
                // alone would make that value fall back to its default on the next read.
                WriteValue(childElement, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(childElement, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                WriteValue(childElement, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(childElement, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
                WriteValue(childElement, "LowerLimit", data.LowerLimit, defaults.LowerLimit);
                WriteValue(childElement, "UpperLimit", data.UpperLimit, defaults.UpperLimit);
                WriteValue(childElement, "SmoothingSamples", data.SmoothingSamples, defaults.SmoothingSamples);
                WriteValue(childElement, "MonitorOutput", data.MonitorOutput, defaults.MonitorOutput);
                WriteValue(childElement, "MonitorFilterFrequency", data.MonitorFilterFrequency, defaults.MonitorFilterFrequency);
                WriteValue(childElement, "MonitorOutputSoftwareValue", data.MonitorOutputSoftwareValue, defaults.MonitorOutputSoftwareValue);
            }
        }

        /// <summary>
        /// The defaults are fixed in the constructor and do not depend on the device, so a plain
        /// struct copy is enough to restore them.
        /// </summary>
        protected internal override void ResetSettings()
        {
            // we are not device specific, so we can just set the current settings to the defaults of this class instance
            _data = _defaults;
        }

        /// <summary>
        /// Uses the struct's field-by-field equality, so the result is true only when all ten
        /// fields equal their defaults. For example, after setting SmoothingSamples from 100 to 50
        /// it returns false.
        /// </summary>
        protected internal override bool Compare(KCubePiezoStrainGaugeTriggerConfigSettingsData data, KCubePiezoStrainGaugeTriggerConfigSettingsData defaults)
        {
            return (data.Equals(defaults));
        }

        /// <summary>
        /// Returns a copy of the struct, so changes made to the result do not reach this section.
        /// </summary>
        internal KCubePiezoStrainGaugeTriggerConfigSettingsData Data()
        {
            return _data;
        }
    }
}
