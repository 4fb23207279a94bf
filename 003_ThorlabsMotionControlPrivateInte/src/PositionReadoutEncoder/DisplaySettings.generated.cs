/*
 * Holds a position readout encoder's display options, which are backlight, direction, orientation
 * and unit, in a four-field struct backed by a set of defaults. Struct assignment copies all four
 * values, so the defaults, current data, clones and copy sources never share state. The section
 * reads and writes those four values inside a child XML element named by Name, compares them to
 * the defaults, resets and logs them.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.PositionReadoutEncoder
{
    // ReSharper disable once InconsistentNaming
    public class DisplaySettings : StdDeviceSettings<DisplaySettings.DisplaySettingsData>
    {
        // Used by device settings factory
        internal DisplaySettings() :
            base(DeviceSettingsSectionIDs.PositionReadoutEncoderDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", StdDeviceSettings<DisplaySettingsData>.ReadWriteOptions.All) 
        {
            // Every default is the enum member numbered 0, so these defaults equal
            // default(DisplaySettingsData).
            _defaults = new DisplaySettingsData
            {
                DisplayBacklight = ENC_DisplayBacklightData.ENC_On,
                DirectionalSense = ENC_DirectionalSenseData.ENC_DirNormal,
                DisplayOrientation = ENC_DisplayOrientationData.ENC_OriNormal,
                DisplayUnit = ENC_DisplayUnitsData.ENC_MM,
            };
            // Copies the defaults by value, so property setters never change _defaults.
            _data = _defaults;
        }
        // Used to clone 
        internal DisplaySettings(DisplaySettings source) : 
            base(DeviceSettingsSectionIDs.PositionReadoutEncoderDisplaySettings, DeviceSettingsSectionBase.DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", StdDeviceSettings<DisplaySettingsData>.ReadWriteOptions.All) 
        {
            // The clone rebuilds identical defaults rather than copying them from the source.
            _defaults = new DisplaySettingsData
            {
                DisplayBacklight = ENC_DisplayBacklightData.ENC_On,
                DirectionalSense = ENC_DirectionalSenseData.ENC_DirNormal,
                DisplayOrientation = ENC_DisplayOrientationData.ENC_OriNormal,
                DisplayUnit = ENC_DisplayUnitsData.ENC_MM,
            };
            // Struct copy, so the clone and source change independently afterwards.
            _data = source._data;
        }
        /// <summary>
        /// Takes the values of another DisplaySettings. Null or any other section type leaves _data
        /// as it is.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source as DisplaySettings is {} s) _data = s._data;
        }
        internal override DeviceSettingsSectionBase Clone() { return new DisplaySettings(this); }
        /// <summary>
        /// Setters write straight into _data with no checks.
        /// </summary>
        public ENC_DisplayBacklightData DisplayBacklight { get => _data.DisplayBacklight;  set => _data.DisplayBacklight = value; }
        public ENC_DirectionalSenseData DirectionalSense { get => _data.DirectionalSense;  set => _data.DirectionalSense = value; }
        public ENC_DisplayOrientationData DisplayOrientation { get => _data.DisplayOrientation;  set => _data.DisplayOrientation = value; }
        public ENC_DisplayUnitsData DisplayUnit { get => _data.DisplayUnit;  set => _data.DisplayUnit = value; }
        /// <summary>
        /// Records the four values by field name only when overload is false.
        /// </summary>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection, bool overload) 
        { 
            if (!overload) 
            { 
                logCollection.AddOrReplace("DisplayBacklight",_data.DisplayBacklight); 
                logCollection.AddOrReplace("DirectionalSense",_data.DirectionalSense); 
                logCollection.AddOrReplace("DisplayOrientation",_data.DisplayOrientation); 
                logCollection.AddOrReplace("DisplayUnit",_data.DisplayUnit); 
            } 
        }
        /// <summary>
        /// Unlike the analog I/O section, the values read here go into the ref data argument. Each
        /// falls back to its entry in defaults. Returns false, with data untouched, when the child
        /// element is absent.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            var childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                data.DisplayBacklight = ReadValue(childElement, nameof(DisplaySettingsData.DisplayBacklight),defaults.DisplayBacklight);
                data.DirectionalSense = ReadValue(childElement, nameof(DisplaySettingsData.DirectionalSense),defaults.DirectionalSense);
                data.DisplayOrientation = ReadValue(childElement, nameof(DisplaySettingsData.DisplayOrientation),defaults.DisplayOrientation);
                data.DisplayUnit = ReadValue(childElement, nameof(DisplaySettingsData.DisplayUnit),defaults.DisplayUnit);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes the four values into the child element returned for Name, passing each default
        /// alongside its value. Nothing is written if the lookup returns null.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplaySettingsData data, DisplaySettingsData defaults, bool overrideSettings)
        {
            var childElement = XmlUtilities.GetChildElement(xmlElement,Name,true);
            // ReSharper disable once ConvertIfStatementToNullCoalescingAssignment
            if (childElement != null)
            {
                WriteValue(childElement, nameof(DisplaySettingsData.DisplayBacklight), data.DisplayBacklight, defaults.DisplayBacklight);
                WriteValue(childElement, nameof(DisplaySettingsData.DirectionalSense), data.DirectionalSense, defaults.DirectionalSense);
                WriteValue(childElement, nameof(DisplaySettingsData.DisplayOrientation), data.DisplayOrientation, defaults.DisplayOrientation);
                WriteValue(childElement, nameof(DisplaySettingsData.DisplayUnit), data.DisplayUnit, defaults.DisplayUnit);
            }
        }
        /// <summary>
        /// Restores all four fields from the defaults in one copy.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }
        /// <summary>
        /// True only when all four fields equal their defaults.
        /// </summary>
        protected internal override bool Compare(DisplaySettingsData data, DisplaySettingsData defaults)
        {
            return data.Equals(defaults);
        }
        /// <summary>
        /// Returns a by-value copy of the current settings.
        /// </summary>
        internal DisplaySettingsData Data()
        {
            return _data;
        }

        /// <summary>
        /// Adding a field requires matching changes to the defaults, properties, logging, read and
        /// write code.
        /// </summary>
        public struct DisplaySettingsData
		{
			public ENC_DisplayBacklightData DisplayBacklight;
			public ENC_DirectionalSenseData DirectionalSense;
			public ENC_DisplayOrientationData DisplayOrientation;
			public ENC_DisplayUnitsData DisplayUnit;
		}

		/// <summary>
		/// Each enum has members 0 and 1, each tagged with a text label. Member 0 is the default in
		/// every case.
		/// </summary>
		public enum ENC_DirectionalSenseData
		{
			[StringValueAttribute("Normal")]
			ENC_DirNormal = 0x0,
			[StringValueAttribute("Inverted")]
			ENC_DirInverted = 0x1,
		}

		public enum ENC_DisplayBacklightData
		{
			[StringValueAttribute("On")]
			ENC_On = 0x0,
			[StringValueAttribute("Off")]
			ENC_Off = 0x1,
		}

		public enum ENC_DisplayOrientationData
		{
			[StringValueAttribute("Normal")]
			ENC_OriNormal = 0x0,
			[StringValueAttribute("Inverted")]
			ENC_OriInverted = 0x1,
		}

		public enum ENC_DisplayUnitsData
		{
			[StringValueAttribute("mm")]
			ENC_MM = 0x0,
			[StringValueAttribute("inch")]
			ENC_INCH = 0x1,
		}
    }
		
}
