using System;
using System.Text;

using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /* + Implemented Settings + 
        Stepper Hardware Triggering Settings
        Joystick settings
        Stepper Motor settings
        PID Encoder
        Encoder settings
    */

    /// <summary> Stores all the settings needed for operating the Benchtop Stepper Motor controller.</summary>       
    public class BenchtopStepperMotorSettingsCollection : StepperMotorSettingsCollection
    {
        /// <summary> Constructs the settings collection for this device.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is used when creating the settings manager and subsequent device.</remarks>
        public BenchtopStepperMotorSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Settings for physical drive and stepper motor
            AddSettings(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings, new StepperMotorHardwareTriggeringSettings());
            // The joystick section starts with a preferred velocity of 2.0 and an acceleration of
            // 10.0.
            AddSettings(DeviceSettingsSectionIDs.JoystickSettings, new JoystickSettings(new Decimal(2.0), new Decimal(10.0)));  // preferred velocity and acceleration
            // The PID encoder section is added here, yet the read, write and override paths still
            // check it for null before use.
            AddSettings(DeviceSettingsSectionIDs.PIDEncoderSettings, new PIDLoopEncoderSettings());
            // encoder settings
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
        }
        /// <summary> Constructs the settings collection for this device from another settings collection.</summary>       
        /// <param name="settingsState">Structure that contains the information required to create a settings manager.</param>
        /// <remarks> This constructor is called by the Clone method.</remarks>
        public BenchtopStepperMotorSettingsCollection(DeviceSettingsDetails settingsState, BenchtopStepperMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }
        /// <summary> Destructor</summary>
		~BenchtopStepperMotorSettingsCollection()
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
        /// <summary> Constructs the settings instance with the parameter supplied.</summary>       
        /// <param name="settingsState">Structure that contains the information that the BenchtopStepperMotorSettings requires.</param>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // Builds the stepper base sections and then adds the triggering, joystick, PID encoder
            // and encoder sections with their default values.
            return new BenchtopStepperMotorSettingsCollection(settingsState);
        }
        /// <summary> Clones the settings collection using the supplied parameter.</summary>       
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Uses the copy constructor, so the sections of the clone come from the source through
            // the base constructor.
            return new BenchtopStepperMotorSettingsCollection(settingsState, this);
        }
        /// <summary>  Read the settings for the BenchtopStepperMotor collection</summary>       
        /// <remarks> This method is called by other factory methods.</remarks>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                  base.ReadSettings(xmlElement);
                  // Load up the hardware triggering settings
                  HardwareTriggering().ReadSettings(xmlElement);
                  // Joystick defaults are checked against the physical settings before the
                  // joystick XML is read, so the base sections must be read first and values
                  // loaded from XML are not changed by this check.
                  Joystick().VerifyDefaults(Physical());
                  // Load up the joystick settings
                  Joystick().ReadSettings(xmlElement);
                  // Only a section of type PIDLoopEncoderSettings is used; a missing one, or one
                  // of another type, is skipped.
                  if (PIDLoopEncoder() != null)
                  {
                    PIDLoopEncoder().ReadSettings(xmlElement);
                  }
                  // Drive-array velocities are checked last, after every section has been loaded.
                  ValidateDriveArrayVelocities();
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and not rethrown, so the sections read before the error
                // keep their loaded values.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }
        /// <summary> Write the settings for the BenchtopStepperMotor collection.</summary>       
        /// <remarks> This method is called by other factory methods and not directly for operating the device.</remarks>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                // The encoder section added in the constructor is not written here.
                HardwareTriggering().WriteSettings(xmlElement);        
                // Save the joystick settings
                Joystick().WriteSettings(xmlElement);
                // Only a section of type PIDLoopEncoderSettings is written; a missing one, or one
                // of another type, is skipped.
                if (PIDLoopEncoder() != null)
                {
                    PIDLoopEncoder().WriteSettings(xmlElement);
                }
            }
            catch (System.Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex);
            }
        }
        /// <summary> Read the override settings for the BenchTop Stepper Motor</summary>       
        /// <param name="xmlElement">Settings to read into the motorSettings.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                HardwareTriggering().ReadOverrideSettings(xmlElement);
                Joystick().ReadOverrideSettings(xmlElement);
                // Only a section of type PIDLoopEncoderSettings is read; a missing one, or one of
                // another type, is skipped.
                if (PIDLoopEncoder() != null)
                {
                    PIDLoopEncoder().ReadOverrideSettings(xmlElement);
                }
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex);
            }
        }
        /// <summary> Write the override settings for the BenchTop Stepper Motor</summary>       
        /// <param name="xmlElement">Settings to overwrite the motorSettings.</param>       
        /// <param name="defaultSettings">Default Settings.</param>       
        /// <remarks> This method writes the various settings incorporated in the plugin.</remarks>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                BenchtopStepperMotorSettingsCollection stageSettings = defaultSettings as BenchtopStepperMotorSettingsCollection;
                // Defaults of another collection type give nothing to compare against, so no
                // overrides are written at all.
                if (stageSettings == null)
                {
                    return;
                }
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                HardwareTriggering().WriteOverrideSettings(xmlElement, stageSettings.HardwareTriggering());
                Joystick().WriteOverrideSettings(xmlElement, stageSettings.Joystick());
                if (PIDLoopEncoder() != null)
                {
                    // The null check is made only on this collection's section, not on the PID
                    // encoder section of the default collection.
                    PIDLoopEncoder().WriteOverrideSettings(xmlElement, stageSettings.PIDLoopEncoder());
                }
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
            // All four added sections always merge in MergeLoadedSettings mode, whatever mergeMode
            // the caller passes.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.JoystickSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PIDEncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary>  Helper method to get the StepperHardwareTriggeringSettings using related setting ID.</summary>
        public StepperMotorHardwareTriggeringSettings HardwareTriggering() { return GetSettings(DeviceSettingsSectionIDs.StepperHardwareTriggeringSettings) as StepperMotorHardwareTriggeringSettings; }
        /// <summary>  Helper method to get the JoystickSettings using related setting ID.</summary>
        public JoystickSettings Joystick() { return GetSettings(DeviceSettingsSectionIDs.JoystickSettings) as JoystickSettings; }
        /// <summary>  Helper method to get the PIDLoop settings using related setting ID.</summary>
        public PIDLoopEncoderSettings PIDLoopEncoder() { return GetSettings(DeviceSettingsSectionIDs.PIDEncoderSettings) as PIDLoopEncoderSettings; }

    }
}
