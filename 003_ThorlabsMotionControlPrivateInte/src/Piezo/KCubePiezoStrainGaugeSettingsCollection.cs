/*
 * Groups the settings sections of a strain-gauge piezo K-Cube into one collection and makes it
 * known to the device settings manager. The first constructor adds four sections under section
 * IDs, and the typed accessors fetch them back by the same IDs. Each read, write, override and
 * merge call runs the base collection's version first, then passes the same XML element to the
 * sections in a fixed order: MMI, trigger config, IO, then travel range. Exceptions in the XML
 * paths are logged under an event group ID and are not rethrown.
 */
using System;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using System.Xml;


using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{

    public class KCubePiezoStrainGaugeSettingsCollection : PiezoDeviceSettingsCollection
    {
        /// <summary>
        /// Each section must be added under the ID its accessor looks up; if the two differ, the
        /// accessor returns null, and the read and write calls that use it fail inside their try
        /// blocks.
        /// </summary>
        protected internal KCubePiezoStrainGaugeSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, (decimal) 75.0)
        {


            AddSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeMMI, new KCubePiezoStrainGaugeMMISettings());
            AddSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeTriggerConfig, new KCubePiezoStrainGaugeTriggerConfigSettings());
            AddSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeIOSettings, new KCubePiezoStrainGaugeIOSettings());
            AddSettings(DeviceSettingsSectionIDs.PiezoTravelRangeSettings, new PiezoTravelRangeSettings());
        }

        /// <summary>
        /// Adds no sections itself, unlike the other constructor; the copy's sections depend on
        /// what the base constructor takes from source.
        /// </summary>
        protected internal KCubePiezoStrainGaugeSettingsCollection(DeviceSettingsDetails settingsState, KCubePiezoStrainGaugeSettingsCollection source)
            : base(settingsState, source)
        {
        }

        /// <summary>
        /// After this call the manager can build this collection for the given device type ID
        /// through ConstructDeviceSettings.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubePiezoStrainGaugeSettingsCollection(settingsState);
        }

        /// <summary>
        /// Builds the clone with the copy constructor, so it carries the new settingsState but
        /// takes everything else from this collection.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubePiezoStrainGaugeSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// One try block covers every step, so an exception in the base read or in any section
        /// stops the sections after it; those sections keep their earlier values, and the error is
        /// logged under group 1073.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
                IOSettings().ReadSettings(xmlElement);
                TravelRangeSettings().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
                IOSettings().WriteSettings(xmlElement);
                TravelRangeSettings().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        /// <summary>
        /// Follows the same order and stop-on-first-exception rule as ReadSettings, but logs under
        /// group 1075; its message text still says ReadSettings.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                IOSettings().ReadOverrideSettings(xmlElement);
                TravelRangeSettings().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }

        /// <summary>
        /// The base part is written before the type check. If defaultSettings is null or of another
        /// type, the method returns early and no section overrides are written. Otherwise each
        /// section writes its overrides against the matching section in the default collection.
        /// Errors are logged under group 1074, the same group WriteSettings uses.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                base.WriteOverrideSettings(xmlElement, defaultSettings);

                KCubePiezoStrainGaugeSettingsCollection defaultKCube = defaultSettings as KCubePiezoStrainGaugeSettingsCollection;

                if (defaultKCube == null)
                {
                    return;
                }

                MMISettings().WriteOverrideSettings(xmlElement, defaultKCube.MMISettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, defaultKCube.TriggerConfigSettings());
                IOSettings().WriteOverrideSettings(xmlElement, defaultKCube.IOSettings());
                TravelRangeSettings().WriteOverrideSettings(xmlElement, defaultKCube.TravelRangeSettings());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }


        // Merge device settings
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption,
            DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // The mergeMode argument reaches only the base merge. Each of the four sections is
            // always merged with MergeLoadedSettings, whatever mode the caller passes.
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // Merge all the settings sections.
            //
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoStrainGaugeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoStrainGaugeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoStrainGaugeIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoTravelRangeSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }


        /// <summary>
        /// Because of the as cast, this and the other accessors return null when no section is
        /// stored under the ID or the stored section has another type.
        /// </summary>
        public KCubePiezoStrainGaugeMMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeMMI) as KCubePiezoStrainGaugeMMISettings;
        }

        public KCubePiezoStrainGaugeTriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeTriggerConfig) as KCubePiezoStrainGaugeTriggerConfigSettings;
        }
        public KCubePiezoStrainGaugeIOSettings IOSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoStrainGaugeIOSettings) as KCubePiezoStrainGaugeIOSettings;
        }
        public PiezoTravelRangeSettings TravelRangeSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoTravelRangeSettings) as PiezoTravelRangeSettings;
        }

    }

}
