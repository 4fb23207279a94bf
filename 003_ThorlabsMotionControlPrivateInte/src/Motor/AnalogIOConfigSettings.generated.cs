/*
 * Holds one device's analog input and monitor output configuration as a value-type record that
 * mirrors a set of defaults. A single AnalogIOConfigParamsData struct sits behind the public
 * properties. Because it is a struct, every assignment between the current data, the defaults, a
 * clone or a copy source copies all twelve fields rather than sharing them. The overridden members
 * move that struct in and out of XML, compare it against the defaults, reset it and log it.
 * Reading and writing first locate a child element named by Name and then work on the per-field
 * values inside it.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    // ReSharper disable once InconsistentNaming
    public class AnalogIOConfigSettings : StdDeviceSettings<AnalogIOConfigSettings.AnalogIOConfigParamsData>
    {
        // Used by device settings factory
        internal AnalogIOConfigSettings() :
            base(DeviceSettingsSectionIDs.AnalogIOConfigSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings, "AnalogIOConfigSettingsItem", StdDeviceSettings<AnalogIOConfigParamsData>.ReadWriteOptions.All) 
        {
            // Every field here is zero or the enum member numbered 0, so these defaults equal
            // default(AnalogIOConfigParamsData). A freshly zeroed struct therefore compares equal
            // to them in Compare.
            _defaults = new AnalogIOConfigParamsData()
            {
                InputMode = MOT_AnalogInputMode.MOT_Analog_Ip_Disabled,
                ExternalInputMinPositionVoltage = (decimal)0,
                ExternalInputMaxPositionVoltage = (decimal)0,
                ExternalInputMinPosition = (decimal)0,
                ExternalInputMaxPosition = (decimal)0,
                ExternalInputFilterFrequency = 0,
                OutputMode = MOT_MonitorOutputMode.MOT_Mon_Op_Software,
                MonitorOutputSoftwareValue = (decimal)0,
                MonitorOutputMinPositionVoltage = (decimal)0,
                MonitorOutputMaxPositionVoltage = (decimal)0,
                MonitorOutputMinPosition = (decimal)0,
                MonitorOutputMaxPosition = (decimal)0,
            };
            // Struct assignment copies the defaults. Later property setters change only _data, and
            // _defaults keeps the values ResetSettings restores.
            _data = _defaults;
        }
        // Used to clone 
        internal AnalogIOConfigSettings(AnalogIOConfigSettings source) : 
            base(DeviceSettingsSectionIDs.AnalogIOConfigSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseDeviceSettings, "AnalogIOConfigSettingsItem", StdDeviceSettings<AnalogIOConfigParamsData>.ReadWriteOptions.All) 
        {
            // The clone builds its own defaults from scratch instead of taking the source's, so
            // both instances end up with identical, independent default copies.
            _defaults = new AnalogIOConfigParamsData()
            {
                InputMode = MOT_AnalogInputMode.MOT_Analog_Ip_Disabled,
                ExternalInputMinPositionVoltage = (decimal)0,
                ExternalInputMaxPositionVoltage = (decimal)0,
                ExternalInputMinPosition = (decimal)0,
                ExternalInputMaxPosition = (decimal)0,
                ExternalInputFilterFrequency = 0,
                OutputMode = MOT_MonitorOutputMode.MOT_Mon_Op_Software,
                MonitorOutputSoftwareValue = (decimal)0,
                MonitorOutputMinPositionVoltage = (decimal)0,
                MonitorOutputMaxPositionVoltage = (decimal)0,
                MonitorOutputMinPosition = (decimal)0,
                MonitorOutputMaxPosition = (decimal)0,
            };
            // Copies the source's current values by value. Edits to the clone afterwards do not
            // reach the source.
            _data = source._data;
        }
        /// <summary>
        /// Replaces this section's values with those of another section of the same type. Any other
        /// type, or null, fails the pattern and leaves _data unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // The as-cast yields null for a different section type. The property pattern {} then
            // fails, so the assignment is skipped rather than throwing.
            if (source as AnalogIOConfigSettings is {} s) _data = s._data;
        }
        /// <summary>
        /// Produces an independent copy through the copy constructor, returned as the base section
        /// type.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone() { return new AnalogIOConfigSettings(this); }
        /// <summary>
        /// Each property reads or writes one field of _data directly, so a set takes effect
        /// immediately on the current values with no validation or range check.
        /// </summary>
        public MOT_AnalogInputMode InputMode { get => _data.InputMode;  set => _data.InputMode = value; }
        public decimal ExternalInputMinPositionVoltage { get => _data.ExternalInputMinPositionVoltage;  set => _data.ExternalInputMinPositionVoltage = value; }
        public decimal ExternalInputMaxPositionVoltage { get => _data.ExternalInputMaxPositionVoltage;  set => _data.ExternalInputMaxPositionVoltage = value; }
        public decimal ExternalInputMinPosition { get => _data.ExternalInputMinPosition;  set => _data.ExternalInputMinPosition = value; }
        public decimal ExternalInputMaxPosition { get => _data.ExternalInputMaxPosition;  set => _data.ExternalInputMaxPosition = value; }
        public int ExternalInputFilterFrequency { get => _data.ExternalInputFilterFrequency;  set => _data.ExternalInputFilterFrequency = value; }
        public MOT_MonitorOutputMode OutputMode { get => _data.OutputMode;  set => _data.OutputMode = value; }
        public decimal MonitorOutputSoftwareValue { get => _data.MonitorOutputSoftwareValue;  set => _data.MonitorOutputSoftwareValue = value; }
        public decimal MonitorOutputMinPositionVoltage { get => _data.MonitorOutputMinPositionVoltage;  set => _data.MonitorOutputMinPositionVoltage = value; }
        public decimal MonitorOutputMaxPositionVoltage { get => _data.MonitorOutputMaxPositionVoltage;  set => _data.MonitorOutputMaxPositionVoltage = value; }
        public decimal MonitorOutputMinPosition { get => _data.MonitorOutputMinPosition;  set => _data.MonitorOutputMinPosition = value; }
        public decimal MonitorOutputMaxPosition { get => _data.MonitorOutputMaxPosition;  set => _data.MonitorOutputMaxPosition = value; }
        /// <summary>
        /// Records the twelve current values under their field names, but only when overload is
        /// false. When overload is true the collection is left untouched.
        /// </summary>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection, bool overload) 
        { 
            if (!overload) 
            { 
                logCollection.AddOrReplace("InputMode",_data.InputMode); 
                logCollection.AddOrReplace("ExternalInputMinPositionVoltage",_data.ExternalInputMinPositionVoltage); 
                logCollection.AddOrReplace("ExternalInputMaxPositionVoltage",_data.ExternalInputMaxPositionVoltage); 
                logCollection.AddOrReplace("ExternalInputMinPosition",_data.ExternalInputMinPosition); 
                logCollection.AddOrReplace("ExternalInputMaxPosition",_data.ExternalInputMaxPosition); 
                logCollection.AddOrReplace("ExternalInputFilterFrequency",_data.ExternalInputFilterFrequency); 
                logCollection.AddOrReplace("OutputMode",_data.OutputMode); 
                logCollection.AddOrReplace("MonitorOutputSoftwareValue",_data.MonitorOutputSoftwareValue); 
                logCollection.AddOrReplace("MonitorOutputMinPositionVoltage",_data.MonitorOutputMinPositionVoltage); 
                logCollection.AddOrReplace("MonitorOutputMaxPositionVoltage",_data.MonitorOutputMaxPositionVoltage); 
                logCollection.AddOrReplace("MonitorOutputMinPosition",_data.MonitorOutputMinPosition); 
                logCollection.AddOrReplace("MonitorOutputMaxPosition",_data.MonitorOutputMaxPosition); 
            } 
        }
        /// <summary>
        /// Looks up the child element named by Name. When it is absent the method returns false and
        /// reads nothing. When it is present the field values are read from it and true is
        /// returned. overrideSettings does not change the outcome.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref AnalogIOConfigParamsData data, AnalogIOConfigParamsData defaults, bool overrideSettings)
        {
            // The third argument passed here is false, while WriteSettings passes true to the same
            // lookup. A null result is handled just below.
            var childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                ReadSettingsFromParentElement(childElement, ref data, defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads each field by its struct field name from parent, passing the matching value from
        /// defaults as the fallback. The results are stored into this instance's current _data.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref AnalogIOConfigParamsData data, AnalogIOConfigParamsData defaults)
        {
            // nameof ties each XML key to the struct field name. Renaming a field therefore
            // changes the key that is looked up in stored XML.
            _data.InputMode = ReadValue(parent, nameof(AnalogIOConfigParamsData.InputMode),defaults.InputMode);
            _data.ExternalInputMinPositionVoltage = ReadValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMinPositionVoltage),defaults.ExternalInputMinPositionVoltage);
            _data.ExternalInputMaxPositionVoltage = ReadValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMaxPositionVoltage),defaults.ExternalInputMaxPositionVoltage);
            _data.ExternalInputMinPosition = ReadValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMinPosition),defaults.ExternalInputMinPosition);
            _data.ExternalInputMaxPosition = ReadValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMaxPosition),defaults.ExternalInputMaxPosition);
            _data.ExternalInputFilterFrequency = ReadValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputFilterFrequency),defaults.ExternalInputFilterFrequency);
            _data.OutputMode = ReadValue(parent, nameof(AnalogIOConfigParamsData.OutputMode),defaults.OutputMode);
            _data.MonitorOutputSoftwareValue = ReadValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputSoftwareValue),defaults.MonitorOutputSoftwareValue);
            _data.MonitorOutputMinPositionVoltage = ReadValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMinPositionVoltage),defaults.MonitorOutputMinPositionVoltage);
            _data.MonitorOutputMaxPositionVoltage = ReadValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMaxPositionVoltage),defaults.MonitorOutputMaxPositionVoltage);
            _data.MonitorOutputMinPosition = ReadValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMinPosition),defaults.MonitorOutputMinPosition);
            _data.MonitorOutputMaxPosition = ReadValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMaxPosition),defaults.MonitorOutputMaxPosition);
        }
        /// <summary>
        /// Fetches the child element named by Name with the flag set to true. Values are written
        /// only when a non-null element comes back. overrideSettings does not change the outcome.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, AnalogIOConfigParamsData data, AnalogIOConfigParamsData defaults, bool overrideSettings)
        {
            var childElement = XmlUtilities.GetChildElement(xmlElement,Name,true);
            // ReSharper disable once ConvertIfStatementToNullCoalescingAssignment

            if (childElement != null)
            {
                WriteSettingsToParentElement(childElement, data, defaults);
            }
        }
        /// <summary>
        /// Writes each field under its struct field name, passing both the value and its default to
        /// WriteValue. The keys match those ReadSettingsFromParentElement looks up.
        /// </summary>
        public void WriteSettingsToParentElement(XmlElement parent, AnalogIOConfigParamsData data, AnalogIOConfigParamsData defaults)
        {
            WriteValue(parent, nameof(AnalogIOConfigParamsData.InputMode), data.InputMode, defaults.InputMode);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMinPositionVoltage), data.ExternalInputMinPositionVoltage, defaults.ExternalInputMinPositionVoltage);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMaxPositionVoltage), data.ExternalInputMaxPositionVoltage, defaults.ExternalInputMaxPositionVoltage);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMinPosition), data.ExternalInputMinPosition, defaults.ExternalInputMinPosition);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputMaxPosition), data.ExternalInputMaxPosition, defaults.ExternalInputMaxPosition);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.ExternalInputFilterFrequency), data.ExternalInputFilterFrequency, defaults.ExternalInputFilterFrequency);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.OutputMode), data.OutputMode, defaults.OutputMode);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputSoftwareValue), data.MonitorOutputSoftwareValue, defaults.MonitorOutputSoftwareValue);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMinPositionVoltage), data.MonitorOutputMinPositionVoltage, defaults.MonitorOutputMinPositionVoltage);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMaxPositionVoltage), data.MonitorOutputMaxPositionVoltage, defaults.MonitorOutputMaxPositionVoltage);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMinPosition), data.MonitorOutputMinPosition, defaults.MonitorOutputMinPosition);
            WriteValue(parent, nameof(AnalogIOConfigParamsData.MonitorOutputMaxPosition), data.MonitorOutputMaxPosition, defaults.MonitorOutputMaxPosition);
        }
        /// <summary>
        /// Restores every field to the constructor's defaults in one struct copy.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        /// <summary>
        /// Uses the struct's field-by-field equality, so it is true only when all twelve fields
        /// match. For example, 1.0m and 1.00m compare equal because decimal equality compares
        /// numeric value.
        /// </summary>
        protected internal override bool Compare(AnalogIOConfigParamsData data, AnalogIOConfigParamsData defaults)
        {
            return data.Equals(defaults);
        }
        /// <summary>
        /// Returns a copy of the current values. Changing the returned struct does not alter this
        /// section.
        /// </summary>
        internal AnalogIOConfigParamsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Plain field-only struct whose default equality compares all twelve fields. Adding a
        /// field means updating the defaults, properties, logging, read and write code to keep them
        /// in step.
        /// </summary>
        public struct AnalogIOConfigParamsData
		{
			public MOT_AnalogInputMode InputMode;
			public decimal ExternalInputMinPositionVoltage;
			public decimal ExternalInputMaxPositionVoltage;
			public decimal ExternalInputMinPosition;
			public decimal ExternalInputMaxPosition;
			public int ExternalInputFilterFrequency;
			public MOT_MonitorOutputMode OutputMode;
			public decimal MonitorOutputSoftwareValue;
			public decimal MonitorOutputMinPositionVoltage;
			public decimal MonitorOutputMaxPositionVoltage;
			public decimal MonitorOutputMinPosition;
			public decimal MonitorOutputMaxPosition;
		}

		/// <summary>
		/// Stored as ushort. Member 0 is the value used in the defaults.
		/// </summary>
		public enum MOT_AnalogInputMode : ushort
		{
			MOT_Analog_Ip_Disabled = 0x0,
			MOT_Analog_Ip_PosControl = 0x1,
		}

		/// <summary>
		/// Stored as ushort. Member 0, the software mode, is the value used in the defaults.
		/// </summary>
		public enum MOT_MonitorOutputMode : ushort
		{
			MOT_Mon_Op_Software = 0x0,
			MOT_Mon_Op_Position = 0x1,
		}
    }
		
}
