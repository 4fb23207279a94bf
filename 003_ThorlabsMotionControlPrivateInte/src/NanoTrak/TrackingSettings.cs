/*
 * Holds the NanoTrak circle-tracking settings: the circle diameter mode, user diameter,
 * oscillation frequency and a table of circle diameters keyed by TIA range, on top of the fields
 * kept by TrackingSettingsBase. The values reach the device through the NT_CircleParameters and
 * NT_CircleDiameterLUT structs via the From/To methods, and reach XML through ReadSettings,
 * WriteSettings and their override variants. Each XML path handles three parts in turn (base data,
 * own data, LUT), all in the one section named by Name. FirstElement is fixed at construction and
 * decides which TIA ranges appear in the default LUT. That key set then governs which LUT entries
 * are read and written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    public sealed class TrackingSettings : TrackingSettingsBase
    {
        #region Enums

        /// <summary>
        /// ToCircleParameters sends only parameter mode or LUT mode, so any other value held here
        /// goes to the device as LUT mode.
        /// </summary>
        public enum NT_CircleDiameterMode : short
        {
            NT_ParameterCircleMode = 1, // uses UserDiameter and CircleOscFrequency.
            NT_AbsPowerCircleMode = 2,  // Unused.
            NT_LUTCircleMode = 3        // Uses the LUT setting.
        }

        /// <summary>
        /// Exchanged with the device through FromCircleParameters and ToCircleParameters. On the
        /// way in only Mode, Diameter and SamplesPerRevolution are used; on the way out
        /// MinDiameter, MaxDiameter and AlgorithmAdjustment are set to fixed values.
        /// </summary>
        public struct NT_CircleParameters
        {
            public NT_CircleDiameterMode Mode;
            public ushort Diameter;
            public ushort SamplesPerRevolution;
            public ushort MinDiameter;
            public ushort MaxDiameter;
            public NT_CircleAdjustment AlgorithmAdjustment;
        };

        public enum NT_CircleAdjustment : short
        {
            NT_LinearCircleAdjustment = 1,
            NT_LogCircleAdjustment = 2,
            NT_SquareCircleAdjustment = 3,
            NT_CubeCircleAdjustment = 4,
        }

        /// <summary>
        /// SizeConst gives a fixed 16-slot inline array for marshalling. Slots 0 and 1 map to
        /// ArrayElement1 and ArrayElement2, and slots 2 to 15 map to the fourteen TIA ranges.
        /// </summary>
        public struct NT_CircleDiameterLUT
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            // In NT_TIARange Order, ie NT_TIARange1_3nA, NT_TIARange2_10nA, NT_TIARange3_30nA, NT_TIARange4_100nA,
            // NT_TIARange5_300nA, NT_TIARange6_1uA, NT_TIARange7_3uA, NT_TIARange8_10uA, NT_TIARange9_30uA,
            // NT_TIARange10_100uA, NT_TIARange11_300uA, NT_TIARange12_1mA, NT_TIARange13_3mA, NT_TIARange14_10mA, 
            // unsigned int LUT values are 0.1 mm
            public ushort[] LUTdiameter;
        }

        /// <summary>
        /// The values run from 3 to 16, so value minus one is the slot in
        /// NT_CircleDiameterLUT.LUTdiameter: for example NT_TIARange1_3nA (3) uses slot 2 and
        /// NT_TIARange14_10mA (16) uses slot 15.
        /// </summary>
        public enum NT_TIARange : short
        {
            NT_TIARange1_3nA = 3,
            NT_TIARange2_10nA = 4,
            NT_TIARange3_30nA = 5,
            NT_TIARange4_100nA = 6,
            NT_TIARange5_300nA = 7,
            NT_TIARange6_1uA = 8,
            NT_TIARange7_3uA = 9,
            NT_TIARange8_10uA = 10,
            NT_TIARange9_30uA = 11,
            NT_TIARange10_100uA = 12,
            NT_TIARange11_300uA = 13,
            NT_TIARange12_1mA = 14,
            NT_TIARange13_3mA = 15,
            NT_TIARange14_10mA = 16,
        }

        #endregion // Enums

        #region Private Fields

        private const short NUM_TIA_RANGES = 16;

        private TrackingSettingsData _data;
        private TrackingSettingsData _defaults;

        /// <summary>
        /// Being a struct, it is copied on every assignment, and the Equals used by WriteSettings
        /// compares it field by field.
        /// </summary>
        internal struct TrackingSettingsData
        {
            #region Public Fields

            public decimal UserDiameter;
            public decimal CircleOscFrequency;
            public NT_CircleDiameterMode DiameterMode;

            #endregion // Public Fields
        }

        #endregion // Private Fields

        #region Properties
        /// <summary>
        /// Lowest TIA range this instance covers; it is set only in the constructors.
        /// </summary>
        public NT_TIARange FirstElement { get; private set; }
        #endregion // Properties

        #region public Fields
        /// <summary>
        /// The live LUT. UpdateLUT and Copy replace it with a new dictionary rather than editing
        /// it, so no outside dictionary is shared.
        /// </summary>
        public Dictionary<NT_TIARange, decimal> LutDiameters { get; private set; } = new Dictionary<NT_TIARange, decimal>();
        /// <summary>
        /// Filled by InitialiseDefaultLUT. Its keys decide which LUTDiameter entries ReadLuts and
        /// WriteLuts handle.
        /// </summary>
        private Dictionary<NT_TIARange, decimal> _defaultLutDiameters = new Dictionary<NT_TIARange, decimal>();
        #endregion // public Fields

        #region Constructors
        internal TrackingSettings(NT_TIARange firstElement) : base()
        {
            // Must be set before InitialiseDefaultLUT, which reads FirstElement to decide whether
            // ranges 1 and 2 get default entries.
            FirstElement = firstElement;

            InitialiseDefaultLUT();

            // 43.75 is 7000 / 160, so the default frequency matches 160 samples per revolution in
            // ToCircleParameters.
            _defaults = new TrackingSettingsData
            {
                UserDiameter = (decimal)1.51769,
                CircleOscFrequency = (decimal)43.75,
                DiameterMode = NT_CircleDiameterMode.NT_LUTCircleMode
            };

            _data = _defaults;
        }

        internal TrackingSettings(TrackingSettings source) : base(source)
        {
            FirstElement = source.FirstElement;

            // This also sets LutDiameters to the defaults; the source's table replaces them a few
            // lines below.
            InitialiseDefaultLUT();

            _defaults = new TrackingSettingsData
            {
                UserDiameter = (decimal)1.51769,
                CircleOscFrequency = (decimal)43.75,
                DiameterMode = NT_CircleDiameterMode.NT_LUTCircleMode
            };

            _data = source._data;

            // A new dictionary, so later edits to either object do not reach the other.
            LutDiameters = source.LutDiameters.ToDictionary(item => item.Key, item => item.Value);
        }

        private static NT_TIARange Min()
        {
            return NT_TIARange.NT_TIARange1_3nA;
        }
        private static NT_TIARange Max()
        {
            return NT_TIARange.NT_TIARange14_10mA;
        }
        #endregion //Constructors

        #region Internal Methods

        /// <summary>
        /// base.Copy runs first for the base fields. If source is not a TrackingSettings, this
        /// class's circle fields and LUT stay unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            base.Copy(source);
            TrackingSettings src = source as TrackingSettings;
            if (src != null)
            {
                _data = src._data;

                LutDiameters = src.LutDiameters.ToDictionary(item => item.Key, item => item.Value);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new TrackingSettings(this);
        }

        #endregion // Internal Methods

        #region Public Methods

        public decimal UserDiameter
        {
            get { return _data.UserDiameter; }
            set { _data.UserDiameter = value; }
        }

        public decimal CircleOscFrequency
        {
            get { return _data.CircleOscFrequency; }
            set { _data.CircleOscFrequency = value; }
        }

        public NT_CircleDiameterMode DiameterMode
        {
            get { return _data.DiameterMode; }
            set { _data.DiameterMode = value; }
        }

        /// <summary>
        /// Keeps a copy of lut. LogSettings and WriteLuts index every default range directly, so
        /// lut should hold each range from FirstElement up to the last one.
        /// </summary>
        public void UpdateLUT(Dictionary<NT_TIARange, decimal> lut)
        {
            LutDiameters = lut.ToDictionary(item => item.Key, item => item.Value);
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Circle DiameterMode", _data.DiameterMode);
                // The loop assumes LutDiameters has a key for every range from FirstElement to
                // Max(). Keys use the enum's number, so NT_TIARange3_30nA is logged as "Circle
                // LUTDiameter5".
                for (NT_TIARange tia = FirstElement; tia <= Max(); tia++)
                {
                    logCollection.AddOrReplace($"Circle LUTDiameter{(int)tia}", LutDiameters[tia]);
                }

                logCollection.AddOrReplace("Circle UserDiameter", _data.UserDiameter);
                logCollection.AddOrReplace("Circle OscFrequency", _data.CircleOscFrequency);
                base.LogSettings(logCollection, false);
            }
        }

        #endregion // Public Methods

        #region Protected Overridden Methods

        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // The || chain stops at the first part whose section is missing and skips the
                // later parts, and Reset() is called instead. Exceptions are logged, not thrown.
                if (
                    !ReadSettings(xmlElement, ref _data, _defaults)
                    || !base.ReadSettings(xmlElement, ref _baseData, _baseDefaults)
                    || !ReadLuts(xmlElement, LutDiameters, _defaultLutDiameters)
                    )
                {
                    Reset();
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), $"ReadSettings failed: {Name}", ex, null, null);
            }
        }

        internal override void WriteSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // When only device settings are used, this section is taken out of the file rather
                // than written.
                if (UseType == DeviceSettingsUseType.OnlyUseDeviceSettings)
                {
                    xmlElement.DeleteChild(Name);
                    return;
                }

                // If all three parts match their defaults, the section is deleted, so the file
                // keeps only non-default sections.
                if (!_data.Equals(_defaults) || !_baseData.Equals(_baseDefaults) || !CompareLuts(LutDiameters, _defaultLutDiameters))
                {
                    base.WriteSettings(xmlElement, _baseData, _baseDefaults);
                    WriteSettings(xmlElement, _data, _defaults);
                    WriteLuts(xmlElement, LutDiameters, _defaultLutDiameters);
                }
                else
                {
                    xmlElement.DeleteChild(Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), $"WriteSettings failed: {Name}", ex, null, null);
            }
        }

        internal override void ReadOverrideSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                // Passing the current values as defaults means entries missing from the override
                // XML keep their present values. The return values are ignored, so a missing
                // section leaves everything as it was.
                ReadSettings(xmlElement, ref _data, _data);
                base.ReadSettings(xmlElement, ref _baseData, _baseData);
                ReadLuts(xmlElement, LutDiameters, LutDiameters);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), $"ReadOverrideSettings failed: {Name}", ex, null, null);
            }
        }

        internal override void WriteOverrideSettings(System.Xml.XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                TrackingSettings defaults = defaultSettings as TrackingSettings;
                // Compares against the supplied defaultSettings rather than this object's built-in
                // defaults, so only values that differ from that object go into the override
                // section.
                if (!_data.Equals(defaults._data) || !_baseData.Equals(defaults._baseData) || !CompareLuts(LutDiameters, defaults.LutDiameters))
                {
                    base.WriteSettings(xmlElement, _baseData, defaults._baseData);
                    WriteSettings(xmlElement, _data, defaults._data);
                    WriteLuts(xmlElement, LutDiameters, defaults.LutDiameters);
                }
                else
                {
                    xmlElement.DeleteChild(Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), $"WriteOverrideSettings failed: {Name}", ex, null, null);
            }
        }

        #endregion //Protected Overridden Methods

        #region Private Methods

        /// <summary>
        /// Equal only when both dictionaries have the same count and every default key exists in
        /// data with an equal value. Decimal Equals compares by value, so 1.8 equals 1.80.
        /// </summary>
        private bool CompareLuts(Dictionary<NT_TIARange, decimal> data, Dictionary<NT_TIARange, decimal> defaults)
        {
            if (data.Count != defaults.Count)
            {
                return false;
            }
            return defaults.All(item => data.ContainsKey(item.Key) && data[item.Key].Equals(item.Value));
        }

        private bool ReadLuts(XmlElement xmlElement, Dictionary<NT_TIARange, decimal> data, Dictionary<NT_TIARange, decimal> defaults)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name);
            if (xmlSectionElement != null)
            {
                // Iterates over a snapshot of the keys, so the loop never enumerates a dictionary
                // it is writing to. That case arises when ReadOverrideSettings passes LutDiameters
                // as both arguments.
                foreach (var key in defaults.Keys.ToList())
                {
                    // The element name uses the enum's number: NT_TIARange6_1uA is read from
                    // "LUTDiameter8".
                    data[key] = ReadValue(xmlSectionElement, $"LUTDiameter{(int)key}", defaults[key]);
                }
                return true;
            }
            return false;
        }

        private void WriteLuts(XmlElement xmlElement, Dictionary<NT_TIARange, decimal> data, Dictionary<NT_TIARange, decimal> defaults)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name, true);
            if (xmlSectionElement != null)
            {
                // data[item.Key] requires data to hold every key in defaults.
                foreach (var item in defaults)
                {
                    WriteValue(xmlSectionElement, $"LUTDiameter{(int)item.Key}", data[item.Key], item.Value);
                }
            }
        }


        /// <summary>
        /// Returns false when the section element is absent, which is what makes the public
        /// ReadSettings fall back to Reset().
        /// </summary>
        private bool ReadSettings(XmlElement xmlElement, ref TrackingSettingsData data, TrackingSettingsData defaults)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name);
            if (xmlSectionElement != null)
            {
                data.DiameterMode = ReadValue(xmlSectionElement, "DiameterMode", defaults.DiameterMode);
                data.UserDiameter = ReadValue(xmlSectionElement, "UserDiameter", defaults.UserDiameter);
                data.CircleOscFrequency = ReadValue(xmlSectionElement, "UserFrequencey", defaults.CircleOscFrequency);

                return true;
            }
            return false;
        }

        private void WriteSettings(XmlElement xmlElement, TrackingSettingsData data, TrackingSettingsData defaults)
        {
            XmlElement xmlSectionElement = xmlElement.GetChildElement(Name, true);
            if (xmlSectionElement != null)
            {
                WriteValue(xmlSectionElement, "DiameterMode", data.DiameterMode, defaults.DiameterMode);
                WriteValue(xmlSectionElement, "UserDiameter", data.UserDiameter, defaults.UserDiameter, 5);
                WriteValue(xmlSectionElement, "UserFrequencey", data.CircleOscFrequency, defaults.CircleOscFrequency);
            }
        }

        /// <summary>
        /// Restores the base fields first, then the circle fields. LutDiameters is not touched
        /// here.
        /// </summary>
        protected internal override void ResetSettings()
        {
            base.ResetSettings();

            _data = _defaults;
        }

        #endregion // Private Methods

        #region Unit Testing

        /// <summary>
        /// Returns a copy of the struct, so changes to the result do not affect this object.
        /// </summary>
        internal TrackingSettingsData Data()
        {
            return _data;
        }

        #endregion // Unit Testing


        #region Public methods

        public void FromCircleParameters(NT_CircleParameters circleParameters)
        {
            _data.UserDiameter = ((int)circleParameters.Diameter).FromIntScale(10.0m, 0, 65535);
            // Example: 160 samples per revolution gives 7000 / 160 = 43.75. A SamplesPerRevolution
            // of zero throws DivideByZeroException, since decimal division by zero throws.
            _data.CircleOscFrequency = 7000.0m / circleParameters.SamplesPerRevolution; // Will cause a loss of precision
            _data.DiameterMode = circleParameters.Mode;
        }

        public NT_CircleParameters ToCircleParameters()
        {
            NT_CircleParameters circleParameters = new NT_CircleParameters();
            circleParameters.Diameter = (ushort)_data.UserDiameter.ToIntScale(10.0m, 0, 65535);
            // Rounds the sample count to a multiple of four. Example: 43.75 gives 7000 / 43.75 =
            // 160, then 160 / 4 = 40, then 40 * 4 = 160. A frequency of zero throws
            // DivideByZeroException.
            circleParameters.SamplesPerRevolution = (ushort)(4 * (7000.0m / _data.CircleOscFrequency / 4).ToInt());
            circleParameters.Mode = (_data.DiameterMode == NT_CircleDiameterMode.NT_ParameterCircleMode ?
                                        NT_CircleDiameterMode.NT_ParameterCircleMode :
                                        NT_CircleDiameterMode.NT_LUTCircleMode);    // Absolute power circle mode not enabled
            circleParameters.AlgorithmAdjustment = NT_CircleAdjustment.NT_CubeCircleAdjustment;
            // Integer division, so MaxDiameter is 6553 and MinDiameter is 3276.
            circleParameters.MaxDiameter = Convert.ToUInt16(65535 / 10);
            circleParameters.MinDiameter = Convert.ToUInt16(32765 / 10);

            return circleParameters;
        }

        public void FromCircleDiameterLUT(ref NT_CircleDiameterLUT lut)
        {
            // Slots 0 and 1 go to the base class elements. The fourteen TIA ranges take slots 2 to
            // 15.
            ArrayElement1 = ((int)lut.LUTdiameter[0]).FromIntScale((decimal)10.0, 0, 65535);
            ArrayElement2 = ((int)lut.LUTdiameter[1]).FromIntScale((decimal)10.0, 0, 65535);

            // Loops over all fourteen ranges whatever FirstElement is, so afterwards LutDiameters
            // holds every range. The array must have at least 16 elements.
            for (NT_TIARange range = Min(); range <= Max(); range++)
            {
                LutDiameters[range] = ((int)lut.LUTdiameter[(int)range - 1]).FromIntScale((decimal)10.0, 0, 65535);
            }
        }

        /// <summary>
        /// lut.LUTdiameter must already hold 16 elements. Only the ranges held in LutDiameters are
        /// written; the slots of the others keep their values.
        /// </summary>
        public void ToCircleDiameterLUT(ref NT_CircleDiameterLUT lut)
        {
            for (NT_TIARange range = Min(); range <= Max(); range++)
            {
                decimal diameter;
                if (!LutDiameters.TryGetValue(range, out diameter))
                {
                    continue;
                }
                lut.LUTdiameter[(int)range - 1] = (ushort)diameter.ToIntScale((decimal)10.0, 0, 65535);
            }

            // The range loop never reaches slots 0 and 1 (its lowest slot is 2), so these two
            // writes do not conflict with it.
            lut.LUTdiameter[0] = (ushort)ArrayElement1.ToIntScale((decimal)10.0, 0, 65535);
            lut.LUTdiameter[1] = (ushort)ArrayElement2.ToIntScale((decimal)10.0, 0, 65535);
        }

        /// <summary>
        /// Called from both constructors. When FirstElement is NT_TIARange1_3nA the default table
        /// has 14 entries; otherwise it has 12, running from NT_TIARange3_30nA to
        /// NT_TIARange14_10mA.
        /// </summary>
        protected override void InitialiseDefaultLUT()
        {
            base.InitialiseDefaultLUT();

            if(FirstElement == NT_TIARange.NT_TIARange1_3nA)
            {
                _defaultLutDiameters[NT_TIARange.NT_TIARange1_3nA] = (decimal)2.0;
                _defaultLutDiameters[NT_TIARange.NT_TIARange2_10nA] = (decimal)1.9;
            }

            _defaultLutDiameters[NT_TIARange.NT_TIARange3_30nA] = (decimal)1.8;
            _defaultLutDiameters[NT_TIARange.NT_TIARange4_100nA] = (decimal)1.7;
            _defaultLutDiameters[NT_TIARange.NT_TIARange5_300nA] = (decimal)1.6;
            _defaultLutDiameters[NT_TIARange.NT_TIARange6_1uA] = (decimal)1.5;
            _defaultLutDiameters[NT_TIARange.NT_TIARange7_3uA] = (decimal)1.4;
            _defaultLutDiameters[NT_TIARange.NT_TIARange8_10uA] = (decimal)1.3;
            _defaultLutDiameters[NT_TIARange.NT_TIARange9_30uA] = (decimal)1.2;
            _defaultLutDiameters[NT_TIARange.NT_TIARange10_100uA] = (decimal)1.1;
            _defaultLutDiameters[NT_TIARange.NT_TIARange11_300uA] = (decimal)1.0;
            _defaultLutDiameters[NT_TIARange.NT_TIARange12_1mA] = (decimal)0.9;
            _defaultLutDiameters[NT_TIARange.NT_TIARange13_3mA] = (decimal)0.8;
            _defaultLutDiameters[NT_TIARange.NT_TIARange14_10mA] = (decimal)0.7;

            // Resets the live LUT to a separate copy of the defaults, so later edits to
            // LutDiameters leave the defaults intact.
            LutDiameters = _defaultLutDiameters.ToDictionary(item => item.Key, item => item.Value);
        }
        #endregion // Public Methods

        #region Circle Data
        /// <summary>
        /// Like Data(), this returns a copy of the struct rather than a reference to it.
        /// </summary>
        internal TrackingSettingsData CircleData()
        {
            return _data;
        }
        #endregion
    }
}
