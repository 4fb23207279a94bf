/*
 * Builds the settings collection for integrated stepper motor devices by adding potentiometer and
 * hardware triggering sections on top of the stepper motor sections from the base collection. A
 * static factory is registered with the shared settings manager per device type, and Clone uses
 * the copy constructor to produce a collection for another settings state. Each read, write and
 * override method runs the base step first and then the two extra sections in a fixed order inside
 * one try block. A failure at any step is logged and skips the remaining sections rather than
 * propagating. Merge likewise runs the base merge before merging the two added sections.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using static Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Encapsulates all settings sections for integrated stepper motor devices.
    /// This consists of the following sections:
    /// - Motor specific settings.
    /// - Potentiometer settings.
    /// - Hardware triggering settings.
    /// </summary>
    public class IntegratedStepperMotorSettingsCollection : StepperMotorSettingsCollection
    {
        #region Construction

        /// <summary>
        /// Registers the two extra sections under their section IDs after the base constructor has
        /// set up its own; the convenience accessors below look them up by these same IDs.
        /// </summary>
        public IntegratedStepperMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.PotentiometerSettings, new PotentiometerSettings());
            AddSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings, new HardwareTriggeringSettings());
        }

        /// <summary>
        /// Adds no sections itself; the base constructor given the source fills this instance, so
        /// sections added in the first constructor are not added here.
        /// </summary>
        public IntegratedStepperMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState, IntegratedStepperMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~IntegratedStepperMotorSettingsCollection()
        {
        }
        #endregion

        #region Static Methods
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // Hands ConstructDeviceSettings to the shared manager instance as the factory for this
            // device type id.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings ConstructDeviceSettings(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            return new IntegratedStepperMotorSettingsCollection(settingsState);
        }

        #endregion

        #region Methods

        public override Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings Clone(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            // Passes this instance as the source, so the copy constructor rather than the first
            // constructor builds the clone.
            return new IntegratedStepperMotorSettingsCollection(settingsState, this);
        }


        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // An exception from any step is caught below, so later sections are skipped and
                // the caller receives no error, only a log entry.
                base.ReadSettings(xmlElement);
                Potentiometer().ReadSettings(xmlElement);
                HardwareTriggering().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                Potentiometer().WriteSettings(xmlElement);
                HardwareTriggering().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", e);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                Potentiometer().ReadOverrideSettings(xmlElement);
                HardwareTriggering().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings defaultSettings)
        {
            try
            {
                // When defaultSettings is null or not an integrated stepper collection, the cast
                // yields null and nothing is written, not even the base sections.
                IntegratedStepperMotorSettingsCollection integratedDefaultSettings = defaultSettings as IntegratedStepperMotorSettingsCollection;
                if (integratedDefaultSettings != null)
                {
                    base.WriteOverrideSettings(xmlElement, defaultSettings);
                    // Each section is written against the matching section of the defaults; if
                    // this collection lacks a section, its accessor returns null, the call throws,
                    // and the exception is logged.
                    Potentiometer().WriteOverrideSettings(xmlElement, integratedDefaultSettings.Potentiometer());
                    HardwareTriggering().WriteOverrideSettings(xmlElement, integratedDefaultSettings.HardwareTriggering());
                }
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", e);
            }
        }
        #endregion

        #region Merge
        public override void Merge(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings deviceSettings, DeviceSettingsUseOptionType mergeOption, MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // The added sections always merge with MergeLoadedSettings; the caller's mergeMode
            // reaches only the base merge.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PotentiometerSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.HardwareTriggeringSettings, MergeMode.MergeLoadedSettings);
        }
        #endregion

        #region Convenience Accessors
        /// <summary>
        /// Returns a convenience accessor to the potentiometer settings section.
        /// </summary>
        public PotentiometerSettings Potentiometer() { return GetSettings(DeviceSettingsSectionIDs.PotentiometerSettings) as PotentiometerSettings; }

        /// <summary>
        /// Returns null when no section is stored under this ID or the stored section is of another
        /// type.
        /// </summary>
        public HardwareTriggeringSettings HardwareTriggering() { return GetSettings(DeviceSettingsSectionIDs.HardwareTriggeringSettings) as HardwareTriggeringSettings; }


        #endregion
    }
}
