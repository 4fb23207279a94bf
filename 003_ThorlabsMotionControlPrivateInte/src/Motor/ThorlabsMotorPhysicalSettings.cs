/*
 * Holds a motor's physical settings section (pitch, steps per revolution, gearbox ratio and a
 * stage ID) in one value-type struct, and moves it between memory, XML and a log dictionary. The
 * working values in _data start as a copy of _defaults, which both constructors build from the
 * same literals; the property setters change only _data. Every read and write handles the base
 * class's _baseData first and then this section's own fields, inside a child element named after
 * the section. The override pair compares against another instance, so a section equal to it is
 * deleted from the XML instead of being written.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class ThorlabsMotorPhysicalSettings : PhysicalSettings
    {
        #region destructure
        /// <summary>
        /// Plain value type: assigning it copies all four fields, which keeps _data, _defaults and
        /// other instances independent.
        /// </summary>
        public struct ThorlabsMotorPhysicalSettingsData
        {
            public decimal Pitch;
            public decimal StepsPerRev;
            public decimal GearboxRatio;
            public short TSTStageID;
        }
        #endregion

        protected ThorlabsMotorPhysicalSettingsData _data; //actual settings store
        protected ThorlabsMotorPhysicalSettingsData _defaults; //default settings store when the device is built 

        internal ThorlabsMotorPhysicalSettings() : base("Physical", (DeviceSettingsUseType)3)
        {
            _defaults = new ThorlabsMotorPhysicalSettingsData
            {
                Pitch = 1M,
                StepsPerRev = 200M,
                GearboxRatio = 1M,
                TSTStageID = 0,
            };
            // Struct copy, so later setter calls on _data leave _defaults untouched.
            _data = _defaults;
        }

        internal ThorlabsMotorPhysicalSettings(ThorlabsMotorPhysicalSettings source) : base(source)
        {
            // Defaults are rebuilt from literals rather than taken from source; keep both literal
            // blocks alike, or a clone would reset to different values than its source.
            _defaults = new ThorlabsMotorPhysicalSettingsData
            {
                Pitch = 1M,
                StepsPerRev = 200M,
                GearboxRatio = 1M,
                TSTStageID = 0,
            };
			// Only source._data is carried over, by value, so the clone and the source can be
			// edited separately afterwards.
			_data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A null source or one of another type fails the cast, and the call then does nothing,
            // not even the base copy.
            var motorPhysicalSettings = source as ThorlabsMotorPhysicalSettings;
            if (motorPhysicalSettings != null)
            {
                base.Copy(source);
				_data = motorPhysicalSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ThorlabsMotorPhysicalSettings(this);
        }

        #region properties
        public decimal Pitch { get { return _data.Pitch; } set { _data.Pitch = value; } }
        /// <summary>
        /// Gets/sets the value of Counts Per Rev.
        /// </summary>
        public decimal StepsPerRev { get { return _data.StepsPerRev; } set { _data.StepsPerRev = value; } }
        /// <summary>
        /// Gets/sets the value of Gear Box Ratio.
        /// </summary>
        public decimal GearboxRatio { get { return _data.GearboxRatio; } set { _data.GearboxRatio = value; } }
        /// <summary>
        /// Gets/sets the value of TST101 Stage ID used for Travel and Acceleration/Velocity Calibration.
        /// </summary>
        public short TSTStageID { get { return _data.TSTStageID; } set { _data.TSTStageID = value; } }
        #endregion

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // When overload is true nothing is added, not even the base entries; otherwise the
            // four values go in first and the base adds its own after.
            if (!overload)
            {
				logCollection.AddOrReplace("Pitch", _data.Pitch);
				logCollection.AddOrReplace("StepsPerRev", _data.StepsPerRev);
				logCollection.AddOrReplace("GearboxRatio", _data.GearboxRatio);
				// The stage ID is logged under a different key from its XML name "TSTStageID".
				logCollection.AddOrReplace("TST101 Stage ID", _data.TSTStageID);
                base.LogSettings(logCollection, overload);
            }
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement, ref _baseData, _baseDefaults);
				// _data is passed by ref, so if a read throws partway, fields assigned before the
				// failure keep their new values; the exception is logged and not rethrown.
				ReadSettings(xmlElement, ref _data, _defaults);
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " + Name, e);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement, _baseData, _baseDefaults);
				WriteSettings(xmlElement, _data, _defaults);
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: " + Name, e);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            // Passes the current values as the defaults argument, so any fallback ReadValue takes
            // is the present setting, not the constructor's factory values. There is no try/catch
            // here, so failures reach the caller.
            base.ReadSettings(xmlElement, ref _baseData, _baseData);
            ReadSettings(xmlElement, ref _data, _data);
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettingsSectionBase defaultSettings)
        {
            try
            {
                // If defaultSettings is null or another type, the cast gives null and the next
                // line throws a NullReferenceException, which the catch below logs.
                var defaultPhysicalSettings = defaultSettings as ThorlabsMotorPhysicalSettings;
                // Writes when either layer differs from the given instance: for example Pitch 2
                // against 1 writes the section, while all-equal values delete it.
                if (!base.Compare(_baseData, defaultPhysicalSettings._baseData) || !Compare(_data, defaultPhysicalSettings._data))
                {
                    base.WriteSettings(xmlElement, _baseData, defaultPhysicalSettings._baseData);
                    WriteSettings(xmlElement, _data, defaultPhysicalSettings._data);
                }
                else
                {
                    XmlUtilities.DeleteChild(xmlElement, Name);
                }
            }
            catch (System.Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1076), "WriteOverrideSettings failed: " + Name, e);
            }
        }

        private bool ReadSettings(XmlElement xmlElement, ref ThorlabsMotorPhysicalSettingsData data, ThorlabsMotorPhysicalSettingsData defaults)
        {
            // With false passed and the null check, a missing section element leaves data as it
            // came in. This method returns false on every path, and the callers in this class do
            // not use the result.
            var element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                data.Pitch = ReadValue(element, "Pitch", defaults.Pitch);
                data.StepsPerRev = ReadValue(element, "StepsPerRev", defaults.StepsPerRev);
                data.GearboxRatio = ReadValue(element, "GearboxRatio", defaults.GearboxRatio);
                data.TSTStageID = ReadValue(element, "TSTStageID", defaults.TSTStageID);
            }
            return false;
        }

        private void WriteSettings(XmlElement xmlElement, ThorlabsMotorPhysicalSettingsData data, ThorlabsMotorPhysicalSettingsData defaults)
        {
            // Passes true where the reader passes false; the null check still guards the writes.
            var element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteValue(element, "Pitch", data.Pitch, defaults.Pitch);
                WriteValue(element, "StepsPerRev", data.StepsPerRev, defaults.StepsPerRev);
                WriteValue(element, "GearboxRatio", data.GearboxRatio, defaults.GearboxRatio);
                WriteValue(element, "TSTStageID", data.TSTStageID, defaults.TSTStageID);
            }
        }

        protected internal override void ResetSettings()
        {
            base.ResetSettings();
			// Struct copy of the factory values; base.ResetSettings runs first, so both layers are
			// reset.
			_data = _defaults;
        }

		protected internal bool Compare(ThorlabsMotorPhysicalSettingsData data, ThorlabsMotorPhysicalSettingsData defaults)
		{
			// Uses ValueType.Equals on the struct, so all four fields must match for true.
			return data.Equals(defaults);
		}

		/// <summary>
		/// Initialises ActuatorData structure from PhysicalSettings variables
		/// </summary>
		internal ThorlabsMotorPhysicalSettingsData ActuatorData()
        {
            // Returns a copy of the struct, so changes made by the caller do not reach this
            // instance's settings.
            return _data;
        }
	}
}
