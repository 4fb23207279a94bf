/*
 * Holds a joystick's two-gear motion limits (maximum velocity and acceleration for low and high
 * gear) plus a direction sense. Unlike the other sections, part of its defaults is supplied by the
 * caller (both gear accelerations), and VerifyDefaults can tighten them afterwards against the
 * stage's physical limits. The copy constructor carries _defaults over from the source, so a clone
 * keeps any clamping already done. VerifyDefaults changes only _defaults; ResetSettings is the
 * step that moves the verified defaults into the live values.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    
    public class JoystickSettings
        : StdDeviceSettings<JoystickSettings.JoystickSettingsData>
    {
        /// <summary>
        /// LowGearMaxVel 2 and HighGearMaxVel 10 are fixed, while both accelerations come from the
        /// caller. No ordering between the two accelerations is checked here; that happens in
        /// VerifyDefaults.
        /// </summary>
        internal JoystickSettings(decimal lowGearAcceleration, decimal highGearAcceleration)
           : base(DeviceSettingsSectionIDs.JoystickSettings, DeviceSettingsUseType.UseEitherSettings, "Joystick", ReadWriteOptions.All)
        {
            _defaults = new JoystickSettingsData
            {
                LowGearMaxVel = 2m,
                HighGearMaxVel = 10m,
                LowGearAccn = lowGearAcceleration,
                HighGearAccn = highGearAcceleration,
                DirectionSense = MOT_TravelDirection.MOT_Forwards
            };

            _data = _defaults;
        }

        internal JoystickSettings(JoystickSettings source)
          : base(DeviceSettingsSectionIDs.JoystickSettings, DeviceSettingsUseType.UseEitherSettings, "Joystick", ReadWriteOptions.All)
        {
            // Defaults are copied from the source rather than rebuilt, since they may already have
            // been clamped by VerifyDefaults.
            _defaults = source._defaults;
            _data = source._data;
        }

        /// <summary>
        /// High-gear limits are capped first, then low gear is forced below them. Example: MaxVel 5
        /// and MaxContinuousVel 1.5 cap HighGearMaxVel from 10 to 1.5. The default LowGearMaxVel of
        /// 2 is then at least 1.5, so it becomes 1.5 × 0.2 = 0.3. Acceleration follows the same
        /// rule against MaxAccn. _data is not touched.
        /// </summary>
        internal void VerifyDefaults(PhysicalSettings physicalSettings)
        {
            _defaults.HighGearAccn = Math.Min(_defaults.HighGearAccn, physicalSettings.MaxAccn);
            _defaults.HighGearMaxVel = Math.Min(_defaults.HighGearMaxVel, Math.Min(physicalSettings.MaxVel, physicalSettings.MaxContinuousVel));

            if (_defaults.LowGearAccn >= _defaults.HighGearAccn)
            {
                _defaults.LowGearAccn = _defaults.HighGearAccn * 0.2m;
            }
            if (_defaults.LowGearMaxVel >= _defaults.HighGearMaxVel)
            {
                _defaults.LowGearMaxVel = _defaults.HighGearMaxVel * 0.2m;
            }
        }

        /// <summary>
        /// Copies only the current values; this section's own _defaults, possibly clamped
        /// differently, are kept.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            JoystickSettings sourceJoystick = source as JoystickSettings;
            if (null != sourceJoystick)
            {
                _data = sourceJoystick._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new JoystickSettings(this);
        }

        public enum MOT_TravelDirection
            : short
        {
            MOT_TravelDirectionDisabled = 0,
            MOT_Forwards = 1,
            MOT_Reverse = 2,
        }

        public decimal LowGearMaxVel { get { return _data.LowGearMaxVel; } set { _data.LowGearMaxVel = value; } }
        public decimal HighGearMaxVel { get { return _data.HighGearMaxVel; } set { _data.HighGearMaxVel = value; } }
        public decimal LowGearAccn { get { return _data.LowGearAccn; } set { _data.LowGearAccn = value; } }
        public decimal HighGearAccn { get { return _data.HighGearAccn; } set { _data.HighGearAccn = value; } }
        public MOT_TravelDirection DirectionSense { get { return _data.DirectionSense; } set { _data.DirectionSense = value; } }


        public struct JoystickSettingsData
        {
            public decimal LowGearMaxVel;
            public decimal HighGearMaxVel;
            public decimal LowGearAccn;
            public decimal HighGearAccn;
            public MOT_TravelDirection DirectionSense;
        }

        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DirectionSense", _data.DirectionSense);
                logCollection.AddOrReplace("LowGearMaxVel", _data.LowGearMaxVel);
                logCollection.AddOrReplace("LowGearAccn", _data.LowGearAccn);
                logCollection.AddOrReplace("HighGearMaxVel", _data.HighGearMaxVel);
                logCollection.AddOrReplace("HighGearAccn", _data.HighGearAccn);
            }
        }


        /// <summary>
        /// Returns false and leaves data unchanged if the "Joystick" child element is absent.
        /// Otherwise it reads all five fields, passing each one's default to ReadValue.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref JoystickSettingsData data,
            JoystickSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementJoystick = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (elementJoystick != null)
            {
                data.DirectionSense = ReadValue<MOT_TravelDirection>(elementJoystick, "DirectionSense", defaults.DirectionSense);
                data.LowGearMaxVel = ReadValue<decimal>(elementJoystick, "LowGearMaxVel", defaults.LowGearMaxVel);
                data.LowGearAccn = ReadValue<decimal>(elementJoystick, "LowGearAccn", defaults.LowGearAccn);
                data.HighGearMaxVel = ReadValue<decimal>(elementJoystick, "HighGearMaxVel", defaults.HighGearMaxVel);
                data.HighGearAccn = ReadValue<decimal>(elementJoystick, "HighGearAccn", defaults.HighGearAccn);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the same five fields as ReadSettings, each alongside the current, possibly
        /// clamped, default.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, JoystickSettingsData data, JoystickSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementJoystick = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (elementJoystick != null)
            {
                WriteValue(elementJoystick, "DirectionSense", data.DirectionSense, defaults.DirectionSense);
                WriteValue(elementJoystick, "LowGearMaxVel", data.LowGearMaxVel, defaults.LowGearMaxVel);
                WriteValue(elementJoystick, "LowGearAccn", data.LowGearAccn, defaults.LowGearAccn);
                WriteValue(elementJoystick, "HighGearMaxVel", data.HighGearMaxVel, defaults.HighGearMaxVel);
                WriteValue(elementJoystick, "HighGearAccn", data.HighGearAccn, defaults.HighGearAccn);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Compares against whatever defaults are passed in, which for this section may be the
        /// clamped values rather than the constructor's.
        /// </summary>
        protected internal override bool Compare(JoystickSettingsData data, JoystickSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal JoystickSettingsData Data() { return _data; }
    }
}
