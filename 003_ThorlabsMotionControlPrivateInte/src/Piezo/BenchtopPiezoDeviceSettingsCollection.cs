/*
 * Builds and persists the settings collection for a benchtop piezo device type. It extends the
 * piezo collection with a force-calibration section and carries that section through reading,
 * writing, override handling and merging. Instances come from ConstructDeviceSettings once
 * RegisterDeviceSettingsFactory has handed it to the settings manager for a device type id, or
 * from Clone. Each read and write method runs the base step first and then the force-calibration
 * section, inside a try block that logs any exception under a group id instead of rethrowing it.
 */
using System;
using System.Linq;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class BenchtopPiezoDeviceSettingsCollection : PiezoDeviceSettingsCollection
    {
        #region Construction

        /// <summary>
        /// Hands a fixed decimal 75 to the piezo base constructor; the precision variant passes
        /// 150, and the T-Cube piezo passes 75 with a hub input section in place of the feedback
        /// loop and force sections.
        /// </summary>
        protected internal BenchtopPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            :base(settingsState, 75m) 
        {     
            CreateFeedbackLoopSettings();   

            // Force calibration 
            // Initialise so the CalibrationFactor has valid values
            AddSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, new ForceCalibrationSettings(false));
        }

        /// <summary>
        /// Copy path used by Clone: no sections are added here, so the contents come entirely from
        /// what the base constructor takes from source.
        /// </summary>
        protected internal BenchtopPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState, BenchtopPiezoDeviceSettingsCollection source)
            : base(settingsState, source) { }
        #endregion

        #region Read/Write Settings 
        
        /// <summary>
        /// Read the settings from the xml element into the collection settings.
        /// </summary>        
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
                // Runs after the base sections. If the force section were missing, the as-cast in
                // ForceCalibrationFactor would yield null, this call would throw, and the catch
                // below would log it.
                ForceCalibrationFactor().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // Failures are logged under group 1073 and swallowed, so the caller sees no
                // exception, and any section after the failing one keeps its previous values.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), @"ReadSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Write the settings from the collection to the xml element
        /// </summary>        
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                ForceCalibrationFactor().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), @"WriteSettings failed: ", ex);
            }
       }

        /// <summary>
        /// Read the override settings from an xml element 
        /// </summary>        
        /// <param name="xmlElement"></param>        
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                ForceCalibrationFactor().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), @"ReadSettings failed: ", ex);
            }
       }

        /// <summary>
        /// Save the settings from the collection to an xml element as override settings 
        /// </summary>        
        /// <param name="xmlElement"></param>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // A default of any other type, or null, makes the method return before it writes
                // anything, base sections included, because each section's override is computed
                // against the matching section of the default.
                BenchtopPiezoDeviceSettingsCollection tCubePiezoDefaultSettings = defaultSettings as BenchtopPiezoDeviceSettingsCollection;
                if (tCubePiezoDefaultSettings == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);                
                ForceCalibrationFactor().WriteOverrideSettings(xmlElement, tCubePiezoDefaultSettings.ForceCalibrationFactor());
            }
            catch (System.Exception ex)
            {
                // Uses the same group 1074 and message text as WriteSettings, so the log does not
                // tell the two write paths apart.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), @"WriteSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Merge with the collections and use the loaded settings 
        /// </summary>        
        public override void Merge(DeviceSettings deviceSettings, Internal.DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, Internal.DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // The caller's mergeMode reaches only the base sections; the force section below
            // ignores it.
            base.Merge(deviceSettings, mergeOption, mergeMode);

            // Force calibration settings are always merged from the loaded settings
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        #endregion

        #region Collection setting accessors

        public ForceCalibrationSettings ForceCalibrationFactor()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings) as ForceCalibrationSettings;
        }

        #endregion
            
        #region registration and clone

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BenchtopPiezoDeviceSettingsCollection(settingsState);
        }

        /// <summary>
        /// Goes through the copy constructor, so the new collection's sections come from this one
        /// rather than being built fresh with defaults.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new BenchtopPiezoDeviceSettingsCollection(settingsState, this);
        }

        #endregion
    }
}
