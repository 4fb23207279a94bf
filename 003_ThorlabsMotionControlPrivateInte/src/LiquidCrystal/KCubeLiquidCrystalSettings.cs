/*
 * Combines five settings sections for a KCube liquid crystal device: MMI, presets, switching mode,
 * trigger input and analog input. It becomes one device settings object, built by a factory that
 * RegisterDeviceSettingsFactory hands to DeviceSettingsManager. Each read, write, override and
 * merge call fans out to the sections in the same fixed order, fetching each section by its ID
 * through GetSettings. Read and write failures are caught and logged under an event group ID
 * instead of escaping. A section that throws therefore stops the sections after it from being
 * handled in that pass.
 */
using System;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.LiquidCrystal
{
    public class KCubeLiquidCrystalSettings : DeviceSettings
    {
        protected internal KCubeLiquidCrystalSettings(DeviceSettingsDetails settingsState) : base(settingsState)
        {
            // Each ID registered here is the one its accessor method looks up later, so an ID
            // paired with the wrong section type would make that accessor return null.
            AddSettings(DeviceSettingsSectionIDs.KCubeMMI, new KCubeMMISettings());
            AddSettings(DeviceSettingsSectionIDs.LiquidCrystalPresets, new PresetSettings());
            AddSettings(DeviceSettingsSectionIDs.LiquidCrystalSwitchingMode, new SwitchingModeSettings());
            AddSettings(DeviceSettingsSectionIDs.LiquidCrystalTriggerInput, new TriggerInputSettings());
            AddSettings(DeviceSettingsSectionIDs.LiquidCrystalAnalogInput, new AnalogInputSettings());
        }
     
        /// <summary>
        /// No sections are added here, unlike the other constructor; the sections this object holds
        /// come from the base constructor given source.
        /// </summary>
        protected internal KCubeLiquidCrystalSettings(DeviceSettingsDetails settingsState, KCubeLiquidCrystalSettings source) : base(source, settingsState)
        {
        }
    
        ~KCubeLiquidCrystalSettings()
        {
        }
      
        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // The manager is given ConstructDeviceSettings, so for this device type ID it builds a
            // new KCubeLiquidCrystalSettings with freshly constructed sections.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new KCubeLiquidCrystalSettings(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Passes this as source to the copying constructor, so the clone takes on the new
            // settingsState.
            return new KCubeLiquidCrystalSettings(settingsState, this);
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            // If Presets throws, for example, the switching mode, trigger input and analog input
            // sections are not read, and the error is only logged.
            try
            {
                KCubeMMISettings().ReadSettings(xmlElement);
                Presets().ReadSettings(xmlElement);
                SwitchingMode().ReadSettings(xmlElement);
                TriggerInput().ReadSettings(xmlElement);
                AnalogInput().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                KCubeMMISettings().WriteSettings(xmlElement);
                Presets().WriteSettings(xmlElement);
                SwitchingMode().WriteSettings(xmlElement);
                TriggerInput().WriteSettings(xmlElement);
                AnalogInput().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                KCubeMMISettings().ReadOverrideSettings(xmlElement);
                Presets().ReadOverrideSettings(xmlElement);
                SwitchingMode().ReadOverrideSettings(xmlElement);
                TriggerInput().ReadOverrideSettings(xmlElement);
                AnalogInput().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", ex);
            }
        }

        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // InternalVersion is set to 0 before the type check, so it changes even when
                // defaultSettings is not of this class and nothing is written.
                InternalVersion = 0;
                if (!(defaultSettings is KCubeLiquidCrystalSettings defaults)) { return; }

                // Each section writes against the section with the same ID in defaults, so the two
                // objects must hold matching section types.
                KCubeMMISettings().WriteOverrideSettings(xmlElement, defaults.KCubeMMISettings());
                Presets().WriteOverrideSettings(xmlElement, defaults.Presets());
                SwitchingMode().WriteOverrideSettings(xmlElement, defaults.SwitchingMode());
                TriggerInput().WriteOverrideSettings(xmlElement, defaults.TriggerInput());
                AnalogInput().WriteOverrideSettings(xmlElement, defaults.AnalogInput());
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Each section is merged by its ID with MergeLoadedSettings, one after another in the
            // same order as the read and write passes.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.KCubeMMI, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LiquidCrystalPresets, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LiquidCrystalSwitchingMode, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LiquidCrystalTriggerInput, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LiquidCrystalAnalogInput, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        /// <summary>
        /// Each accessor looks its section up again on every call; if what GetSettings returns is
        /// not of the expected type, the as cast gives null.
        /// </summary>
        public KCubeMMISettings KCubeMMISettings()
        { return GetSettings(DeviceSettingsSectionIDs.KCubeMMI) as KCubeMMISettings; }

        public PresetSettings Presets()
        { return GetSettings(DeviceSettingsSectionIDs.LiquidCrystalPresets) as PresetSettings; }

        public SwitchingModeSettings SwitchingMode()
        { return GetSettings(DeviceSettingsSectionIDs.LiquidCrystalSwitchingMode) as SwitchingModeSettings; }

        public TriggerInputSettings TriggerInput()
        { return GetSettings(DeviceSettingsSectionIDs.LiquidCrystalTriggerInput) as TriggerInputSettings; }

        public AnalogInputSettings AnalogInput()
        { return GetSettings(DeviceSettingsSectionIDs.LiquidCrystalAnalogInput) as AnalogInputSettings; }
    }
}
