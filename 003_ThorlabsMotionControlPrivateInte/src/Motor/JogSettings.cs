/*
 * Holds a motor's jog parameters (mode, step size, minimum and maximum velocity, acceleration and
 * stop mode) as one struct in _data, next to fixed defaults. Unlike the home section, every field
 * is always read from and written to the "Jog" XML element, logged and copied, with no flag
 * holding any of them back. Clone goes through the copy constructor, which keeps the current
 * values but rebuilds the defaults from the literals. ResetSettings restores those literals.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.Tools.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class JogSettings
        : StdDeviceSettings<JogSettings.JogSettingsData>
    {
        /// <summary>
        /// The default profile is single-step jogging of 0.5 per step, accelerating at 2 up to 1,
        /// with a minimum velocity of 0 and a profiled stop. _data starts as a struct copy of these
        /// values.
        /// </summary>
        internal JogSettings()
           : base(DeviceSettingsSectionIDs.JogSettings, DeviceSettingsUseType.UseEitherSettings, "Jog", ReadWriteOptions.All)
        {
            _defaults = new JogSettingsData
            {
                JogMode = MOT_ExtJogModes.MOT_ExtSingleStep,
                JogStepSize = 0.5m,
                JogMinVel = 0m,
                JogAccn = 2m,
                JogMaxVel = 1m,
                JogStopMode = MOT_StopModes.MOT_Profiled
            };

            _data = _defaults;
        }

        /// <summary>
        /// Copies the source's current values but not its _defaults. The defaults are rebuilt from
        /// the same literals as the parameterless constructor, so both lists have to change
        /// together.
        /// </summary>
        internal JogSettings(JogSettings source)
          : base(DeviceSettingsSectionIDs.JogSettings, DeviceSettingsUseType.UseEitherSettings, "Jog", ReadWriteOptions.All)
        {
            _defaults = new JogSettingsData
            {
                JogMode = MOT_ExtJogModes.MOT_ExtSingleStep,
                JogStepSize = 0.5m,
                JogMinVel = 0m,
                JogAccn = 2m,
                JogMaxVel = 1m,
                JogStopMode = MOT_StopModes.MOT_Profiled
            };

            _data = source._data;
        }

        /// <summary>
        /// Only a JogSettings source is taken, and all six fields are replaced at once as one
        /// struct copy. Any other section type leaves the values as they are.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            JogSettings sourceJog = source as JogSettings;
            if (null != sourceJog)
            {
                _data = sourceJog._data;
            }
        }


        internal override DeviceSettingsSectionBase Clone()
        {
            return new JogSettings(this);
        }

        public enum MOT_StopModes
            : short
        {
            MOT_StopModeUndefined = 0,
            MOT_Immediate = 1,
            MOT_Profiled = 2,
        }

        public enum MOT_ExtJogModes
            : short
        {
            MOT_ExtJogModeUndefined = 0,
            MOT_ContinuousHeld = 1,
            MOT_ExtSingleStep = 2,
            MOT_ContinuousUnheld = 3,
        }

        public MOT_ExtJogModes JogMode { get { return _data.JogMode; } set { _data.JogMode = value; } }
        public decimal JogStepSize { get { return _data.JogStepSize; } set { _data.JogStepSize = value; } }
        public decimal JogMinVel { get { return _data.JogMinVel; } set { _data.JogMinVel = value; } }
        public decimal JogAccn { get { return _data.JogAccn; } set { _data.JogAccn = value; } }
        public decimal JogMaxVel { get { return _data.JogMaxVel; } set { _data.JogMaxVel = value; } }
        public MOT_StopModes JogStopMode { get { return _data.JogStopMode; } set { _data.JogStopMode = value; } }

        /// <summary>
        /// Value type, so assignments between _data, _defaults and other instances copy every field
        /// rather than sharing them.
        /// </summary>
        public struct JogSettingsData
        {
            public MOT_ExtJogModes JogMode;
            public decimal JogStepSize;
            public decimal JogMinVel;
            public decimal JogAccn;
            public decimal JogMaxVel;
            public MOT_StopModes JogStopMode;
        }

        /// <summary>
        /// When overload is true nothing is added. Otherwise each of the six values is passed to
        /// AddOrReplace under its field name.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("JogMode", _data.JogMode);
                logCollection.AddOrReplace("JogStopMode", _data.JogStopMode);
                logCollection.AddOrReplace("JogStepSize", _data.JogStepSize);
                logCollection.AddOrReplace("JogMinVel", _data.JogMinVel);
                logCollection.AddOrReplace("JogAccn", _data.JogAccn);
                logCollection.AddOrReplace("JogMaxVel", _data.JogMaxVel);
            }
        }


        /// <summary>
        /// Returns false and leaves data unchanged if the "Jog" child element is absent. Otherwise
        /// it reads all six fields, passing each one's default to ReadValue, and returns true.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref JogSettingsData data, JogSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementJog = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (elementJog != null)
            {
                data.JogMode = ReadValue<MOT_ExtJogModes>(elementJog, "JogMode", defaults.JogMode);
                data.JogStopMode = ReadValue<MOT_StopModes>(elementJog, "JogStopMode", defaults.JogStopMode);
                data.JogStepSize = ReadValue<decimal>(elementJog, "JogStepSize", defaults.JogStepSize);
                data.JogMinVel = ReadValue<decimal>(elementJog, "JogMinVel", defaults.JogMinVel);
                data.JogAccn = ReadValue<decimal>(elementJog, "JogAccn", defaults.JogAccn); ;
                data.JogMaxVel = ReadValue<decimal>(elementJog, "JogMaxVel", defaults.JogMaxVel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the same six fields in the same order that ReadSettings reads them, each
        /// alongside its default.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, JogSettingsData data, JogSettingsData defaults, bool overrideSettings)
        {
            XmlElement elementJog = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (elementJog != null)
            {
                WriteValue(elementJog, "JogMode", data.JogMode, defaults.JogMode);
                WriteValue(elementJog, "JogStopMode", data.JogStopMode, defaults.JogStopMode);
                WriteValue(elementJog, "JogStepSize", data.JogStepSize, defaults.JogStepSize);
                WriteValue(elementJog, "JogMinVel", data.JogMinVel, defaults.JogMinVel);
                WriteValue(elementJog, "JogAccn", data.JogAccn, defaults.JogAccn);
                WriteValue(elementJog, "JogMaxVel", data.JogMaxVel, defaults.JogMaxVel);
            }
        }

        /// <summary>
        /// Overwrites every field with the literal defaults built in the constructor.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when all six fields equal the defaults; decimal comparison ignores scale.
        /// </summary>
        protected internal override bool Compare(JogSettingsData data, JogSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal JogSettingsData Data() { return _data; }
    }
}
