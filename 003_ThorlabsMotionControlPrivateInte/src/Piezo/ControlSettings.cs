/*
 * Holds three piezo step sizes (voltage, percentage and position) in one value-type struct, each
 * with a fixed default of 0.1. The settings framework reads them from and writes them to a child
 * XML element named by Name, logs them, and compares them with the defaults. Copies and clones
 * duplicate the struct by value, so two instances never share step sizes. Property setters write
 * straight into _data with no range check.
 */
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class ControlSettings : StdDeviceSettings<ControlSettings.ControlSettingsData>
    {
        /// <summary>
        /// Kept as a struct so that every assignment of _data, in Copy, Clone and ResetSettings,
        /// copies all three values at once.
        /// </summary>
        public struct ControlSettingsData
        {
            public decimal VoltageStepSize;
            public decimal PercentageStepSize;
            public decimal PositionStepSize;            
        }

        internal ControlSettings()
            : base(DeviceSettingsSectionIDs.PiezoControlSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings, "ControlSettings", ReadWriteOptions.All)
        {
            _defaults = new ControlSettingsData()
            {
                VoltageStepSize = 0.1M,
                PercentageStepSize = 0.1M,
                PositionStepSize = 0.1M                
            };
            _data = _defaults;
        }
        /// <summary>
        /// Rebuilds the same 0.1 defaults rather than taking the source's, and copies only the
        /// source's current values.
        /// </summary>
        internal ControlSettings(ControlSettings source)
            : base(DeviceSettingsSectionIDs.PiezoControlSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings, "ControlSettings", ReadWriteOptions.All)
        {
            _defaults = new ControlSettingsData()
            {
                VoltageStepSize = 0.1M,
                PercentageStepSize = 0.1M,
                PositionStepSize = 0.1M
            };
            _data = source._data;
        }
        /// <summary>
        /// For a null source or one of another type, `as` yields null and this instance is left
        /// unchanged without error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ControlSettings s = source as ControlSettings;
            if (s != null)
            {
                _data = s._data;
            }
        }
        internal override DeviceSettingsSectionBase Clone()
        {
            return new ControlSettings(this);
        }
        public decimal VoltageStepSize
        {
            get { return _data.VoltageStepSize; }
            set { _data.VoltageStepSize = value; }
        }
        public decimal PercentageStepSize
        {
            get { return _data.PercentageStepSize; }
            set { _data.PercentageStepSize = value; }
        }
        public decimal PositionStepSize
        {
            get { return _data.PositionStepSize; }
            set { _data.PositionStepSize = value; }
        }
        /// <summary>
        /// When overload is true, nothing is logged. The keys match the names that ReadSettings and
        /// WriteSettings use.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("VoltageJogStepSize", this._data.VoltageStepSize);
                logCollection.AddOrReplace("PercentageJogStepSize", this._data.PercentageStepSize);
                logCollection.AddOrReplace("PositionJogStepSize", this._data.PositionStepSize);
            }
        }
        /// <summary>
        /// When no child element named Name exists, returns false and leaves data untouched.
        /// Otherwise it reads each value with the matching default passed as fallback and returns
        /// true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (childElement != null)
            {
                data.VoltageStepSize = ReadValue<decimal>(childElement, "VoltageJogStepSize", defaults.VoltageStepSize);
                data.PercentageStepSize= ReadValue<decimal>(childElement, "PercentageJogStepSize", defaults.PercentageStepSize);
                data.PositionStepSize = ReadValue<decimal>(childElement, "PositionJogStepSize", defaults.PositionStepSize);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes true to GetChildElement where ReadSettings passes false. Each WriteValue call
        /// receives the default alongside the current value.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, ControlSettingsData data, ControlSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = XmlUtilities.GetChildElement(xmlElement, Name, true);

            if (childElement != null)
            {
                WriteValue(childElement, "VoltageJogStepSize", data.VoltageStepSize, defaults.VoltageStepSize);
                WriteValue(childElement, "PercentageJogStepSize", data.PercentageStepSize, defaults.PercentageStepSize);
                WriteValue(childElement, "PositionJogStepSize", data.PositionStepSize, defaults.PositionStepSize);                
            }
        }

        /// <summary>
        /// Restores all three step sizes to 0.1, because _defaults is not changed anywhere in this
        /// class after construction.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Delegates to the struct's inherited ValueType.Equals over its three decimal fields.
        /// </summary>
        protected internal override bool Compare(ControlSettingsData data, ControlSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        /// <summary>
        /// Returns a copy of the struct, so changing the result does not change these settings.
        /// </summary>
        internal ControlSettingsData Data()
        {
            return _data;
        }
    }
}
