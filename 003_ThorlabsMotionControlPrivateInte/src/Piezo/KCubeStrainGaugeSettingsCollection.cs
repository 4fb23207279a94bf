/*
 * Builds and persists the settings collection for a KCube strain gauge device, adding strain gauge
 * versions of the MMI and trigger configuration sections to StrainGaugeDeviceSettingsCollection.
 * The sections are stored under the same KCubeMMI and KCubeTriggerConfig IDs that the piezo
 * collection uses, but with different types, so the typed accessors work only on the collection
 * that created them. Each operation handles the base part first, then MMI, then trigger
 * configuration, and logs any exception rather than rethrowing it.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class KCubeStrainGaugeSettingsCollection : StrainGaugeDeviceSettingsCollection
    {
        /// <summary>
        /// Unlike the piezo collection, passes only settingsState to the base and adds just two
        /// sections.
        /// </summary>
        protected internal KCubeStrainGaugeSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KCubeStrainGaugeMMISettings());
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new KCubeStrainGaugeTriggerConfigSettings());
        }

        /// <summary>
        /// Relies entirely on the base copy constructor; no sections are added here.
        /// </summary>
        protected internal KCubeStrainGaugeSettingsCollection(DeviceSettingsDetails settingsState, KCubeStrainGaugeSettingsCollection source)
            : base(settingsState, source)
        {
        }

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        /// <summary>
        /// Matches the factory signature that RegisterDeviceSettingsFactory expects and returns a
        /// newly constructed collection.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeStrainGaugeSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubeStrainGaugeSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// If MMISettings throws or returns null, the trigger configuration is not read. The
        /// exception is logged under group 1073.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " , ex);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: " , ex);
            }
        }


        /// <summary>
        /// Reads override values in the same order, logging failures under group 1075.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: " , ex);
            }
        }

        /// <summary>
        /// Returns after the base write when defaultSettings is not a
        /// KCubeStrainGaugeSettingsCollection, so no per-section overrides are written in that
        /// case.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                KCubeStrainGaugeSettingsCollection def = defaultSettings as KCubeStrainGaugeSettingsCollection;
                if (def == null)
                {
                    return;
                }
                MMISettings().WriteOverrideSettings(xmlElement, def.MMISettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, def.TriggerConfigSettings());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: " , ex);
            }
        }

        /// <summary>
        /// The caller's mergeMode is used only by the base merge; both sections here always merge
        /// with MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);            
        }

        public KCubeStrainGaugeMMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KCubeStrainGaugeMMISettings;
        }
        /// <summary>
        /// Returns null if the trigger section is absent or is not the strain gauge type.
        /// </summary>
        public KCubeStrainGaugeTriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KCubeStrainGaugeTriggerConfigSettings;
        }
    }
}
