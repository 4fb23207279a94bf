/*
 * Holds the application's persisted settings and per-device display entries in one PrivateData
 * instance, and exposes each setting through a pass-through property. The instance is read from
 * and written to XML with XmlSerializer. LoadConfig replaces the whole instance from a file and
 * SaveXML writes it back; both sort the device list by Index, so entries stay in Index order in
 * memory and on disk. DeviceSettings and DeviceSettingsList look up entries by serial number and
 * channel and add a default entry when none exists, so a lookup can grow the list that the next
 * save persists. Copy and the copy constructor go through PrivateData.Copy, which builds a new
 * device list rather than sharing the source list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    public class AppConfig
    {
        /// <summary>
        /// Sets FeatureLock to true once, before any AppConfig is created or the static property is
        /// first read.
        /// </summary>
        static AppConfig()
        {
            FeatureLock = true;
        }

        #region Constructors

        /// <summary>
        /// Starts from the PrivateData defaults; this assignment replaces the empty list the
        /// PrivateData constructor already made with another empty list.
        /// </summary>
        public AppConfig()
        {
            _data.Devices = new List<XMLDevice>();
        }

        /// <summary>
        /// Starts from a fresh PrivateData, then overwrites its device list and every setting from
        /// source through PrivateData.Copy.
        /// </summary>
        public AppConfig(AppConfig source)
        {
            _data.Copy(source._data);
           
        }

        /// <summary>
        /// Overwrites this instance's settings in place while holding the lock on its data object,
        /// so other methods here that lock the same object wait until the copy is complete.
        /// </summary>
        public void Copy(AppConfig source)
        {
           lock (_data)
            {
                _data.Copy(source._data);
            }
        }

        #endregion

        /// <summary>
        /// Sorts the device list by Index, then writes the data as XML, creating the target
        /// directory if it is missing. OrderBy is stable, so entries with equal Index keep their
        /// order. Returns false without writing when filename has no directory part: for example,
        /// "config.xml" gives an empty directory name, while "C:\cfg\config.xml" gives "C:\cfg".
        /// Serialization errors are logged under event group 1 and reported as false.
        /// </summary>
        public bool SaveXML(string filename)
        {
            lock (_data)
            {
                _data.Devices = _data.Devices.AsEnumerable().OrderBy(i => i.Index).ToList();

                string path = System.IO.Path.GetDirectoryName(filename);
                if (string.IsNullOrEmpty(path))
                    return false;
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                try
                {
                    // FileMode.Create truncates an existing file, so a shorter document leaves no
                    // trailing bytes from the previous save.
                    using (Stream writer = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
                    {
                        var mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(PrivateData));
                        mySerializer.Serialize(writer, _data);
                    }
                }
                catch (Exception e)
                {
                    Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1), "SaveConfig", e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the Index of the first entry matching both serial number and channel, or null
        /// when none matches; unlike DeviceSettings, it never adds an entry.
        /// </summary>
        public int? PreferredOrder(string serialNo, int channel)
        {
            var order = _data.Devices.Where(item => item.SerialNo == serialNo && item.Channel == channel).Select(item => item.Index).ToList();
            if (order.Any())
                return order.First();
            return null;
        }

        /// <summary>
        /// Returns false when the file is missing or cannot be deserialized. In the failure case
        /// the previous settings stay in place, because _data is assigned only after Deserialize
        /// returns.
        /// </summary>
        public bool LoadConfig(string filename)
        {
            if (!File.Exists(filename))
                return false;

            using (Stream reader = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    var mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(PrivateData));
                    // Replaces the whole settings object, so any attribute missing from the file
                    // takes the PrivateData constructor default rather than the value held before
                    // the load.
                    _data = (PrivateData)mySerializer.Deserialize(reader);
                }
                catch (Exception e)
                {
                    Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(2), "LoadConfig", e);
                    return false;
                }
            }
            // Locks the newly loaded object and puts its devices in Index order, as SaveXML does
            // before writing.
            lock (_data)
            {
                _data.Devices = _data.Devices.AsEnumerable().OrderBy(i => i.Index).ToList();
            }
            return true;
        }

        /// <summary>
        /// Returns every entry for the serial number, across all channels. If there are none, it
        /// adds and returns one default entry built from the serial number alone. That entry is
        /// shown maximized only when OpenNewDeviceTarget is AlwaysMaximize.
        /// </summary>
        public List<XMLDevice> DeviceSettingsList(string serialNo)
        {
            lock (_data)
            {
                var selected = _data.Devices.AsEnumerable().Where(i => i.SerialNo == serialNo).ToList();
                if (selected.Count > 0)
                {
                    return selected;
                }

                var default_setting = new XMLDevice(serialNo) { DisplayFull = this.OpenNewDeviceTarget == OpenNewDeviceTargets.AlwaysMaximize };
                _data.Devices.Add(default_setting);
                return new List<XMLDevice> { default_setting };
            }
        }
        /// <summary>
        /// Looks up the entry by the reference's serial number and channel through the overload
        /// below.
        /// </summary>
        public XMLDevice DeviceSettings(global::Thorlabs.MotionControl.DeviceManagerCLI.DeviceReference device)
        {
            return DeviceSettings(device.SerialNo, device.Channel);
        }

        /// <summary>
        /// Returns the first entry matching serial number and channel, using channel 1 when the
        /// channel is omitted. When none matches, a default entry for that pair is appended and
        /// returned, so a later SaveXML writes it out. A second call with the same pair returns
        /// that same object.
        /// </summary>
        public XMLDevice DeviceSettings(string serialNo, short channel = 1)
        {
            lock (_data)
            {
                var selected = _data.Devices.AsEnumerable().Where(i => i.SerialNo == serialNo && i.Channel == channel).ToList();
                if (selected.Count > 0)
                {
                    return selected.First();
                }

                var default_setting = new XMLDevice(serialNo,channel) { DisplayFull = this.OpenNewDeviceTarget == OpenNewDeviceTargets.AlwaysMaximize };
                _data.Devices.Add(default_setting);
                return default_setting;
            }
        }

      


        /// <summary>
        /// Each setting property here reads and writes the matching PrivateData field directly, so
        /// a change is written by the next SaveXML and lost if LoadConfig runs first.
        /// </summary>
        public bool LoadAllDevicesOnStart
        {
            get { return _data.LoadAllDevicesOnStart; }
            set { _data.LoadAllDevicesOnStart = value; }
        }

        public bool DisplaySequencePanel
        {
            get { return _data.DisplaySequencePanel; }
            set { _data.DisplaySequencePanel = value; }
        }

        public bool DisplayLogOutput
        {
            get { return _data.DisplayLogOutput; }
            set { _data.DisplayLogOutput = value; }
        }

        public bool KeepErrorsOnTop
        {
            get { return _data.KeepErrorsOnTop; }
            set { _data.KeepErrorsOnTop = value; }
        }

        public bool LogDiagnostics
        {
            get { return _data.LogDiagnostics; }
            set { _data.LogDiagnostics = value; }
        }

        public bool LogExtDiagnostics
        {
            get { return _data.LogExtDiagnostics; }
            set { _data.LogExtDiagnostics = value; }
        }

        public bool LogCommsRx
        {
            get { return _data.LogCommsRx; }
            set { _data.LogCommsRx = value; }
        }
        public bool LogCommsTx
        {
            get { return _data.LogCommsTx; }
            set { _data.LogCommsTx = value; }
        }
        public bool LogCommsRxStatus
        {
            get { return _data.LogCommsRxStatus; }
            set { _data.LogCommsRxStatus = value; }
        }
        public bool LogCommsTxStatus
        {
            get { return _data.LogCommsTxStatus; }
            set { _data.LogCommsTxStatus = value; }
        }

        public bool LogInfo
        {
            get { return _data.LogInfo; }
            set { _data.LogInfo = value; }
        }

        public bool LogTiming
        {
            get { return _data.LogTiming; }
            set { _data.LogTiming = value; }
        }


        private PrivateData _data = new PrivateData();

        /// <summary>
        /// Process-wide flag set by the static constructor; it is not part of PrivateData, so it is
        /// never saved or loaded.
        /// </summary>
        public static bool FeatureLock { get; set; }

        public bool ConfirmActuatorAtLoad
        {
            get { return _data.ConfirmActuatorsAtLoad; }
            set { _data.ConfirmActuatorsAtLoad = value; }
        }

        public decimal DefaultZoomLevel
        {
            get { return _data.DefaultZoomLevel; }
            set { _data.DefaultZoomLevel = value; }
        }

        /// <summary>
        /// Stored as an int in PrivateData so that it serializes as a plain number; the getter
        /// casts it back to the enum.
        /// </summary>
        public OpenNewDeviceTargets OpenNewDeviceTarget
        {
            get { return (OpenNewDeviceTargets)_data.OpenNewDeviceTarget; }
            set { _data.OpenNewDeviceTarget = (int)value; }
        }

        /// <summary>
        /// The StringValue text gives each option a readable label; the XML file stores only the
        /// numeric value.
        /// </summary>
        public enum OpenNewDeviceTargets
        {
            [StringValueAttribute("Always Minimize")]
            AlwaysMinimize = 0,
            [StringValueAttribute("Always Maximize")]
            AlwaysMaximize = 1
        }

        #region Private Class

        /// <summary>
        /// XmlType makes the serialized type read as AppConfig. Only public properties are
        /// serialized: those marked XmlAttribute become attributes, and Devices becomes a child
        /// element list.
        /// </summary>
        [Serializable]
        [System.Xml.Serialization.XmlType("AppConfig")]
        public class PrivateData
        {
            /// <summary>
            /// Defaults for a new configuration and for any attribute missing from a loaded file:
            /// zoom 1.0, open maximized, errors kept on top and info logging on. Every other flag
            /// starts false.
            /// </summary>
            public PrivateData()
            {
                ConfirmActuatorsAtLoad = false;
                DefaultZoomLevel = 1.0m;
                OpenNewDeviceTarget = (int)OpenNewDeviceTargets.AlwaysMaximize;
                KeepErrorsOnTop = true;

                this.LogInfo = true;
                
                Devices = new List<XMLDevice>();
            }

            /// <summary>
            /// Replaces Devices with a new list of new XMLDevice objects, one constructed from each
            /// source entry and sorted by Index, then copies each scalar setting. The lock is taken
            /// on the source's device list, not on either PrivateData object.
            /// </summary>
            public void Copy(PrivateData source)
            {
                lock (source.Devices)
                {
                    this.Devices = source.Devices.AsEnumerable().Select(i=>new XMLDevice(i)).OrderBy(i => i.Index).ToList();
                }
                this.ConfirmActuatorsAtLoad = source.ConfirmActuatorsAtLoad;
                this.DefaultZoomLevel = source.DefaultZoomLevel;
                this.OpenNewDeviceTarget = source.OpenNewDeviceTarget;
                this.DisplayLogOutput = source.DisplayLogOutput;
                this.DisplaySequencePanel = source.DisplaySequencePanel;                
                this.LoadAllDevicesOnStart = source.LoadAllDevicesOnStart;
                this.LogDiagnostics = source.LogDiagnostics;
                this.LogExtDiagnostics = source.LogExtDiagnostics;
                this.LogCommsRx = source.LogCommsRx;
                this.LogCommsRxStatus = source.LogCommsRxStatus;
                this.LogCommsTx = source.LogCommsTx;
                this.LogCommsTxStatus = source.LogCommsTxStatus;                
                this.LogInfo = source.LogInfo;
                this.LogTiming = source.LogTiming;
                this.KeepErrorsOnTop = source.KeepErrorsOnTop;
            }

            public List<XMLDevice> Devices { get; set; }

            /// <summary>
            /// DefaultValue makes XmlSerializer omit the attribute when the value equals the
            /// default. On load, a missing attribute keeps the constructor's value, so each
            /// DefaultValue has to agree with the constructor for values to round-trip.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LoadAllDevicesOnStart { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool DisplaySequencePanel { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool DisplayLogOutput { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogDiagnostics { get; set; }

            /// <summary>
            /// DefaultValue is false here, matching the constructor, so a false value is not
            /// written and reloads as false.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogExtDiagnostics { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogCommsTx { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogCommsTxStatus { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogCommsRx { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogCommsRxStatus { get; set; }

            /// <summary>
            /// The default is true, matching the constructor, so true is left out of the file and
            /// only false is written.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(true)]
            public bool KeepErrorsOnTop { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(true)]
            public bool LogInfo { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool LogTiming { get; set; }



            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(1)]
            public decimal DefaultZoomLevel { get; set; }

            /// <summary>
            /// The default is AlwaysMaximize, value 1, matching the constructor.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue((int)OpenNewDeviceTargets.AlwaysMaximize)]
            public int OpenNewDeviceTarget { get; set; }
            [System.Xml.Serialization.XmlAttribute]
            [DefaultValue(false)]
            public bool ConfirmActuatorsAtLoad { get; set; }
        }
        #endregion

    }
}
