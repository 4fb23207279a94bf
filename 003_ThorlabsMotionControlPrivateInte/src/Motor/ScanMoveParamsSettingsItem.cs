/*
 * Stores one set of scan-move parameters as a value-type struct in the generic settings base's
 * _data, with _defaults holding an all-zero set. Properties read and write the struct's fields in
 * place, Copy and the copying constructor take another item's data by value, and ResetSettings
 * restores the defaults. XML persistence goes through ReadSettings and WriteSettings, which locate
 * a child element under the section name and hand it to public helpers that read or write seven
 * named values. Compare and LogSettings work on the same seven fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class ScanMoveParamsSettingsItem : StdDeviceSettings<ScanMoveParamsSettingsItem.MOT_ScanMoveParamsData>
    {
        internal ScanMoveParamsSettingsItem()
            : base(DeviceSettingsSectionIDs.ScanMoveParamsSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "ScanMoveParamsSettings",
                   ReadWriteOptions.All)
        {
            // Every field is zero and both enums use their 0 NotSpecified member, so these
            // defaults equal default(MOT_ScanMoveParamsData).
            _defaults = new MOT_ScanMoveParamsData
            {
                StartPosition = 0M,
                Amplitude = 0M,
                Frequency = 0M,
                AngularAcceleration = 0M,
                NumberOfCycles = 0,
                ScanPattern = MOT_ScanMovePattern.MOT_ScanMovePattern_NotSpecified,
                TriggerMode = MOT_ScanMoveTrigger.MOT_ScanMoveTrigger_NotSpecified,
            };
            // Because the data is a struct, this assignment copies it; later property sets change
            // _data and leave _defaults untouched.
            _data = _defaults;
        }

        internal ScanMoveParamsSettingsItem(ScanMoveParamsSettingsItem source)
            : base(DeviceSettingsSectionIDs.ScanMoveParamsSettings, DeviceSettingsUseType.OnlyUseDeviceSettings, "ScanMoveParamsSettings",
                   ReadWriteOptions.All)
        {
            // Defaults are rebuilt here rather than taken from source, so the copy gets the
            // all-zero defaults regardless of what source holds in _defaults.
            _defaults = new MOT_ScanMoveParamsData
            {
                StartPosition = 0M,
                Amplitude = 0M,
                Frequency = 0M,
                AngularAcceleration = 0M,
                NumberOfCycles = 0,
                ScanPattern = MOT_ScanMovePattern.MOT_ScanMovePattern_NotSpecified,
                TriggerMode = MOT_ScanMoveTrigger.MOT_ScanMoveTrigger_NotSpecified,
            };
            // The source's current values are copied by value, so the two items share no state
            // afterwards.
            _data = source._data;
        }

        internal override void Copy(DeviceSettingsSectionBase source)
        {
            ScanMoveParamsSettingsItem s = source as ScanMoveParamsSettingsItem;
            // A source of any other type, or null, leaves this item's data unchanged.
            if (s != null)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ScanMoveParamsSettingsItem(this);
        }

        // Data Properties

        /// <summary>
        /// Gets or sets the device's position when the scan is initiated.
        /// </summary>
        public decimal StartPosition { get => _data.StartPosition; set => _data.StartPosition = value; }

        /// <summary>
        /// Gets or sets the peak amount of movement achieved by the scan.
        /// </summary>
        public decimal Amplitude { get => _data.Amplitude; set => _data.Amplitude = value; }

        /// <summary>
        /// Gets or sets the frequency of the scan.
        /// </summary>
        public decimal Frequency { get => _data.Frequency; set => _data.Frequency = value; }

        /// <summary>
        /// Gets or sets the value of Acceleration that the scan uses.
        /// </summary>
        public decimal AngularAcceleration { get => _data.AngularAcceleration; set => _data.AngularAcceleration = value; }

        /// <summary>
        /// Gets or sets the number of cycles to perform.
        /// </summary>
        public uint NumberOfCycles { get => _data.NumberOfCycles; set => _data.NumberOfCycles = value; }

        /// <summary>
        /// Gets or sets the wave-form to output.
        /// </summary>
        public MOT_ScanMovePattern ScanPattern { get => _data.ScanPattern; set => _data.ScanPattern = value; }

        /// <summary>
        /// Gets or sets the trigger for the scan.
        /// </summary>
        public MOT_ScanMoveTrigger TriggerMode { get => _data.TriggerMode; set => _data.TriggerMode = value; }

        // Logging Functions

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            // With overload true, no keys are added.
            if (overload == false)
            {
                logCollection.AddOrReplace("StartPosition", _data.StartPosition);
                logCollection.AddOrReplace("Amplitude", _data.Amplitude);
                logCollection.AddOrReplace("Frequency", _data.Frequency);
                logCollection.AddOrReplace("AngularAcceleration", _data.AngularAcceleration);
                logCollection.AddOrReplace("NumberOfCycles", _data.NumberOfCycles);
                logCollection.AddOrReplace("ScanPattern", _data.ScanPattern);
                logCollection.AddOrReplace("TriggerMode", _data.TriggerMode);
            }
        }

        // Virtual functions
        protected internal override bool ReadSettings(XmlElement xmlElement, ref MOT_ScanMoveParamsData data, MOT_ScanMoveParamsData defaults, bool overrideSettings)
        {
            // The lookup passes false, and when no child comes back the method returns false
            // without touching data, leaving whatever the caller passed in.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (element != null)
            {
                ReadSettingsFromParentElement(element, ref data, defaults);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes into the ref parameter, so the caller's data struct is updated by this call.
        /// </summary>
        public void ReadSettingsFromParentElement(XmlElement parent, ref MOT_ScanMoveParamsData data, MOT_ScanMoveParamsData defaults)
        {
            // Each value is looked up under the same name that WriteSettingsToParentElement
            // writes, with the matching defaults field passed along; renaming a key on only one
            // side breaks reading back saved settings.
            data.StartPosition = ReadValue(parent, "StartPosition", defaults.StartPosition);
            data.Amplitude = ReadValue(parent, "Amplitude", defaults.Amplitude);
            data.Frequency = ReadValue(parent, "Frequency", defaults.Frequency);
            data.AngularAcceleration = ReadValue(parent, "AngularAcceleration", defaults.AngularAcceleration);
            data.NumberOfCycles = ReadValue(parent, "NumberOfCycles", defaults.NumberOfCycles);
            data.ScanPattern = ReadValue(parent, "ScanPattern", defaults.ScanPattern);
            data.TriggerMode = ReadValue(parent, "TriggerMode", defaults.TriggerMode);
        }

        protected internal override void WriteSettings(XmlElement xmlElement, MOT_ScanMoveParamsData data, MOT_ScanMoveParamsData defaults, bool overrideSettings)
        {
            // The lookup passes true here, unlike ReadSettings, and nothing is written when no
            // element comes back.
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (element != null)
            {
                WriteSettingsToParentElement(element, data, defaults);
            }
        }

        public void WriteSettingsToParentElement(XmlElement parent, MOT_ScanMoveParamsData data, MOT_ScanMoveParamsData defaults)
        {
            // Both the current value and its default are passed for every field, in the same order
            // and under the same names that ReadSettingsFromParentElement reads.
            WriteValue(parent, "StartPosition", data.StartPosition, defaults.StartPosition);
            WriteValue(parent, "Amplitude", data.Amplitude, defaults.Amplitude);
            WriteValue(parent, "Frequency", data.Frequency, defaults.Frequency);
            WriteValue(parent, "AngularAcceleration", data.AngularAcceleration, defaults.AngularAcceleration);
            WriteValue(parent, "NumberOfCycles", data.NumberOfCycles, defaults.NumberOfCycles);
            WriteValue(parent, "ScanPattern", data.ScanPattern, defaults.ScanPattern);
            WriteValue(parent, "TriggerMode", data.TriggerMode, defaults.TriggerMode);
        }

        protected internal override void ResetSettings()
        {
            // Struct assignment copies again, so editing after a reset does not alter _defaults.
            _data = _defaults;
        }

        protected internal override bool Compare(MOT_ScanMoveParamsData data, MOT_ScanMoveParamsData defaults)
        {
            // Uses the struct's built-in value equality, which covers all seven fields; with the
            // defaults above, a freshly constructed item compares equal.
            return data.Equals(defaults);
        }

        internal MOT_ScanMoveParamsData Data()
        {
            // Returns a copy of the struct, so changes to the result do not reach this item; use
            // the properties to modify settings.
            return _data;
        }

        /// <summary>
        /// Stored as ushort; value 0 is the unset state that the defaults use.
        /// </summary>
        public enum MOT_ScanMovePattern : ushort
        {
            MOT_ScanMovePattern_NotSpecified = 0,
            MOT_ScanMovePattern_Sine = 1,
            MOT_ScanMovePattern_Triangle = 2,
        };

        public enum MOT_ScanMoveTrigger : ushort
        {
            MOT_ScanMoveTrigger_NotSpecified = 0,
            MOT_ScanMoveTrigger_Software = 1,
            MOT_ScanMoveTrigger_Hardware = 2,
        };

        /// <summary>
        /// A mutable struct: every assignment, return or argument pass copies all seven fields, and
        /// the properties change the item only because they assign through the _data field rather
        /// than through a copy.
        /// </summary>
        public struct MOT_ScanMoveParamsData
        {
            public decimal StartPosition;
            public decimal Amplitude;
            public decimal Frequency;
            public decimal AngularAcceleration;
            public UInt32 NumberOfCycles;
            public MOT_ScanMovePattern ScanPattern;
            public MOT_ScanMoveTrigger TriggerMode;
        };
    }
}
