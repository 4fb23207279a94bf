using System.Collections.Generic;
using System.Xml;
using static Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Encapsulates the following settings:
    /// Trigger1Mode
    /// Trigger1Polarity
    /// Trigger2Mode
    /// Trigger2Polarity
    /// </summary>
    public class KinesisTriggerConfigSettings : StdDeviceSettings<KinesisTriggerConfigSettings.KCubeTriggerConfigSettingsData>
    {
        #region Types
        /// <summary>
        /// The underlying values are short and are stored and compared as such. Input modes run
        /// 0x01 to 0x05 and output modes 0x0a to 0x12, with 0x06 to 0x09 unused.
        /// </summary>
        public enum KMOT_TriggerPortMode : short
        {
            /// <summary>
            /// Disabled is 0, so a zeroed struct means both ports are disabled.
            /// </summary>
            KMOT_TrigDisabled = 0x00,
            // specifies whether trigger input 1 or 2 is used for general I/O
            KMOT_TrigIn_GPI = 0x01,
            // specifies whether trigger input 1 or 2 is used for triggering a relative move
            KMOT_TrigIn_RelativeMove = 0x02,
            // specifies whether trigger input 1 or 2 is used for triggering an absolute move
            KMOT_TrigIn_AbsoluteMove = 0x03,
            // specifies whether trigger input 1 or 2 is used for triggering a home move
            KMOT_TrigIn_Home = 0x04,
            // specifies whether trigger input 1 or 2 is used for triggering a stop
            KMOT_TrigIn_Stop = 0x05,
            // specifies whether trigger output 1 or 2 is used for general I/O, using the logic specified in the dwDigOP_Bits parameter
            KMOT_TrigOut_GPO = 0x0a,
            // specifies whether trigger output 1 or 2 is used to output a high signal whilst the device is in motion
            KMOT_TrigOut_InMotion = 0x0b,
            // specifies whether trigger output 1 or 2 is used to output a high signal whilst the device is at it's maximum velocity
            KMOT_TrigOut_AtMaxVelocity = 0x0c,
            // specifies whether trigger output 1 or 2 is used to output a high signal when the device is at a position greater than or equal to the 
            // forward position threshold programmed using the filter parameters
            KMOT_TrigOut_AtPositionStepFwd = 0x0d,
            // specifies whether trigger output 1 or 2 is used to output a high signal when the device is at a position less than or equal to the 
            // reverse position threshold programmed using the filter parameters
            KMOT_TrigOut_AtPositionStepRev = 0x0e,
            // This sets both trigger one and two to be outputs. Trigger 1 is set high when the device is in a forward position and low when not. 
            // Trigger 2 is set high when the device is in a reverse position and low when not
            KMOT_TrigOut_AtPositionStepBoth = 0x0f,
            // specifies whether trigger output 1 or 2 is used to output a high signal when the device at the forward software limit
            KMOT_TrigOut_AtFwdLimit = 0x10,
            // specifies whether trigger output 1 or 2 is used to output a high signal when the device at the backward software limit
            KMOT_TrigOut_AtBwdLimit = 0x11,
            // specifies whether trigger output 1 or 2 is used to output a high signal when the device at either software limit
            KMOT_TrigOut_AtLimit = 0x12
        }

        /// <summary>
        /// There is no zero member, so default(KCubeTriggerConfigSettingsData) holds polarity
        /// values outside the enum; the constructors therefore set High explicitly.
        /// </summary>
        public enum KMOT_TriggerPortPolarity : short
        {
            //selects a high polarity
            KMOT_TrigPolarityHigh = 0x01,
            // selects a low polarity
            KMOT_TrigPolarityLow = 0x02
        }

        // struct to hold the Kinesis Trigger Config settings
        public struct KCubeTriggerConfigSettingsData
        {
            public KMOT_TriggerPortMode Trigger1Mode;
            public KMOT_TriggerPortPolarity Trigger1Polarity;
            public KMOT_TriggerPortMode Trigger2Mode;
            public KMOT_TriggerPortPolarity Trigger2Polarity;
        }
        #endregion

        #region Construction
        /// <summary>
        /// Both ports default to disabled with high polarity, and the live data starts as a copy of
        /// these defaults.
        /// </summary>
        internal KinesisTriggerConfigSettings()
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig", ReadWriteOptions.All)
        {
            _defaults = new KCubeTriggerConfigSettingsData
            {
                Trigger1Mode = KMOT_TriggerPortMode.KMOT_TrigDisabled,
                Trigger1Polarity = KMOT_TriggerPortPolarity.KMOT_TrigPolarityHigh,
                Trigger2Mode = KMOT_TriggerPortMode.KMOT_TrigDisabled,
                Trigger2Polarity = KMOT_TriggerPortPolarity.KMOT_TrigPolarityHigh
            };
            _data = _defaults;
        }

        /// <summary>
        /// The defaults are rebuilt rather than copied, so a clone always resets to the built-in
        /// defaults, never to the source's defaults.
        /// </summary>
        internal KinesisTriggerConfigSettings(KinesisTriggerConfigSettings source)
            : base(DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsUseType.UseEitherSettings, "KCubeTriggerConfig", ReadWriteOptions.All)
        {
            _defaults = new KCubeTriggerConfigSettingsData
            {
                Trigger1Mode = KMOT_TriggerPortMode.KMOT_TrigDisabled,
                Trigger1Polarity = KMOT_TriggerPortPolarity.KMOT_TrigPolarityHigh,
                Trigger2Mode = KMOT_TriggerPortMode.KMOT_TrigDisabled,
                Trigger2Polarity = KMOT_TriggerPortPolarity.KMOT_TrigPolarityHigh
            };
            // The struct is copied by value, so later edits to either object do not affect the
            // other.
            _data = source._data;
        }
        /// <summary>
        /// With a null source or one of another type, nothing happens and the current data is kept.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            KinesisTriggerConfigSettings src = source as KinesisTriggerConfigSettings;
            if (src != null)
                _data = src._data;
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new KinesisTriggerConfigSettings(this);
        }
        #endregion

        #region Properties
        public KMOT_TriggerPortMode Trigger1Mode { get { return _data.Trigger1Mode; } set { _data.Trigger1Mode = value; } }

        public KMOT_TriggerPortPolarity Trigger1Polarity { get { return _data.Trigger1Polarity; } set { _data.Trigger1Polarity = value; } }

        public KMOT_TriggerPortMode Trigger2Mode { get { return _data.Trigger2Mode; } set { _data.Trigger2Mode = value; } }

        public KMOT_TriggerPortPolarity Trigger2Polarity { get { return _data.Trigger2Polarity; } set { _data.Trigger2Polarity = value; } }

        #endregion

        #region DeviceSettingsSectionBase overrides
        /// <summary>
        /// When overload is true nothing is logged. Otherwise existing keys are replaced, so
        /// logging twice does not fail on duplicates.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("Trigger1Mode", _data.Trigger1Mode);
                logCollection.AddOrReplace("Trigger1Polarity", _data.Trigger1Polarity);
                logCollection.AddOrReplace("Trigger2Mode", _data.Trigger2Mode);
                logCollection.AddOrReplace("Trigger2Polarity", _data.Trigger2Polarity);
            }
        }
        #endregion

        #region StdDeviceSettings overrides
        protected internal override bool ReadSettings(XmlElement xmlElement, ref KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // Passing false means a missing element is not created; the method then returns false
            // and leaves data untouched.
            XmlElement parentElement = xmlElement.GetChildElement(Name, false);
            if (parentElement != null)
            {
                // Each value missing from the element falls back to the matching default field,
                // not to the current value.
                data.Trigger1Mode = ReadValue(parentElement, "Trigger1Mode", defaults.Trigger1Mode);
                data.Trigger1Polarity = ReadValue(parentElement, "Trigger1Polarity", defaults.Trigger1Polarity);
                data.Trigger2Mode = ReadValue(parentElement, "Trigger2Mode", defaults.Trigger2Mode);
                data.Trigger2Polarity = ReadValue(parentElement, "Trigger2Polarity", defaults.Trigger2Polarity);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults, bool overrideSettings)
        {
            // Passing true creates the element when absent, so the write always has a parent to go
            // into.
            XmlElement parentElement = xmlElement.GetChildElement(Name, true);
            if (parentElement != null)
            {
                // The default is passed with each value, presumably so WriteValue can leave out
                // values equal to it in override files.
                WriteValue(parentElement, "Trigger1Mode", data.Trigger1Mode, defaults.Trigger1Mode);
                WriteValue(parentElement, "Trigger1Polarity", data.Trigger1Polarity, defaults.Trigger1Polarity);
                WriteValue(parentElement, "Trigger2Mode", data.Trigger2Mode, defaults.Trigger2Mode);
                WriteValue(parentElement, "Trigger2Polarity", data.Trigger2Polarity, defaults.Trigger2Polarity);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Uses the struct's field-by-field Equals, so any field that differs makes the result
        /// false.
        /// </summary>
        protected internal override bool Compare(KCubeTriggerConfigSettingsData data, KCubeTriggerConfigSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion

        internal KCubeTriggerConfigSettingsData Data()
        {
            return _data;
        }
    }
}
