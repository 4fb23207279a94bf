using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis.Model
{
    /// <summary>
    /// Wraps a serializable PrivateData instance; callers read and write settings only through
    /// these properties, and Save and Load persist the whole instance as one user setting.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Class containing actual data
        /// </summary>
        [Serializable]
        [XmlType("AppConfig")]
        public class PrivateData
        {
            /// <summary>
            /// These constructor values mirror the DefaultValue attributes, so a setting left out
            /// of the stored XML comes back with the same value a fresh instance has.
            /// </summary>
            public PrivateData()
            {
                ConfirmActuatorsAtLoad = false;
                GroupAllDevicesOnStart = true;
                OpenNewDeviceTarget = (int)OpenNewDeviceTargets.AlwaysMaximize;
                Devices = new List<XMLDevice>();
                RangeScanOpenTimeout = 20000;
            }

            /// <summary>
            /// Replaces every field with the source's values; device entries are copied one by one,
            /// so later edits to either list do not affect the other.
            /// </summary>
            public void Copy(PrivateData source)
            {
                // Locks on the source's device list while it is enumerated; other methods here
                // lock on the PrivateData object instead, so the two locks do not exclude each
                // other.
                lock (source.Devices)
                {
                    // Sorting by Index means the copied list holds devices in their preferred
                    // order no matter how they were stored.
                    Devices = source.Devices.Select(i => new XMLDevice(i)).OrderBy(i => i.Index).ToList();
                }
                ConfirmActuatorsAtLoad = source.ConfirmActuatorsAtLoad;
                OpenNewDeviceTarget = source.OpenNewDeviceTarget;
                LoadAllDevicesOnStart = source.LoadAllDevicesOnStart;
                UseDeviceOptionsAtStart = source.UseDeviceOptionsAtStart;
                LoadDeviceOnDetection = source.LoadDeviceOnDetection;
                CloseDeviceOnDisconnection = source.CloseDeviceOnDisconnection;
                GroupAllDevicesOnStart = source.GroupAllDevicesOnStart;
                RangeScanOpenTimeout = source.RangeScanOpenTimeout;
            }

            /// <summary>
            /// List of all devices
            /// </summary>
            public List<XMLDevice> Devices { get; set; }

            /// <summary>
            /// Use device Options at Start of device window
            /// </summary>
            [XmlAttribute, DefaultValue(false)]
            public bool UseDeviceOptionsAtStart { get; set; }

            /// <summary>
            /// Load all devices at start of the application
            /// </summary>
            [XmlAttribute, DefaultValue(false)]
            public bool LoadAllDevicesOnStart { get; set; }

            /// <summary>
            /// Load device automatically on detection
            /// </summary>
            [XmlAttribute, DefaultValue(false)]
            public bool LoadDeviceOnDetection { get; set; }

            /// <summary>
            /// Close device automatically when disconnected
            /// </summary>
            [XmlAttribute, DefaultValue(false)]
            public bool CloseDeviceOnDisconnection { get; set; }

            /// <summary>
            /// Where to open new device controls
            /// </summary>
            [XmlAttribute, DefaultValue((int)OpenNewDeviceTargets.AlwaysMaximize)]
            public int OpenNewDeviceTarget { get; set; }


            /// <summary>
            /// Ask for confirmation when loading the actuator device
            /// </summary>
            [XmlAttribute, DefaultValue(false)]
            public bool ConfirmActuatorsAtLoad { get; set; }

            /// <summary>
            /// Group all devices at start of the application
            /// </summary>
            [XmlAttribute, DefaultValue(true)]
            public bool GroupAllDevicesOnStart { get; set; }

            /// <summary>
            /// Stored as a millisecond-style integer with a default of 20000; the default must
            /// match the constructor value or an omitted attribute and a new instance would
            /// disagree.
            /// </summary>
            [XmlAttribute, DefaultValue(20000)]
            public int RangeScanOpenTimeout { get; set; }
        }


        /// <summary>
        /// Possible settings for where new device controls will be opened.
        /// </summary>
        public enum OpenNewDeviceTargets
        {
            [StringValue("Always Minimize")]
            AlwaysMinimize,
            [StringValue("Always Maximize")]
            AlwaysMaximize
        }

        /// <summary>
        /// Static, so it is shared by every AppConfig instance and is not part of the saved data.
        /// </summary>
        public static bool FeatureEnable { get; set; } = false;

        /// <summary>
        /// Internal copy of the data
        /// </summary>
        private PrivateData _data = new PrivateData();

        /// <summary>
        /// Returns preferred order for specified device
        /// </summary>
        public int? PreferredOrder(string serialNo, int channel)
        {
            // Read without taking the lock that the other device lookups use; if several entries
            // share a serial number and channel, the first one in list order wins.
            var orders = _data.Devices.Where(item => (item.SerialNo == serialNo) && (item.Channel == channel)).Select(item => item.Index).ToList();

            if (orders.Any())
            {
                return orders.First();
            }

            return null;
        }

        /// <summary>
        /// Returns device settings for specified device
        /// </summary>
        public List<XMLDevice> DeviceSettingsList(string serialNo)
        {
            // Finding and adding run under one lock so two callers cannot both add a default entry
            // for the same serial number.
            lock (_data)
            {
                var settings =
                _data.Devices.AsEnumerable().Where(i => (i.SerialNo == serialNo)).ToList();

                if (settings.Count > 0)
                {
                    return settings;
                }

                // With no stored entry, a single channel 1 entry is created and kept, so the next
                // call returns it instead of making another.
                var newSettings = new XMLDevice(serialNo, 1) //we should add a Settings info object for each device
                {
                    DisplayFull = (OpenNewDeviceTarget == OpenNewDeviceTargets.AlwaysMaximize)
                };
                _data.Devices.Add(newSettings);
                return new List<XMLDevice> { newSettings };
            }
        }

        /// <summary>
        /// Returns device settings for specified device
        /// </summary>
        public XMLDevice DeviceSettings(DeviceReference device)
        {
            return DeviceSettings(device.SerialNo, device.Channel);
        }


        /// <summary>
        /// Returns device settings for specified device
        /// </summary>
        public XMLDevice DeviceSettings(string serialNo, short channel = 1)
        {
            // Same rule per channel: an unknown serial number and channel pair gets a default
            // entry added under the lock and returned.
            lock (_data)
            {
                var settings =
                _data.Devices.AsEnumerable().Where(i => (i.SerialNo == serialNo) && (i.Channel == channel)).ToList();

                if (settings.Count > 0)
                {
                    return settings.First();
                }

                // DisplayFull follows the current open-target preference at the moment the entry
                // is created; changing the preference later does not alter existing entries.
                var newSettings = new XMLDevice(serialNo, channel) //we should add a Settings info object for each device
                {
                    DisplayFull = (OpenNewDeviceTarget == OpenNewDeviceTargets.AlwaysMaximize)
                };
                _data.Devices.Add(newSettings);
                return newSettings;
            }
        }

        /// <summary>
        /// Use device Options at Start of device window
        /// </summary>
        public bool UseDeviceOptionsAtStart
        {
            get { return _data.UseDeviceOptionsAtStart; }
            set { _data.UseDeviceOptionsAtStart = value; }
        }

        /// <summary>
        /// Load all devices automatically at start of the app
        /// </summary>
        public bool LoadAllDevicesOnStart
        {
            get { return _data.LoadAllDevicesOnStart; }
            set { _data.LoadAllDevicesOnStart = value; }
        }

        /// <summary>
        /// Load devices automatically on detection
        /// </summary>
        public bool LoadDeviceOnDetection
        {
            get { return _data.LoadDeviceOnDetection; }
            set { _data.LoadDeviceOnDetection = value; }
        }

        /// <summary>
        /// Close device automatically when disconnected
        /// </summary>
        public bool CloseDeviceOnDisconnection
        {
            get { return _data.CloseDeviceOnDisconnection; }
            set { _data.CloseDeviceOnDisconnection = value; }
        }

        /// <summary>
        /// Ask for confirmation when loading the actuator device
        /// </summary>
        public bool ConfirmActuatorAtLoad
        {
            get { return _data.ConfirmActuatorsAtLoad; }
            set { _data.ConfirmActuatorsAtLoad = value; }
        }

        /// <summary>
        /// Where to open new device controls.
        /// </summary>
        public OpenNewDeviceTargets OpenNewDeviceTarget
        {
            // The stored int is cast without a range check, so a saved value outside the enum
            // comes back as an unnamed enum value.
            get { return (OpenNewDeviceTargets)_data.OpenNewDeviceTarget; }
            set { _data.OpenNewDeviceTarget = (int)value; }
        }

        /// <summary>
        /// Whether to group devices on startup.
        /// </summary>
        public bool GroupAllDevicesOnStart
        {
            get { return _data.GroupAllDevicesOnStart; }
            set { _data.GroupAllDevicesOnStart = value; }
        }

        public int RangeScanOpenTimeout
        {
            get { return _data.RangeScanOpenTimeout; }
            set { _data.RangeScanOpenTimeout = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AppConfig()
        {
            // The PrivateData constructor already sets Devices, so this reassignment only replaces
            // it with another empty list.
            _data.Devices = new List<XMLDevice>();
        }

        /// <summary>
        /// Copies from another instance; no lock is taken here because the new object is not yet
        /// visible to other threads.
        /// </summary>
        public AppConfig(AppConfig source)
        {
            _data.Copy(source._data);
        }


        public void Copy(AppConfig source)
        {
            lock (_data)
            {
                _data.Copy(source._data);
            }
        }

        /// <summary>
        /// Save the settings
        /// </summary>
        public void Save()
        {
            lock (_data)
            {
                UserSettings.WriteUserSetting(SettingsNames.AppConfig, _data);
            }
        }

        /// <summary>
        /// Load the settings
        /// </summary>
        public void Load()
        {
            lock (_data)
            {
                // Falls back to defaults when nothing is stored or the read yields null, so _data
                // always ends up with a device list and default values.
                _data.Copy(UserSettings.ReadUserSetting<PrivateData>(SettingsNames.AppConfig, new PrivateData()) ?? new PrivateData());
            }
        }
    }
}
