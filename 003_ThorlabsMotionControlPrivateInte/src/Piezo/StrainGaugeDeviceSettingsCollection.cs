/*
 * Abstract base for strain gauge settings collections. Its constructor adds display, display mode,
 * analog output and force-calibration sections. Each read, write and override method resets
 * InternalVersion to 0, calls the DeviceSettings step where it has one, and then walks the four
 * sections in that order, logging and swallowing any exception. WriteOverrideSettings and Merge
 * make no base call, so only these four sections take part in them. Merge takes every section from
 * the loaded settings regardless of the mergeMode argument. Concrete subclasses such as the T-Cube
 * strain gauge collection supply registration and cloning.
 */
using System;
using System.Linq;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo
{
    public abstract class StrainGaugeDeviceSettingsCollection : DeviceSettings
    {
        #region Construction
        /// <summary>
        /// Force calibration is built with true here, while both benchtop piezo collections build
        /// it with false.
        /// </summary>
        protected internal StrainGaugeDeviceSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState) 
        {
            // Display setting 
            AddSettings(Internal.DeviceSettingsSectionIDs.PiezoDisplaySettings, new DisplaySettings()); 

            // Display Mode 
            AddSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeDisplayModeSetting, new DisplayModeSetting());

            // Analog output
            AddSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeAnalogOutputSettings, new AnalogOutputSettings());

            // Initialise so the CalibrationFactor has valid values 
            AddSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, new ForceCalibrationSettings(true));
        }

        /// <summary>
        /// The base call passes (source, settingsState), the reverse of the argument order in the
        /// piezo subclasses' base calls. No sections are added here, so the contents come from what
        /// DeviceSettings takes from source.
        /// </summary>
        protected internal StrainGaugeDeviceSettingsCollection(DeviceSettingsDetails settingsState, StrainGaugeDeviceSettingsCollection source)
            : base(source, settingsState) { }

        ~StrainGaugeDeviceSettingsCollection()
        {
        }
        #endregion

        #region Read/Write Settings 
        /// <summary>
        /// Read the settings from the xml element into the collection settings.
        /// </summary>        
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Setting this before the base read means the base step always sees 0. The other
                // three read and write methods do the same before touching any section.
                InternalVersion = 0;

                base.ReadSettings(xmlElement);
                Display().ReadSettings(xmlElement);
                DisplayMode().ReadSettings(xmlElement);
                AnalogOutput().ReadSettings(xmlElement);
                // If any accessor returned null, the call would throw and the remaining sections
                // would be skipped, with the exception logged below.
                ForceCalibrationFactor().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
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
                InternalVersion = 0;

                base.WriteSettings(xmlElement);
                Display().WriteSettings(xmlElement);
                DisplayMode().WriteSettings(xmlElement);
                AnalogOutput().WriteSettings(xmlElement);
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
                InternalVersion = 0;

                // Only this override reader and the two plain read and write methods call the
                // base; WriteOverrideSettings below does not.
                base.ReadOverrideSettings(xmlElement);
                
                Display().ReadOverrideSettings(xmlElement);
                DisplayMode().ReadOverrideSettings(xmlElement);
                AnalogOutput().ReadOverrideSettings(xmlElement);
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
                InternalVersion = 0;

                // A default of another type, or null, leaves the element untouched apart from the
                // InternalVersion reset above. With no base call, only the four sections here are
                // ever written as overrides.
                StrainGaugeDeviceSettingsCollection tCubeStrainGaugeDefaultSettings = defaultSettings as StrainGaugeDeviceSettingsCollection;
                if(tCubeStrainGaugeDefaultSettings == null)
                {
                    return;
                }

                Display().WriteOverrideSettings(xmlElement, tCubeStrainGaugeDefaultSettings.Display());
                DisplayMode().WriteOverrideSettings(xmlElement, tCubeStrainGaugeDefaultSettings.DisplayMode());
                AnalogOutput().WriteOverrideSettings(xmlElement, tCubeStrainGaugeDefaultSettings.AnalogOutput());
                ForceCalibrationFactor().WriteOverrideSettings(xmlElement, tCubeStrainGaugeDefaultSettings.ForceCalibrationFactor());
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
            // Display setting (merge in loaded settings)
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.PiezoDisplaySettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Display Mode (merge in LOADED settings - same as APT 1.0.2) 
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.StrainGaugeDisplayModeSetting, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Analog output (merge in loaded settings)
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.StrainGaugeAnalogOutputSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);

            // Force calibration settings (merge in loaded settings)
            MergeSettings(deviceSettings, mergeOption, Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings, Internal.DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion

        #region Collection setting accessors

        /// <summary>
        /// Each accessor looks up its section by id and casts it with as, giving null when the
        /// section is absent or of another type.
        /// </summary>
        public DisplaySettings Display()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.PiezoDisplaySettings) as DisplaySettings;
        }

        public DisplayModeSetting DisplayMode()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeDisplayModeSetting) as DisplayModeSetting;
        }
        
        public ForceCalibrationSettings ForceCalibrationFactor()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeForceCalibrationSettings) as ForceCalibrationSettings;
        }
        
        public AnalogOutputSettings AnalogOutput()
        {
            return GetSettings(Internal.DeviceSettingsSectionIDs.StrainGaugeAnalogOutputSettings) as AnalogOutputSettings;
        }   
        #endregion
     }
}
