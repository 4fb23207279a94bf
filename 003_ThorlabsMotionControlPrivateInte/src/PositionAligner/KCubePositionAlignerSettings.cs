/*
 * Gathers the position aligner's settings sections into one device settings object and drives them
 * together. The first constructor fills seven sections, each under its own section ID, and the
 * typed accessors fetch them back by the same ID. ReadSettings, WriteSettings and their override
 * variants hand the same XML element to every section in a fixed order, and Merge merges each
 * section ID in turn. A static method registers ConstructDeviceSettings with DeviceSettingsManager
 * against a device type ID, so instances for that type are built through it.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    public class KCubePositionAlignerSettings : DeviceSettings
    {
        #region construction
        // constructs the settings class using an existing document
        protected internal KCubePositionAlignerSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Each section is stored under the ID its accessor below asks for. An accessor whose
            // ID has no entry, or whose entry is of another type, gets null from its as cast. The
            // QuadDisplaySettings ID holds an MMISettings object here, which is the type
            // MMISettings() casts to.
            AddSettings(DeviceSettingsSectionIDs.QuadGUISettings, new GUISettings());
            AddSettings(DeviceSettingsSectionIDs.QuadDisplaySettings, new MMISettings());
            AddSettings(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, new FeedbackLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.QuadPositionDemandingSettings, new PositionDemandingSettings());
            AddSettings(DeviceSettingsSectionIDs.QuadTriggerConfigSettings, new TrigConfigSettings());
            AddSettings(DeviceSettingsSectionIDs.QuadDigitalIOSettings, new DigitalIOSettings());
            AddSettings(DeviceSettingsSectionIDs.QuadAutoOpenCloseLoopSettings, new AutoOpenCloseLoopSettings());
        }
        /// <summary>
        /// Builds a copy from an existing instance by giving the base constructor both the source
        /// and the new settings state; no sections are added in this constructor.
        /// </summary>
        protected internal KCubePositionAlignerSettings(DeviceSettingsDetails settingsState, KCubePositionAlignerSettings source)
            : base(source, settingsState)
        {
        }
        ~KCubePositionAlignerSettings()
        {
        }

        //Register the method below as the factory called to construct instances 
        //of this device.
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            // Passes ConstructDeviceSettings as the factory delegate, so the manager can create a
            // fresh settings object for deviceTypeId from a DeviceSettingsDetails.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }
        //The constructor method to be called to construct instances of this class.
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubePositionAlignerSettings(settingsState);
        }
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubePositionAlignerSettings(settingsState, this);
        }

        #endregion
        #region Settings Access
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // All seven sections read from the same element in turn. An exception in one of them,
            // including a NullReferenceException from an accessor that returned null, skips the
            // sections after it. It is logged under event group 1073 and does not reach the
            // caller.
            try
            {
                GUI().ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                FeedbackLoop().ReadSettings(xmlElement);
                PositionDemand().ReadSettings(xmlElement);
                TrigConfig().ReadSettings(xmlElement);
                DigitalIO().ReadSettings(xmlElement);
                AutoOpenCloseLoop().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }
        internal override void WriteSettings(XmlElement xmlElement)
        {
            // Writes every section into the same element in the order used for reading. A failure
            // stops the remaining sections and is logged under group 1074, not rethrown.
            try
            {
                GUI().WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                FeedbackLoop().WriteSettings(xmlElement);
                PositionDemand().WriteSettings(xmlElement);
                TrigConfig().WriteSettings(xmlElement);
                DigitalIO().WriteSettings(xmlElement);
                AutoOpenCloseLoop().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            // Uses the same order and failure handling as ReadSettings, logged under group 1075,
            // but asks each section for its override values.
            try
            {
                GUI().ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                FeedbackLoop().ReadOverrideSettings(xmlElement);
                PositionDemand().ReadOverrideSettings(xmlElement);
                TrigConfig().ReadOverrideSettings(xmlElement);
                DigitalIO().ReadOverrideSettings(xmlElement);
                AutoOpenCloseLoop().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // InternalVersion is set to 0 before the type check, so it changes even when
                // defaultSettings turns out to be of the wrong type and nothing is written.
                InternalVersion = 0;
                // Each section writes its overrides against the matching section of the defaults
                // object, so the defaults must be a KCubePositionAlignerSettings. Anything else,
                // including null, makes the method return early.
                if(!(defaultSettings is KCubePositionAlignerSettings mySettings))
                {
                    return; //internal error
                }
                GUI().WriteOverrideSettings(xmlElement, mySettings.GUI());
                MMISettings().WriteOverrideSettings(xmlElement, mySettings.MMISettings());
                FeedbackLoop().WriteOverrideSettings(xmlElement, mySettings.FeedbackLoop());
                PositionDemand().WriteOverrideSettings(xmlElement, mySettings.PositionDemand());
                TrigConfig().WriteOverrideSettings(xmlElement, mySettings.TrigConfig());
                DigitalIO().WriteOverrideSettings(xmlElement, mySettings.DigitalIO());
                AutoOpenCloseLoop().WriteOverrideSettings(xmlElement, mySettings.AutoOpenCloseLoop());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Every section is merged with MergeLoadedSettings, whatever mergeMode the caller
            // passes; only mergeOption comes through from the arguments.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadGUISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadPositionDemandingSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadTriggerConfigSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadDigitalIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadAutoOpenCloseLoopSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        public GUISettings GUI()
        {
            // Returns null rather than throwing when the section is missing or of another type, so
            // callers that chain a call on the result depend on the constructor having added the
            // section.
            return GetSettings(DeviceSettingsSectionIDs.QuadGUISettings) as GUISettings;
        }
        public MMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadDisplaySettings) as MMISettings;
        }
        public FeedbackLoopSettings FeedbackLoop()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings) as FeedbackLoopSettings;
        }
        public PositionDemandingSettings PositionDemand()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadPositionDemandingSettings) as PositionDemandingSettings;
        }
        public TrigConfigSettings TrigConfig()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadTriggerConfigSettings) as TrigConfigSettings;
        }
        public DigitalIOSettings DigitalIO()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadDigitalIOSettings) as DigitalIOSettings;
        }
        public AutoOpenCloseLoopSettings AutoOpenCloseLoop()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadAutoOpenCloseLoopSettings) as AutoOpenCloseLoopSettings;
        }
        #endregion
    }
}
