/*
 * Builds the settings collection for a benchtop NanoTrak device. On top of the sections from
 * NanoTrakDeviceSettingsCollection, it registers IO, HV amplifier and control-mode sections and
 * reaches them through typed accessors. A static factory is registered with the
 * DeviceSettingsManager singleton per device type id, and the manager can then create collections
 * through ConstructDeviceSettings or copy them through Clone. Each XML read or write first lets
 * the base class handle its sections, then walks the three local sections in a fixed order. Any
 * exception is logged under one event group and not rethrown.
 */
using System;

using Thorlabs.MotionControl.Tools.Logging;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;


namespace Thorlabs.MotionControl.PrivateInternal.NanoTrak
{
    public class BenchtopNanoTrakSettingsCollection : NanoTrakDeviceSettingsCollection
    {
        // Protected internal constructor - a DeviceSettingsCollection shoud only be constructed by DeviceSettingsManager when acquiring or creating Settings.
        // This DeviceSettingsCollection a Kinesis NanoTrak Settings. We will add NanoTrak 
        public BenchtopNanoTrakSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, TrackingSettings.NT_TIARange.NT_TIARange1_3nA)
        {
            // Add the collection of NanoTrak settings 
            AddSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings, new IOSettings());
            // The section IDs used here must match those used by the accessors and Merge; a
            // section registered under another ID makes its accessor return null.
            AddSettings(DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings, new HVAmplifierSettings());
            AddSettings(DeviceSettingsSectionIDs.NanoTrakControlModeSettings, new ControlModeSettings());
        }

        // This copy constructor constructs a new NanoTrak collection from an existing NanoTrak collection. 
        // We only want to copy the registered settings that the source collection has (may have been assembled from multiple factories)
        public BenchtopNanoTrakSettingsCollection(DeviceSettingsDetails settingsState, BenchtopNanoTrakSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~BenchtopNanoTrakSettingsCollection()
        {
           
        }

        /// <summary>
        /// Matches the factory delegate shape handed to the manager, and every collection it builds
        /// starts with fresh default sections.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BenchtopNanoTrakSettingsCollection(settingsState);
        }

        /// <summary>
        /// Call once for each supported device type id before the manager is asked for settings of
        /// that type, since the manager builds collections through this delegate.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Goes through the copy constructor, so the clone keeps the sections this instance
            // holds but takes the new settingsState.
            return new BenchtopNanoTrakSettingsCollection(settingsState, this);
        }

        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            // The base sections are read first. If any step throws, the steps after it are skipped
            // and those sections keep their current values, while the error only reaches the event
            // log.
            try
            {
                base.ReadSettings(xmlElement);
                // The accessors return null when a section is missing or of another type, so a
                // call here would then throw and end up in the catch below.
                IO().ReadSettings(xmlElement);
                HVAmplifier().ReadSettings(xmlElement);
                ControlMode().ReadSettings(xmlElement);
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
                base.WriteSettings(xmlElement);
                IO().WriteSettings(xmlElement);
                HVAmplifier().WriteSettings(xmlElement);
                ControlMode().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }

        internal override void ReadOverrideSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                IO().ReadOverrideSettings(xmlElement);
                HVAmplifier().ReadOverrideSettings(xmlElement);
                ControlMode().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }

        internal override void WriteOverrideSettings(System.Xml.XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                BenchtopNanoTrakSettingsCollection typedDefaultSettings = defaultSettings as BenchtopNanoTrakSettingsCollection;

                // Defaults that are null or of any other collection type make the method return
                // before anything is written, the base sections included.
                if (typedDefaultSettings == null)
                {
                    // No suitable Defaults provided - nothing to write out.
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
                // Each section receives the matching section of the defaults collection.
                IO().WriteOverrideSettings(xmlElement, typedDefaultSettings.IO());
                HVAmplifier().WriteOverrideSettings(xmlElement, typedDefaultSettings.HVAmplifier());
                ControlMode().WriteOverrideSettings(xmlElement, typedDefaultSettings.ControlMode());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // Only the base merge gets mergeMode; the three NanoTrak sections always merge with
            // MergeLoadedSettings, while mergeOption reaches all of them.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.NanoTrakControlModeSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        
        /// <summary>
        /// Convenience accessor for IO settings.
        /// </summary>
        /// <returns>IOSettings</returns>
        public IOSettings IO()
        {
            // Returns null if the section under this ID is absent or is not an IOSettings.
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakIOSettings) as IOSettings;
        }

        /// <summary>
        /// Convenience accessor for HVAmplifier settings.
        /// </summary>
        /// <returns>HVAmplifierSettings</returns>
        public HVAmplifierSettings HVAmplifier()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakHVAmplifierSettings) as HVAmplifierSettings;
        }

        /// <summary>
        /// Convenience accessor for ControlMode settings.
        /// </summary>
        /// <returns>ControlModeSettings</returns>
        public ControlModeSettings ControlMode()
        {
            return GetSettings(DeviceSettingsSectionIDs.NanoTrakControlModeSettings) as ControlModeSettings;
        }
    }
}
