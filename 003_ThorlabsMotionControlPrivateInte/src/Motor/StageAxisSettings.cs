/*
 * Keeps the stage and axis identity of a motor inside the physical settings: stage and axis IDs,
 * part number, serial number and counts per unit, held in one struct beside the base physical
 * data. Reading and writing handle the base physical data first and the axis data second, against
 * the same XML element. Reading overrides touches only the base physical data. Writing overrides
 * compares both parts with a default section and removes this section's element when they match.
 * Every XML method catches its errors and logs them under its own event group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

// ReSharper disable once CheckNamespace

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using DeviceSettingsUseType = DeviceSettingsSectionBase.DeviceSettingsUseType;

    public class StageAxisSettings : PhysicalSettings
    {
        /// <summary>
        /// _data holds the current values. _defaults holds the values that a reset restores and
        /// that writes and comparisons are measured against.
        /// </summary>
        protected StageAxisSettingsData _data, _defaults;

        internal StageAxisSettings() : base("StageAxis", DeviceSettingsUseType.UseEitherSettings)
        {
            // The defaults are all zero, with an empty part number.
            _defaults = new StageAxisSettingsData { StageID = 0,
                AxisID = 0,
                PartNumber = "",
                SerialNumber = 0,
                CountsPerUnit = 0 };
            _data = _defaults;
        }

        /// <summary>
        /// The source goes to the base constructor for the base data, the axis struct is copied
        /// here by value, and the defaults are built afresh.
        /// </summary>
        internal StageAxisSettings(StageAxisSettings source) : base(source)
        {
            _defaults = new StageAxisSettingsData { StageID = 0,
                AxisID = 0,
                PartNumber = "",
                SerialNumber = 0,
                CountsPerUnit = 0 };
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // Any other type, or null, leaves both base and axis data unchanged, because base.Copy
            // is reached only after the cast succeeds.
            StageAxisSettings sourceData = source as StageAxisSettings;

            if (sourceData != null)
            {
                base.Copy(source);
                _data = sourceData._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new StageAxisSettings(this);
        }

        public int StageID
        {
            get { return _data.StageID; }
            set { _data.StageID = value; }
        }

        public int AxisID
        {
            get { return _data.AxisID; }
            set { _data.AxisID = value; }
        }

        public string PartNumber
        {
            get { return _data.PartNumber; }
            set { _data.PartNumber = value; }
        }

        public int SerialNumber
        {
            get { return _data.SerialNumber; }
            set { _data.SerialNumber = value; }
        }

        public int CountsPerUnit
        {
            get { return _data.CountsPerUnit; }
            set { _data.CountsPerUnit = value; }
        }

        /// <summary>
        /// Axis fields are added before the base fields, and nothing at all is logged when overload
        /// is true.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("AxisID", this._data.AxisID);
                logCollection.AddOrReplace("CountsPerUnit", this._data.CountsPerUnit);
                logCollection.AddOrReplace("PartNumber", this._data.PartNumber);
                logCollection.AddOrReplace("SerialNumber", this._data.SerialNumber);
                logCollection.AddOrReplace("StageID", this._data.StageID);
                base.LogSettings(logCollection, overload);
            }
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Base physical data is read before the axis data, and both are read from the same
                // parent element.
                base.ReadSettings(xmlElement, ref _baseData, _baseDefaults);
                ReadSettings(xmlElement, ref _data, _defaults);
            }
            catch (Exception tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " + Name, tracked); }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement, _baseData, _baseDefaults);
                WriteSettings(xmlElement, _data, _defaults);
            }
            catch (Exception tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: " + Name, tracked); }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // Only base physical data is read here. _baseData is passed both as the target and
                // as its own fallbacks, and the axis fields keep whatever values they held.
                ReadOverrideSettings(xmlElement, ref _baseData, _baseData);
            }
            catch (Exception tracked)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadOverrideSettings failed: " + Name, tracked); }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                // A null default, or one of another type, leaves defaultData null. The next line
                // then throws, and the catch block logs the error instead of passing it to the
                // caller.
                StageAxisSettings defaultData = defaultSettings as StageAxisSettings;

                // An override is written only when base or axis data differ from the defaults; when
                // both match, this section's element is removed instead.
                if (!(base.Compare(_baseData, defaultData._baseData) && Compare(_data, defaultData._data)))
                {
                    // Only base physical data goes through the override writer, even when the
                    // difference lies in the axis fields.
                    WriteOverrideSettings(xmlElement, _baseData, defaultData._baseData);
                }
                else
                {
                    xmlElement.DeleteChild(Name);
                }
            }
            catch (Exception ex)
            { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), "WriteOverrideSettings failed: " + Name, ex); }
        }

        /// <summary>
        /// Returns false and leaves data as it was when no child element carries this section's
        /// name. Otherwise each field is read with its default as the fallback, in the same order
        /// the fields are written.
        /// </summary>
        protected internal bool ReadSettings(XmlElement xmlElement, ref StageAxisSettingsData data, StageAxisSettingsData defaults)
        {
            bool returnValue;
            XmlElement childElement = xmlElement.GetChildElement(Name, false);
            if (childElement != null)
            {
                data.AxisID = ReadValue<int>(childElement, "AxisID", defaults.AxisID);
                data.CountsPerUnit = ReadValue<int>(childElement, "CountsPerUnit", defaults.CountsPerUnit);
                data.PartNumber = ReadString(childElement, "PartNumber", defaults.PartNumber);
                data.SerialNumber = ReadValue<int>(childElement, "SerialNumber", defaults.SerialNumber);
                data.StageID = ReadValue<int>(childElement, "StageID", defaults.StageID);
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
            return returnValue;
        }

        protected internal void WriteSettings(XmlElement xmlElement, StageAxisSettingsData data, StageAxisSettingsData defaults)
        {
            XmlElement childElement = xmlElement.GetChildElement(Name, true);
            if (childElement != null)
            {
                WriteValue(childElement, "AxisID", data.AxisID, defaults.AxisID, 4);
                WriteValue(childElement, "CountsPerUnit", data.CountsPerUnit, defaults.CountsPerUnit, 4);
                WriteValue(childElement, "PartNumber", data.PartNumber, defaults.PartNumber);
                WriteValue(childElement, "SerialNumber", data.SerialNumber, defaults.SerialNumber, 4);
                WriteValue(childElement, "StageID", data.StageID, defaults.StageID, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            base.ResetSettings();
            _data = _defaults;
        }

        /// <summary>
        /// Struct equality compares all five fields, with PartNumber compared as a string by value.
        /// For example, a SerialNumber of 12345 with every other field at its default gives false.
        /// </summary>
        protected internal bool Compare(StageAxisSettingsData data, StageAxisSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the struct, so editing the result does not change this section.
        /// </summary>
        internal StageAxisSettingsData ActuatorData()
        {
            return _data;
        }

        /// <summary>
        /// The struct is copied on assignment, so resetting with _data = _defaults gives values
        /// that are independent of the defaults.
        /// </summary>
        [DebuggerDisplay("StageID = {StageID}, AxisID = {AxisID}, PartNumber = {PartNumber}, SerialNumber = {SerialNumber}, CountsPerUnit = {CountsPerUnit}")]
        public struct StageAxisSettingsData
        {
            public int StageID, AxisID;
            public string PartNumber;
            public int SerialNumber, CountsPerUnit;
        }
    }
}
