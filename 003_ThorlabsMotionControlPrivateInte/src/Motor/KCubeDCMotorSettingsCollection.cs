/*
 * Builds the settings collection for a K-Cube DC motor: the base motor collection, a Thorlabs
 * physical-settings object, and extra DC servo and encoder sections. A static factory registered
 * with DeviceSettingsManager creates instances for a device type ID. Reading, writing and override
 * handling delegate to the base collection, and read and write then also handle the DC servo
 * section. Exceptions in these methods are logged under event group 1073 and not rethrown. Merge
 * runs the base merge and then merges the physical, DC servo and encoder sections.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.PrivateInternal.Settings;
    using Thorlabs.MotionControl.Tools.Common;
    using Thorlabs.MotionControl.Tools.Logging;
    using System;
    using System.Xml;

    public class KCubeDCMotorSettingsCollection
      : KinesisMotorDeviceSettingsCollection
    {
        /// <summary>
        /// Registers both extra sections under their IDs, which DCServo() and Merge look up later.
        /// </summary>
        public KCubeDCMotorSettingsCollection(DeviceSettingsDetails settingsState)
          : base(settingsState, new ThorlabsMotorPhysicalSettings(), false)
        {
            AddSettings(DeviceSettingsSectionIDs.DCServoSettings, new DCServoSettings());
            AddSettings(DeviceSettingsSectionIDs.EncoderSettings, new EncoderSettings());
        }

        public KCubeDCMotorSettingsCollection(DeviceSettingsDetails settingsState, KCubeDCMotorSettingsCollection source)
          : base(settingsState, source)
        {
        }

        ~KCubeDCMotorSettingsCollection()
        {

        }

        /// <summary>
        /// Once registered, the manager can call ConstructDeviceSettings with a
        /// DeviceSettingsDetails to get a fresh collection for this device type ID.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeDCMotorSettingsCollection(settingsState);
        }

        /// <summary>
        /// The copy goes through the base copy constructor with the new settings state, so no
        /// sections are re-added here.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubeDCMotorSettingsCollection(settingsState, this);
        }

        /// <summary>
        /// Order matters: base sections first, then the DC servo section, then
        /// ValidateDriveArrayVelocities on the result. If any step throws, the later steps are
        /// skipped, the error is logged, and whatever was already read stays in place.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadSettings(xmlElement);

                DCServo().ReadSettings(xmlElement);

                ValidateDriveArrayVelocities();
            }
            catch (Exception ex) { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex); }
        }

        /// <summary>
        /// The base sections are written before the DC servo section. A failure in the base write
        /// skips the DC servo write and is only logged.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                DCServo().WriteSettings(xmlElement);
            }
            catch (Exception ex) { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteSettings failed: ", ex); }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex) { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadOverrideSettings failed: ", ex); }
        }

        /// <summary>
        /// If defaultSettings is not a KCubeDCMotorSettingsCollection (null included), the method
        /// returns before writing anything and logs nothing.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                KCubeDCMotorSettingsCollection collection = defaultSettings as KCubeDCMotorSettingsCollection;
                if (null == collection)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
            }
            catch (Exception ex) { EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "WriteOverrideSettings failed: ", ex); }
        }

        /// <summary>
        /// The three extra merges always use MergeLoadedSettings, whatever mergeMode the caller
        /// passed; only the base merge sees that argument.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PhysicalSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.DCServoSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.EncoderSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Get the ThorlabsMotorPhysicalSettings object stored in this object.
        /// </summary>
        /// <returns>ThorlabsMotorPhysicalSettings settings.</returns>
        public ThorlabsMotorPhysicalSettings ThorlabsMotorPhysical()
        {
            return GetSettings(DeviceSettingsSectionIDs.PhysicalSettings) as ThorlabsMotorPhysicalSettings;
        }

        /// <summary>
        /// Get the DCServoSettings object stored in this object.
        /// </summary>
        /// <returns>DC Servo settings.</returns>
        public DCServoSettings DCServo()
        {
            // Returns null when no section is held under this ID or the held section is not a
            // DCServoSettings.
            return GetSettings(DeviceSettingsSectionIDs.DCServoSettings) as DCServoSettings;
        }
    }
}
