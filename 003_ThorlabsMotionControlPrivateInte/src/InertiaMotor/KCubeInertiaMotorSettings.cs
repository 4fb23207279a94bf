/*
 * Defines two settings sections for an inertia motor device, one for display brightness and mask
 * and one for stage type, along with channel helpers and the KCube device settings container. Each
 * section keeps its values in a small struct held in _data, with a separate _defaults copy used
 * for reset and comparison. The container creates ten sections keyed by section ID in its
 * constructor and sends each read, write, override and merge call to them in a fixed order. It
 * reaches each section through a typed accessor that looks the section up by that same ID, and the
 * settings manager builds new instances through a registered factory delegate.
 */
namespace Thorlabs.MotionControl.PrivateInternal.InertiaMotor
{
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

using System;
using System.Collections.Generic;
using System.Xml;

    /// <summary>
    /// Settings section holding display brightness and a display mask as one struct; reads, writes,
    /// reset and comparison all work on _data and _defaults.
    /// </summary>
    public class DisplayIntensitySettings : StdDeviceSettings<DisplayIntensitySettings.DisplayIntensitySettingsData>
    {
        /// <summary>
        /// Because this is a value type, assigning it to _data or passing it as an argument copies
        /// both fields, and its Equals compares both fields.
        /// </summary>
        public struct DisplayIntensitySettingsData
        {
            public short DisplayIntensity;
            public int DisplayMask;
        }

        /// <summary>
        /// Registers under the display section ID with XML name "DisplaySettings", then starts
        /// _data equal to the defaults of intensity 100 and mask 15.
        /// </summary>
        internal DisplayIntensitySettings():
            base(DeviceSettingsSectionIDs.InertialMotorDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = new DisplayIntensitySettingsData()
            {
                DisplayIntensity = 100,
                DisplayMask = 15
            };
            _data = _defaults;
        }

        /// <summary>
        /// Used by Clone: the defaults are rebuilt rather than taken from source, and only the
        /// current values are copied. Since the struct is a value type, later edits to the clone
        /// leave the source unchanged.
        /// </summary>
        internal DisplayIntensitySettings(DisplayIntensitySettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorDisplaySettings, DeviceSettingsUseType.UseEitherSettings, "DisplaySettings", ReadWriteOptions.All)
        {
            _defaults = new DisplayIntensitySettingsData()
            {
                DisplayIntensity = 100,
                DisplayMask = 15
            };
            _data = source._data;
        }

        /// <summary>
        /// Takes over the values of another section of the same type. A null source or one of any
        /// other type makes the as-cast yield null, leaving this instance unchanged without an
        /// error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            DisplayIntensitySettings src = source as DisplayIntensitySettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new DisplayIntensitySettings(this);
        }

        public short DisplayIntensity
        {
            get { return _data.DisplayIntensity; }
            set { _data.DisplayIntensity = value; }
        }

        public int DisplayMask
        {
            get { return _data.DisplayMask; }
            set { _data.DisplayMask = value; }
        }

        /// <summary>
        /// Adds an entry only when overload is false, and then only DisplayMask, replacing any
        /// existing entry with that key.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("DisplayMask", _data.DisplayMask);
            }
        }

        /// <summary>
        /// Looks up the child element named after the section without asking for it to be created.
        /// Returns false and leaves data as it was when that element is absent; otherwise fills
        /// both fields, passing the defaults to ReadValue.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref DisplayIntensitySettingsData data, DisplayIntensitySettingsData defaults, bool overrideSettings)
        {
            XmlElement displaySettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (displaySettingsElement != null)
            {
                // The loop variable steps from Channel1 (1) to Channel4 (4) by casting to UInt16,
                // adding one and casting back, giving four passes over the same element and value
                // names.
                for (InertiaMotor.Channels channel = InertiaMotor.Channels.Channel1; (UInt16)(channel) <= (UInt16) InertiaMotor.Channels.Channel4; channel=(InertiaMotor.Channels)(UInt16)(((UInt16)channel + 1)))
                {
                    data.DisplayIntensity = ReadValue(displaySettingsElement, "DisplayIntensity", defaults.DisplayIntensity);
                  data.DisplayMask = ReadValue(displaySettingsElement, "DisplayMask", defaults.DisplayMask);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the section's child element with creation requested, then hands each value together
        /// with its default to WriteValue; nothing is written if the lookup returns null.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, DisplayIntensitySettingsData data, DisplayIntensitySettingsData defaults, bool overrideSettings)
        {

            XmlElement displaySettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (displaySettingsElement != null)
            {
                for (InertiaMotor.Channels channel = InertiaMotor.Channels.Channel1; (UInt16)(channel) <= (UInt16)InertiaMotor.Channels.Channel4; channel = (InertiaMotor.Channels)(UInt16)(((UInt16)channel + 1)))
                {
                    WriteValue(displaySettingsElement, "DisplayIntensity", data.DisplayIntensity, defaults.DisplayIntensity);
                    WriteValue(displaySettingsElement, "DisplayMask", data.DisplayMask, defaults.DisplayMask);
                }
            }
        }

        /// <summary>
        /// Restores the current values from the defaults set in the constructor. The struct is
        /// copied, so later edits to _data do not alter _defaults.
        /// </summary>
        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// True only when both fields of data match those of defaults, using the struct's
        /// field-by-field Equals.
        /// </summary>
        protected internal override bool Compare(DisplayIntensitySettingsData data, DisplayIntensitySettingsData defaults)
        {
            return data.Equals(defaults);
        }

    }

    /// <summary>
    /// Single-field section recording the stage type, stored under the XML name "StageSettings".
    /// </summary>
    public class StageSettings : StdDeviceSettings<StageSettings.StageSettingsData>
    {

        /// <summary>
        /// Undefined is 0, which is the value a default-initialised StageSettingsData holds,
        /// whereas the constructors set PIA_Stage.
        /// </summary>
        public enum KIMStages
        {
            Undefined = 0,
            PIA_Stage = 1,
            PDR_Stage = 2
        }
        public struct StageSettingsData
        {
            public KIMStages StageType;
        }

        /// <summary>
        /// Uses PIA_Stage, not Undefined, as both the default and the starting value.
        /// </summary>
        internal StageSettings():
            base(DeviceSettingsSectionIDs.InertialMotorStageSettings, DeviceSettingsUseType.UseEitherSettings, "StageSettings", ReadWriteOptions.All)
        {
            _defaults = new StageSettingsData()
            {
                StageType = KIMStages.PIA_Stage,
            };
            _data = _defaults;
        }

        /// <summary>
        /// Copies only the current stage type from source; the defaults are rebuilt as PIA_Stage.
        /// </summary>
        internal StageSettings(StageSettings source) :
            base(DeviceSettingsSectionIDs.InertialMotorStageSettings, DeviceSettingsUseType.UseEitherSettings, "StageSettings", ReadWriteOptions.All)
        {
            _defaults = new StageSettingsData()
            {
                StageType = KIMStages.PIA_Stage,
            };
            _data = source._data;
        }

        /// <summary>
        /// Accepts only sources of the same type; any other source is ignored without an error.
        /// </summary>
        internal override void Copy(DeviceSettingsSectionBase source)
        {
            StageSettings src = source as StageSettings;
            if (src != null)
            {
                _data = src._data;
            }
        }

        internal override DeviceSettingsSectionBase Clone()
        {
            return new StageSettings(this);
        }

        public KIMStages StageType
        {
            get { return _data.StageType; }
            set { _data.StageType = value; }
        }

        /// <summary>
        /// Logs the stage type under "StageType" only when overload is false.
        /// </summary>
        public override void LogSettings(Dictionary<string, object> logCollection, bool overload)
        {
            if (!overload)
            {
                logCollection.AddOrReplace("StageType", _data.StageType);
            }
        }

        /// <summary>
        /// Returns false with data untouched when no "StageSettings" child exists. Otherwise
        /// StageType is read from the "StageType" value, with the default passed as the fallback.
        /// </summary>
        protected internal override bool ReadSettings(XmlElement xmlElement, ref StageSettingsData data, StageSettingsData defaults, bool overrideSettings)
        {
            XmlElement stageSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, false);
            if (stageSettingsElement != null)
            {
                data.StageType = ReadValue(stageSettingsElement, "StageType", defaults.StageType);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the stage type with its default into the section's child element, which is
        /// requested with creation.
        /// </summary>
        protected internal override void WriteSettings(XmlElement xmlElement, StageSettingsData data, StageSettingsData defaults, bool overrideSettings)
        {

            XmlElement stageSettingsElement = XmlUtilities.GetChildElement(xmlElement, Name, true);
            if (stageSettingsElement != null)
            {
                WriteValue(stageSettingsElement, "StageType", data.StageType, defaults.StageType);
            }
        }

        protected internal override void ResetSettings()
        {
            _data = _defaults;
        }

        /// <summary>
        /// Equal only when StageType matches the default.
        /// </summary>
        protected internal override bool Compare(StageSettingsData data, StageSettingsData defaults)
        {
            return data.Equals(defaults);
        }
    }

    

    /// <summary>
    /// Groups the channel enums and the channel naming helper.
    /// </summary>
    public class InertiaMotor
    {
        /// <summary>
        /// Each member is a single bit, so several can be combined with OR; for example,
        /// ChannelBit1 | ChannelBit4 gives 0x05.
        /// </summary>
        public enum ChannelBits : ushort
        {
            ChannelBit1 = 0x01,
            ChannelBit2 = 0x02,
            ChannelBit4 = 0x04,
            ChannelBit8 = 0x08,
        }

        /// <summary>
        /// Unlike ChannelBits, these are consecutive numbers from 1 to 4, so Channel3 is 3 rather
        /// than a bit. The loops in the display section step through them by adding one.
        /// </summary>
        public enum Channels : ushort
        {
            Channel1 = 0x01,
            Channel2 = 0x02,
            Channel3 = 0x03,
            Channel4 = 0x04
        }

        /// <summary>
        /// Appends the channel's numeric value after a hyphen: name "Axis" with Channel3 gives
        /// "Axis-3".
        /// </summary>
        public static string MakeChannelName(Channels channel, string name)
        {
            return String.Format("{0}-{1}", name, (int)channel);
        }
    }
    /// <summary>
    /// Implements the DeviceSettings class for the KCubeInertiaMotor device
    /// </summary>
    public class KCubeInertiaMotorSettings : DeviceSettings
    {

        #region Constructors
        
        /// <summary>
        /// Creates the ten sections, each stored under its section ID. The typed accessors below
        /// find them by the same IDs, so a section added here also needs an accessor and entries in
        /// read, write, override and merge. The display ID holds a DisplaySettings instance, not
        /// the DisplayIntensitySettings class above.
        /// </summary>
        protected internal KCubeInertiaMotorSettings(DeviceSettingsDetails settingsState) : 
            base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.InertialMotorStageSettings, new StageSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorMMISettings, new MMISettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings, new DriveParameterSettings(true));
            AddSettings(DeviceSettingsSectionIDs.InertialMotorJogSettings, new JogParameterSettings(true));
            AddSettings(DeviceSettingsSectionIDs.InertialMotorLimitSwitchSettings, new LimitSwitchSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorHomeSettings, new HomeSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorFBSigSettings, new FeedbackSignalSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorTriggerParamsSettings, new TriggerParametersSettings());
            AddSettings(DeviceSettingsSectionIDs.InertialMotorTriggerConfigSettings, new TriggerConfigSettings());
        }

        /// <summary>
        /// Adds no sections itself; the source and state are handed to the base constructor.
        /// </summary>
        protected internal KCubeInertiaMotorSettings(DeviceSettingsDetails settingsState, KCubeInertiaMotorSettings source) :
            base(source, settingsState)
        {
        }

        ~KCubeInertiaMotorSettings() { }

        #endregion

        /// <summary>
        /// Registers the DeviceSettings Construction factory with the DeviceSettingsManager 
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Passes ConstructDeviceSettings as the factory delegate, so the manager can build
            // instances of this class for deviceTypeId.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Constructs the specified device specific instance of DeviceSettings
        /// </summary>
        /// <param name="settingsState">Shared state of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeInertiaMotorSettings(settingsState);
        }

        /// <summary>
        /// Clones the specified settings details making a deep copy.
        /// </summary>
        /// <param name="settingsState">Shared state of the settings.</param>
        /// <returns>DeviceSettings.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Goes through the copying constructor with the given state rather than through the
            // section-creating one.
            return new KCubeInertiaMotorSettings(settingsState, this);
        }
        /// <summary>
        /// Reads the settings.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Sections are read in the same order they are created. An exception in any section
            // stops the remaining ones, leaving them with their previous values. The exception is
            // logged rather than rethrown, so callers see no failure.
            try
            {
                StageSettings().ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                DriveOPSettings().ReadSettings(xmlElement);
                JogSettings().ReadSettings(xmlElement);
                LimitSwitchSettings().ReadSettings(xmlElement);
                DisplaySettings().ReadSettings(xmlElement);
                HomeSettings().ReadSettings(xmlElement);
                FeedbackSettings().ReadSettings(xmlElement);
                TriggerParamsSettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), ("ReadSettings failed: "), ex);
            }
        }

        /// <summary>
        /// Writes the settings.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // Uses the same order as reading. An exception in one section skips all later
                // sections and is only logged.
                StageSettings().WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                DriveOPSettings().WriteSettings(xmlElement);
                JogSettings().WriteSettings(xmlElement);
                LimitSwitchSettings().WriteSettings(xmlElement);
                DisplaySettings().WriteSettings(xmlElement);
                HomeSettings().WriteSettings(xmlElement);
                FeedbackSettings().WriteSettings(xmlElement);
                TriggerParamsSettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), ("WriteSettings failed: "), ex);
            }

        }


        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // Applies override values to each section in the same order. A failure is logged
                // and stops the remaining sections.
                StageSettings().ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                DriveOPSettings().ReadOverrideSettings(xmlElement);
                JogSettings().ReadOverrideSettings(xmlElement);
                LimitSwitchSettings().ReadOverrideSettings(xmlElement);
                DisplaySettings().ReadOverrideSettings(xmlElement);
                HomeSettings().ReadOverrideSettings(xmlElement);
                FeedbackSettings().ReadOverrideSettings(xmlElement);
                TriggerParamsSettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), ("ReadSettings failed: "), ex);
            }
        }


        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
           try
            {
                // Cleared before the type check, so it is reset even when nothing is written
                // afterwards.
                InternalVersion = 0;
                KCubeInertiaMotorSettings defaultKSettings = defaultSettings as KCubeInertiaMotorSettings;
                // If defaultSettings is null or a different DeviceSettings type, the method
                // returns without writing any section.
                if (defaultKSettings == null) return;

                // Each section writes its overrides against the matching section of the defaults,
                // paired through the same accessor on both objects.
                StageSettings().WriteOverrideSettings(xmlElement, defaultKSettings.StageSettings());
                MMISettings().WriteOverrideSettings(xmlElement, defaultKSettings.MMISettings());
                DriveOPSettings().WriteOverrideSettings(xmlElement, defaultKSettings.DriveOPSettings());
                JogSettings().WriteOverrideSettings(xmlElement, defaultKSettings.JogSettings());
                LimitSwitchSettings().WriteOverrideSettings(xmlElement, defaultKSettings.LimitSwitchSettings());
                DisplaySettings().WriteOverrideSettings(xmlElement, defaultKSettings.DisplaySettings());
                HomeSettings().WriteOverrideSettings(xmlElement, defaultKSettings.HomeSettings());
                FeedbackSettings().WriteOverrideSettings(xmlElement, defaultKSettings.FeedbackSettings());
                TriggerParamsSettings().WriteOverrideSettings(xmlElement, defaultKSettings.TriggerParamsSettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, defaultKSettings.TriggerConfigSettings());

            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), ("WriteSettings failed: "), ex);
            }
        }

        /// <summary>
        /// Merges the specified device settings into this instance.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="mergeOption">The merge option.</param>
        /// <param name="mergeMode">The merge mode.</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Merges the ten section IDs from deviceSettings one at a time, each using mergeOption
            // and the MergeLoadedSettings mode.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorStageSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorMMISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorDriveOPSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorJogSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorLimitSwitchSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorHomeSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorFBSigSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorTriggerParamsSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.InertialMotorTriggerConfigSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

        }

        // Helper routines

        public StageSettings StageSettings()
        {
            // Returns null if no section is stored under the ID or the stored section is of
            // another type. Callers such as ReadSettings would then throw and end up in their
            // catch.
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorStageSettings) as StageSettings;
        }

        public MMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorMMISettings) as MMISettings;
        }

        public DriveParameterSettings DriveOPSettings()
        {
            // Uses the same lookup pattern: find the section by ID, then apply an as-cast that
            // yields null on a type mismatch.
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorDriveOPSettings) as DriveParameterSettings;
        }

        public JogParameterSettings JogSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorJogSettings) as JogParameterSettings;
        }

        public LimitSwitchSettings LimitSwitchSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorLimitSwitchSettings) as LimitSwitchSettings;
        }
        public DisplaySettings DisplaySettings()
        {
            // The section stored under the display ID is cast to DisplaySettings, so this accessor
            // never returns a DisplayIntensitySettings instance.
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorDisplaySettings) as DisplaySettings;
        }
        public HomeSettings HomeSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorHomeSettings) as HomeSettings;
        }
        public FeedbackSignalSettings FeedbackSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorFBSigSettings) as FeedbackSignalSettings;
        }
        public TriggerParametersSettings TriggerParamsSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorTriggerParamsSettings) as TriggerParametersSettings;
        }
        public TriggerConfigSettings TriggerConfigSettings()
        {
            // Like the other accessors, this returns null rather than throwing when the stored
            // section is missing or of another type.
            return GetSettings(DeviceSettingsSectionIDs.InertialMotorTriggerConfigSettings) as TriggerConfigSettings;

        }
    }


}
