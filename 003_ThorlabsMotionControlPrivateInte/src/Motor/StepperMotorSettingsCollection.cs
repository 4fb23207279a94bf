/*
 * Holds the settings sections for a stepper motor device: base motor sections plus button, stepper
 * velocity profile and calibration sections. The constructor adds the three extra sections by ID,
 * and the accessors at the end fetch them back by the same IDs. Reading, writing and override
 * handling call the base class first and then the three sections in one order, inside a try block
 * that logs errors instead of throwing. Merge sends the caller's mode only to the base class and
 * merges its own sections with MergeLoadedSettings.
 */
using System;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class StepperMotorSettingsCollection : MotorDeviceSettingsCollection
    {
        /// <summary>
        /// The physical section here is a ThorlabsMotorPhysicalSettings, and false is passed to the
        /// base where the brushless collection passes true.
        /// </summary>
        public StepperMotorSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
        {
#pragma warning disable 0618
            AddSettings(DeviceSettingsSectionIDs.ButtonSettings, new ButtonSettings());
            AddSettings(DeviceSettingsSectionIDs.StepperVelocityProfileSetting, new StepperVelocityProfileSettings());
            AddSettings(DeviceSettingsSectionIDs.CalibrationData, new CalibrationSettings());
#pragma warning restore 0618
        }

        public StepperMotorSettingsCollection(DeviceSettingsDetails settingsState, StepperMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~StepperMotorSettingsCollection()
        {
        }

        /// <summary>
        /// Builds a copy through the source-taking constructor, which adds no sections of its own.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new StepperMotorSettingsCollection(settingsState, this);
        }

        //Read XML settings and store them in _SettingsList
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // A failure in one section skips the sections after it, keeps the ones already read,
            // and is logged rather than rethrown.
            try
            {
                base.ReadSettings(xmlElement);

                StepperVelocityProfile().ReadSettings(xmlElement);
                Calibration().ReadSettings(xmlElement);

                Button().ReadSettings(xmlElement);

                // Runs only after the velocity profile, calibration and button sections are all
                // loaded.
                ValidateDriveArrayVelocities();
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        //Write the default settings section to the settings XML document
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                StepperVelocityProfile().WriteSettings(xmlElement);
                Calibration().WriteSettings(xmlElement);
                Button().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
            }
        }

        //Read XML override settings and store them in _SettingsList
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                StepperVelocityProfile().ReadOverrideSettings(xmlElement);
                Calibration().ReadOverrideSettings(xmlElement);
                Button().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }

        //Write the override settings section to the default settings XML document
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // If the defaults are not a stepper collection, the method returns without writing
                // anything, base sections included.
                StepperMotorSettingsCollection stepperMotorDefaults = defaultSettings as StepperMotorSettingsCollection;
                if (stepperMotorDefaults == null)
                    return;

                // The base receives the original defaultSettings object; the cast copy is used
                // only for this class's own sections.
                base.WriteOverrideSettings(xmlElement, defaultSettings);
                StepperVelocityProfile().WriteOverrideSettings(xmlElement, stepperMotorDefaults.StepperVelocityProfile());
                Calibration().WriteOverrideSettings(xmlElement, stepperMotorDefaults.Calibration());
                Button().WriteOverrideSettings(xmlElement, stepperMotorDefaults.Button());
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }

        /// <summary>
        /// The caller's mergeMode reaches only the base merge; physical, button, velocity profile
        /// and calibration are always merged with MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
#pragma warning disable 0618
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
#pragma warning restore 0618
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.ButtonSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.StepperVelocityProfileSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.CalibrationData, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Returns null if the PhysicalSettings section is not a ThorlabsMotorPhysicalSettings.
        /// </summary>
        public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical() { return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings; }

        public ButtonSettings Button() { return GetSettings(DeviceSettingsSectionIDs.ButtonSettings) as ButtonSettings; }

        public StepperVelocityProfileSettings StepperVelocityProfile() { return GetSettings(DeviceSettingsSectionIDs.StepperVelocityProfileSetting) as StepperVelocityProfileSettings; }

        public CalibrationSettings Calibration() { return GetSettings(DeviceSettingsSectionIDs.CalibrationData) as CalibrationSettings; }
    }
}
