/*
 * Stores three LED flags in a section named "LEDSettings" that uses only file settings, and all
 * three flags default to true. The data is a struct held in the _data field, so assigning
 * _defaults or another section's _data copies the values instead of sharing them. The section
 * reads from and writes to a child element named after the section. ResetSettings restores the
 * defaults, and Compare reports whether the current values equal the defaults.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;

    public class NonDeviceSettings : StdDeviceSettings<NonDeviceSettings.NonDeviceSettingsData>
    {
        /// <summary>
        /// Because this is a value type and _data is a field, the property setters below change
        /// _data in place, and every assignment of the struct makes an independent copy.
        /// </summary>
        public struct NonDeviceSettingsData
        {
            public bool FlashLEDLimitSwitch;
            public bool FlashLEDIdent;
            public bool IlluminateLEDMove;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Internal methods

        internal NonDeviceSettings()
            : base(DeviceSettingsSectionIDs.NonDeviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings, "LEDSettings", ReadWriteOptions.All)
        {
            _defaults =
                new NonDeviceSettingsData()
                {
                    FlashLEDLimitSwitch = true,
                    FlashLEDIdent = true,
                    IlluminateLEDMove = true
                };
            // This copies the struct, so later changes to _data leave _defaults unchanged.
            _data = _defaults;
        }

        internal NonDeviceSettings(NonDeviceSettings source)
            : base(DeviceSettingsSectionIDs.NonDeviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseType.OnlyUseFileSettings, "LEDSettings", ReadWriteOptions.All)
        {
            _defaults =
                new NonDeviceSettingsData()
                {
                    FlashLEDLimitSwitch = true,
                    FlashLEDIdent = true,
                    IlluminateLEDMove = true
                };
            // The copy takes source's current flag values and rebuilds its own defaults, so the
            // defaults are not taken from source.
            _data = source._data;
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region DeviceSettingsSectionBase

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            NonDeviceSettings nonDeviceSource = source as NonDeviceSettings;

            // A source of any other section type is ignored silently, and the current values stay
            // unchanged.
            if (nonDeviceSource != null)
            {
                _data = nonDeviceSource._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new NonDeviceSettings(this);
        }

        public bool FlashLEDLimitSwitch
        {
            get { return _data.FlashLEDLimitSwitch; }
            set { _data.FlashLEDLimitSwitch = value; }
        }

        public bool FlashLEDIdent
        {
            get { return _data.FlashLEDIdent; }
            set { _data.FlashLEDIdent = value; }
        }

        public bool IlluminateLEDMove
        {
            get { return _data.IlluminateLEDMove; }
            set { _data.IlluminateLEDMove = value; }
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region StdDeviceSettings

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // The flags are logged only when overload is false. When overload is true, nothing is
            // added.
            if (!overload)
            {
                logCollection.AddOrReplace("FlashLEDIdent", _data.FlashLEDIdent);
                logCollection.AddOrReplace("FlashLEDLimitSwitch", _data.FlashLEDLimitSwitch);
                logCollection.AddOrReplace("IlluminateLEDMove", _data.IlluminateLEDMove);
            }
        }

        protected internal override bool ReadSettings(
            XmlElement xmlElement,
            ref NonDeviceSettingsData data,
            NonDeviceSettingsData defaults,
            bool overrideSettings)
        {
            // The element is not created here. If it is missing, the method returns false and
            // leaves data exactly as it was passed in.
            XmlElement nonDeviceElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (nonDeviceElement != null)
            {
                // Each flag receives its default as the fallback value for ReadValue. The
                // overrideSettings argument is not used.
                data.FlashLEDIdent = ReadValue<bool>(nonDeviceElement, "FlashLEDIdent", defaults.FlashLEDIdent);
                data.FlashLEDLimitSwitch = ReadValue<bool>(nonDeviceElement, "FlashLEDLimitSwitch", defaults.FlashLEDLimitSwitch);
                data.IlluminateLEDMove = ReadValue<bool>(nonDeviceElement, "IlluminateLEDMove", defaults.IlluminateLEDMove);

                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(
            XmlElement xmlElement,
            NonDeviceSettingsData data,
            NonDeviceSettingsData defaults,
            bool overrideSettings)
        {
            // Writing asks for the element to be created, so the LEDSettings child exists after a
            // write even if it was missing before.
            XmlElement nonDeviceElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (nonDeviceElement != null)
            {
                // Each value is passed together with its default, so WriteValue can see both.
                WriteValue(nonDeviceElement, "FlashLEDIdent", data.FlashLEDIdent, defaults.FlashLEDIdent);
                WriteValue(nonDeviceElement, "FlashLEDLimitSwitch", data.FlashLEDLimitSwitch, defaults.FlashLEDLimitSwitch);
                WriteValue(nonDeviceElement, "IlluminateLEDMove", data.IlluminateLEDMove, defaults.IlluminateLEDMove);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        protected internal override bool Compare(NonDeviceSettingsData data, NonDeviceSettingsData defaults)
        {
            // Equals on the struct compares all three fields, so the result is true only when
            // every flag matches its default.
            return data.Equals(defaults);
        }
        #endregion


        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Internal properties

        internal NonDeviceSettingsData Data() { return _data; }
        #endregion
    }
}
