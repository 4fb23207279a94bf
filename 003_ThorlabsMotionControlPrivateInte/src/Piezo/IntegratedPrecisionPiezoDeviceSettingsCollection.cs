using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    /// <summary>
    /// A collection of sections that contains the parameters used to configure an Integrated Precision Piezo device.
    /// </summary>
    /// <remarks>
    /// Use functions such as <see cref="ForceCalibrationFactor"/> for instance to get access to the settings in a collection,
    /// </remarks>
    public class IntegratedPrecisionPiezoDeviceSettingsCollection : PiezoDeviceSettingsCollection
    {
        /// <summary>
        /// Sections are registered by ID, and the accessor methods below look them up by the same
        /// IDs, so an ID changed here must also change in the matching accessor and in Merge.
        /// </summary>
        protected internal IntegratedPrecisionPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, 140)
        {

            // Sizes the PID constants array to two numbered sub sections.
            uint numberSettingsArrays = 2; // used in situations where there may be more than one PID settings array

            // add sections that are not shared with the parent class
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KCubeMMISettings());
            AddSettings(DeviceSettingsSectionIDs.PiezoIOSettings, new IOSettings());
            // Registered as KCubeStrainGaugeTriggerConfigSettings under KCubeTriggerConfig;
            // TriggerConfigSettings casts with as, so registering another type here makes it
            // return null.
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new KCubeStrainGaugeTriggerConfigSettings());

            // add a section that will contain sub sections that are numbered (there can be as many of them as needed)
            AddSettings(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, new PIDConstSettingsArray(numberSettingsArrays));
            // One PID criteria sub section is created, with index 64.
            List<byte> PIDCriteriaSettingsIndex = new List<byte>
            {
                64
            };

            AddSettings(DeviceSettingsSectionIDs.PIDCriteriaSettingsArray, new PIDCriteriaSettingsArray(PIDCriteriaSettingsIndex));
        }

        /// <summary>
        /// Copy constructor used by Clone; the sections come from the base class copy of source, so
        /// nothing is added here.
        /// </summary>
        protected internal IntegratedPrecisionPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState
             , PiezoDeviceSettingsCollection source)
            : base(settingsState, source)
        {
        }

        /// <summary>
        /// Base sections are read first, then the sections this class adds. Any exception is logged
        /// and swallowed, so sections after the failing one stay unread and the caller is not told.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);

                // since MMISettings is a KCubeDeviceSettings with supporting profiles, which used to be a different format than basic KCubeDeviceSettings,
                // we use a different node name
                MMISettings().ReadSettings(xmlElement);

                // The read order differs from the write order for trigger and IO sections; each
                // section reads its own element by name, so the order of elements in the file does
                // not matter.
                TriggerConfigSettings().ReadSettings(xmlElement);
                IOSettings().ReadSettings(xmlElement);
                PIDConstSettingsArray().ReadSettings(xmlElement);
                PIDCriteriaSettingsArray().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        /// <summary>
        /// An exception is logged and not rethrown, so a partial write can leave the XML with only
        /// the sections written before the failure.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // write the base class settings
                base.WriteSettings(xmlElement);

                // write the derived class settings
                MMISettings().WriteSettings(xmlElement);
                IOSettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
                PIDConstSettingsArray().WriteSettings(xmlElement);
                PIDCriteriaSettingsArray().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Failures here log the same "ReadSettings failed" message as ReadSettings but under their
        /// own event group.
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);

                MMISettings().ReadOverrideSettings(xmlElement);
                IOSettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                PIDConstSettingsArray().ReadOverrideSettings(xmlElement);
                PIDCriteriaSettingsArray().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", ex);
            }
        }


        /// <summary>
        /// Returns without writing anything, not even base sections, when the defaults are not the
        /// same collection type.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                IntegratedPrecisionPiezoDeviceSettingsCollection settings = defaultSettings as IntegratedPrecisionPiezoDeviceSettingsCollection;
                if (settings == null)
                {
                    return;
                }
                // The created collection is not used by the rest of this method.
                KCubeStrainGaugeSettingsCollection kCubeDefaultSettings = new KCubeStrainGaugeSettingsCollection(DeviceSettingsDetails); // create a default source settings
               
                // write the base class overriden settings
                base.WriteOverrideSettings(xmlElement, defaultSettings);

                // write the derived class settings
                MMISettings().WriteOverrideSettings(xmlElement, settings.MMISettings());
                IOSettings().WriteOverrideSettings(xmlElement, settings.IOSettings());
                // Each section writes overrides against the matching section of the defaults
                // collection, so both collections must hold the same section types under the same
                // IDs.
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, settings.TriggerConfigSettings());
                PIDConstSettingsArray().WriteOverrideSettings(xmlElement, settings.PIDConstSettingsArray());
                PIDCriteriaSettingsArray().WriteOverrideSettings(xmlElement, settings.PIDCriteriaSettingsArray());
            }
            catch (Exception ex)
            {
                // Uses the same event group and message as WriteSettings, so log entries from the
                // two methods are indistinguishable.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }


        /// <summary>
        /// The sections this class adds always merge with MergeLoadedSettings, whatever mergeMode
        /// was passed; only the base call honours mergeMode.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoIOSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PIDCriteriaSettingsArray, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections <see cref="ForceCalibrationSettings"/>.
        /// </summary>
        public ForceCalibrationSettings ForceCalibrationFactor()
        {
            // Returns null when the section is missing or not a ForceCalibrationSettings; it is
            // not added in this class, so it relies on the base collection.
            return GetSettings(DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings) as ForceCalibrationSettings;
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections <see cref="IOSettings"/>.
        /// </summary>
        public IOSettings IOSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoIOSettings) as IOSettings;
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections <see cref="KCubeStrainGaugeTriggerConfigSettings"/>.
        /// </summary>
        public KCubeStrainGaugeTriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KCubeStrainGaugeTriggerConfigSettings;
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections KCUBE_MMI (Motor Parameters).
        /// </summary>
        public KCubeMMISettings MMISettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KCubeMMISettings;
        }

        #region Constructor Registration

        //
        // Call RegisterDeviceSettingsFactory when a new DeviceSettings collection is created.
        // This usually goes in the static constructor of the settings collection 
        // but the UI libraries for older products may need to register here.
        //
        // Note: This can be called multiple times to register different device types/subtypes
        //       if the settings are the same.
        //
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Can be called for several device type IDs; every one maps to the same factory.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory((deviceTypeId), ConstructDeviceSettings);
        }

        /// <summary>
        ///
        /// Used to construct derived DeviceSettings classes that get registered with the manager
        /// when a DeviceSettings object of that real type is needed, e.g. IntegratedPrecisionPiezoDeviceSettingsCollection.
        ///
        /// </summary>
        /// <param name="settingsState">
        /// The state of the device settings, including UseFileSettings.
        /// </param>
        /// <returns>
        /// A new instance of the class, eg. IntegratedPrecisionPiezoDeviceSettingsCollection
        /// </returns>
        ///
        /// <remarks>
        /// You can use this as a guide, but all of the device settings classes have the same logic.
        /// </remarks>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new IntegratedPrecisionPiezoDeviceSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new IntegratedPrecisionPiezoDeviceSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections <see cref="PIDConstSettingsArray"/>.
        /// </summary>
        public PIDConstSettingsArray PIDConstSettingsArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.PiezoPIDConstantsSettingsArray) as PIDConstSettingsArray;
        }

        /// <summary>
        /// An abstraction providing a convenient way to get this collections <see cref="PIDCriteriaSettingsArray"/>.
        /// </summary>
        public PIDCriteriaSettingsArray PIDCriteriaSettingsArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.PIDCriteriaSettingsArray) as PIDCriteriaSettingsArray;
        }

        #endregion
    }
}
