using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    /// <summary>
    /// The collection of all shared and device specific settings 
    /// </summary>
    public class ControlModeSettings : StdDeviceSettings<ControlModeSettings.ControlModeSettingsData>
    {
        #region Consturctor

        /// <summary>
        /// Both channels start enabled and closed-loop mode starts off, so a configuration without
        /// this section gives open-loop operation on both channels.
        /// </summary>
        internal ControlModeSettings()
            : base(DeviceSettingsSectionIDs.NanoTrakControlModeSettings, DeviceSettingsUseType.UseEitherSettings, "ControlModeSettings",
                StdDeviceSettings<ControlModeSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new ControlModeSettingsData()
            {
                Chan1Enable = true,
                Chan2Enable = true,
                CloseLoopMode = false
            };
            // Struct copy: _data and _defaults are separate values from this point on.
            _data = _defaults;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Used by Clone. The defaults are rebuilt rather than copied from the source, so they stay
        /// the fixed values shown here.
        /// </summary>
        internal ControlModeSettings(ControlModeSettings source)
            : base(DeviceSettingsSectionIDs.NanoTrakControlModeSettings, DeviceSettingsUseType.UseEitherSettings, "ControlModeSettings",
                StdDeviceSettings<ControlModeSettingsData>.ReadWriteOptions.All)
        {
            _defaults = new ControlModeSettingsData()
            {
                Chan1Enable = true,
                Chan2Enable = true,
                CloseLoopMode = false
            };
            // The source's current values are copied by value. Later edits to either instance do
            // not affect the other.
            _data = source._data;
        }

        /// <summary>
        /// Only another ControlModeSettings supplies values. Any other section type leaves this one
        /// unchanged.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            if (source is ControlModeSettings s)
            {
                _data = s._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new ControlModeSettings(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the quadrant enabled state for cannel 1
        /// </summary>
        public bool Chan1Enable
        {
            // Each property works on one field of _data, so setting one channel never changes the
            // other channel or the mode.
            get => _data.Chan1Enable;
            set => _data.Chan1Enable = value;
        }

        /// <summary>
        /// Gets/sets the quadrant enabled state for cannel 2
        /// </summary>
        public bool Chan2Enable
        {
            get => _data.Chan2Enable;
            set => _data.Chan2Enable = value;
        }

        /// <summary>
        /// Gets/sets the POT mode ...
        /// </summary>
        public bool CloseLoopMode
        {
            get => _data.CloseLoopMode;
            set => _data.CloseLoopMode = value;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Get key device unique values and put them into the supplied dictionary.
        /// This will be used in a message sent to the EventLog when certain operations occur such
        /// as device connected/disconnected/moved etc.
        /// </summary>
        /// <param name="logCollection"></param>
        /// <param name="overload"> </param>
        /// <remarks>
        /// This function should be implemented for each settings type.
        /// </remarks>
        public override void LogSettings(System.Collections.Generic.Dictionary<string, object> logCollection,
            bool overload)
        {
            // When overload is true the section adds nothing, leaving the dictionary as the caller
            // built it.
            if (!overload)
            {
                // The log keys use readable names that differ from the XML element names used in
                // ReadSettings and WriteSettings.
                logCollection.AddOrReplace("Channel 1 Enable", _data.Chan1Enable);
                logCollection.AddOrReplace("Channel 2 Enable", _data.Chan2Enable);
                logCollection.AddOrReplace("Closed Loop Mode", _data.CloseLoopMode);
            }
        }

        #endregion

        #region IConfigNodeBase Functions

        /// <summary>
        /// Reads the settings from the supplied XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <param name="overrideSettings"></param>
        /// <returns></returns>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref ControlModeSettingsData data,
            ControlModeSettingsData defaults, bool overrideSettings)
        {
            // The element is not created when missing. In that case the method returns false and
            // data is left unchanged.
            var controlModeSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (controlModeSettingsElement != null)
            {
                // Each field is read on its own, so a file that lacks one value still loads the
                // others, and the missing one takes its default.
                data.Chan1Enable = ReadValue(controlModeSettingsElement, "Chan1Enable", defaults.Chan1Enable);
                data.Chan2Enable = ReadValue(controlModeSettingsElement, "Chan2Enable", defaults.Chan2Enable);
                data.CloseLoopMode = ReadValue(controlModeSettingsElement, "CloseLoopMode", defaults.CloseLoopMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the settings into the supplied Xml element.
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="data"> </param>
        /// <param name="defaults"> </param>
        /// <param name="overrideSettings"></param>
        /// <returns></returns>
        protected internal override void WriteSettings(XmlElement xmlElement, ControlModeSettingsData data,
            ControlModeSettingsData defaults,
            bool overrideSettings)
        {
            // Creates the section element when it is absent, so writing into an empty parent still
            // produces this section.
            var controlModeSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (controlModeSettingsElement != null)
            {
                // The element names must match those read in ReadSettings, or a saved value will
                // not load back.
                WriteValue(controlModeSettingsElement, "Chan1Enable", data.Chan1Enable, defaults.Chan1Enable, 4);
                WriteValue(controlModeSettingsElement, "Chan2Enable", data.Chan2Enable, defaults.Chan2Enable, 4);
                WriteValue(controlModeSettingsElement, "CloseLoopMode", data.CloseLoopMode, defaults.CloseLoopMode, 4);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field struct equality. It is true only when all three flags match the defaults.
        /// </summary>
        protected internal override bool Compare(ControlModeSettingsData data, ControlModeSettingsData defaults)
        {
            return data.Equals(defaults);
        }

        internal ControlModeSettingsData Data()
        {
            return _data;
        }
        #endregion

        #region Member Variables

        /// <summary>
        /// Three independent flags. Closed-loop mode is stored separately from the channel enables.
        /// </summary>
        public struct ControlModeSettingsData
        {
            public bool Chan1Enable;
            public bool Chan2Enable;
            public bool CloseLoopMode;
        }

        #endregion

    }
}
