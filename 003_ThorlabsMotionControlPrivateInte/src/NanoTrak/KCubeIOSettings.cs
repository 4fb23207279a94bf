/*
 * Extends IOBaseSettings with a second record of NanoTrak IO options: the IO1 units, an IO1
 * user-units string, and a nested group of low- and high-voltage range and routing codes. Every
 * operation handles both layers. The copy constructor and Copy carry _data as well as the base's
 * _baseData, ResetSettings resets the base before restoring _defaults, and the read, write and
 * override paths call this class's XML overloads alongside the base ones. The XML entry points
 * catch any exception and record it to the event log instead of rethrowing. Writing deletes the
 * section's child element when both layers equal their reference values.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{

    public class KCubeIOSettings : IOBaseSettings
    {

        #region Enumerations                     

        /// <summary>
        /// The nonzero members sit in separate hex digits (0x0001, 0x0010, 0x0100), so they can be
        /// OR-ed without overlap; for example, KNA_ExtInIO1 | KNA_ExtOutIO2 is 0x0011. Three names
        /// share the value 0.
        /// </summary>
        public enum KNA_HighOutputVoltageRoute : ushort
        {
            KNA_Default_Route = 0x0000,
            KNA_ExtIn_PIN = KNA_Default_Route,
            KNA_ExtInIO1 = 0x0001,
            KNA_ExtOut_Dis = KNA_Default_Route,
            KNA_ExtOutIO2 = 0x0010,
            KNA_EnableInputBoost = 0x0100,
        }

        /// <summary>
        /// Same layout as the route codes: three names share 0, CH1_150v is 0x0001 and CH2_150v is
        /// 0x0010, so 0x0011 carries both 150v codes.
        /// </summary>
        public enum KNA_HighVoltageRange : ushort
        {
            KNA_Default_Range = 0x0000,
            KNA_VoltageRange_CH1_75v = KNA_Default_Range,
            KNA_VoltageRange_CH1_150v = 0x0001,
            KNA_VoltageRange_CH2_75v = KNA_Default_Range,
            KNA_VoltageRange_CH2_150v = 0x0010,
        }

        public enum KNA_LowOutputVoltageRoute : ushort 
        {
            KNAIO1Only = 0x0001,
        }
        public enum KNA_LowVoltageRange : ushort 
        {
            /// <summary>
            /// This is the only member, with value 0x0002, and the default record uses it.
            /// </summary>
            KNA_VoltageRange_10v = 0x0002,
        }

        public enum NTIO1_Units : ushort 
        {     
             KNA_Voltage = 0x0000,
             KNA_FullRange = 0x0001,
             KNA_UserDefined = 0x0002,
        }

        #endregion  

        #region Structures
        /// <summary>
        /// A value type whose IO1UserUnits field is a string reference; copying the struct shares
        /// that string, but strings are immutable, so copies still cannot affect each other.
        /// </summary>
        public struct KCubeIOSettingsData
        {
            public NTIO1_Units IO1Units;
            public string IO1UserUnits;
            public KNAIOSettings IOSettings;
        }

        /// <summary>
        /// Nested inside KCubeIOSettingsData; the voltage properties write into it as
        /// _data.IOSettings.X, which changes the stored record only because both levels are fields.
        /// </summary>
        public struct KNAIOSettings
        {
            public KNA_LowVoltageRange LowVoltageOutRange;
            public KNA_LowOutputVoltageRoute LowVoltageOutputRoute;
            public KNA_HighVoltageRange HighVoltageOutRange;
            public KNA_HighOutputVoltageRoute HighVoltageOutputRoute;
        }
        #endregion

         #region Fields
        /// <summary>
        /// Holds the actual data of the IO settings.
        /// </summary>
        protected KCubeIOSettingsData _data;

        /// <summary>
        /// Holds the default data of the IO settings.
        /// </summary>
        protected KCubeIOSettingsData _defaults;
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="KCubeIOSettings"/> class.
        /// </summary>
        internal KCubeIOSettings()
        {
            // Defaults are IO1 in voltage units, low range 10v routed to IO1 only, and 0 for both
            // the high range and the high route codes.
            _defaults = new KCubeIOSettingsData
            {
                IO1Units = NTIO1_Units.KNA_Voltage,
                IO1UserUnits = "",
                IOSettings = new KNAIOSettings
                {
                    LowVoltageOutRange = KNA_LowVoltageRange.KNA_VoltageRange_10v,
                    LowVoltageOutputRoute = KNA_LowOutputVoltageRoute.KNAIO1Only,
                    HighVoltageOutRange = KNA_HighVoltageRange.KNA_Default_Range,
                    HighVoltageOutputRoute = KNA_HighOutputVoltageRoute.KNA_Default_Route,
                }
            };
            _data = _defaults;
        }


        /// <summary>
        /// Copy constructor used by Clone. The defaults are rebuilt here, so the clone gets a fresh
        /// default set; only the current data is copied from the source. The base-class data is
        /// copied from the source as well.
        /// </summary>
        internal KCubeIOSettings(KCubeIOSettings source)
        {
            _defaults = new KCubeIOSettingsData
            {
                IO1Units = NTIO1_Units.KNA_Voltage,
                IO1UserUnits = "",
                IOSettings = new KNAIOSettings
                    {
                        LowVoltageOutRange = KNA_LowVoltageRange.KNA_VoltageRange_10v,
                        LowVoltageOutputRoute = KNA_LowOutputVoltageRoute.KNAIO1Only,
                        HighVoltageOutRange = KNA_HighVoltageRange.KNA_Default_Range,
                        HighVoltageOutputRoute = KNA_HighOutputVoltageRoute.KNA_Default_Route,
                    }
            };

            _data = source._data;
            _baseData = source._baseData;
        }
        #endregion

        #region IDeviceSettingsSection members      

        internal override void Copy(DeviceSettingsSectionBase source)
        {   
            // The record is copied, and base.Copy runs, only when the source is a KCubeIOSettings;
            // for null or any other type, neither layer changes.
            var kCubeIOSettings = source as KCubeIOSettings;
            if (kCubeIOSettings != null)
            {   
                _data = kCubeIOSettings._data;
                base.Copy(source);
            }
        }


        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubeIOSettings(this);
        }

        #region Properties

        /// <summary>
        /// The properties read or write fields of _data in place, with the four voltage properties
        /// reaching into the nested IOSettings struct.
        /// </summary>
        public NTIO1_Units IO1Units
        {
            get { return _data.IO1Units; }
            set { _data.IO1Units = value; }
        }

        public string IO1UserUnits
        {
            get { return _data.IO1UserUnits; }
            set { _data.IO1UserUnits = value; }
        }
    
        public KNA_LowVoltageRange LowVoltageOutRange
        {
            get { return _data.IOSettings.LowVoltageOutRange; }
            set { _data.IOSettings.LowVoltageOutRange = value; }
        }

        public KNA_LowOutputVoltageRoute LowVoltageOutputRoute
        {
            get { return _data.IOSettings.LowVoltageOutputRoute; }
            set { _data.IOSettings.LowVoltageOutputRoute = value; }
        }
        public KNA_HighVoltageRange HighVoltageOutRange
        {
            get { return _data.IOSettings.HighVoltageOutRange; }
            set { _data.IOSettings.HighVoltageOutRange = value; }
        }

        public KNA_HighOutputVoltageRoute HighVoltageOutputRoute
        {
            get { return _data.IOSettings.HighVoltageOutputRoute; }
            set { _data.IOSettings.HighVoltageOutputRoute = value; }
        }

        #endregion

        /// <summary>
        /// Nothing is logged when overload is true. Otherwise this class's six keys go in first,
        /// and the base then adds its own entries with overload false, so a base key equal to one
        /// of these would replace it.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("IO1Units", _data.IO1Units);
                logCollection.AddOrReplace("IO1UserUnits", _data.IO1UserUnits);
                logCollection.AddOrReplace("LowOutputRange", _data.IOSettings.LowVoltageOutRange);
                logCollection.AddOrReplace("LowOutputRouting", _data.IOSettings.LowVoltageOutputRoute);
                logCollection.AddOrReplace("HighOutputRange", _data.IOSettings.HighVoltageOutRange);
                logCollection.AddOrReplace("HighOutputRouting", _data.IOSettings.HighVoltageOutputRoute);

                base.LogSettings(logCollection, false);
            }
        }

        /// <summary>
        /// Reads this class's group first. Because of ||, a missing group skips the base read and
        /// runs Reset, and Reset also runs when this group exists but the base read returns false.
        /// Since _data is passed by ref, fields assigned before an exception stay changed; the
        /// exception is logged under event group 1073.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                if (!ReadSettings(xmlElement, ref _data, _defaults, false) || !base.ReadSettings(xmlElement, ref _baseData, _baseDefaults, false))
                {
                    Reset();
                }
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " + Name, e, null, null);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // Sections that use only device settings keep nothing in the file, so any existing
                // group is deleted and nothing is written.
                if (UseType == DeviceSettingsUseType.OnlyUseDeviceSettings)
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                    return;
                }

                // Both layers are written if either one differs from its defaults; for example,
                // changing only IO1Units still rewrites the base layer, with the base written
                // first.
                if (!_data.Equals(_defaults) || !_baseData.Equals(_baseDefaults))
                {
                    base.WriteSettings(xmlElement, _baseData, _baseDefaults, false);
                    WriteSettings(xmlElement, _data, _defaults, false);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: " + Name, e, null, null);
            }
        }

        /// <summary>
        /// Passing _data as both the target and the defaults means any element missing from the
        /// override XML keeps its current value instead of reverting to a default. The return
        /// values are ignored, so an absent group changes nothing and Reset is not called.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                ReadSettings(xmlElement, ref _data, _data, true);
                base.ReadSettings(xmlElement, ref _baseData, _baseData, true);
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadOverrideSettings failed: " + Name, e, null, null);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                // If defaultSettings is null or another section type, the cast yields null. The
                // field access below then throws, the catch logs it under event group 1076, and
                // nothing is written.
                KCubeIOSettings defaultKCubeIOSettings = defaultSettings as KCubeIOSettings;

                // Compares against the supplied section's records, not this instance's own
                // defaults, so the write depends on how this section differs from that one.
                if (!_data.Equals(defaultKCubeIOSettings._data) || !_baseData.Equals(defaultKCubeIOSettings._baseData))
                {
                    base.WriteSettings(xmlElement, _baseData, defaultKCubeIOSettings._baseData, false);
                    WriteSettings(xmlElement, _data, defaultKCubeIOSettings._data, false);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), "WriteOverrideSettings failed: " + Name, e, null, null);
            }
        }
        /// <summary>
        /// Returns false with data unchanged when the group is absent. IO1UserUnits is read with
        /// ReadString, and every other field with ReadValue, using the matching field of defaults
        /// as the fallback.
        /// </summary>
        protected internal virtual bool ReadSettings(XmlElement xmlElement, ref KCubeIOSettingsData data, KCubeIOSettingsData defaults, bool overrideSettings)
        {
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (group != null)
            {
                data.IOSettings.LowVoltageOutRange = ReadValue(group, "LowOutputRange", defaults.IOSettings.LowVoltageOutRange);
                data.IOSettings.LowVoltageOutputRoute = ReadValue(group, "LowOutputRouting", defaults.IOSettings.LowVoltageOutputRoute);
                data.IOSettings.HighVoltageOutRange = ReadValue(group, "HighOutputRange", defaults.IOSettings.HighVoltageOutRange);
                data.IOSettings.HighVoltageOutputRoute = ReadValue(group, "HighOutputRouting", defaults.IOSettings.HighVoltageOutputRoute);
                data.IO1Units = ReadValue(group, "IO1Units", defaults.IO1Units);
                data.IO1UserUnits = ReadString(group, "IO1UserUnits", defaults.IO1UserUnits);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The element names must stay in step with ReadSettings for saved files to load back into
        /// the same fields.
        /// </summary>
        protected internal virtual void WriteSettings(XmlElement xmlElement, KCubeIOSettingsData data, KCubeIOSettingsData defaults, bool overrideSettings)
        {
            XmlElement group = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (group != null)
            {
                WriteValue(group, "LowOutputRange", data.IOSettings.LowVoltageOutRange, defaults.IOSettings.LowVoltageOutRange);
                WriteValue(group, "LowOutputRouting", data.IOSettings.LowVoltageOutputRoute, defaults.IOSettings.LowVoltageOutputRoute);
                WriteValue(group, "HighOutputRange", data.IOSettings.HighVoltageOutRange, defaults.IOSettings.HighVoltageOutRange);
                WriteValue(group, "HighOutputRouting", data.IOSettings.HighVoltageOutputRoute, defaults.IOSettings.HighVoltageOutputRoute);
                WriteValue(group, "IO1Units", data.IO1Units, defaults.IO1Units);
                WriteValue(group, "IO1UserUnits", data.IO1UserUnits, defaults.IO1UserUnits);
            }
        }

        /// <summary>
        /// The base layer is reset before this record is restored from _defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            base.ResetSettings();
            _data = _defaults;
        }
       #endregion

        /// <summary>
        /// Returns the record by value, so the caller's changes to it do not reach this section.
        /// </summary>
        internal KCubeIOSettingsData Data()
        {
            return _data;
        }
    }
  }
