using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Settings section for hard limit switch modes, soft limit positions and the policy for moves
    /// that would cross the soft limits. Defaults and working data are value-type structs, so
    /// assigning one to the other copies every field.
    /// </summary>
    public class LimitSettings : StdDeviceSettings<LimitSettings.LimitSettingsData>
    {
        #region Constructors
        /// <summary>
        /// When true, the limit switch fields are neither read from nor written to XML, and a merge
        /// only takes them under MergeModifiedSettings. LimitsSoftwareApproachPolicy is handled
        /// regardless of this flag.
        /// </summary>
        internal bool UsePersistedValues { get; private set; }

        internal LimitSettings(bool usePersistedValues)
            : base(DeviceSettingsSectionIDs.LimitSettings, DeviceSettingsUseType.UseEitherSettings, "Limits", ReadWriteOptions.All)
        {
            UsePersistedValues = usePersistedValues;
            // Defaults: both hard limits break on contact, soft limits run from 1 (CCW) to 9 (CW),
            // the stage stops immediately at a soft limit, and illegal moves are refused.
            _defaults = new LimitSettingsData
            {
                CWHardLimit = MOT_LimitSwitchModes.MOT_LimitSwitchBreakOnContact,
                CCWHardLimit = MOT_LimitSwitchModes.MOT_LimitSwitchBreakOnContact,
                CWSoftLimit = 9,
                CCWSoftLimit = 1,
                SoftLimitMode = MOT_LimitSwitchSWModes.MOT_LimitSwitchStopImmediate,
                LimitsSoftwareApproachPolicy = MOT_LimitsSoftwareApproachPolicy.DisallowIllegalMoves,
            };
            // Copies the defaults struct, so later edits to _data leave _defaults untouched and
            // ResetSettings can restore them.
            _data = _defaults;
        }

        /// <summary>
        /// Copy constructor used by Clone. It carries over the persistence flag and current data
        /// but rebuilds defaults; these must match the ones in the other constructor or Reset and
        /// Compare would behave differently on clones.
        /// </summary>
        internal LimitSettings(LimitSettings source)
            : base(DeviceSettingsSectionIDs.LimitSettings, DeviceSettingsUseType.UseEitherSettings, "Limits", ReadWriteOptions.All)
        {
            UsePersistedValues = source.UsePersistedValues;
            _defaults = new LimitSettingsData
            {
                CWHardLimit = MOT_LimitSwitchModes.MOT_LimitSwitchBreakOnContact,
                CCWHardLimit = MOT_LimitSwitchModes.MOT_LimitSwitchBreakOnContact,
                CWSoftLimit = 9,
                CCWSoftLimit = 1,
                SoftLimitMode = MOT_LimitSwitchSWModes.MOT_LimitSwitchStopImmediate,
                LimitsSoftwareApproachPolicy = MOT_LimitsSoftwareApproachPolicy.DisallowIllegalMoves,
            };
            _data = source._data;
        }

        /// <summary>
        /// Only file-sourced merges change anything; any other mergeType leaves this section as it
        /// is. A source of another section type is ignored.
        /// </summary>
        internal override void MergeSettings(DeviceSettingsSectionBase storedDeviceSettings, DeviceSettingsUseOptionType mergeType, MergeMode mergeMode)
        {
            if (mergeType == DeviceSettingsUseOptionType.UseFileSettings)
            {
                LimitSettings settings = storedDeviceSettings as LimitSettings;
                if (settings != null)
                {
                    // The approach policy is always taken from the stored settings, regardless of
                    // the persistence flag.
                    _data.LimitsSoftwareApproachPolicy = settings._data.LimitsSoftwareApproachPolicy;
                    // SoftLimitMode is merged together with the other limit fields.
                    if (!UsePersistedValues || mergeMode == MergeMode.MergeModifiedSettings)
                    {
                        _data.CCWHardLimit = settings._data.CCWHardLimit;
                        _data.CCWSoftLimit = settings._data.CCWSoftLimit;
                        _data.CWHardLimit = settings._data.CWHardLimit;
                        _data.CWSoftLimit = settings._data.CWSoftLimit;
                        _data.SoftLimitMode = settings._data.SoftLimitMode;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all data with the source's values; a null source or one of another type is
        /// ignored.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            LimitSettings settings = source as LimitSettings;
            if (settings != null)
            {
                _data = settings._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new LimitSettings(this);
        }
        #endregion // Constructors

        #region Properties

        public MOT_LimitSwitchModes CWHardLimit
        {
            get { return _data.CWHardLimit; }
            set { _data.CWHardLimit = value; }
        }

        public MOT_LimitSwitchModes CCWHardLimit
        {
            get { return _data.CCWHardLimit; }
            set { _data.CCWHardLimit = value; }
        }

        public decimal CWSoftLimit
        {
            get { return _data.CWSoftLimit; }
            set { _data.CWSoftLimit = value; }
        }

        public decimal CCWSoftLimit
        {
            get { return _data.CCWSoftLimit; }
            set { _data.CCWSoftLimit = value; }
        }

        public MOT_LimitSwitchSWModes SoftLimitMode
        {
            get { return _data.SoftLimitMode; }
            set { _data.SoftLimitMode = value; }
        }

        public MOT_LimitsSoftwareApproachPolicy LimitsSoftwareApproachPolicy
        {
            get { return _data.LimitsSoftwareApproachPolicy; }
            set { _data.LimitsSoftwareApproachPolicy = value; }
        }

        #endregion // Properties
        #region StdDeviceSettingsMethods

        /// <summary>
        /// Writes nothing when overload is true.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("CWHardLimit", _data.CWHardLimit);
                logCollection.AddOrReplace("CCWHardLimit", _data.CCWHardLimit);
                logCollection.AddOrReplace("CWSoftLimit", _data.CWSoftLimit);
                logCollection.AddOrReplace("CCWSoftLimit", _data.CCWSoftLimit);
                logCollection.AddOrReplace("SoftLimitMode", _data.SoftLimitMode);
                logCollection.AddOrReplace("LimitsSoftwareApproachPolicy", _data.LimitsSoftwareApproachPolicy);
            }
        }

        /// <summary>
        /// Returns false, leaving data unchanged, when the section element is missing. Values
        /// missing inside the element fall back to the defaults.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref LimitSettingsData data, LimitSettingsData defaults, bool overrideSettings)
        {
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (null != element)
            {
                // With persisted values in use, only the approach policy is read from file; the
                // limit fields keep whatever data already holds.
                if (!UsePersistedValues)
                {
                    data.CWHardLimit = ReadValue(element, "CWHardLimit", defaults.CWHardLimit);
                    data.CCWHardLimit = ReadValue(element, "CCWHardLimit", defaults.CCWHardLimit);
                    data.CWSoftLimit = ReadValue(element, "CWSoftLimit", defaults.CWSoftLimit);
                    data.CCWSoftLimit = ReadValue(element, "CCWSoftLimit", defaults.CCWSoftLimit);
                    data.SoftLimitMode = ReadValue(element, "SoftLimitMode", defaults.SoftLimitMode);
                }
                data.LimitsSoftwareApproachPolicy = ReadValue(element, "LimitsSoftwareApproachPolicy", defaults.LimitsSoftwareApproachPolicy);
                return true;
            }
            return false;
        }

        protected internal override void WriteSettings(XmlElement xmlElement, LimitSettingsData data, LimitSettingsData defaults, bool overrideSettings)
        {
            // Don't know of the section exists.  For now, assume it doesn't and we need to create it, otherwise we're just doing more writes than we have to do
            XmlElement element = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (null != element)
            {
                // Mirrors ReadSettings: only the approach policy is written when persisted values
                // are in use.
                if (!UsePersistedValues)
                {
                    WriteValue(element, "CWHardLimit", data.CWHardLimit, defaults.CWHardLimit);
                    WriteValue(element, "CCWHardLimit", data.CCWHardLimit, defaults.CCWHardLimit);
                    WriteValue(element, "CWSoftLimit", data.CWSoftLimit, defaults.CWSoftLimit);
                    WriteValue(element, "CCWSoftLimit", data.CCWSoftLimit, defaults.CCWSoftLimit);
                    WriteValue(element, "SoftLimitMode", data.SoftLimitMode, defaults.SoftLimitMode);
                }
                WriteValue(element, "LimitsSoftwareApproachPolicy", data.LimitsSoftwareApproachPolicy, defaults.LimitsSoftwareApproachPolicy);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Field-by-field struct equality; true means the data still equals the defaults.
        /// </summary>
        protected internal override bool Compare(LimitSettingsData data, LimitSettingsData defaults)
        {
            return data.Equals(defaults);
        }
        #endregion // StdDeviceSettingsMethods

        #region Internal Members

        /// <summary>
        /// Returns a copy of the struct; changing it does not alter this section.
        /// </summary>
        internal LimitSettingsData Data()
        {
            return _data;
        }
        #endregion // Internal Members

        #region iDataSettings Section Specific Enums

        /// <summary>
        /// Stored as short. Values 0x81 to 0x85 are the 0x01 to 0x05 modes with the high bit set.
        /// </summary>
        public enum MOT_LimitSwitchModes : short
        {
            MOT_LimitSwitchModeUndefined = 0x00,
            /// <summary>Ignore the limit switches altogether.</summary>
            MOT_LimitSwitchIgnoreSwitch = 0x01,
            /// <summary>Switch active on contact with switch (for sensors: light on).</summary>
            MOT_LimitSwitchMakeOnContact = 0x02,
            /// <summary>Switch inactive on contact with switch (for sensors: light off).</summary>
            MOT_LimitSwitchBreakOnContact = 0x03,
            /// <summary>Switch activated when carriage reaches home position.</summary>
            MOT_LimitSwitchMakeOnHome = 0x04,
            /// <summary>Switch deactivated when carriage reaches home position.</summary>
            MOT_LimitSwitchBreakOnHome = 0x05,
            /// <summary>Reserved case where MOT_CWFWD_HardwareLimitSwitch = MOT_CCW_HardwareLimitSwitch</summary>
            MOT_PMD_Reserved = 0x06,

            //Added in the hope they might be used in the future - see APT v2.20 Software Reference Manual page 60
            MOT_LimitSwitchIgnoreSwitchSwapped = 0x81,
            MOT_LimitSwitchMakeOnContactSwapped = 0x82,
            MOT_LimitSwitchBreakOnContactSwapped = 0x83,
            MOT_LimitSwitchMakeOnHomeSwapped = 0x84,
            MOT_LimitSwitchBreakOnHomeSwapped = 0x85
        }

        /// <summary>
        /// Values 0x81 to 0x83 are the rotational variants of 0x01 to 0x03, using the high bit in
        /// the same way as the hard limit modes.
        /// </summary>
        public enum MOT_LimitSwitchSWModes : short
        {
            MOT_LimitSwitchSWModeUndefined = 0x00,

            /// <summary>Ignore soft limit switches.</summary>
            MOT_LimitSwitchIgnored = 0x01,
            /// <summary>Stop immediately at the soft limits when a move is attempted that would take the stage beyond them.
            /// The stage will decelerate immediately to a halt, with no opportunity to reverse the move by sending another command.</summary>
            MOT_LimitSwitchStopImmediate = 0x02,
            /// <summary>Stop with a profiled deceleration when the soft limit is attempted.
            /// There will be an opportunity to reverse the move by issuing another command before the stage has come to a halt.</summary>
            MOT_LimitSwitchStopProfiled = 0x03,

            /// <summary>Ignore soft limit switches.</summary>
            MOT_LimitSwitchIgnored_Rotational = 0x81,
            /// <summary>For the duration of the move, the set position is the current position + direction * (CCW soft limit + CW soft limit).
            /// So, for instance if a (CW) move of 270.0 degrees is commanded and CW and CCW soft limits are 0.0 and 359.99 degrees
            /// respectively, the move is broken into two: first the stage will move through 89.99 degrees in the requested direction and then
            /// 180.11 degrees in the opposite direction to reach the commanded position
            /// and maintain the wind up protect feature of piezo controllers. The controller will briefly display "HalF" indicating that the move has been split in half.</summary>
            MOT_LimitSwitchStopImmediate_Rotational = 0x82,
            MOT_LimitSwitchStopProfiled_Rotational = 0x83,
        }

        /// <summary>
        /// No explicit values, so these are 0, 1 and 2. An all-zero struct therefore means
        /// DisallowIllegalMoves.
        /// </summary>
        public enum MOT_LimitsSoftwareApproachPolicy : short
        {
            DisallowIllegalMoves,
            AllowPartialMoves,
            AllowAllMoves,
        }
        #endregion // iDataSettings Section Specific Enums

        #region iDataSettings Section Specific Structs

        /// <summary>
        /// Plain value struct; Equals compares all six fields, including the decimal soft limits by
        /// numeric value.
        /// </summary>
        public struct LimitSettingsData
        {
            public MOT_LimitSwitchModes CWHardLimit;
            public MOT_LimitSwitchModes CCWHardLimit;
            public decimal CWSoftLimit;
            public decimal CCWSoftLimit;
            public MOT_LimitSwitchSWModes SoftLimitMode;
            public MOT_LimitsSoftwareApproachPolicy LimitsSoftwareApproachPolicy;
        }
        #endregion // iDataSettings Section Specific Structs
    }
}
