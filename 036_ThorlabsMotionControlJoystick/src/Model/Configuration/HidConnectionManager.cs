/*
 * Keeps one shared, in-memory set of named connection maps loaded from the mapping XML file. Each
 * map is tied to a product and lists control-key to action-key pairs. Callers can list the map
 * names for a product, fetch one map as a dictionary, replace or add a map with UpdateMap, or
 * delete one with RemoveMap. None of these touch disk until SaveConnectionMap writes the whole set
 * back. Maps are found by product and map name together, and every lookup rejects an empty product
 * or name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Joystick.Model.Configuration
{
    internal class HidConnectionManager
    {
        private static object _instanceLock = new object();
        private static HidConnectionManager _instance;
        private readonly HidConnectionMapCollectionXml _connectionMap;

        public static HidConnectionManager Instance()
        {
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new HidConnectionManager();
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// Declared internal, so code in this assembly can build its own manager with a separate
        /// copy of the maps, apart from the one Instance shares. A missing or unreadable file gives
        /// an empty collection.
        /// </summary>
        internal HidConnectionManager()
        {
            _connectionMap = LoadConnectionMap() ?? new HidConnectionMapCollectionXml();
        }

        internal List<string> GetAvailableMaps(string product)
        {
            if (string.IsNullOrEmpty(product))
            {
                return new List<string>();
            }

            // Several maps can share a product, so this returns every name for it in stored order.
            return _connectionMap.Maps.Where((item) => item.Product == product).Select((item) => item.Name).ToList();
        }

        internal Dictionary<string, string> GetSelectedMap(string product, string map)
        {
            if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(map))
            {
                return null;
            }

            HidConnectionMapXml thisMap = _connectionMap.Maps.FirstOrDefault((item) => item.Product == product && item.Name == map);

            if (thisMap == null)
            {
                return null;
            }

            // Returns a new dictionary, so editing it does not change the stored map. ToDictionary
            // throws if a ControlKey appears twice.
            return thisMap.Connections.ToDictionary((item) => item.ControlKey, (item) => item.ActionKey);
        }

        public bool UpdateMap(string product, string map, Dictionary<string, string> mapping)
        {
            if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(map))
            {
                return false;
            }

            HidConnectionMapXml thisMap = _connectionMap.Maps.FirstOrDefault((item) => item.Product == product && item.Name == map);

            List<HidConnectionXml> connections =
                mapping.Select((item) => new HidConnectionXml { ControlKey = item.Key, ActionKey = item.Value }).ToList();

            // An existing map with that product and name has its connections replaced wholesale.
            // Otherwise a new map is appended. Either way the call reports success.
            if (thisMap != null)
            {
                thisMap.Connections = connections;
            }
            else
            {
                _connectionMap.Maps.Add(new HidConnectionMapXml { Name = map, Product = product, Connections = connections });
            }

            return true;
        }

        public bool RemoveMap(string product, string map)
        {
            if (string.IsNullOrEmpty(product) || string.IsNullOrEmpty(map))
            {
                return false;
            }

            var thisMap = _connectionMap.Maps.FirstOrDefault((item) => item.Product == product && item.Name == map);

            if (thisMap == null)
            {
                return false;
            }

            // Removes the first match. UpdateMap never adds a second map with the same product and
            // name, so for maps created there this is the only match.
            _connectionMap.Maps.Remove(thisMap);

            return true;
        }

        private HidConnectionMapCollectionXml LoadConnectionMap()
        {
            var settingPath = HidUtilities.SettingPath("HID Controller Mapping.xml", HidUtilities.ApplicationName);

            if (!File.Exists(settingPath))
            {
                return null;
            }

            using (Stream stream = File.Open(settingPath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(HidConnectionMapCollectionXml));

                    // Unlike HidConfigManager's load, there is no cleanup retry. Any parse error
                    // is logged as an error and null is returned.
                    return (HidConnectionMapCollectionXml)ser.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventId.DeserializeError), "LoadConfig", ex);
                    return null;
                }
            }
        }

        public bool SaveConnectionMap()
        {
            // Holding a lock on the map collection keeps two saves from writing the file at the
            // same time. FileMode.Create below truncates the old file first.
            lock (_connectionMap)
            {
                var settingPath = HidUtilities.SettingPath("HID Controller Mapping.xml", HidUtilities.ApplicationName);

                // make sure that the settings path exists (or will exist if file name is empty for some reason)
                string directory = Path.GetDirectoryName(settingPath);

                if (string.IsNullOrEmpty(directory))
                {
                    return false;
                }

                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                try
                {
                    using (Stream stream = File.Open(settingPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(HidConnectionMapCollectionXml));
                        ser.Serialize(stream, _connectionMap);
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
    }
}
