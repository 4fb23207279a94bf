using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

// ReSharper disable InconsistentNaming

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Channel specific TIA settings for the KCube InGaAs Nanotrak.
    /// </summary>
    public sealed class KCubeTrackingSettings : TrackingSettingsBase
    {
        #region DeviceDefaultENums

        /// <summary>
        /// The NT_CircleDiameterMode enum.
        /// </summary>
        public enum NT_CircleDiameterMode : short
        {
            /// <summary>
            /// The nt parameter circle mode.
            /// </summary>
            NT_ParameterCircleMode = 1,

            /// <summary>
            /// The nt abspower circle mode.
            /// </summary>
            NT_AbsPowerCircleMode = 2,

            /// <summary>
            /// The nt lutcircle mode.
            /// </summary>
            NT_LUTCircleMode = 3
        }

        /// <summary>
        /// The NT_CircleAdjustment enum.
        /// </summary>
        public enum NT_CircleAdjustment : short
        {
            /// <summary>
            /// The nt linear circle adjustment.
            /// </summary>
            NT_LinearCircleAdjustment = 1,

            /// <summary>
            /// The nt log circle adjustment.
            /// </summary>
            NT_LogCircleAdjustment = 2,

            /// <summary>
            /// The nt square circle adjustment.
            /// </summary>
            NT_SquareCircleAdjustment = 3,

            /// <summary>
            /// The nt cube circle adjustment.
            /// </summary>
            NT_CubeCircleAdjustment = 4
        }

        /// <summary>
        /// NT Circle Diameter
        /// </summary>
        public struct NT_CircleParameters
        {
            /// <summary>
            /// NT Circle Mode
            /// </summary>
            public NT_CircleDiameterMode Mode;

            /// <summary>
            /// The width of the circle pattern. This is a Daisywheel Device AD5761 DAC code0
            /// </summary>
            public ushort  Diameter;

            /// <summary>
            /// The number of samples NA;yS take to do a rotation
            /// </summary>
            public ushort  SamplesPerRevolution;

            /// <summary>
            /// The minimum diameter of the parameter circle.
            /// </summary>
            public ushort MinDiameter;

            /// <summary>
            /// The maximum diameter of the parameter circle.
            /// </summary>
            public ushort MaxDiameter;

            /// <summary>
            /// The type of circle adjustment.
            /// </summary>
            public NT_CircleAdjustment  AlgorithmAdjustment;
        }

        /// <summary>
        /// NT Lookup Table. NT_LUT_MAX_INDEX = 16 Diameter Range Index once scaled are measured in Daisywheel DAC steps.
        /// </summary>
        public struct NT_CircleDiameterLUT
        {
            /// <summary>
            /// The diameter.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public ushort[] LUTdiameter;
        }

        #endregion // DeviceDefaultENums

        #region KCubeEnums

        /// <summary>
        /// TIARanges to enumerate TIA ranges.
        /// </summary>
        public enum KNA_TIARange : short
        {
            /// <summary>
            /// The kna tia range1 5n a.
            /// </summary>
            KNA_TIARange1_5nA = 3,

            /// <summary>
            /// The kna tia range2 16 6n a.
            /// </summary>
            KNA_TIARange2_16_6nA,

            /// <summary>
            /// The kna tia range3 50n a.
            /// </summary>
            KNA_TIARange3_50nA,

            /// <summary>
            /// The kna tia range4 166n a.
            /// </summary>
            KNA_TIARange4_166nA,

            /// <summary>
            /// The kna tia range5 500n a.
            /// </summary>
            KNA_TIARange5_500nA,

            /// <summary>
            /// The kna tia range6 1 66u a.
            /// </summary>
            KNA_TIARange6_1_66uA,

            /// <summary>
            /// The kna tia range7 5u a.
            /// </summary>
            KNA_TIARange7_5uA,

            /// <summary>
            /// The kna tia range8 16 6u a.
            /// </summary>
            KNA_TIARange8_16_6uA,

            /// <summary>
            /// The kna tia range9 50u a.
            /// </summary>
            KNA_TIARange9_50uA,

            /// <summary>
            /// The kna tia range10 166u a.
            /// </summary>
            KNA_TIARange10_166uA,

            /// <summary>
            /// The kna tia range11 500u a.
            /// </summary>
            KNA_TIARange11_500uA,

            /// <summary>
            /// The kna tia range12 1 66 m a.
            /// </summary>
            KNA_TIARange12_1_66mA,

            /// <summary>
            /// The kna tia range13 5m a.
            /// </summary>
            KNA_TIARange13_5mA,
            
            /// <summary>
            /// The kna tia range14 10m a.
            /// </summary>
            KNA_TIARange14_10mA
        }
        #endregion // KCubeEnums

        #region TrackingSettingsData

        /// <summary>
        /// Data structure to hold the circle tracking settings
        /// </summary>
        internal struct TrackingSettingsData
        {
            /// <summary>
            /// The UserDiameter <see cref="decimal"/> in mm
            /// </summary>
            public decimal UserDiameter;

            /// <summary>
            /// The CircleOscFrequency <see cref="decimal"/> in Hz
            /// </summary>
            public decimal CircleOscFrequency;

            /// <summary>
            /// The DiameterMode <see cref="NT_CircleDiameterMode"/>
            /// </summary>
            public NT_CircleDiameterMode DiameterMode;
        };

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeTrackingSettings" /> class.
        /// Class holds nanotrak settings associated with the KCube.
        /// </summary>
        internal KCubeTrackingSettings(KNA_TIARange firstElement)
        {
            // FirstElement has to be set before InitialiseDefaultLUT runs, because that method
            // decides from it whether the two lowest ranges get default entries.
            FirstElement = firstElement;
            InitialiseDefaultLUT();


            // Every instance starts from the same defaults. Writes and resets compare against
            // them, so changing a value here changes which settings get saved to XML as
            // non-default.
            _defaults = new TrackingSettingsData
            {
                UserDiameter = 1.51769m,
                CircleOscFrequency = 43.75m,
                DiameterMode = NT_CircleDiameterMode.NT_LUTCircleMode
            };
 
            // TrackingSettingsData contains only value fields, so this assignment copies it and
            // later edits to _data never reach _defaults.
            _data = _defaults;
         
        }

       
        
        /// <summary>
        /// Copy constructor. The base part is copied first, then the LUT is rebuilt for the
        /// source's FirstElement so that _defaultLutDiameters holds the same keys as the source.
        /// </summary>
        internal KCubeTrackingSettings(KCubeTrackingSettings source) : base(source)
        {
            FirstElement = source.FirstElement;
            InitialiseDefaultLUT();

            _defaults = new TrackingSettingsData
            {
                UserDiameter = 1.51769m,
                CircleOscFrequency = 43.75m,
                DiameterMode = NT_CircleDiameterMode.NT_LUTCircleMode
            };
            // This is a struct assignment, so it copies the value. The LUT on the next line is
            // copied into a new dictionary, so changes to this clone never affect the source.
            _data = source._data;
            LutDiameters = source.LutDiameters.ToDictionary(item => item.Key, item => item.Value);
        }
        #endregion // Constructors

        #region InternalMethods

        /// <summary>
        /// Min is the lowest range the device-struct conversions walk. That loop covers every range
        /// regardless of FirstElement.
        /// </summary>
        private static KNA_TIARange Min()
        {
            return KNA_TIARange.KNA_TIARange1_5nA;
        }

        /// <summary>
        /// Max stops at the 5mA range. The 10mA range is never logged or converted and has no
        /// default LUT entry.
        /// </summary>
        private static KNA_TIARange Max()
        {
            return KNA_TIARange.KNA_TIARange13_5mA;
        }

       


        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The base class copies its own state first. When the source is a different section
            // type, only that base state is copied.
            base.Copy(source);

            var settings = source as KCubeTrackingSettings;

            if (settings != null)
            {
                _data = settings._data;
                // A new dictionary is built so that the two instances never share one LUT.
                LutDiameters = settings.LutDiameters.ToDictionary(item => item.Key, item => item.Value);
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeTrackingSettings(this);
        }
        #endregion // InternalMethods

        #region Definitions

        /// <summary>
        /// Sixteen is the length of the device LUT array, as given by SizeConst in
        /// NT_CircleDiameterLUT.
        /// </summary>
        private const short NUM_TIA_RANGES = 16;

        private TrackingSettingsData _data;

        private TrackingSettingsData _defaults;

        /// <summary>
        /// Gets the first element for this instance of the Lookup Table
        /// </summary>
        public KNA_TIARange FirstElement { get; private set; }

        private Dictionary<KNA_TIARange, decimal> _defaultLutDiameters = new Dictionary<KNA_TIARange, decimal>();

        /// <summary>
        /// Gets a dictionary that specifies the TIA range and associated LUT diameter to use for that range. 
        /// </summary>
        /// <value>
        /// The lut dimameters.
        /// </value>
        public Dictionary<KNA_TIARange, decimal> LutDiameters
        {
            get;
            private set;
        } = new Dictionary<KNA_TIARange, decimal>();

        /// <summary>
        /// Gets or sets a value describing the circle diameter.
        /// </summary>
        /// <value>
        /// The diameter property value.
        /// </value>
        public decimal UserDiameter { get { return _data.UserDiameter; } set { _data.UserDiameter = value; } }

        /// <summary>
        /// The circle frequency describes the osillation rate of the spot in khz. 
        /// </summary>
        /// <value>
        /// The circle frequency property value.
        /// </value>
        public decimal CircleOscFrequency { get { return _data.CircleOscFrequency; } set { _data.CircleOscFrequency = value; } }

        /// <summary>
        /// Gets or sets the diameter mode.
        /// </summary>
        /// <value>
        /// The diameter mode.
        /// </value>
        public NT_CircleDiameterMode DiameterMode { get { return _data.DiameterMode; } set { _data.DiameterMode = value; } }

        #endregion // Definitions

        #region PublicMethods

        /// <summary>
        /// Use this method instead of setting LutDiameters directly.
        /// Updates the internal LutDiameters dictionary with a new Lookup Table. 
        /// </summary>
        /// <param name="lut">The new Lookup Table for the device. Absolute values in mm.</param>
        public void UpdateLUT(Dictionary<KNA_TIARange, decimal> lut)
        {
            // The caller's dictionary is copied, so later changes to it have no effect here. A
            // null lut throws from ToDictionary.
            LutDiameters = lut.ToDictionary(item => item.Key, item => item.Value);
        }

        /// <summary>
        ///     Log the settings for this object. Device settings are processed from PRIVATE_DeviceSettings_Changed. Normal
        ///     settings can be processed by overriding this method.
        /// </summary>
        /// <param name="logCollection">The log collection.</param>
        /// <param name="overload">True if in override mode, False if in normal mode.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // In override mode this section adds no entries, including none from the base class.
            if (!overload)
            {
                logCollection.AddOrReplace("Circle DiameterMode", _data.DiameterMode);

                // now record the lut entries
                for (var m = FirstElement; m <= Max(); m++)
                {
                    // The indexer throws if a range from FirstElement to Max is missing from
                    // LutDiameters. That can happen after UpdateLUT with a partial table.
                    logCollection.AddOrReplace(string.Format("Circle LUTDiameter{0}", (short) m), LutDiameters[m]);
                }

                logCollection.AddOrReplace("Circle UserDiameter", _data.UserDiameter);

                logCollection.AddOrReplace("Circle OscFrequency", _data.CircleOscFrequency);

                // The base entries are added after this section's entries.
                base.LogSettings(logCollection, false);
            }
        }

        #endregion // PublicMethods

        #region Private/Protected methods (DeviceSettingsSectionBase/StdDeviceSettings overrides)

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Short-circuit evaluation applies: once one read fails, the later reads are
                // skipped. Reset then restores everything to defaults, including values already
                // read.
                if (!ReadSettings(xmlElement, ref _data, _defaults) || 
                    !ReadSettings(xmlElement, ref _baseData, _baseDefaults) ||
                    !ReadLuts(xmlElement, LutDiameters, _defaultLutDiameters))
                {
                    // If any of the above functions return false, we revert to defaults the complete object
                    Reset();
                }
            }
            catch (Exception ex)
            {
                // Read exceptions are logged and swallowed. Whatever was read before the exception
                // stays in place, with no reset.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " + Name, ex);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // When only device settings are used, no file node is kept for this section.
                if (UseType == DeviceSettingsUseType.OnlyUseDeviceSettings)
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
                // If non of the below methods output settings then delete the node
                else if (!_data.Equals(_defaults) ||
                    !_baseData.Equals(_baseDefaults) ||
                    !CompareLuts(LutDiameters, _defaultLutDiameters))
                {
                    // All three writers share the same child element named Name. Each writer
                    // passes its defaults, presumably so that WriteValue can leave out values that
                    // match them.
                    WriteSettings(xmlElement, _baseData, _baseDefaults);
                    WriteSettings(xmlElement, _data, _defaults);
                    WriteLuts(xmlElement, LutDiameters, _defaultLutDiameters);
                }
                else
                {
                    // When every value equals its default, the node is removed, which keeps the
                    // XML free of default-only sections.
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: " + Name, ex);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // Passing the current values as the defaults means fields missing from the
                // override XML keep their present values instead of reverting.
                ReadSettings(xmlElement, ref _data, _data);
                ReadSettings(xmlElement, ref _baseData, _baseData);
                // The same dictionary serves as both target and defaults. ReadLuts iterates over a
                // ToList snapshot, so writing into it during the loop is allowed.
                ReadLuts(xmlElement, LutDiameters, LutDiameters);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadOverrideSettings failed: " + Name, ex);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                // This assumes defaultSettings is a KCubeTrackingSettings. Any other type gives a
                // null here, and the exception from the next line ends up in the catch block.
                var defaults = defaultSettings as KCubeTrackingSettings;

                // If non of the below methods output settings then delete the node
                if (!_data.Equals(defaults._data) ||
                    !_baseData.Equals(defaults._baseData) ||
                    !CompareLuts(LutDiameters, defaults.LutDiameters))
                {
                    WriteSettings(xmlElement, _baseData, defaults._baseData);
                    WriteSettings(xmlElement, _data, defaults._data);
                    WriteLuts(xmlElement, LutDiameters, defaults.LutDiameters);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), "WriteOverrideSettings failed: " + Name, ex);
            }
        }


        /// <summary>
        /// The tables match only when both hold the same keys with equal values. Decimal equality
        /// ignores scale, so 1.8 equals 1.80.
        /// </summary>
        private bool CompareLuts(Dictionary<KNA_TIARange, decimal> data, Dictionary<KNA_TIARange, decimal> defaults)
        {

            // A difference in count is enough to rule out a match, and it saves the per-key scan.
            if (data.Count != defaults.Count)
            {
                return false;
            }

            return defaults.All(item => data.ContainsKey(item.Key) && data[item.Key].Equals(item.Value));

        }

        private bool ReadLuts(XmlElement xmlElement, Dictionary<KNA_TIARange, decimal> data, Dictionary<KNA_TIARange, decimal> defaults)
        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name);
            if (element != null)
            {
                // Only ranges present in defaults are read, so XML entries for any other range are
                // ignored. The snapshot makes it legal to modify data when data and defaults are
                // the same dictionary.
                foreach (var entry in defaults.ToList())
                {
                    // XML keys use the numeric enum value, for example LUTDiameter5 for the 50nA
                    // range.
                    var value = ReadValue(element, string.Format("LUTDiameter{0}", (short)entry.Key), entry.Value);
                    data[entry.Key] = value;
                }

                return true;
            }

            // A missing node returns false, and the normal read path then resets the whole
            // section.
            return false;

        }

        private void WriteLuts(
            XmlElement xmlElement,
            Dictionary<KNA_TIARange, decimal> data,
            Dictionary<KNA_TIARange, decimal> defaults)

        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (element != null)
            {
                // Only ranges that have defaults are written. A range missing from data has its
                // stale XML entry deleted.
                foreach (var entry in defaults)
                {
                    if (data.ContainsKey(entry.Key))
                    {
                        WriteValue(element, string.Format("LUTDiameter{0}", (short)entry.Key), data[entry.Key], entry.Value);
                    }
                    else
                    {
                        XmlUtilities.DeleteChild(element, string.Format("LUTDiameter{0}", (short)entry.Key));
                    }
                }
            }
            
        }

        private bool ReadSettings(XmlElement xmlElement, ref TrackingSettingsData data, TrackingSettingsData defaults)
        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name);
            if (element != null)
            {
                data.DiameterMode = ReadValue(element, "DiameterMode", defaults.DiameterMode);
                data.UserDiameter = ReadValue(element, "UserDiameter", defaults.UserDiameter);
                // The misspelled "UserFrequencey" is the persisted XML name. Correcting it here
                // and not in WriteSettings would make existing files unreadable.
                data.CircleOscFrequency = ReadValue(element, "UserFrequencey", defaults.CircleOscFrequency);
                return true;
            }

            return false;
        }

        private void WriteSettings(XmlElement xmlElement, TrackingSettingsData data, TrackingSettingsData defaults)
        {
            var element = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (element != null)
            {
                WriteValue(element, "DiameterMode", data.DiameterMode, defaults.DiameterMode);
                WriteValue(element, "UserDiameter", data.UserDiameter, defaults.UserDiameter);
                WriteValue(element, "UserFrequencey", data.CircleOscFrequency, defaults.CircleOscFrequency);
            }
        }

        protected internal override void ResetSettings()
        {
            base.ResetSettings();

            // Only the circle data is restored here. The LUT is left unchanged by this method.
            _data = _defaults;
        }
        #endregion // Private/Protected methods (DeviceSettingsSectionBase/StdDeviceSettings overrides)

        #region Internal members

        internal TrackingSettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Updates the object based upon the internal circle parameters struct 
        /// </summary>
        /// <param name="circleParameters">The internal circle parameters struct.</param>
        public void FromCircleParameters(NT_CircleParameters circleParameters)
        {
            // The device diameter in 0..65535 is mapped onto 0..10 mm by FromIntScale.
            _data.UserDiameter = ((int)circleParameters.Diameter).FromIntScale(10m, 0, UInt16.MaxValue);
            // 7000 samples per second divided by samples per revolution gives the circle
            // frequency: 160 samples gives 43.75 Hz. A value of zero causes a decimal
            // divide-by-zero.
            _data.CircleOscFrequency = 7000.0m / circleParameters.SamplesPerRevolution; // 70k / 10
            _data.DiameterMode = circleParameters.Mode;
        }

        /// <summary>
        /// Converts this object instance into an internal circle parameters struct.
        /// </summary>
        /// <returns>Circle parameter object.</returns>
        public NT_CircleParameters ToCircleParameters()
        {
            NT_CircleParameters circleParameters;
            circleParameters.Diameter = (ushort)_data.UserDiameter.ToIntScale(10m, 0, UInt16.MaxValue);
            // The sample count is rounded to a multiple of four: 43.75 Hz gives 7000/43.75 = 160,
            // then 40 after dividing by four, then 160. A frequency of zero throws.
            circleParameters.SamplesPerRevolution = (ushort)(4 * ((70000 / 10) / _data.CircleOscFrequency / 4).ToInt());
            // Any mode other than ParameterCircleMode is sent as LUT mode, so AbsPower mode is
            // never sent to the device.
            circleParameters.Mode = _data.DiameterMode == NT_CircleDiameterMode.NT_ParameterCircleMode ? NT_CircleDiameterMode.NT_ParameterCircleMode : NT_CircleDiameterMode.NT_LUTCircleMode;
            circleParameters.AlgorithmAdjustment = NT_CircleAdjustment.NT_CubeCircleAdjustment;
            // These limits are fixed on every call. The user settings never change them.
            circleParameters.MaxDiameter = 6553;
            circleParameters.MinDiameter = 3276;
            return circleParameters;
        }

        /// <summary>
        /// Updates LUT object based upon the internal diameter LUT struct
        /// </summary>
        /// <param name="lut">lookup table</param>
        public void FromCircleDiameterLUT(ref NT_CircleDiameterLUT lut)
        {
            // Entries 0 and 1 of the device array are also stored separately in ArrayElement1 and
            // ArrayElement2.
            ArrayElement1 = ((int)lut.LUTdiameter[0]).FromIntScale(10.0m, 0, UInt16.MaxValue);
            ArrayElement2 = ((int)lut.LUTdiameter[1]).FromIntScale(10.0m, 0, UInt16.MaxValue);
            for (var m = Min(); m <= Max(); m++)
            {
                // The array index is the enum value minus one, so the ranges from 3 to 15 fill
                // entries 2 to 14.
                LutDiameters[m] = ((int)lut.LUTdiameter[(short)m-1]).FromIntScale(10.0m, 0, UInt16.MaxValue);
            }
        }

        /// <summary>
        /// Updates internal Diameter LUT struct based upon the LUT object. 
        /// </summary>
        /// <param name="lut">lookup table</param>
        public void ToCircleDiameterLUT(ref NT_CircleDiameterLUT lut)
        {
            for (var m=Min(); m <= Max(); m++)
            {
                decimal v;
                if (!LutDiameters.TryGetValue(m, out v))
                {
                    continue;
                }
                // The loop writes entries 2 to 14 for the ranges held in the table. Entries 0 and 1
                // are written below, after the loop.
                lut.LUTdiameter[(short)m-1] = (ushort)v.ToIntScale(10.0m, 0, UInt16.MaxValue);
            }

            // The lut array must already hold at least 16 elements, since it is indexed without
            // any length check.
            lut.LUTdiameter[0] = (ushort)ArrayElement1.ToIntScale(10.0m, 0, UInt16.MaxValue);
            lut.LUTdiameter[1] = (ushort)ArrayElement2.ToIntScale(10.0m, 0, UInt16.MaxValue);
        }

        /// <summary>
        /// Initialises the default LUT.
        /// </summary>
        protected override void InitialiseDefaultLUT()
        {
            base.InitialiseDefaultLUT();

            // The two lowest ranges exist only when the table starts at 1_5nA. Otherwise those
            // keys stay out of the defaults and therefore out of reads and writes.
            if(FirstElement == KNA_TIARange.KNA_TIARange1_5nA)
            {
                _defaultLutDiameters[KNA_TIARange.KNA_TIARange1_5nA] = 2.0m;
                _defaultLutDiameters[KNA_TIARange.KNA_TIARange2_16_6nA] = 1.9m;
            }

            _defaultLutDiameters[KNA_TIARange.KNA_TIARange3_50nA] = 1.8m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange4_166nA] = 1.7m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange5_500nA] = 1.6m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange6_1_66uA] = 1.5m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange7_5uA] = 1.4m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange8_16_6uA] = 1.3m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange9_50uA] = 1.2m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange10_166uA] = 1.1m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange11_500uA] = 1.0m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange12_1_66mA] = 0.9m;
            _defaultLutDiameters[KNA_TIARange.KNA_TIARange13_5mA] = 0.8m;

            // The live LUT is replaced by a copy of the defaults, so later edits to it never
            // change the defaults.
            LutDiameters = _defaultLutDiameters.ToDictionary(item => item.Key, item => item.Value);

        }

       internal TrackingSettingsData CircleData()
        {
            return _data;
        }
        #endregion // Internal members
    }
}
