/*
 * Combines four PDXC2 settings sections into one device settings object: closed loop, jog
 * parameters, amplifier output and triggering. The constructor registers each section under its
 * section ID, and the four accessors fetch them back by the same IDs. The read, write, override
 * and merge methods run through the sections in that same order. Exceptions from the read and
 * write passes are logged with an event group ID rather than rethrown, so a section that throws
 * ends the pass early and leaves the remaining sections untouched. RegisterDeviceSettingsFactory
 * lets DeviceSettingsManager build this collection for a given device type ID.
 */
using System;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Piezo.PDXC2
{
    public class PDXC2SettingsCollection : DeviceSettings
    {
        protected internal PDXC2SettingsCollection(DeviceSettingsDetails settingsState) : base(settingsState)
        {
            // The amplifier output section uses the shared PiezoAmpOutSettings ID; the other three
            // use PDXC2-specific IDs, and each accessor must look up the same ID it was added
            // under.
            AddSettings(DeviceSettingsSectionIDs.PDXC2ClosedLoopSettings, new ClosedLoopItem());
            AddSettings(DeviceSettingsSectionIDs.PDXC2JogParamsSettings, new JogParamsSettingsItem());
            AddSettings(DeviceSettingsSectionIDs.PiezoAmpOutSettings, new AmpOutSettingsItem());
            AddSettings(DeviceSettingsSectionIDs.PDXC2TriggerSettings, new TriggerSettingsItem());
        }

        /// <summary>
        /// No sections are added here; the sections this collection holds come from the base
        /// constructor given source.
        /// </summary>
        protected internal PDXC2SettingsCollection(DeviceSettingsDetails settingsState, PDXC2SettingsCollection source) : base(source, settingsState)
        {
        }

        ~PDXC2SettingsCollection()
        {
        }

        public static void RegisterDeviceSettingsFactory(uint deviceTypeId)
        {
            // ConstructDeviceSettings becomes the factory for deviceTypeId, so the manager's
            // collections for that type start with four freshly constructed sections.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new PDXC2SettingsCollection(settingsState);
        }

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // The clone is built from this collection through the copying constructor, with the
            // new settingsState.
            return new PDXC2SettingsCollection(settingsState, this);
        }

        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // For example, an exception in JogParams skips AmpOut and Triggering, and
                // ReadSettings still returns normally after logging.
                ClosedLoop().ReadSettings(xmlElement);
                JogParams().ReadSettings(xmlElement);
                AmpOut().ReadSettings(xmlElement);
                Triggering().ReadSettings(xmlElement);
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
                ClosedLoop().WriteSettings(xmlElement);
                JogParams().WriteSettings(xmlElement);
                AmpOut().WriteSettings(xmlElement);
                Triggering().WriteSettings(xmlElement);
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
                // Override values are read section by section in the same order as a normal read,
                // and any failure is logged under group 1075.
                ClosedLoop().ReadOverrideSettings(xmlElement);
                JogParams().ReadOverrideSettings(xmlElement);
                AmpOut().ReadOverrideSettings(xmlElement);
                Triggering().ReadOverrideSettings(xmlElement);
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
                // When defaultSettings is not a PDXC2SettingsCollection, the method returns and
                // writes nothing.
                if (!(defaultSettings is PDXC2SettingsCollection defaults)) { return; }
                // Each section writes against the section with the same ID in defaults.
                ClosedLoop().WriteOverrideSettings(xmlElement, defaults.ClosedLoop());
                JogParams().WriteOverrideSettings(xmlElement, defaults.JogParams());
                AmpOut().WriteOverrideSettings(xmlElement, defaults.AmpOut());
                Triggering().WriteOverrideSettings(xmlElement, defaults.Triggering());
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", ex);
            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Every section is merged by its ID with MergeLoadedSettings, in the same order used
            // by the read and write passes.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PDXC2ClosedLoopSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PDXC2JogParamsSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PiezoAmpOutSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PDXC2TriggerSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary>
        /// Each accessor returns null when what GetSettings holds under its ID is not of the
        /// expected section type.
        /// </summary>
        public ClosedLoopItem ClosedLoop()
        { return GetSettings(DeviceSettingsSectionIDs.PDXC2ClosedLoopSettings) as ClosedLoopItem; }

        public JogParamsSettingsItem JogParams()
        { return GetSettings(DeviceSettingsSectionIDs.PDXC2JogParamsSettings) as JogParamsSettingsItem; }

        public AmpOutSettingsItem AmpOut()
        { return GetSettings(DeviceSettingsSectionIDs.PiezoAmpOutSettings) as AmpOutSettingsItem; }

        public TriggerSettingsItem Triggering()
        { return GetSettings(DeviceSettingsSectionIDs.PDXC2TriggerSettings) as TriggerSettingsItem; }
    }
}
