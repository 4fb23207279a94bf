using System;
using System.Collections.Generic;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// Shared IO section holding the input units and calibration values; derived classes supply the
    /// rest of the section behaviour.
    /// </summary>
    public abstract class IOBaseSettings : DeviceSettingsSectionBase
    {
        #region Enums

        /// <summary>
        /// Input Units
        /// </summary>
        public enum NT_PowerInputUnits : ushort
        {
            NT_Amps = 0,
            NT_Watts = 1,
            NT_Db = 2,
        }
        #endregion

        #region UnitSettingsData

        /// <summary>
        /// Value struct; assigning it copies every field, and Equals compares the units together
        /// with both decimal calibrations.
        /// </summary>
        public struct UnitSettingsData
        {
            public NT_PowerInputUnits PinUnits;
            public decimal AWCalibration;
            public decimal VoltageCalibration;
        }

        /// <summary>
        /// Current values; they are reset to and compared against the defaults held below.
        /// </summary>
        protected IOBaseSettings.UnitSettingsData _baseData;
        protected IOBaseSettings.UnitSettingsData _baseDefaults;
        #endregion

        #region Construction

        /// <summary>
        /// Defaults are amps, 0.8 for AWCalibration and 1.0 for VoltageCalibration.
        /// </summary>
        protected internal IOBaseSettings() : base(DeviceSettingsSectionIDs.NanoTrakIOSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "IOSettings")
        {
            _baseDefaults = new UnitSettingsData();
            _baseDefaults.PinUnits = NT_PowerInputUnits.NT_Amps;
            _baseDefaults.AWCalibration = 0.8m;
            _baseDefaults.VoltageCalibration = 1.0m;
          
            // Initialise IO settings from defaults
            _baseData = _baseDefaults;
        }

        /// <summary>
        /// Copy constructor: it rebuilds the same defaults and copies only the current data from
        /// the source.
        /// </summary>
        protected internal IOBaseSettings(IOBaseSettings source)
            : base(DeviceSettingsSectionIDs.NanoTrakIOSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "IOSettings")
        {
            _baseDefaults = new UnitSettingsData();
            _baseDefaults.PinUnits = NT_PowerInputUnits.NT_Amps;
            _baseDefaults.AWCalibration = 0.8m;
            _baseDefaults.VoltageCalibration = 1.0m;

            // Initialise IO settings from the source
            _baseData = source._baseData;
        }

        #endregion

        #region DeviceSettingsSectionBase Methods

        /// <summary>
        /// The source only needs to derive from IOBaseSettings, so any subclass's data can be
        /// copied in.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            IOBaseSettings typeSource = source as IOBaseSettings;

            if (typeSource != null)
            {
                // copy current data from the source filter
                _baseData = typeSource._baseData;
            }
        }
        #endregion

        #region UnitSettingsData Properties
        public IOBaseSettings.NT_PowerInputUnits PinUnits
        {
            get { return _baseData.PinUnits; }
            set { _baseData.PinUnits = value; }
        }

        public decimal AWCalibration
        {
            get { return _baseData.AWCalibration; }
            set { _baseData.AWCalibration = value; }
            
        }

        public decimal VoltageCalibration
        {
            get { return _baseData.VoltageCalibration ; }
            set { _baseData.VoltageCalibration = value; }
        }
               

        #endregion
        #region Parsing

        /// <summary>
        /// Adds current device settings to dictionary
        /// </summary>
        /// <param name="logCollection">Log collection to populate</param>
        /// <param name="overload">True if called external to the device, false if self reporting device.</param>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // Values are only logged for a self-reporting device; an external call adds nothing.
            if (!overload)
            {
                
                // The log key "PINUnits" matches the XML element name rather than the property
                // name.
                logCollection.AddOrReplace("PINUnits", _baseData.PinUnits);
                logCollection.AddOrReplace("AWCalibration", _baseData.AWCalibration);
                logCollection.AddOrReplace("VoltageCalibration", _baseData.VoltageCalibration);
           }
        }

        /// <summary>
        /// Parse IO properties from xml element
        /// </summary>
        /// <param name="xmlElement">Element whose contents make up the settings</param>
        /// <param name="data">Data structure in which to return IO values</param>
        /// <param name="defaults">Data structure containing Default values</param>
        /// <param name="overrideSettings">True if only override values should be parsed, false if all settings should be parsed.</param>
        /// <returns>true if settings parsed succeeded otherwise false</returns>
        protected internal virtual bool ReadSettings(XmlElement xmlElement, ref IOBaseSettings.UnitSettingsData data, IOBaseSettings.UnitSettingsData defaults, bool overrideSettings)
        {
            // Returns false and leaves data untouched when the "IOSettings" child is absent; each
            // missing value falls back to its default.
            XmlElement unitsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);

            if (unitsElement != null)
            {
                // The enum is read by its type parameter; an absent value falls back to the
                // default, amps.
                data.PinUnits = ReadValue<NT_PowerInputUnits>(unitsElement, "PINUnits", defaults.PinUnits);
                data.AWCalibration = ReadValue(unitsElement, "AWCalibration", defaults.AWCalibration);
                data.VoltageCalibration = ReadValue(unitsElement, "VoltageCalibration", defaults.VoltageCalibration);
                              
                return (true);
            }

            return (false);
        }


        /// <summary>
        /// Writes the IO properties to xml element
        /// </summary>
        /// <param name="xmlElement">Xml element in which to write settings</param>
        /// <param name="data">Data structure containing the current values</param>
        /// <param name="defaults">Data structure containing default values</param>
        /// <param name="overrideSettings">True if only override values should be written, false if all settings should be written.</param>
        protected internal virtual void WriteSettings(XmlElement xmlElement, IOBaseSettings.UnitSettingsData data, IOBaseSettings.UnitSettingsData defaults, bool overrideSettings)
        {
            // Passing true lets the "IOSettings" child be created when it is not already present.
            XmlElement unitsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (unitsElement != null)
            {
                WriteValue(unitsElement, "PINUnits", data.PinUnits, defaults.PinUnits, 4);
                WriteValue(unitsElement, "AWCalibration", data.AWCalibration, defaults.AWCalibration, 4);
                WriteValue(unitsElement, "VoltageCalibration", data.VoltageCalibration, defaults.VoltageCalibration, 4);
            }
        }

        /// <summary>
        /// Compares the current values with default values
        /// </summary>
        /// <param name="data">Data structure containing current values</param>
        /// <param name="defaults">Data structure containing default values</param>
        /// <returns>true if all current settings match defaults otherwise false</returns>
        protected internal virtual bool Compare(IOBaseSettings.UnitSettingsData data, IOBaseSettings.UnitSettingsData defaults)
        {
            // Decimal equality ignores trailing zeros, so a value of 0.80 equals the 0.8 default.
            return (data.Equals(defaults));
        }

        /// <summary>
        /// Reset IO properties to default values
        /// </summary>
        protected internal virtual void ResetSettings()
        {
            _baseData = _baseDefaults;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Returns a copy of the struct, so changing the result does not change these settings.
        /// </summary>
        internal IOBaseSettings.UnitSettingsData Units()
        {
            return _baseData;
        }
        #endregion

       
        
    }
}
