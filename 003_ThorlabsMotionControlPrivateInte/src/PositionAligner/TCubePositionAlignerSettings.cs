/*
 * Builds the settings collection of a position aligner device from four sections (GUI, display,
 * feedback loop and position demanding), each reached through a typed accessor by its section ID.
 * A static factory registered with the DeviceSettingsManager singleton lets the manager construct
 * these collections per device type id, and Clone copies one through the copy constructor. The XML
 * read, write and override methods visit the four sections in the order GUI, feedback loop,
 * display, position demand. Each runs inside a try block whose catch logs the error and returns
 * normally.
 */
using System;

using Thorlabs.MotionControl.Tools.Logging;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;


namespace Thorlabs.MotionControl.PrivateInternal.PositionAligner
{
    public class TCubePositionAlignerSettings : DeviceSettings
    {
        // Protected internal constructor - a DeviceSettingsCollection shoud only be constructed by DeviceSettingsManager when acquiring or creating Settings.
        // This DeviceSettingsCollection a T-Cube Quad
        protected internal TCubePositionAlignerSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Add the collection of Quad settings 
            AddSettings(DeviceSettingsSectionIDs.QuadGUISettings, new GUISettings());
            // The display section is a DisplaySettings stored under QuadDisplaySettings, and
            // DisplayIntensity() reads it back by that ID.
            AddSettings(DeviceSettingsSectionIDs.QuadDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, new FeedbackLoopSettings());
            AddSettings(DeviceSettingsSectionIDs.QuadPositionDemandingSettings, new PositionDemandingSettings());
        }

        // This copy construction constructs a new PositionAligner collection from an existing PositionAligner collection. 
        protected internal TCubePositionAlignerSettings(DeviceSettingsDetails settingsState, TCubePositionAlignerSettings source)
            : base(source, settingsState)
        {
        }

        ~TCubePositionAlignerSettings()
        {
        }

        /// <summary>
        /// Once the factory is registered for a device type id, the manager can call
        /// ConstructDeviceSettings to build a collection with all four default sections.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubePositionAlignerSettings(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // The copy constructor passes source before settingsState to the DeviceSettings base
            // constructor.
            return new TCubePositionAlignerSettings(settingsState, this);
        }

        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            // Sections are read in a different order from the one they were registered in. If one
            // throws, the later ones are skipped and keep their values, and the error goes only to
            // the event log.
            try
            {
                GUI().ReadSettings(xmlElement);
                FeedbackLoop().ReadSettings(xmlElement);
                DisplayIntensity().ReadSettings(xmlElement);
                PositionDemand().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        internal override void WriteSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                GUI().WriteSettings(xmlElement);
                FeedbackLoop().WriteSettings(xmlElement);
                DisplayIntensity().WriteSettings(xmlElement);
                PositionDemand().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        internal override void ReadOverrideSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                GUI().ReadOverrideSettings(xmlElement);
                FeedbackLoop().ReadOverrideSettings(xmlElement);
                DisplayIntensity().ReadOverrideSettings(xmlElement);
                PositionDemand().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // Failures here are logged with the text used by ReadSettings but under a
                // different event group id.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", ex);
            }
        }

        internal override void WriteOverrideSettings(System.Xml.XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // InternalVersion is set to 0 before the type check, so it changes even when the
                // defaults don't match and nothing is written.
                InternalVersion = 0;
                TCubePositionAlignerSettings typedDefaultSettings = defaultSettings as TCubePositionAlignerSettings;

                // A null default, or one of another collection type, ends the method with nothing
                // written.
                if (typedDefaultSettings == null)
                {
                    // No suitable Defaults provided - nothing to write out.
                    return;
                }
                GUI().WriteOverrideSettings(xmlElement, typedDefaultSettings.GUI());
                FeedbackLoop().WriteOverrideSettings(xmlElement, typedDefaultSettings.FeedbackLoop());
                DisplayIntensity().WriteOverrideSettings(xmlElement, typedDefaultSettings.DisplayIntensity());
                PositionDemand().WriteOverrideSettings(xmlElement, typedDefaultSettings.PositionDemand());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Every section merges with MergeLoadedSettings and the passed mergeOption, whatever
            // mergeMode is given.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadGUISettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadFeedbackLoopSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.QuadPositionDemandingSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Like the other accessors, the as cast yields null for a missing or mistyped section,
        /// which makes the read and write calls throw into their catch blocks.
        /// </summary>
        public GUISettings GUI()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadGUISettings) as GUISettings;
        }

        /// <summary>
        /// Returns the whole display section, not just an intensity value, or null if no
        /// DisplaySettings is registered under QuadDisplaySettings.
        /// </summary>
        public DisplaySettings DisplayIntensity()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadDisplaySettings) as DisplaySettings;
        }

        public FeedbackLoopSettings FeedbackLoop()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadFeedbackLoopSettings) as FeedbackLoopSettings;
        }

        public PositionDemandingSettings PositionDemand()
        {
            return GetSettings(DeviceSettingsSectionIDs.QuadPositionDemandingSettings) as PositionDemandingSettings;
        }
    }
}
