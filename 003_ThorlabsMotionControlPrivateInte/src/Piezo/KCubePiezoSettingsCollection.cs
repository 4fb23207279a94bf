/*
 * Builds and persists the settings collection for a KCube piezo device. The constructor adds an
 * MMI section, a trigger configuration section and a travel range section on top of what
 * PiezoDeviceSettingsCollection supplies. The static factory method lets DeviceSettingsManager
 * create this collection for a device type. Each read, write and override operation runs the base
 * part first and then the three sections in a fixed order, inside one try block that logs any
 * exception instead of throwing it. Adding a section needs a matching AddSettings call, an
 * accessor, and a line in every operation and in Merge.
 */
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class KCubePiezoSettingsCollection : PiezoDeviceSettingsCollection
    {
        /// <summary>
        /// Passes 75.0M to the base constructor and calls CreateHubInputMode before adding the
        /// three sections under their IDs.
        /// </summary>
        protected internal KCubePiezoSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, 75.0M)
        {
            CreateHubInputMode();
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KCubeMMISettings());            
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new KCubeTriggerConfigSettings());            
            AddSettings(DeviceSettingsSectionIDs.PiezoTravelRangeSettings, new PiezoTravelRangeSettings());            
        }

        /// <summary>
        /// Adds no sections of its own; whatever the new collection holds comes from the base copy
        /// constructor.
        /// </summary>
        protected internal KCubePiezoSettingsCollection(DeviceSettingsDetails settingsState, KCubePiezoSettingsCollection source)
            : base(settingsState, source)
        {
        }

        /// <summary>
        /// Registers ConstructDeviceSettings with the singleton manager as the factory for
        /// deviceTypeId.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubePiezoSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubePiezoSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// An exception from any step ends the sequence, so sections after the failing one are not
        /// read. The error is logged under event group 1073.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
                TravelRangeSettings().ReadSettings(xmlElement);                
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: " , ex);
            }
        }

        /// <summary>
        /// Uses the same order and failure handling as ReadSettings, logging under group 1074.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
                TravelRangeSettings().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: " , ex);
            }
        }


        /// <summary>
        /// Logs failures under group 1075.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                TravelRangeSettings().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: " , ex);
            }
        }

        /// <summary>
        /// The base part is always written first. If defaultSettings is not a
        /// KCubePiezoSettingsCollection, the method returns before writing the three sections;
        /// otherwise each section is given its counterpart in def.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                KCubePiezoSettingsCollection def = defaultSettings as KCubePiezoSettingsCollection;
                if (def == null)
                {
                    return;
                }
                MMISettings().WriteOverrideSettings(xmlElement, def.MMISettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, def.TriggerConfigSettings());
                TravelRangeSettings().WriteOverrideSettings(xmlElement, def.TravelRangeSettings());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: " , ex);
            }
        }

        /// <summary>
        /// The mergeMode argument reaches only the base merge; the three sections here always merge
        /// with MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);

            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoTravelRangeSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);            
        }

        /// <summary>
        /// Uses an `as` cast, so it returns null if the section under this ID is missing or of
        /// another type. The callers above would then throw inside their try blocks.
        /// </summary>
        public KCubeMMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KCubeMMISettings;
        }
        public KCubeTriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KCubeTriggerConfigSettings;
        }
        public PiezoTravelRangeSettings TravelRangeSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoTravelRangeSettings) as PiezoTravelRangeSettings;
        }        
    }
}
