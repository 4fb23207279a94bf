/*
 * Holds the knob move parameters for a motor stage in a single struct and moves that struct
 * between properties, XML and a log dictionary. The constructors build a fixed default struct and
 * a working struct. The properties read and write the working copy. ReadSettings and WriteSettings
 * map each field to a named XML value under a child element, and ResetSettings and Compare work
 * against the defaults. Because the data is a struct of value fields, every assignment of _data
 * copies it, so Copy, Clone and Data never leave two instances sharing state.
 */
using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Tools.Common;
    using System.Collections.Generic;
    using Internal;

    /// <summary>
    /// Settings for LCD controlled stages.
    /// </summary>
    public class LCDMoveSettings :
            StdDeviceSettings<LCDMoveSettings.LCDMoveSettingsData>
    {
        #region Defaults

        /// <summary>
        /// Creates a section whose working data starts equal to the defaults below. The base call
        /// supplies the section ID, the either-settings use type, the name "LCDMove" and all
        /// read/write options.
        /// </summary>
        internal LCDMoveSettings() :
            base(DeviceSettingsSectionIDs.LCDMoveSettings,
                DeviceSettingsUseType.UseEitherSettings,
                "LCDMove", StdDeviceSettings<LCDMoveSettingsData>.ReadWriteOptions.All)
        {
            // The default profile is single-step jogging of 0.5 per step, acceleration 2.0, top
            // velocity 1.0, a profiled stop, and presets at 0, 1 and 2. ResetSettings and Compare
            // rely on these values. The copy constructor builds its own identical list, so any
            // change here must be made there too.
            _defaults = new LCDMoveSettingsData
            {
                ControlMode = MOT_ControlModes.MOT_SingleStep,
                JogStepSize = 0.5m,
                JogAccn = 2.0m,
                JogMaxVel = 1.0m,
                JogStopMode = MOT_StopModes.MOT_Profiled,
                PresetPosition1 = 0.0m,
                PresetPosition2 = 1.0m,
                PresetPosition3 = 2.0m
        };
            // Struct assignment copies the defaults, so later property writes change _data without
            // touching _defaults.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone. The defaults are rebuilt from the literal values rather
        /// than taken from the source; only the working data is copied.
        /// </summary>
        internal LCDMoveSettings(LCDMoveSettings source) :
            base(DeviceSettingsSectionIDs.LCDMoveSettings,
                DeviceSettingsUseType.UseEitherSettings,
                "LCDMove", StdDeviceSettings<LCDMoveSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new LCDMoveSettingsData
            {
                ControlMode = MOT_ControlModes.MOT_SingleStep,
                JogStepSize = 0.5m,
                JogAccn = 2.0m,
                JogMaxVel = 1.0m,
                JogStopMode = MOT_StopModes.MOT_Profiled,
                PresetPosition1 = 0.0m,
                PresetPosition2 = 1.0m,
                PresetPosition3 = 2.0m
        };
            // Copies the source's current values by value, so later edits to the clone do not
            // reach the source.
            _data = source._data;
        }
        #endregion Defaults

        #region Data
        /// <summary>
        /// The LCD move settings data.
        /// </summary>
        public struct LCDMoveSettingsData
        {
            public MOT_ControlModes ControlMode;
            public decimal JogStepSize;
            public decimal JogAccn;
            public decimal JogMaxVel;
            public MOT_StopModes JogStopMode;
            /// <summary>
            /// The three presets are stored and logged exactly as given; nothing orders them or
            /// checks them against each other.
            /// </summary>
            public decimal PresetPosition1;
            public decimal PresetPosition2;
            public decimal PresetPosition3;
        }
        #endregion Data

        #region Enums

        /// <summary>
        /// Control Modes for Knob.
        /// </summary>
        public enum MOT_ControlModes : short
        {
            /// <summary>
            /// Zero is what a struct created without the constructor defaults holds, so such a
            /// struct has an undefined control mode.
            /// </summary>
            MOT_JogModeUndefined = 0x00,
            MOT_Continuous = 0x01,
            MOT_SingleStep = 0x02
        }

        /// <summary>
        /// Jog Stop Modes for Knob.
        /// </summary>
        public enum MOT_StopModes : short
        {
            /// <summary>
            /// As with the control modes, a zero-initialised struct carries this undefined stop
            /// mode.
            /// </summary>
            MOT_StopModeUndefined = 0x00,
            MOT_Immediate = 0x01,
            MOT_Profiled = 0x02
        }
        #endregion Enums

        #region Methods
        /// <summary>
        /// Copies only the working data from another section of the same type and leaves the
        /// defaults as they are. If source is null or a different section type, the `as` cast
        /// yields null and this section is left unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            LCDMoveSettings derivedSource = source as LCDMoveSettings;

            if (derivedSource != null)
                _data = derivedSource._data;
        }

        /// <summary>
        /// Returns an independent copy through the copy constructor, carrying the current values
        /// and freshly built defaults.
        /// </summary>
        internal override DeviceSettingsSectionBase Clone()
        {
            return new LCDMoveSettings(this);
        }

        /// <summary>
        /// Setters store the value as given with no range or enum check. An undefined control mode
        /// or a negative step size is kept, logged and later written to XML.
        /// </summary>
        public MOT_ControlModes ControlMode
        {
            get { return _data.ControlMode; }
            set
            {
                _data.ControlMode = value;
            }
        }
        public decimal JogStepSize
        {
            get { return _data.JogStepSize; }
            set
            {
                _data.JogStepSize = value;
            }
        }
        public decimal JogAccn
        {
            get { return _data.JogAccn; }
            set
            {
                _data.JogAccn = value;
            }
        }
        public decimal JogMaxVel
        {
            get { return _data.JogMaxVel; }
            set
            {
                _data.JogMaxVel = value;
            }
        }
        public MOT_StopModes JogStopMode
        {
            get { return _data.JogStopMode; }
            set
            {
                _data.JogStopMode = value;
            }
        }
        public decimal PresetPosition1
        {
            get { return _data.PresetPosition1; }
            set
            {
                _data.PresetPosition1 = value;
            }
        }
        public decimal PresetPosition2
        {
            get { return _data.PresetPosition2; }
            set
            {
                _data.PresetPosition2 = value;
            }
        }
        public decimal PresetPosition3
        {
            get { return _data.PresetPosition3; }
            set
            {
                _data.PresetPosition3 = value;
            }
        }
        /// <summary>
        /// When overload is true, nothing is added. Otherwise all eight fields go into the
        /// collection through AddOrReplace, each keyed by its field name.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("ControlMode", _data.ControlMode);
                logCollection.AddOrReplace("JogStopMode", _data.JogStopMode);
                logCollection.AddOrReplace("JogStepSize", _data.JogStepSize);
                logCollection.AddOrReplace("JogAccn", _data.JogAccn);
                logCollection.AddOrReplace("JogMaxVel", _data.JogMaxVel);
                logCollection.AddOrReplace("PresetPosition1", _data.PresetPosition1);
                logCollection.AddOrReplace("PresetPosition2", _data.PresetPosition2);
                logCollection.AddOrReplace("PresetPosition3", _data.PresetPosition3);
            }
        }
        #endregion Methods

        #region IDeviceSettings

        /// <summary>
        /// Looks up the child element named by this section's Name, passing false. If that returns
        /// null, data is left untouched and false tells the caller nothing was read. Otherwise all
        /// eight fields are read, each with its matching default passed along, and true is
        /// returned. overrideSettings is not used here.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref LCDMoveSettingsData data, LCDMoveSettingsData defaults, bool overrideSettings)
        {
            XmlElement StageAxisElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (StageAxisElement != null)
            {
                data.ControlMode = ReadValue(StageAxisElement, "ControlMode", defaults.ControlMode);
                data.JogStopMode = ReadValue(StageAxisElement, "JogStopMode", defaults.JogStopMode);
                data.JogStepSize = ReadValue(StageAxisElement, "JogStepSize", defaults.JogStepSize);
                data.JogAccn = ReadValue(StageAxisElement, "JogAccn", defaults.JogAccn);
                data.JogMaxVel = ReadValue(StageAxisElement, "JogMaxVel", defaults.JogMaxVel);
                data.PresetPosition1 = ReadValue(StageAxisElement, "PresetPosition1", defaults.PresetPosition1);
                data.PresetPosition2 = ReadValue(StageAxisElement, "PresetPosition2", defaults.PresetPosition2);
                data.PresetPosition3 = ReadValue(StageAxisElement, "PresetPosition3", defaults.PresetPosition3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the same eight names that ReadSettings reads, passing each current value with its
        /// default. The lookup here passes true, and the null check skips all writes if no element
        /// comes back. overrideSettings is not used.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, LCDMoveSettingsData data, LCDMoveSettingsData defaults, bool overrideSettings)
        {
            XmlElement StageAxisElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (StageAxisElement != null)
            {
                WriteValue(StageAxisElement, "ControlMode", data.ControlMode, defaults.ControlMode, 4);
                WriteValue(StageAxisElement, "JogStopMode", data.JogStopMode, defaults.JogStopMode, 4);
                WriteValue(StageAxisElement, "JogStepSize", data.JogStepSize, defaults.JogStepSize, 4);
                WriteValue(StageAxisElement, "JogAccn", data.JogAccn, defaults.JogAccn, 4);
                WriteValue(StageAxisElement, "JogMaxVel", data.JogMaxVel, defaults.JogMaxVel, 4);
                WriteValue(StageAxisElement, "PresetPosition1", data.PresetPosition1, defaults.PresetPosition1, 4);
                WriteValue(StageAxisElement, "PresetPosition2", data.PresetPosition2, defaults.PresetPosition2, 4);
                WriteValue(StageAxisElement, "PresetPosition3", data.PresetPosition3, defaults.PresetPosition3, 4);
            }
        }

        /// <summary>
        /// Discards every property change by copying the defaults back into the working data.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Returns true only when every field of data equals the one in defaults, using the
        /// struct's value equality. For example, a default section with only PresetPosition3
        /// changed from 2.0 to 3.0 compares false.
        /// </summary>
        protected internal override bool Compare(LCDMoveSettingsData data, LCDMoveSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        /// <summary>
        /// Returns a copy of the working struct, so changing fields on the returned value does not
        /// alter this section.
        /// </summary>
        internal LCDMoveSettingsData Data()
        {
            return _data;
        }
        #endregion IDeviceSettings
    }
}
