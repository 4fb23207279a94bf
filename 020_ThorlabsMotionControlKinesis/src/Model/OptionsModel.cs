/*
 * Holds per-device display and logging options keyed by DeviceReference, for editing before they
 * are applied. CollectSettings fills a dictionary by building one DeviceOptionsItem per editable
 * device configuration: defaults come from the item constructor, the logging masks, alias and
 * settings option from the configuration, and the opening mode, channel grouping and first-load
 * flag from the stored XML entry when one exists. Copy and the copy constructors make a model
 * whose items are separate objects from the source's.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis.Model {
    public class OptionsModel {
        private readonly Dictionary<DeviceReference, DeviceOptionsItem> _deviceOptionsCollection = new Dictionary<DeviceReference, DeviceOptionsItem>();

        public OptionsModel() { }

        public OptionsModel(OptionsModel source) {
            Copy(source);
        }

        /// <summary>
        /// Replaces all current entries; each item is rebuilt through the copy constructor, so
        /// later edits to the source's items do not reach this model.
        /// </summary>
        public void Copy(OptionsModel source) {
            _deviceOptionsCollection.Clear();
            foreach (KeyValuePair<DeviceReference, DeviceOptionsItem> pair in source.DeviceOptionsCollection) {
                _deviceOptionsCollection.Add(pair.Key, new DeviceOptionsItem(pair.Value));
            }
        }

        /// <summary>
        /// Adds or replaces the entry for the item's DeviceId; the item itself is stored, not a
        /// copy.
        /// </summary>
        public void AddDeviceOptions(DeviceOptionsItem item) {
            if (_deviceOptionsCollection.ContainsKey(item.DeviceId)) {
                _deviceOptionsCollection[item.DeviceId] = item;
            }
            else {
                _deviceOptionsCollection.Add(item.DeviceId, item);
            }
        }

        public void RemoveDeviceOptions(DeviceReference deviceId) {
            if (_deviceOptionsCollection.ContainsKey(deviceId)) {
                _deviceOptionsCollection.Remove(deviceId);
            }
        }

        /// <summary>
        /// Exposes the live dictionary, so changes made through it alter this model directly.
        /// </summary>
        public Dictionary<DeviceReference, DeviceOptionsItem> DeviceOptionsCollection => _deviceOptionsCollection;

        public class DeviceOptionsItem {
            public enum OpeningModes
            {
                [StringValue("Do not open")]
                DoNotOpen,
                [StringValue("Open minimized")]
                OpenMinimized,
                [StringValue("Open maximized")]
                OpenMaximized
            }

            /// <summary>
            /// Looks the serial number up through DeviceFactory; a stage name is fetched only for
            /// motor devices and is otherwise empty. Defaults: open maximized, alias empty,
            /// channels ungrouped, first load true, file settings used, and fixed debug and logging
            /// masks.
            /// </summary>
            public DeviceOptionsItem(DeviceReference deviceID, string deviceName, string deviceSettingsName, bool loaded) {
                DeviceId = deviceID;
                DeviceName = deviceName;
                DeviceSettingsName = deviceSettingsName;
                var deviceInfo = DeviceFactory.GetDeviceInfo(deviceID.SerialNo);
                UsesStageName = deviceInfo.IsMotor();
                DeviceAlias = "";
                StageName = UsesStageName ? DeviceSettingsManager.Instance.StageName(deviceSettingsName) : "";
                OpeningMode = OpeningModes.OpenMaximized;
                DebugModes = LoggingCatagoryCLI.ExtendedExceptionTracing | LoggingCatagoryCLI.Information | LoggingCatagoryCLI.Normal;
                LoggingModes = LoggingCatagoryCLI.ExtendedCommunication | LoggingCatagoryCLI.ExtendedExceptionTracing | LoggingCatagoryCLI.ExtendedLogging | LoggingCatagoryCLI.Information | LoggingCatagoryCLI.Error | LoggingCatagoryCLI.Normal;
                Loaded = loaded;
                GroupChannels = false;
                SettingsUseOption = DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
                FirstLoad = true;
            }

            /// <summary>
            /// Copies every property, but trims the device and settings names, so a null name in
            /// the source throws here.
            /// </summary>
            public DeviceOptionsItem(DeviceOptionsItem source) {
                DeviceId = source.DeviceId;
                DeviceName = source.DeviceName.Trim();
                DeviceSettingsName = source.DeviceSettingsName.Trim();
                StageName = source.StageName;
                UsesStageName = source.UsesStageName;
                DeviceAlias = source.DeviceAlias;
                OpeningMode = source.OpeningMode;
                DebugModes = source.DebugModes;
                LoggingModes = source.LoggingModes;
                Loaded = source.Loaded;
                GroupChannels = source.GroupChannels;
                SettingsUseOption = source.SettingsUseOption;
                FirstLoad = source.FirstLoad;
            }

            public DeviceReference DeviceId { get; private set; }

            public String DeviceName { get; private set; }

            public String DeviceSettingsName { get; private set; }

            public String StageName { get; private set; }

            public bool UsesStageName { get; private set; }

            public String DeviceAlias { get; set; }

            public Boolean GroupChannels { get; set; }

            public Boolean FirstLoad { get; set; }

            public OpeningModes OpeningMode { get; set; }

            public LoggingCatagoryCLI DebugModes { get; set; }

            public LoggingCatagoryCLI LoggingModes { get; set; }

            public DeviceSettingsSectionBase.SettingsUseOptionType SettingsUseOption { get; set; }

            /// <summary>
            /// Set only by the first constructor's argument or by copying; CollectSettings passes
            /// whether the device is currently open.
            /// </summary>
            public Boolean Loaded { get; private set; }
        }

        /// <summary>
        /// Configurations whose device type is zero or less are skipped. The name is the open
        /// device's own name, or the standard default name for the type when the device is not
        /// open.
        /// </summary>
        public static void CollectSettings(AppConfig appConfig, Dictionary<DeviceReference, DeviceOptionsItem> optionsModel) {
            foreach (var pair in DeviceConfigurationManager.Instance.GetEditableDeviceConfigurations(false)) {
                DeviceReference deviceReference = pair.Value.GetDeviceReference();
                if (deviceReference.DeviceType <= 0) continue;
                String deviceName;
                GenericDeviceHolder.GenericDevice device = DeviceModel.Instance[deviceReference];
                if (device != null) {
                    deviceName = device.CoreDevice.DeviceName;
                }
                else {
                    deviceName = StaticDeviceInfo.GetStandardDefaultName((int) deviceReference.DeviceType);
                }
                DeviceOptionsItem tmpDeviceItem = new DeviceOptionsItem(deviceReference, deviceName, pair.Value.DeviceSettingsName, device != null) {
                    DebugModes = pair.Value.OutputDebugMask,
                    LoggingModes = pair.Value.OutputLoggingMask,
                    DeviceAlias = pair.Value.DeviceAlias,
                    SettingsUseOption = pair.Value.LoadSettingsOption
                };
                var xmlData = appConfig.DeviceSettings(deviceReference);
                if (xmlData != null) {
                    // Load false gives DoNotOpen whatever DisplayFull holds; Load true gives
                    // OpenMaximized when DisplayFull is true and OpenMinimized when it is false.
                    // Without an XML entry the constructor's OpenMaximized stays.
                    tmpDeviceItem.OpeningMode = xmlData.Load ? xmlData.DisplayFull ? DeviceOptionsItem.OpeningModes.OpenMaximized : DeviceOptionsItem.OpeningModes.OpenMinimized : DeviceOptionsItem.OpeningModes.DoNotOpen;
                    tmpDeviceItem.GroupChannels = xmlData.GroupChannels;
                    tmpDeviceItem.FirstLoad = xmlData.FirstLoad;
                }
                // Overwrites the entry for this device only; entries already in the given
                // dictionary for other devices are kept.
                optionsModel[tmpDeviceItem.DeviceId] = tmpDeviceItem;
            }
        }
    }
}
