/*
 * Extends the brushless motor settings collection it derives from with two extra sections,
 * scan-move parameters and analog IO configuration, which the first constructor adds under their
 * section IDs. A static method registers ConstructDeviceSettingsKVC with DeviceSettingsManager for
 * a device type ID, and that method builds this collection from a DeviceSettingsDetails. Each XML
 * read or write override handles the base collection first and then the two added sections in a
 * fixed order, and Merge follows the same order. The accessors fetch the sections back by ID.
 */
using System;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.PrivateInternal.Motor
{
    public class KCubeVoiceCoilSettingsCollection : KCubeBrushlessMotorSettingsCollection
    {
        // Constructors
        public KCubeVoiceCoilSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.ScanMoveParamsSettings, new ScanMoveParamsSettingsItem());
            AddSettings(DeviceSettingsSectionIDs.AnalogIOConfigSettings, new AnalogIOConfigSettings());
        }

        /// <summary>
        /// The copying constructor adds no sections itself; the sections it ends up with come from
        /// what the base constructor does with source.
        /// </summary>
        public KCubeVoiceCoilSettingsCollection(DeviceSettingsDetails settingsState, KCubeVoiceCoilSettingsCollection source)
            : base(settingsState, source)
        { }

        // Destructor
        ~KCubeVoiceCoilSettingsCollection()
        { }

        public static void RegisterSettingsFactoryKVC(UInt32 deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettingsKVC);
        }

        public static DeviceSettings ConstructDeviceSettingsKVC(DeviceSettingsDetails settingsState)
        {
            return new KCubeVoiceCoilSettingsCollection(settingsState);
        }

        // Virtual functions

        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new KCubeVoiceCoilSettingsCollection(settingsState, this);
        }

        internal override void ReadSettings(System.Xml.XmlElement xmlElement)
        {
            // Base sections are read before the added ones. An exception at any step is logged and
            // not rethrown, so the sections after the failing one are not read in this call; for
            // example, a throw in ScanMoveParams leaves AnalogIOConfig unread.
            try
            {
                base.ReadSettings(xmlElement);
                ScanMoveParams().ReadSettings(xmlElement);
                AnalogIOConfig().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "ReadSettings failed: ", e);
            }
        }

        internal override void WriteSettings(System.Xml.XmlElement xmlElement)
        {
            // Same order and error handling as ReadSettings: a failure stops the remaining
            // sections from being written to xmlElement.
            try
            {
                base.WriteSettings(xmlElement);
                ScanMoveParams().WriteSettings(xmlElement);
                AnalogIOConfig().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "WriteSettings failed: ", e);
            }
        }

        internal override void ReadOverrideSettings(System.Xml.XmlElement xmlElement)
        {
            try
            {
                base.ReadOverrideSettings(xmlElement);
                ScanMoveParams().ReadOverrideSettings(xmlElement);
                AnalogIOConfig().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "ReadOverrideSettings failed: ", e);
            }
        }

        internal override void WriteOverrideSettings(System.Xml.XmlElement xmlElement, Settings.DeviceSettings defaultSettings)
        {
            try
            {
                KCubeVoiceCoilSettingsCollection defaults = defaultSettings as KCubeVoiceCoilSettingsCollection;
                // A defaultSettings that is null or of another collection type makes the method
                // return before anything is written, base sections included, because the added
                // sections need defaults of this type to pass along.
                if (defaults == null)
                {
                    return;
                }

                base.WriteOverrideSettings(xmlElement, defaultSettings);
                ScanMoveParams().WriteOverrideSettings(xmlElement, defaults.ScanMoveParams());
                AnalogIOConfig().WriteOverrideSettings(xmlElement, defaults.AnalogIOConfig());
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "WriteOverrideSettings failed: ", e);

            }
        }

        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption,
            DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            base.Merge(deviceSettings, mergeOption, mergeMode);
            // The two added sections are always merged with MergeLoadedSettings, whatever
            // mergeMode the caller passes; only base.Merge receives the caller's mode.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.ScanMoveParamsSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.AnalogIOConfigSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }

        // Accessors

        public ScanMoveParamsSettingsItem ScanMoveParams()
        {
            // The result is cast with as, so a stored section of another type yields null here
            // rather than an exception.
            return GetSettings(DeviceSettingsSectionIDs.ScanMoveParamsSettings) as ScanMoveParamsSettingsItem;
        }

        public AnalogIOConfigSettings AnalogIOConfig()
        {
            return GetSettings(DeviceSettingsSectionIDs.AnalogIOConfigSettings) as AnalogIOConfigSettings;
        }
    }
}
