/*
 * Keeps one process-wide copy of the HID controller settings, loaded from the XML file on first
 * use, and moves per-device settings between that copy and live IHidDevice objects. Devices are
 * matched by Usage and Product. StoreDevice copies a device's buttons, analog axes and hats into
 * the stored entry, and ReadDevice copies them back by Usage. Edits stay in memory until
 * SaveConfiguration rewrites the file. ReadDefaultCalibration applies built-in calibration for two
 * known products and does not change the stored copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    internal class HidConfigManager
    {
        private static object _instanceLock = new object();
        private static HidConfigManager _instance;
        private readonly HidConfigurationXml _config;

        /// <summary>
        /// Double-checked locking. The outer test skips the lock once the manager exists. The inner
        /// test stops two threads that both saw null from each building a manager.
        /// </summary>
        public static HidConfigManager Instance()
        {
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new HidConfigManager();
                    }
                }
            }

            return _instance;
        }

        private HidConfigManager()
        {
            // A missing or unreadable file gives an empty configuration, so _config is never null.
            _config = LoadConfiguration() ?? new HidConfigurationXml();
        }

        public bool SaveConfiguration()
        {
            // Locking the configuration object keeps two saves from writing the file at the same
            // time.
            lock (_config)
            {
                var settingPath = HidUtilities.SettingPath("HID Controller Configuration.xml", HidUtilities.ApplicationName);

                // make sure that the settings path exists (or will exist if file name is empty for some reason)
                string directory = Path.GetDirectoryName(settingPath);

                // A path with no directory part cannot be saved, so the method reports failure
                // instead of throwing.
                if (string.IsNullOrEmpty(directory))
                {
                    return false;
                }

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                try
                {
                    // FileMode.Create truncates any existing file before the new XML is written.
                    using (
                        Stream stream = File.Open(settingPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        var ser = new XmlSerializer(typeof(HidConfigurationXml));

                        ser.Serialize(stream, _config);
                    }
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventId.SerializeError), "SaveConfig", ex);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// CleanAndLoadConfiguration uses this helper. Deserialization exceptions propagate to the
        /// caller.
        /// </summary>
        public static T DeserializeFromXmlString<T>(string xmlString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(xmlString))
            {
                return (T)serializer.Deserialize(reader);
            }
        }


        private HidConfigurationXml CleanAndLoadConfiguration()
        {
            // read file into string
            // remove bad character
            // load from new modified string
            var settingPath = HidUtilities.SettingPath("HID Controller Configuration.xml", HidUtilities.ApplicationName);

            if (!File.Exists(settingPath))
            {
                return null;
            }

            try
            {
                // Deletes every occurrence of the text "&#x0" before parsing. This is the only
                // difference from the plain load.
                return DeserializeFromXmlString<HidConfigurationXml>(File.ReadAllText(settingPath).Replace("&#x0", ""));
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventId.DeserializeError), "LoadConfig", ex);
                return null;
            }
        }

        /// <summary>
        /// First tries a straight deserialize. On failure it logs a diagnostic, closes the stream
        /// and falls through to CleanAndLoadConfiguration, which returns null on a missing file or
        /// a second failure.
        /// </summary>
        private HidConfigurationXml LoadConfiguration()
        {
            var settingPath = HidUtilities.SettingPath("HID Controller Configuration.xml", HidUtilities.ApplicationName);

            if (!File.Exists(settingPath))
            {
                return null;
            }

            using (Stream stream = File.Open(settingPath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(HidConfigurationXml));
                    return (HidConfigurationXml)ser.Deserialize(stream);
                }
                catch (Exception)
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventId.DeserializeError), "LoadConfig", "Failed to load HID Configuration - retrying");
                }
            }

            return CleanAndLoadConfiguration();
        }

        public string SelectedDevice
        {
            get { return _config.SelectedDevice; }
            set
            {
                _config.SelectedDevice = value;
            }
        }

        public string SelectedMap
        {
            get { return GetSelectedMap(_config.SelectedDevice); }
            set
            {
                // Matches the device by Product alone. If no stored device has the selected
                // product name, the value is dropped.
                var dev = _config.Devices.FirstOrDefault((item) => (item.Product == _config.SelectedDevice));

                if (dev != null)
                {
                    dev.SelectedMap = value;
                }
            }
        }

        public string GetSelectedMap()
        {
            return _config.Devices.FirstOrDefault((item) => (item.Product == SelectedDevice))?.SelectedMap;
        }

        public string GetSelectedMap(string product)
        {
            return _config.Devices.FirstOrDefault((item) => (item.Product == product))?.SelectedMap;
        }

        public bool DeviceExists(string product)
        {
            return _config.Devices.FirstOrDefault((item) => item.Product == product) != null;
        }

        public bool DeviceExists(IHidDevice device)
        {
            // Unlike DeviceExists(string), this also requires Usage to match. The same product
            // under a different Usage counts as absent.
            return _config.Devices.FirstOrDefault((item) => item.DeviceUsage == device.Usage && item.Product == device.Product) != null;
        }

        public void StoreDevice(IHidDevice device, bool calibrated)
        {
            // An unknown device gets a new entry. A known one has all three lists replaced, so
            // controls no longer on the device are dropped from the stored copy.
            HidDeviceXml dev = _config.Devices.FirstOrDefault((item) => item.DeviceUsage == device.Usage && item.Product == device.Product);

            if (dev == null)
            {
                dev = new HidDeviceXml();
                _config.Devices.Add(dev);
            }

            dev.Product = device.Product;
            dev.DeviceUsage = (short)device.Usage;

            dev.Buttons = device.Buttons.Values.Select((item) => item.ToXml()).ToList();
            dev.AnalogCtrls = device.AnalogCtrls.Values.OfType<HidAnalog>().Select((item) => item.ToXml()).ToList();
            // Hats are read from AnalogCtrls too. That dictionary holds both HidAnalog and HidHat
            // values, which are split here by type.
            dev.HatCtrls = device.AnalogCtrls.Values.OfType<HidHat>().Select((item) => item.ToXml()).ToList();
        }

        public bool ReadDefaultCalibration(IHidDevice device)
        {
            // Products other than the two listed are left unchanged, and the method returns true
            // in every case.
            switch (device.Product)
            {
                case "ShuttleXpress":
                    foreach (var analogCtrl in device.AnalogCtrls)
                    {
                        // Only the controls keyed 56 and 55 get fixed settings. A control that is
                        // not a HidAnalog is skipped by the null-conditional call.
                        if (analogCtrl.Key == 56)
                        {
                            (analogCtrl.Value as HidAnalog)?.SetCalibrationValues(-7, 7, 0, 0, 5, false, 0, null);
                        }

                        if (analogCtrl.Key == 55)
                        {
                            (analogCtrl.Value as HidAnalog)?.SetCalibrationValues(-127, 127, 0, 0, 1, false, 0, null);
                        }
                    }
                    break;

                case "3 Axis Joystick":
                    foreach (var analogCtrl in device.AnalogCtrls)
                    {
                        // Built inside the loop so each analog control gets its own curve object.
                        // GetValue on it maps 45 to 25, for example.
                        var hcc = new HIDCustomCalibration(new List<Pair<int, decimal>>
                        {
                            new Pair<int, decimal>(5, 1),
                            new Pair<int, decimal>(10, 2),
                            new Pair<int, decimal>(20, 5),
                            new Pair<int, decimal>(30, 10),
                            new Pair<int, decimal>(40, 15),
                            new Pair<int, decimal>(50, 25),
                            new Pair<int, decimal>(60, 40),
                            new Pair<int, decimal>(70, 60),
                            new Pair<int, decimal>(80, 80),
                            new Pair<int, decimal>(90, 100)
                        });

                        (analogCtrl.Value as HidAnalog)?.SetCalibrationValues(0, 1022, 511, 1, 10, false, 5, hcc);
                    }
                    break;
            }

            return true;
        }

        public bool ReadDevice(IHidDevice device)
        {
            HidDeviceXml dev = _config.Devices.FirstOrDefault((item) => item.DeviceUsage == device.Usage && item.Product == device.Product);

            if (dev == null)
            {
                return false;
            }

            // ToDictionary throws if two stored buttons share a Usage. Device controls with no
            // stored match keep their current values.
            var buttons = dev.Buttons.ToDictionary((item) => item.Usage, (item) => item);

            foreach (var hidButton in device.Buttons.Values)
            {
                if (buttons.ContainsKey(hidButton.Usage))
                {
                    hidButton.FromXml(buttons[hidButton.Usage]);
                }
            }

            var analogCtrls = dev.AnalogCtrls.ToDictionary((item) => item.Usage, (item) => item);
            foreach (var hidCntrl in device.AnalogCtrls.Values.OfType<HidAnalog>())
            {
                if (analogCtrls.ContainsKey(hidCntrl.Usage))
                {
                    hidCntrl.FromXml(analogCtrls[hidCntrl.Usage]);
                }
            }

            var hatCtrls = dev.HatCtrls.ToDictionary((item) => item.Usage, (item) => item);
            foreach (var hidCntrl in device.AnalogCtrls.Values.OfType<HidHat>())
            {
                if (hatCtrls.ContainsKey(hidCntrl.Usage))
                {
                    hidCntrl.FromXml(hatCtrls[hidCntrl.Usage]);
                }
            }
            // Returns false only when no stored entry matches. True does not mean every control
            // was found.
            return true;
        }
    }
}
