/*
 * Holds the rotation section of the device settings: a movement mode (linear range, unlimited
 * rotation or wrapping rotation) and a movement direction, stored together in one value-type
 * struct. The generic base provides the _data and _defaults fields. This class supplies how that
 * struct is read from and written to a named XML child element, compared, copied, logged and
 * reset. A new section starts at wrapping mode with the quickest direction.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;

// ReSharper disable once CheckNamespace
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using DeviceSettingsUseType = DeviceSettingsSectionBase.DeviceSettingsUseType;
    using DeviceSettingsUseOptionType = DeviceSettingsSectionBase.DeviceSettingsUseOptionType;
    using MergeMode = DeviceSettingsSectionBase.MergeMode;
    using ReadWriteOptions = StdDeviceSettings<RotationalSettings.RotationalSettingsData>.ReadWriteOptions;

    public class RotationalSettings : StdDeviceSettings<RotationalSettings.RotationalSettingsData>
    {
        public enum MOT_MovementModes
        {
            LinearRange = 0,
            RotationalUnlimited = 1,
            RotationalWrapping = 2
        }

        public enum MOT_MovementDirections
        {
            Quickest = 0,
            Forwards = 1,
            Reverse = 2
        }

        /// <summary>
        /// The debugger view shows only the movement mode, not the direction.
        /// </summary>
        [DebuggerDisplay("MovementMode = {MovementMode}")]
        public struct RotationalSettingsData
        {
            public MOT_MovementModes MovementMode;
            public MOT_MovementDirections MovementDirection;
        };

        internal RotationalSettings() : base(DeviceSettingsSectionIDs.RotationSettings, DeviceSettingsUseType.OnlyUseFileSettings, "Rotational", ReadWriteOptions.All)
        {
            _defaults = new RotationalSettingsData { MovementMode = MOT_MovementModes.RotationalWrapping, MovementDirection = MOT_MovementDirections.Quickest };
            _data = _defaults;
        }

        /// <summary>
        /// The defaults are built afresh and only the current values come from the source. Because
        /// the struct is a value type, the copy shares nothing with the source.
        /// </summary>
        internal RotationalSettings(RotationalSettings source) : base(DeviceSettingsSectionIDs.RotationSettings, DeviceSettingsUseType.OnlyUseFileSettings, "Rotational", ReadWriteOptions.All)
        {
            _defaults = new RotationalSettingsData { MovementMode = MOT_MovementModes.RotationalWrapping, MovementDirection = MOT_MovementDirections.Quickest };
            _data = source._data;
        }

        /// <summary>
        /// A source of any other type, or null, is ignored and the current values stay as they are.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            RotationalSettings sourceData = source as RotationalSettings;

            if (sourceData != null)
            {
                _data = sourceData._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new RotationalSettings(this);
        }

        /// <summary>
        /// Assigning to a member of _data compiles only because _data is a field, so the setter
        /// changes the stored struct in place.
        /// </summary>
        public MOT_MovementModes MovementMode
        {
            get { return _data.MovementMode; }

            set { _data.MovementMode = value; }
        }

        public MOT_MovementDirections MovementDirection
        {
            get { return _data.MovementDirection; }

            set { _data.MovementDirection = value; }
        }

        /// <summary>
        /// Nothing is logged when overload is true.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("MovementMode", this._data.MovementMode);
                logCollection.AddOrReplace("MovementDirection", this._data.MovementDirection);
            }
        }

        /// <summary>
        /// Returns false and leaves data untouched when the child element is absent. Otherwise each
        /// value is read with the matching default as its fallback, and the method returns true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref RotationalSettingsData data, RotationalSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = xmlElement.GetChildElement(Name, false);
            if (childElement != null)
            {
                data.MovementMode = ReadValue<MOT_MovementModes>(childElement, "MovementMode", defaults.MovementMode);
                data.MovementDirection = ReadValue<MOT_MovementDirections>(childElement, "MovementDirection", defaults.MovementDirection);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each value is written together with its default, which WriteValue receives for every
        /// field.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, RotationalSettingsData data, RotationalSettingsData defaults, bool overrideSettings)
        {
            XmlElement childElement = xmlElement.GetChildElement(Name, true);
            if (childElement != null)
            {
                WriteValue<MOT_MovementModes>(childElement, "MovementMode", data.MovementMode, defaults.MovementMode, 4);
                WriteValue<MOT_MovementDirections>(childElement, "MovementDirection", data.MovementDirection, defaults.MovementDirection, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Struct equality compares both fields, so the result is true only when mode and direction
        /// each equal the default. For example, RotationalWrapping with Forwards differs from the
        /// defaults and gives false.
        /// </summary>
        protected internal override bool Compare(RotationalSettingsData data, RotationalSettingsData defaults)
        {
            return (data.Equals(defaults));
        }

        /// <summary>
        /// Returns a copy of the struct, so changes made to the result do not reach this section.
        /// </summary>
        internal RotationalSettingsData Data()
        {
            return _data;
        }
    }
}
