using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Solenoid
{
    /// <summary>
    /// Device settings for KCube Solenoids
    /// </summary>
    public class KCubeSolenoidSettings : DeviceSettings
    {
        #region Constructors/Destructors

        /// <summary>
        /// Constructor for KCubeSolenoidSettings. Protected to ensure the singleton
        /// constructor function is used to create it.
        /// </summary>
        protected internal KCubeSolenoidSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Each section is registered under its own section ID; the accessors below look
            // sections up by these same IDs, so an ID changed here must also be changed there.
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new TriggerConfigSettings());
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new MMISettings());
            AddSettings(DeviceSettingsSectionIDs.SolenoidCycleSettings, new CycleSettings());
        }

        /// <summary>
        /// Constructor for KCubeSolenoidSettings. Allows this object to clone the given param.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="settingsState">An object describing whether this object
        /// is a separate independent settings object or a shared portion of the DeviceInfo</param>
        protected internal KCubeSolenoidSettings(DeviceSettingsDetails settingsState, KCubeSolenoidSettings source)
            : base(source, settingsState)
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~KCubeSolenoidSettings()
        {
        }

        #endregion Constructors
        
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeSolenoidSettings(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubeSolenoidSettings(settingsState, this);
        }

        /// <summary>
        /// Read the required DeviceSettings values from an xml element node
        /// </summary>
        /// <param name="xmlElement">The xml element node containing the settings</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Sections are read in sequence inside one try block, so an exception in one section
            // is logged and the sections after it keep their current values.
            try
            {
                TriggerConfigSettings().ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                Cycle().ReadSettings(xmlElement);
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "ReadSettings failed: ", exception);
            }
        }

        /// <summary>
        /// Write the required DeviceSettings values to an xml element node
        /// </summary>
        /// <param name="xmlElement">The xml element node to add the settings to</param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                TriggerConfigSettings().WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                Cycle().WriteSettings(xmlElement);
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074),
                    "WriteSettings failed: ", exception);
            }
        }

        /// <summary>
        /// Read the required DeviceSettings values from an xml element node
        /// Reads the merge settings, i.e. the ones stored in the device (Persist settings)
        /// </summary>
        /// <param name="xmlElement">The xml element node containing the merge settings</param>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                Cycle().ReadOverrideSettings(xmlElement);
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075),
                    "ReadSettings failed: ", exception);
            }
        }

        /// <summary>
        /// Write the required DeviceSettings values to an xml element node
        /// </summary>
        /// <param name="xmlElement">The xml element node to add the settings to</param>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // InternalVersion is reset before the type check, so it is cleared even when the
                // defaults are of another type and nothing is written.
                InternalVersion = 0;
                KCubeSolenoidSettings defaults = defaultSettings as KCubeSolenoidSettings;
                // Defaults of any other settings type cannot be compared section by section, so no
                // override values are written.
                if (defaults == null)
                {
                    return;
                }

                MMISettings().WriteOverrideSettings (xmlElement, defaults.MMISettings ());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, defaults.TriggerConfigSettings());
                Cycle().WriteOverrideSettings(xmlElement, defaults.Cycle());
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074),
                    "WriteSettings failed: ", exception);
            }
        }

        /// <summary>
        /// mergeMode is not used here; each of the three sections is merged only with the given
        /// mergeOption.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings,DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.SolenoidCycleSettings);
        }

        /// <summary>
        /// Get a handle to the specific settings section
        /// </summary>
        public MMISettings MMISettings()
        {
            // Returns null if no section is registered under this ID or it has another type; the
            // callers above dereference the result without checking.
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as MMISettings;
        }

        /// <summary>
        /// Get a handle to the specific settings section
        /// </summary>
        public TriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as TriggerConfigSettings;
        }

        /// <summary>
        /// Get a handle to the cycle setting section
        /// </summary>
        public CycleSettings Cycle()
        {
            return GetSettings(DeviceSettingsSectionIDs.SolenoidCycleSettings) as CycleSettings;
        }
    }

    /// <summary>
    /// Class to store the display (MMI) settings for a KCube device.
    /// </summary>
    public class MMISettings : StdDeviceSettings<MMISettings.MMISettingsData>
    {
        public struct MMISettingsData
        {
            public ushort _displayIntensity;
            public ushort _displayTimeout;
            public ushort _displayDimIntensity;
        }

        /// <summary>
        /// Constructor for MMISettings object
        /// </summary>
        internal MMISettings()
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI",
            ReadWriteOptions.All)
        {
            // Default intensity is 0x3c, which is 60; the timeout is 10 and the dimmed intensity
            // is 2.
            _defaults = new MMISettingsData { _displayIntensity = 0x3c, _displayTimeout = 10, _displayDimIntensity = 2 };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor for MMISettings object
        /// </summary>
        /// <param name="source">The object to create a copy from</param>
        internal MMISettings(MMISettings source)
            : base(DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsUseType.UseEitherSettings, "KCubeMMI",
            ReadWriteOptions.All)
        {
            _defaults = new MMISettingsData { _displayIntensity = 0x3c, _displayTimeout = 10, _displayDimIntensity = 2 };
            // The struct is assigned by value, so the clone does not share data with the source.
            _data = source._data;
        }

        /// <summary>
        /// Override to copy data from source to this instance
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A source of any other type is ignored, and this section keeps its current data.
            MMISettings triggerConfigSettings = source as MMISettings;
            if (triggerConfigSettings != null)
            {
                _data = triggerConfigSettings._data;
            }
        }

        // Make a copy of the object, including all data
        internal override DeviceSettingsSectionBase Clone()
        {
            return new MMISettings(this);
        }

        /// <summary>
        /// Intensity of the display
        /// </summary>
        public UInt16 DisplayIntensity
        {
            get { return _data._displayIntensity; }
            set
            {
                _data._displayIntensity = value;
            }
        }

        /// <summary>
        /// Get/Set the display timeout
        /// </summary>
        public UInt16 DisplayTimeout
        {
            get { return _data._displayTimeout; }
            set
            {
                _data._displayTimeout = value;
            }
        }

        /// <summary>
        /// Get/Set the display dimmed intensity
        /// </summary>
        public UInt16 DisplayDimIntensity
        {
            get { return _data._displayDimIntensity; }
            set
            {
                _data._displayDimIntensity = value;
            }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayIntensity", _data._displayIntensity);
                logCollection.AddOrReplace("DisplayTimeout", _data._displayTimeout);
                logCollection.AddOrReplace("Display Dim Intensity", _data._displayDimIntensity);
            }
        }

        /// <summary>
        /// Read the required DeviceSettings values from an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node containing the settings</param>
        /// <param name="data">The settings data container in which to store the settings read from the xml element.</param>
        /// <param name="defaults">The settings data container containing the default values to use if settings are missing.</param>
        /// <param name="overrideSettings">
        /// Controls whether the read operation allows override settings.  <see langword="true"/> allows override settings,
        /// <see langword="false"/> does not.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the xmlElement was valid and some settings were read, <see langword="false"/> if no
        /// settings were read from the xml element.
        /// </returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // Without a KCubeMMI child, data and defaults are left untouched and false is
            // returned.
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name);
            if (settingsElement != null)
            {
                data._displayIntensity = ReadValue(settingsElement, "DisplayIntensity", defaults._displayIntensity);
                data._displayTimeout = ReadValue(settingsElement, "DisplayTimeout", defaults._displayTimeout);
                data._displayDimIntensity = ReadValue(settingsElement, "DisplayDimIntensity", defaults._displayDimIntensity);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Write the required DeviceSettings values to an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node to add the settings to</param>
        /// <param name="data">The data container containing the settings to write.</param>
        /// <param name="defaults">The data container containing the default value to use when writing out settings.</param>
        /// <param name="overrideSettings">
        /// Controls whether the write operation writes override settings.  <see langword="true"/> writes override settings,
        /// <see langword="false"/> does not.
        /// </param>
        protected internal override void WriteSettings(XmlElement xmlElement, MMISettingsData data, MMISettingsData defaults, bool overrideSettings)
        {
            // The section element is created if it is missing, so writing always produces a
            // KCubeMMI element.
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsElement != null)
            {
                WriteValue(settingsElement, "DisplayIntensity", data._displayIntensity, defaults._displayIntensity);
                WriteValue(settingsElement, "DisplayTimeout", data._displayTimeout, defaults._displayTimeout);
                WriteValue(settingsElement, "DisplayDimIntensity", data._displayDimIntensity, defaults._displayDimIntensity);
            }
        }


        /// <summary>
        /// Reset all the stored Settings values back to the system defaults. This allows
        /// settings objects to be created as Singletons and defaulted before use.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compare this object's data with another objects, to see if they are equal
        /// </summary>
        /// <param name="data">The data object to compare this object's data with</param>
        /// <param name="defaults">The default data used for comparison</param>
        protected internal override bool Compare(MMISettingsData data, MMISettingsData defaults)
        {
            // Compares the struct field by field; the two arguments are compared with each other,
            // not with this object's own data.
            return (data.Equals(defaults));
        }

        internal MMISettingsData Data()
        {
            return _data;
        }
    }
    /// <summary>
    /// Class to store the trigger configuration settings for a KCube device.
    /// </summary>
    public class TriggerConfigSettings : StdDeviceSettings<TriggerConfigSettings.TriggerConfigSettingsData>
    {
        /// <summary>
        /// Define the trigger polarity
        /// </summary>
        public enum TriggerPolarity
        {
            /// <summary>
            /// The polarity values start at 1, so a zeroed struct does not hold a valid polarity;
            /// the defaults set TriggerHigh explicitly.
            /// </summary>
            [StringValue("Active High")]
            TriggerHigh = 0x0001,
            [StringValue("Active Low")]
            TriggerLow = 0x0002
        }

        /// <summary>
        /// Defines the port trigger mode (output or input)
        /// </summary>
        public enum TriggerPortMode
        {
            [StringValue("Disabled")]
            Disabled = 0x00,//PORT_DISABLED
            [StringValue("Digital Input")]
            TrigIN_GPI = 0x01,//PORT_TRIGIN_GPI
            [StringValue("Digital Output")]
            TrigOUT_GPO = 0x0A//PORT_TRIGOUT_GPO
        }

        public struct TriggerConfigSettingsData
        {
            public TriggerPortMode Trigger1Mode;
            public TriggerPolarity Trigger1Polarity;
            public TriggerPortMode Trigger2Mode;
            public TriggerPolarity Trigger2Polarity;
        }

        /// <summary>
        /// Constructor for TriggerConfigSettings object
        /// </summary>
        internal TriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig",
            ReadWriteOptions.All)
        {
            // Both ports start disabled with an active-high polarity until they are read from XML
            // or from the device.
            _defaults = new TriggerConfigSettingsData
            {
                Trigger1Mode = TriggerPortMode.Disabled,
                Trigger1Polarity = TriggerPolarity.TriggerHigh,
                Trigger2Mode = TriggerPortMode.Disabled,
                Trigger2Polarity = TriggerPolarity.TriggerHigh
            };

            _data = _defaults;
        }

        /// <summary>
        /// Constructor for TriggerConfigSettings object
        /// </summary>
        /// <param name="source">The object to create a copy from</param>
        internal TriggerConfigSettings(TriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig",
            ReadWriteOptions.All)
        {
            _defaults = new TriggerConfigSettingsData
            {
                Trigger1Mode = TriggerPortMode.Disabled,
                Trigger1Polarity = TriggerPolarity.TriggerHigh,
                Trigger2Mode = TriggerPortMode.Disabled,
                Trigger2Polarity = TriggerPolarity.TriggerHigh
            };
            _data = source._data;
        }

        /// <summary>
        /// Override to copy data from source to this instance
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            TriggerConfigSettings triggerConfigSettings = source as TriggerConfigSettings;
            if (triggerConfigSettings != null)
            {
                _data = triggerConfigSettings._data;
            }
        }

        // Make a copy of the object, including all data
        internal override DeviceSettingsSectionBase Clone()
        {
            return new TriggerConfigSettings(this);
        }

        #region Properties

        /// <summary>
        /// Get/Set the TRIGGER1 mode
        /// </summary>
        public TriggerPortMode Trigger1Mode
        {
            get { return _data.Trigger1Mode; }
            set
            {
                _data.Trigger1Mode = value;
            }
        }

        /// <summary>
        /// Get/Set the TRIGGER1 polarity
        /// </summary>
        public TriggerPolarity Trigger1Polarity
        {
            get { return _data.Trigger1Polarity; }
            set
            {
                _data.Trigger1Polarity = value;
            }
        }

        /// <summary>
        /// Get/Set the TRIGGER2 mode
        /// </summary>
        public TriggerPortMode Trigger2Mode
        {
            get { return _data.Trigger2Mode; }
            set
            {
                _data.Trigger2Mode = value;
            }
        }

        /// <summary>
        /// Get/Set the TRIGGER2 polarity
        /// </summary>
        public TriggerPolarity Trigger2Polarity
        {
            get { return _data.Trigger2Polarity; }
            set
            {
                _data.Trigger2Polarity = value;
            }
        }

        #endregion Properties
        
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Trigger 1 Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger 1 Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger 2 Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger 2 Polarity", _data.Trigger2Polarity);
            }
        }

        /// <summary>
        /// Read the required DeviceSettings values from an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node containing the settings</param>
        /// <param name="data">The settings data container in which to store the settings read from the xml element.</param>
        /// <param name="defaults">The settings data container containing the default values to use if settings are missing.</param>
        /// <param name="overrideSettings">
        /// Controls whether the read operation allows override settings.  <see langword="true"/> allows override settings,
        /// <see langword="false"/> does not.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the xmlElement was valid and some settings were read, <see langword="false"/> if no
        /// settings were read from the xml element.
        /// </returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref TriggerConfigSettingsData data, TriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name);
            if (settingsElement != null)
            {
                data.Trigger1Mode = ReadValue(settingsElement, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue(settingsElement, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue(settingsElement, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue(settingsElement, "Trigger2Polarity", defaults.Trigger2Polarity);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Write the required DeviceSettings values to an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node to add the settings to</param>
        /// <param name="data">The data container containing the settings to write.</param>
        /// <param name="defaults">The data container containing the default value to use when writing out settings.</param>
        /// <param name="overrideSettings">
        /// Controls whether the write operation writes override settings.  <see langword="true"/> writes override settings,
        /// <see langword="false"/> does not.
        /// </param>
        protected internal override void WriteSettings(XmlElement xmlElement, TriggerConfigSettingsData data, TriggerConfigSettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsElement != null)
            {
                WriteValue(settingsElement, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(settingsElement, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                WriteValue(settingsElement, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(settingsElement, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
            }
        }


        /// <summary>
        /// Reset all the stored Settings values back to the system defaults. This allows
        /// settings objects to be created as Singletons and defaulted before use.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compare this object's data with another objects, to see if they are equal
        /// </summary>
        /// <param name="data">The data object to compare this object's data with</param>
        /// <param name="defaults">The default data used for comparison</param>
        protected internal override bool Compare(TriggerConfigSettingsData data, TriggerConfigSettingsData defaults)
        {
            return (data.Equals(defaults));
        }


        internal TriggerConfigSettingsData Data()
        {
            return _data;
        }
    }

    /// <summary>
    /// Class to store the cycle settings for a KCube Solenoid device.
    /// </summary>
    public class CycleSettings : StdDeviceSettings<CycleSettings.CycleSettingsData>
    {
        public struct CycleSettingsData
        {
            /// <summary>
            /// Stored as UInt32. The XML names for the first two fields are "OnTime" and "OffTime",
            /// not the property names.
            /// </summary>
            public UInt32 _openTime;// The opening time.
            public UInt32 _closedTime;// The closing time. 
            public UInt32 _numCycles;// The number cycles.
        }

        /// <summary>
        /// Constructor for CyleSettings object
        /// </summary>
        internal CycleSettings()
            : base(DeviceSettingsSectionIDs.SolenoidCycleSettings, DeviceSettingsUseType.UseEitherSettings, "SolenoidCycleSettings",
            ReadWriteOptions.All)
        {
            // Defaults are 1000 for the open time, 1000 for the closed time, and 10000 cycles.
            _defaults = new CycleSettingsData { _openTime = 1000, _closedTime = 1000, _numCycles = 10000 };
            _data = _defaults;
        }

        /// <summary>
        /// Constructor for CyleSettings object
        /// </summary>
        /// <param name="source">The object to create a copy from</param>
        internal CycleSettings(CycleSettings source)
            : base(DeviceSettingsSectionIDs.SolenoidCycleSettings, DeviceSettingsUseType.UseEitherSettings, "SolenoidCycleSettings",
            ReadWriteOptions.All)
        {
            _defaults = new CycleSettingsData { _openTime = 1000, _closedTime = 1000, _numCycles = 10000 };
            _data = source._data;
        }

        /// <summary>
        /// Override to copy data from source to this instance
        /// </summary>
        /// <param name="source"></param>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The local variable shares its name with the class; inside this method, CycleSettings
            // refers to the variable.
            CycleSettings CycleSettings = source as CycleSettings;
            if (CycleSettings != null)
            {
                _data = CycleSettings._data;
            }
        }

        // Make a copy of the object, including all data
        internal override DeviceSettingsSectionBase Clone()
        {
            return new CycleSettings(this);
        }

        /// <summary>
        /// Gets/Sets the on time
        /// </summary>
        public UInt32 OpenTime
        {
            get { return _data._openTime; }
            set
            {
                _data._openTime = value;
            }
        }

        /// <summary>
        /// Gets/Sets the off time
        /// </summary>
        public UInt32 ClosedTime
        {
            get { return _data._closedTime; }
            set
            {
                _data._closedTime = value;
            }
        }

        /// <summary>
        /// Gets/Sets the number of cycles
        /// </summary>
        public UInt32 NumberOfCycles
        {
            get { return _data._numCycles; }
            set
            {
                _data._numCycles = value;
            }
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("OpenTime", _data._openTime);
                logCollection.AddOrReplace("ClosedTime", _data._closedTime);
                logCollection.AddOrReplace("Number of Cycles", _data._numCycles);
            }
        }

        /// <summary>
        /// Read the required DeviceSettings values from an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node containing the settings</param>
        /// <param name="data">The settings data container in which to store the settings read from the xml element.</param>
        /// <param name="defaults">The settings data container containing the default values to use if settings are missing.</param>
        /// <param name="overrideSettings">
        /// Controls whether the read operation allows override settings.  <see langword="true"/> allows override settings,
        /// <see langword="false"/> does not.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the xmlElement was valid and some settings were read, <see langword="false"/> if no
        /// settings were read from the xml element.
        /// </returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref CycleSettingsData data, CycleSettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name);
            if (settingsElement != null)
            {
                // The XML keys "OnTime" and "OffTime" must match those used in WriteSettings
                // below, or saved timings would fall back to their defaults when read.
                data._openTime = ReadValue(settingsElement, "OnTime", defaults._openTime);
                data._closedTime = ReadValue(settingsElement, "OffTime", defaults._closedTime);
                data._numCycles = ReadValue(settingsElement, "NumberOfCycles", defaults._numCycles);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Write the required DeviceSettings values to an xml element node.
        /// </summary>
        /// <param name="xmlElement">The xml element node to add the settings to</param>
        /// <param name="data">The data container containing the settings to write.</param>
        /// <param name="defaults">The data container containing the default value to use when writing out settings.</param>
        /// <param name="overrideSettings">
        /// Controls whether the write operation writes override settings.  <see langword="true"/> writes override settings,
        /// <see langword="false"/> does not.
        /// </param>
        protected internal override void WriteSettings(XmlElement xmlElement, CycleSettingsData data, CycleSettingsData defaults, bool overrideSettings)
        {
            XmlElement settingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (settingsElement != null)
            {
                // These keys mirror those used in ReadSettings; renaming one side alone breaks
                // round-tripping of existing files.
                WriteValue(settingsElement, "OnTime", data._openTime, defaults._openTime);
                WriteValue(settingsElement, "OffTime", data._closedTime, defaults._closedTime);
                WriteValue(settingsElement, "NumberOfCycles", data._numCycles, defaults._numCycles);
            }
        }


        /// <summary>
        /// Reset all the stored Settings values back to the system defaults. This allows
        /// settings objects to be created as Singletons and defaulted before use.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compare this object's data with another objects, to see if they are equal
        /// </summary>
        /// <param name="data">The data object to compare this object's data with</param>
        /// <param name="defaults">The default data used for comparison</param>
        protected internal override bool Compare(CycleSettingsData data, CycleSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal CycleSettingsData Data()
        {
            return _data;
        }
    }
}
