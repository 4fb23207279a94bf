using System;
using System.Text;

using System.Xml;
using System.Linq;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /* + Implemented Settings + 
        Hardware Triggering Settings
        Dc Motor settings
        Encoder settings
    */

    /// <summary> Stores all the settings needed for operating the Benchtop DC Servo Motor.</summary>       
    public class BenchtopDCServoSettingsCollection : DCMotorSettingsCollection
    {
        /// <summary> Constructs the settings collection for this device.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is used when creating the settings manager and subsequent device.</remarks>
        public BenchtopDCServoSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // hardware triggering settings
            AddSettings(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings, new DCServoHardwareTriggeringSettings());
            // encoder settings
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());

        }
        /// <summary> Constructs the settings collection for this device from another settings collection.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is called by the Clone method.</remarks>
        public BenchtopDCServoSettingsCollection(DeviceSettingsDetails settingsState, BenchtopDCServoSettingsCollection source)
            : base(settingsState, source)
        {
        }
        /// <summary> Destructor </summary>
		~BenchtopDCServoSettingsCollection()
		{
		}
        /// <summary> Registers the device settings factory. This is used to construct a settings instance with the correct settings plugins.</summary>       
        /// <param name="deviceTypeId"> device type id to be registered.</param>
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // The factory delegate is keyed by device type ID, so registering this collection for
            // a type ID makes new settings for that type come from ConstructDeviceSettings.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }
        /// <summary> Contructs the settings instance with the correct settings plugins.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // Builds the DC motor base sections and then adds the triggering and encoder sections
            // with their default values.
            return new BenchtopDCServoSettingsCollection(settingsState);
        }
        /// <summary> Clones the settings instance.</summary>       
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Uses the copy constructor, so the sections of the clone come from the source through
            // the base constructor.
            return new BenchtopDCServoSettingsCollection(settingsState, this);
        }
        /// <summary> Read the settings for the device.</summary>       
        /// <remarks> This method is called by other factory methods and not directly for operating the device.</remarks>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);
                // Only the triggering section is read here; the encoder section added in the
                // constructor is never read in this method.
                HardwareTriggering().ReadSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and not rethrown, so the sections read before the error
                // keep their loaded values.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }
        /// <summary> Write the settings for the device.</summary>       
        /// <remarks> This method is called by other factory methods and not directly for operating the device.</remarks>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                // Only the triggering section is written here; the encoder section added in the
                // constructor is never written in this method.
                HardwareTriggering().WriteSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }
        /// <summary> Read the override settings for the device.</summary>       
        /// <param name="xmlElement">Xml Settings element.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                // Triggering overrides are read after the base overrides, in the same order as the
                // full read.
                HardwareTriggering().ReadOverrideSettings(xmlElement);
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }
        /// <summary> Write the override settings for the device.</summary>       
        /// <param name="xmlElement">Xml Settings element.</param>       
        /// <param name="defaultSettings">Default Settings.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                BenchtopDCServoSettingsCollection stageSettings = defaultSettings as BenchtopDCServoSettingsCollection;
                // Defaults of another collection type give nothing to compare against, so no
                // overrides are written at all.
                if (stageSettings == null)
                {
                    return;
                }
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                // Triggering values are written only where they differ from the triggering section
                // in the default collection.
                HardwareTriggering().WriteOverrideSettings(xmlElement, stageSettings.HardwareTriggering());
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex);
            }
        }
        /// <summary> Merges the XAML file settings with XML file settings ready to push onto the controller.</summary>
        /// <param name="deviceSettings">all device settings.</param>
        /// <param name="mergeOption">Policy to be applied when determining what setting to use when there is a conflict</param>
        /// <param name="mergeMode">control what settings are merged</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // Both added sections always merge in MergeLoadedSettings mode, whatever mergeMode the
            // caller passes.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary>  Helper method to get the StepperHardwareTriggeringSettings using related setting ID.</summary>
        public DCServoHardwareTriggeringSettings HardwareTriggering() { return GetSettings(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings) as DCServoHardwareTriggeringSettings; }
    }
}
