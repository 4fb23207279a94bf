/*
 * Adds three sections (MMI, trigger configuration and trigger parameters) to the motor settings
 * collection. Each read, write, override-read and override-write first runs the base motor chain
 * and then handles these three sections in a fixed order. The sections are looked up by ID on each
 * call instead of being held in fields. Each of these operations catches and logs any exception
 * without rethrowing it, so a failure partway through leaves the earlier sections updated and the
 * later ones untouched.
 */
namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    using System;
    using System.Xml;

    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.PrivateInternal.Settings;
    using Thorlabs.MotionControl.Tools.Logging;

    #region KinesisMotorDeviceSettingsCollection

    public abstract class KinesisMotorDeviceSettingsCollection : MotorDeviceSettingsCollection
    {
        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Internal methods

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        protected internal KinesisMotorDeviceSettingsCollection(
            DeviceSettingsDetails settingsState,
            PhysicalSettings physicalSettings,
            bool usePersistedValues)
            : base(settingsState, physicalSettings, usePersistedValues)
        {
            // The three Kinesis sections are registered only here, after the base constructor has
            // added the motor sections. The accessors below return null for any ID that was never
            // added.
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KinesisMMISettings());
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig, new KinesisTriggerConfigSettings());
            AddSettings(DeviceSettingsSectionIDs.KCubeTriggerParams, new KinesisTriggerParamsSettings());
        }

        /// <summary>
        /// The copy constructor adds no sections of its own. The three Kinesis sections in the copy
        /// are whatever the base copy constructor carries over from source.
        /// </summary>
        protected internal KinesisMotorDeviceSettingsCollection(DeviceSettingsDetails settingsState, KinesisMotorDeviceSettingsCollection source)
            : base(settingsState, source) { }

        ~KinesisMotorDeviceSettingsCollection() { }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region DeviceSettings


        internal override void ReadSettings(XmlElement xmlElement)
        {
            // An exception from any section ends the chain at that point, and the remaining
            // sections are not read. The error is logged and not passed to the caller.
            try
            {
                // The base motor sections are read before the Kinesis ones. If MMISettings()
                // returns null, the dereference throws, and the catch logs it as a read failure.
                base.ReadSettings(xmlElement);
                MMISettings().ReadSettings(xmlElement);
                TriggerConfigSettings().ReadSettings(xmlElement);
                TriggerParamsSettings().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e);
            }
        }


        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                base.WriteSettings(xmlElement);
                MMISettings().WriteSettings(xmlElement);
                TriggerConfigSettings().WriteSettings(xmlElement);
                TriggerParamsSettings().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try {
                base.ReadOverrideSettings(xmlElement);
                MMISettings().ReadOverrideSettings(xmlElement);
                TriggerConfigSettings().ReadOverrideSettings(xmlElement);
                TriggerParamsSettings().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                // This override read logs under group 1075, while the plain read above uses 1073.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                InternalVersion = 0;
                KinesisMotorDeviceSettingsCollection kcubeDeviceSettings = defaultSettings as KinesisMotorDeviceSettingsCollection;
                // If the defaults are not a Kinesis collection, nothing is written, including the
                // base motor sections, because the base call comes after this check.
                if (kcubeDeviceSettings == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
                // Each section is written against the matching section of the defaults collection.
                // Here trigger params come before trigger config, the reverse of the order used
                // when reading.
                MMISettings().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.MMISettings());
                TriggerParamsSettings().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.TriggerParamsSettings());
                TriggerConfigSettings().WriteOverrideSettings(xmlElement, kcubeDeviceSettings.TriggerConfigSettings());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // The Kinesis sections always merge with MergeLoadedSettings, whatever mergeMode the
            // caller passes. Only the base call receives mergeMode.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerConfig, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeTriggerParams, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Properties

        public KinesisMMISettings MMISettings()
        {
            // The as-cast yields null when the section is missing or has another type, so callers
            // that dereference the result must be able to handle that.
            return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KinesisMMISettings;
        }

        public KinesisTriggerConfigSettings TriggerConfigSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerConfig) as KinesisTriggerConfigSettings;
        }

        public KinesisTriggerParamsSettings TriggerParamsSettings()
        {
            return GetSettings(DeviceSettingsSectionIDs.KCubeTriggerParams) as KinesisTriggerParamsSettings;
        }

        #endregion
    }

    #endregion
}
