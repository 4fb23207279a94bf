/*
 * Stores a KCube piezo strain-gauge I/O settings section: the hub analogue input source, two
 * output voltage limits, a monitor filter value, a force calibration value and the display mode.
 * The six values live in one struct held in the generic base's _data, with a matching _defaults
 * set by both constructors. ReadSettings and WriteSettings map each field to an XML value of the
 * same name inside the child element named after the section. Copy, Clone, ResetSettings and Data
 * move the whole struct by value, and LogSettings exposes the same six values under their field
 * names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// KCube Piezo Strain Gauge I/O settings
    /// </summary>
    public class KCubePiezoStrainGaugeIOSettings : StdDeviceSettings<KCubePiezoStrainGaugeIOSettings.KCubePiezoStrainGaugeIOSettingsData>
    {
        /// <summary>
        /// Analogue Input modes
        /// </summary>
        /// <seealso cref="KCubePiezoStrainGaugeIOSettings"/>
        public enum KPC_HubAnalogueModes : short
        {
            /// <summary>Disabled mode</summary>
            Disabled   = 0x00,
            /// <summary>Analogue Ch1 mode</summary>
            AnalogueCh1  = 0x01,
            /// <summary>Analogue Ch2 mode</summary>
            AnalogueCh2 = 0x02,
            /// <summary>External Signal SMA mode. This is also accessible via the Device connector </summary>
            ExtSignalSMA = 0x03
        };

        /// <summary>
        /// Display mode
        /// </summary>
        /// <seealso cref="KCubePiezoStrainGaugeIOSettings"/>
        public enum KPC_DisplayModes : short
        {
            /// <summary>Displays the position value</summary>
            Position    = 0x00,
            /// <summary>Displays the force value</summary>
            Force      = 0x01
        };       

        #region destructure
        /// <summary>
        /// Both enums are short-based, so the struct holds six 16-bit values; assigning it copies
        /// all of them.
        /// </summary>
        public struct KCubePiezoStrainGaugeIOSettingsData
        {
            public KPC_HubAnalogueModes HubAnalogueInput;
            /// <summary>
            /// Defaults to 75, the same as HardwareMaximumOutputVoltage.
            /// </summary>
            public Int16 MaximumOutputVoltage;
            public Int16 MonitorFilterFrequency;
            public Int16 HardwareMaximumOutputVoltage;
            public Int16 ForceCalibration;
            public KPC_DisplayModes DisplayMode;
        }
        #endregion

        internal KCubePiezoStrainGaugeIOSettings() 
            : base(DeviceSettingsSectionIDs.PiezoStrainGaugeIOSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "KCubeIOSettings", ReadWriteOptions.All)
        {
            _defaults = new KCubePiezoStrainGaugeIOSettingsData
                            {
                                HubAnalogueInput = KPC_HubAnalogueModes.Disabled,
                                MaximumOutputVoltage = 75,
                                MonitorFilterFrequency = 0,
                                HardwareMaximumOutputVoltage = 75,
                                ForceCalibration = 30,
                                DisplayMode = KPC_DisplayModes.Position
                            };
            // _data starts as a copy of these values, so ResetSettings returns to exactly this
            // state.
            _data = _defaults;
        }

        internal KCubePiezoStrainGaugeIOSettings(KCubePiezoStrainGaugeIOSettings source) : base(DeviceSettingsSectionIDs.PiezoStrainGaugeIOSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "KCubeIOSettings", ReadWriteOptions.All)
        {
            // Defaults are rebuilt from literals, not copied from source; keep this block the same
            // as the one above, or a clone would reset to different values than its source.
            _defaults = new KCubePiezoStrainGaugeIOSettingsData
            {
                HubAnalogueInput = KPC_HubAnalogueModes.Disabled,
                MaximumOutputVoltage = 75,
                MonitorFilterFrequency = 0,
                HardwareMaximumOutputVoltage = 75,
                ForceCalibration = 30,
                DisplayMode = KPC_DisplayModes.Position
            };
			// Only source._data is copied, by value, so later edits to either instance stay
			// separate.
			_data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            // A null source or one of another type fails the cast and is ignored; no base state is
            // copied.
            var cubeSettings = source as KCubePiezoStrainGaugeIOSettings;
            if (cubeSettings != null)
            {
                _data = cubeSettings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KCubePiezoStrainGaugeIOSettings(this);
        }

		#region properties
		public KPC_HubAnalogueModes HubAnalogueInput { get { return _data.HubAnalogueInput; } set { _data.HubAnalogueInput = value; } }
		public Int16 MaximumOutputVoltage { get { return _data.MaximumOutputVoltage; } set { _data.MaximumOutputVoltage = value; } }
		public Int16 MonitorFilterFrequency { get { return _data.MonitorFilterFrequency; } set { _data.MonitorFilterFrequency = value; } }
		public Int16 HardwareMaximumOutputVoltage { get { return _data.HardwareMaximumOutputVoltage; } set { _data.HardwareMaximumOutputVoltage = value; } }
		public Int16 ForceCalibration { get { return _data.ForceCalibration; } set { _data.ForceCalibration = value; } }
		public KPC_DisplayModes DisplayMode { get { return _data.DisplayMode; } set { _data.DisplayMode = value; } }
		#endregion

        public override void LogSettings(Dictionary<string, object> logCollection,bool overload)
        {
            // When overload is true nothing is logged; otherwise the two enum fields are added as
            // enum values, not as numbers.
            if (!overload)
            {
                logCollection.AddOrReplace("HubAnalogueInput", _data.HubAnalogueInput);
                logCollection.AddOrReplace("MaximumOutputVoltage", _data.MaximumOutputVoltage);
                logCollection.AddOrReplace("MonitorFilterFrequency", _data.MonitorFilterFrequency);
                logCollection.AddOrReplace("HardwareMaximumOutputVoltage", _data.HardwareMaximumOutputVoltage);
                logCollection.AddOrReplace("ForceCalibration", _data.ForceCalibration);
                logCollection.AddOrReplace("DisplayMode", _data.DisplayMode);
            }
        }

		protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubePiezoStrainGaugeIOSettingsData data, KCubePiezoStrainGaugeIOSettingsData defaults, bool overrideSettings)
        {
			// With false passed and the null check, a missing section returns false and leaves
			// data as it came in.
			var element = XmlUtilities.GetChildElement(xmlElement, Name, false);
 
            if (element != null)
            {
				// data is a ref to the caller's struct, so fields are set one at a time; if a read
				// throws, fields assigned earlier keep their new values, since nothing here
				// catches the exception.
				data.HubAnalogueInput = ReadValue(element, "HubAnalogueInput", defaults.HubAnalogueInput);
				data.MaximumOutputVoltage = ReadValue(element, "MaximumOutputVoltage", defaults.MaximumOutputVoltage);
				data.MonitorFilterFrequency = ReadValue(element, "MonitorFilterFrequency", defaults.MonitorFilterFrequency);
				data.HardwareMaximumOutputVoltage = ReadValue(element, "HardwareMaximumOutputVoltage", defaults.HardwareMaximumOutputVoltage);
				data.ForceCalibration = ReadValue(element, "ForceCalibration", defaults.ForceCalibration);
				data.DisplayMode = ReadValue(element, "DisplayMode", defaults.DisplayMode);
                // true tells the caller the section was present and read.
                return true;
            }
            else
            {
                return false;
            }
        }

		protected internal override void WriteSettings(XmlElement xmlElement, KCubePiezoStrainGaugeIOSettingsData data, KCubePiezoStrainGaugeIOSettingsData defaults, bool overrideSettings)
        {
			// Passes true where the reader passes false; the null check still guards the writes.
			var element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                // Key names here must match the ones ReadSettings uses; renaming one side alone
                // means the reader no longer finds the saved value.
                WriteValue(element, "HubAnalogueInput", data.HubAnalogueInput, defaults.HubAnalogueInput);
                WriteValue(element, "MaximumOutputVoltage", data.MaximumOutputVoltage, defaults.MaximumOutputVoltage);
                WriteValue(element, "MonitorFilterFrequency", data.MonitorFilterFrequency, defaults.MonitorFilterFrequency);
                WriteValue(element, "HardwareMaximumOutputVoltage", data.HardwareMaximumOutputVoltage, defaults.HardwareMaximumOutputVoltage);
                WriteValue(element, "ForceCalibration", data.ForceCalibration, defaults.ForceCalibration);
                WriteValue(element, "DisplayMode", data.DisplayMode, defaults.DisplayMode);

            }
        }
        
        protected internal override void ResetSettings()
        {
            // Struct copy of the factory values set in the constructor.
            _data = _defaults;
        }

		protected internal override bool Compare(KCubePiezoStrainGaugeIOSettingsData data, KCubePiezoStrainGaugeIOSettingsData defaults)
		{
			// ValueType.Equals on the struct, so all six fields must match for true.
			return data.Equals(defaults);
		}

        internal KCubePiezoStrainGaugeIOSettingsData Data()
        {
            // Returns a copy of the struct; editing it does not change this instance.
            return _data;
        }
	}
}
