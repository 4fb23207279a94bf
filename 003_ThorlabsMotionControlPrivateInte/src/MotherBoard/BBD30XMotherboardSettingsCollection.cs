/*
 * Assembles the settings collection for one motherboard device type from four sections, each
 * stored under its own section ID: an LCD section, two I/O port configuration arrays and an analog
 * monitor configuration array. RegisterDeviceSettingsFactory hands ConstructDeviceSettings to the
 * DeviceSettingsManager singleton for a given device type ID. The read, write and override-read
 * methods set InternalVersion to zero, run the base class step, then pass the same XML element to
 * each section in a fixed order. Any exception is logged under an event group and swallowed, so a
 * section that throws stops the sections after it from being processed and the caller sees no
 * error.
 */
using System;
using System.Xml;

using Thorlabs.MotionControl.PrivateInternal.Display;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.MotherBoard
{
    public class BBD30XMotherboardSettingsCollection : DeviceSettings
    {
        #region Constructor
        /// <summary>
        /// Adds every section that the read, write, merge and helper methods look up by ID; the
        /// helpers cast with as, so a section stored under one of these IDs with a different type
        /// comes back as null.
        /// </summary>
        protected internal BBD30XMotherboardSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            AddSettings(DeviceSettingsSectionIDs.LCD, new LCDSettings());
            AddSettings(DeviceSettingsSectionIDs.IOPortConfigSettingsArray, new IOPortConfigSettingsArray(4));
            AddSettings(DeviceSettingsSectionIDs.AuxIOPortConfigSettingsArray, new AuxIOPortConfigSettingsArray(4));
            AddSettings(DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsArray, new AnalogMonitorConfigSettingsArray(3));
        }

        /// <summary>
        /// Adds no sections itself; whatever sections the copy holds come from the base constructor
        /// working on source.
        /// </summary>
        protected internal BBD30XMotherboardSettingsCollection(DeviceSettingsDetails settingsState,
            BBD30XMotherboardSettingsCollection source)
            : base(source, settingsState)
        {
        }
        ~BBD30XMotherboardSettingsCollection()
        {
        }
        #endregion

        #region SettingsFactory
        /// <summary>
        /// Registers ConstructDeviceSettings as the factory for deviceTypeId with the
        /// DeviceSettingsManager singleton.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId, ConstructDeviceSettings);
        }

        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new BBD30XMotherboardSettingsCollection(settingsState);
        }


        /// <summary>
        /// Passes this as the source of the copy constructor, paired with the new settingsState.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new BBD30XMotherboardSettingsCollection(settingsState, this);
        }
        #endregion

        #region LoadRead/Write

        /// <summary>
        /// Order is base first, then LCD, port, auxiliary port and analog monitor sections; an
        /// exception is logged under event group 1073 and not rethrown.
        /// </summary>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                InternalVersion = 0;
                base.ReadSettings(xmlElement);
                LCDSettings().ReadSettings(xmlElement);
                PortConfigArray().ReadSettings(xmlElement);
                AuxPortConfigArray().ReadSettings(xmlElement);
                AnalogMonitorConfigArray().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Writes in the same order as ReadSettings; an exception is logged under event group 1074
        /// and not rethrown.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                InternalVersion = 0;
                base.WriteSettings(xmlElement);
                LCDSettings().WriteSettings(xmlElement);
                PortConfigArray().WriteSettings(xmlElement);
                AuxPortConfigArray().WriteSettings(xmlElement);
                AnalogMonitorConfigArray().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }

        /// <summary>
        /// Same order as ReadSettings; failures are logged under event group 1075 with the text
        /// "ReadSettings failed".
        /// </summary>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                InternalVersion = 0;
                base.ReadOverrideSettings(xmlElement);
                LCDSettings().ReadOverrideSettings(xmlElement);
                PortConfigArray().ReadOverrideSettings(xmlElement);
                AuxPortConfigArray().ReadOverrideSettings(xmlElement);
                AnalogMonitorConfigArray().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e);
            }
        }

        /// <summary>
        /// Does not call the base method; returns without writing when defaultSettings is not a
        /// BBD30XMotherboardSettingsCollection, null included, after InternalVersion has already
        /// been set. Each section is written against the matching section of defaultSettings, and
        /// failures share event group 1074 with WriteSettings.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                InternalVersion = 0;
                if (!(defaultSettings is BBD30XMotherboardSettingsCollection baseSettings))
                {
                    return;
                }
                LCDSettings().WriteOverrideSettings(xmlElement, baseSettings.LCDSettings());
                PortConfigArray().WriteOverrideSettings(xmlElement, baseSettings.PortConfigArray());
                AuxPortConfigArray().WriteOverrideSettings(xmlElement, baseSettings.AuxPortConfigArray());
                AnalogMonitorConfigArray().WriteOverrideSettings(xmlElement, baseSettings.AnalogMonitorConfigArray());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e);
            }
        }
        #endregion

        #region DataMerging
        /// <summary>
        /// Merges the four sections from deviceSettings one at a time by section ID, each with the
        /// caller's mergeOption and MergeMode.MergeLoadedSettings.
        /// </summary>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption,
            DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.LCD,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.IOPortConfigSettingsArray,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.AuxIOPortConfigSettingsArray,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsArray,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion

        // HELPER METHODS TO EASE ACCESS TO NORMALLY USED SETTINGS!
        #region SettingsHelpers

        public LCDSettings LCDSettings()
        {
            // The as cast gives null rather than throwing when the stored section is not an
            // LCDSettings; the other three helpers behave the same for their types.
            return GetSettings(DeviceSettingsSectionIDs.LCD) as LCDSettings;
        }

        public IOPortConfigSettingsArray PortConfigArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.IOPortConfigSettingsArray) as IOPortConfigSettingsArray;
        }

        public AuxIOPortConfigSettingsArray AuxPortConfigArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.AuxIOPortConfigSettingsArray) as AuxIOPortConfigSettingsArray;
        }

        public AnalogMonitorConfigSettingsArray AnalogMonitorConfigArray()
        {
            return GetSettings(DeviceSettingsSectionIDs.AnalogMonitorConfigSettingsArray) as AnalogMonitorConfigSettingsArray;
        }

        #endregion
    }
}
