/*
 * Builds the settings collection for TCube stepper devices, adding potentiometer and encoder
 * sections to the stepper motor sections from the base collection. Instances come either from a
 * factory registered per device type with the shared settings manager or from Clone through the
 * copy constructor. Reading, writing and override handling run the base step and then the
 * potentiometer section inside one try block, logging any failure instead of rethrowing it. Merge
 * hands the caller's options to the base and then merges both added sections.
 */
using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using static Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    /// <summary>
    /// Encapsulates all settings sections for TCube stepper motor devices.
    /// This consists of the following sections:
    /// - Motor specific settings.
    /// - Encoder settings.
    /// - Potentiometer settings.
    /// </summary>
    public class TCubeStepperMotorSettingsCollection : StepperMotorSettingsCollection
    {
        #region Construction

        /// <summary>
        /// Adds the potentiometer and encoder sections under their IDs once the base sections
        /// exist; Potentiometer() looks its section up by the same ID.
        /// </summary>
        public TCubeStepperMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.PotentiometerSettings, new PotentiometerSettings());
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
        }

        /// <summary>
        /// Adds no sections itself; the contents come from the base constructor given the source.
        /// </summary>
        public TCubeStepperMotorSettingsCollection(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState, TCubeStepperMotorSettingsCollection source)
            : base(settingsState, source)
        {
        }

        ~TCubeStepperMotorSettingsCollection()
        {
        }
        #endregion

        #region Static Methods
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // The shared manager instance receives ConstructDeviceSettings as the factory for this
            // device type id.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings ConstructDeviceSettings(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            return new TCubeStepperMotorSettingsCollection(settingsState);
        }

        #endregion

        #region Methods

        public override Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings Clone(Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails settingsState)
        {
            // Hands this instance to the copy constructor as the source, pairing it with the new
            // settings state.
            return new TCubeStepperMotorSettingsCollection(settingsState, this);
        }


        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // If the base read throws, the potentiometer section is not read; the exception is
                // logged below and not rethrown.
                base.ReadSettings(xmlElement);
                Potentiometer().ReadSettings(xmlElement);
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
                // Only a TCube stepper defaults object is accepted; for any other type or for null
                // the cast fails and nothing is written.
                TCubeStepperMotorSettingsCollection tcubeDefaultSettings = defaultSettings as TCubeStepperMotorSettingsCollection;
                if (tcubeDefaultSettings != null)
                {
                    base.WriteOverrideSettings(xmlElement, defaultSettings);
                    // The potentiometer section is written against the defaults' own potentiometer
                    // section; if this collection lacks the section, the accessor returns null,
                    // the call throws, and the exception is logged.
                    Potentiometer().WriteOverrideSettings(xmlElement, tcubeDefaultSettings.Potentiometer());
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
            // Both added sections merge with MergeLoadedSettings regardless of the mergeMode
            // argument, which only the base merge receives.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PotentiometerSettings, MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, MergeMode.MergeLoadedSettings);
        }
        #endregion

        #region Convenience Accessors
        /// <summary>
        /// Returns a convenience accessor to the potentiometer settings section.
        /// </summary>
        public PotentiometerSettings Potentiometer() { return GetSettings(DeviceSettingsSectionIDs.PotentiometerSettings) as PotentiometerSettings; }
        #endregion
    }
}
