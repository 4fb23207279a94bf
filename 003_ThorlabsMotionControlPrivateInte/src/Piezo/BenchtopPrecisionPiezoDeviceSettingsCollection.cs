/*
 * Builds and persists the settings collection for a benchtop precision piezo device type, adding
 * force-calibration, IO, notch and PID-constant sections on top of the piezo collection. Reads,
 * writes and override handling call the base first and then each added section in a fixed order.
 * They run inside a try block that logs and swallows any exception, so a failure silently skips
 * the sections after it. Merge takes a different route: it skips the base merge, takes three added
 * sections from the loaded settings, and copies only the Stage value of the PID constants.
 * Instances come from ConstructDeviceSettings after RegisterDeviceSettingsFactory hands it to the
 * settings manager, or from Clone.
 */
using System;
using System.Linq;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public class BenchtopPrecisionPiezoDeviceSettingsCollection : PiezoDeviceSettingsCollection
    {
        #region Construction

        /// <summary>
        /// Passes decimal 150 to the base where the other piezo collections pass 75. Sections are
        /// then added in the order feedback loop, force calibration, IO, notch, PID constants.
        /// </summary>
        protected internal BenchtopPrecisionPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            :base(settingsState, 150m) 
        {     
            CreateFeedbackLoopSettings();   

            // Force calibration 
            // Initialise so the CalibrationFactor has valid values 
            AddSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, new ForceCalibrationSettings(false));

            // Piezo IO
            AddSettings(Internal.DeviceSettingsSectionIDs.PiezoIOSettings, new IOSettings());

            // Piezo Notch
            AddSettings(Internal.DeviceSettingsSectionIDs.PiezoNotchSettings, new NotchParamsSettings());

            // Piezo PID Const
            AddSettings(Internal.DeviceSettingsSectionIDs.PiezoPIDConstSettings, new PIDConstSettings());

        }

        /// <summary>
        /// Accepts any piezo collection as its source, although Clone only passes this type. No
        /// sections are added here, so the contents come from what the base constructor takes from
        /// source.
        /// </summary>
        protected internal BenchtopPrecisionPiezoDeviceSettingsCollection(DeviceSettingsDetails settingsState, PiezoDeviceSettingsCollection source)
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
                // Every read and write method below walks the sections in the order force
                // calibration, PID constants, IO, notch, which differs from the construction
                // order.
                ForceCalibrationFactor().ReadSettings(xmlElement);
                PIDConstSettings().ReadSettings(xmlElement);
                IOSettings().ReadSettings(xmlElement);
                NotchParamsSettings().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // An exception in one section stops the later sections from being read. It is
                // logged under group 1073 and not rethrown.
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
                PIDConstSettings().WriteSettings(xmlElement);
                IOSettings().WriteSettings(xmlElement);
                NotchParamsSettings().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // Logged under group 1074; as with reading, any section after the failing one is
                // left unwritten in the element.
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
                PIDConstSettings().ReadOverrideSettings(xmlElement);
                IOSettings().ReadOverrideSettings(xmlElement);
                NotchParamsSettings().ReadOverrideSettings(xmlElement);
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
                // Each section's override is written against the matching section of the default,
                // so the default must be this same type. Otherwise nothing is written at all, base
                // sections included.
                BenchtopPrecisionPiezoDeviceSettingsCollection tCubePiezoDefaultSettings = defaultSettings as BenchtopPrecisionPiezoDeviceSettingsCollection;
                if (tCubePiezoDefaultSettings == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);                
                ForceCalibrationFactor().WriteOverrideSettings(xmlElement, tCubePiezoDefaultSettings.ForceCalibrationFactor());
                PIDConstSettings().WriteOverrideSettings(xmlElement, tCubePiezoDefaultSettings.PIDConstSettings());
                IOSettings().WriteOverrideSettings(xmlElement, tCubePiezoDefaultSettings.IOSettings());
                NotchParamsSettings().WriteOverrideSettings(xmlElement, tCubePiezoDefaultSettings.NotchParamsSettings());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), @"WriteSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Merge with the collections and use the loaded settings 
        /// </summary>        
        public override void Merge(DeviceSettings deviceSettings, Internal.DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, Internal.DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            //No base call.

            // Force calibration settings are always merged from the loaded settings
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Piezo IO settings are always merged from the loaded settings
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.PiezoIOSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Piezo Notch settings are always merged from the loaded settings
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.PiezoNotchSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Because the base merge is never called, sections created by the base constructor are
            // not merged here, and the mergeMode argument is unused. PID constants are not merged
            // as a whole. When the source is a precision collection, only Stage is copied and the
            // other PID values stay as they are; any other source type leaves them unchanged.
            BenchtopPrecisionPiezoDeviceSettingsCollection tCubeStrainGaugeDeviceSettings = deviceSettings as BenchtopPrecisionPiezoDeviceSettingsCollection;
            if (tCubeStrainGaugeDeviceSettings != null)
            {
                // copy Stage only. 

                PIDConstSettings().Stage = tCubeStrainGaugeDeviceSettings.PIDConstSettings().Stage;
            }
        }

        #endregion

        #region Collection setting accessors

        /// <summary>
        /// Each accessor looks up its section by id and casts it with as, giving null if the
        /// section is absent or of another type. The read and write methods above depend on all
        /// four sections being present.
        /// </summary>
        public ForceCalibrationSettings ForceCalibrationFactor()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings) as ForceCalibrationSettings;
        }
        public IOSettings IOSettings()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.PiezoIOSettings) as IOSettings;
        }
        public NotchParamsSettings NotchParamsSettings()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.PiezoNotchSettings) as NotchParamsSettings;
        }

        public PIDConstSettings PIDConstSettings()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.PiezoPIDConstSettings) as PIDConstSettings;
        }
  
        #endregion
            
        #region registration and clone

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BenchtopPrecisionPiezoDeviceSettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Uses the copy constructor, so the clone gets its sections from this instance rather
            // than fresh defaults.
            return new BenchtopPrecisionPiezoDeviceSettingsCollection(settingsState, this);
        }

        #endregion
    }
}
