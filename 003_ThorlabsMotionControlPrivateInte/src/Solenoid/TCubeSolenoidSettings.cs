/*
 * Groups the solenoid device's display intensity and cycle settings sections into one
 * DeviceSettings object, and registers a factory so the settings manager can build it for a given
 * device type ID. Read, write and override calls each pass to both sections in a fixed order,
 * display first and then cycle, inside a try block that logs any exception rather than throwing
 * it. A failure in the display section therefore skips the cycle section for that call. Sections
 * are found by ID through GetSettings.
 */
using System;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

using System.Xml;

namespace Thorlabs.MotionControl.PrivateInternal.Solenoid
{
    public class TCubeSolenoidSettings : DeviceSettings
    {
        protected internal TCubeSolenoidSettings(DeviceSettingsDetails settingsState) : base(settingsState)
        {
            // The two section IDs added here must match those used by the accessors and Merge, or
            // those lookups return null.
            AddSettings(DeviceSettingsSectionIDs.SolenoidDisplaySettings, new DisplayIntensitySettings());
            AddSettings(DeviceSettingsSectionIDs.SolenoidCycleSettings, new CycleSettings());
        }

        /// <summary>
        /// Adds no sections itself; what the new object holds comes from the base constructor
        /// working on source.
        /// </summary>
        protected internal TCubeSolenoidSettings(DeviceSettingsDetails settingsState, TCubeSolenoidSettings source) : base(source, settingsState)
        {
        }

        ~TCubeSolenoidSettings() { }

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // ConstructDeviceSettings is passed as the factory, so the manager can create settings
            // for this type ID without calling the constructor itself.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new TCubeSolenoidSettings(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new TCubeSolenoidSettings(settingsState, this);
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Any exception is logged under group 1073 and swallowed, so callers cannot tell
            // whether reading succeeded.
            try
            {
                DisplayIntensity().ReadSettings(xmlElement);
                Cycle().ReadSettings(xmlElement);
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
                DisplayIntensity().WriteSettings(xmlElement);
                Cycle().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                DisplayIntensity().ReadOverrideSettings(xmlElement);
                Cycle().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {

                // InternalVersion is reset before the type check, so it is zero even when nothing
                // is written.
                InternalVersion = 0;
                var solenoidDefaults = defaultSettings as TCubeSolenoidSettings;
                // If the defaults are null or of another settings type, the method returns without
                // writing either section.
                if (solenoidDefaults == null)
                    return;
                DisplayIntensity().WriteOverrideSettings(xmlElement, solenoidDefaults.DisplayIntensity());
                Cycle().WriteOverrideSettings(xmlElement, solenoidDefaults.Cycle());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Each section is merged with MergeLoadedSettings, whatever mergeMode is passed in.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.SolenoidDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.SolenoidCycleSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        public DisplayIntensitySettings DisplayIntensity()
        {
            // The "as" cast yields null when the stored section is missing or of another type.
            return GetSettings(DeviceSettingsSectionIDs.SolenoidDisplaySettings) as DisplayIntensitySettings;
        }
        public CycleSettings Cycle()
        {
            return GetSettings(DeviceSettingsSectionIDs.SolenoidCycleSettings) as CycleSettings;
        }
    }
}
