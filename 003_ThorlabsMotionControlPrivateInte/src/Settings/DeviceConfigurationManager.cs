using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Process-wide owner of the device configuration XML document and of per-name caches: parsed
    /// nodes, validity flags and stored configurations, all guarded by _lockObject.
    /// </summary>
    public class DeviceConfigurationManager
    {
        private const string SettingsFileName = "ThorlabsDeviceConfiguration.xml";
        private const string DefaultSettingsXml = "<?xml version='1.0' encoding='UTF-8'?><DeviceList><Devices /></DeviceList>";
        private static DeviceConfigurationManager _instance;
        /// <summary>
        /// Static so SetSettingsFolder can take effect before the singleton is built; it is only
        /// read in the constructor, when saving and when deleting, so changing it after that point
        /// moves later saves.
        /// </summary>
        private static string _settingsFolder;     // folder where settings and config files are located

        private const string RootNode = "DeviceList";

        private readonly object _lockObject = new object();

        private readonly Dictionary<string, DeviceConfigurationNode> _nodeMap = new Dictionary<string, DeviceConfigurationNode>();
        private readonly Dictionary<string, DeviceConfiguration> _configurationMap = new Dictionary<string, DeviceConfiguration>();
        /// <summary>
        /// Per name, whether reading its XML node succeeded; a missing key means the name was never
        /// loaded.
        /// </summary>
        private readonly Dictionary<string, bool> _boolMap = new Dictionary<string, bool>();

        private XmlDocument _xmlSettingsDocument = new XmlDocument();
        #region Construction // singleton pattern

        /// <summary>
        /// Constructor
        /// </summary>
        private DeviceConfigurationManager()
        {
            // Default folder is the common application data folder plus the assembly's company
            // name plus MotionControl.
            if (string.IsNullOrEmpty(_settingsFolder))
            {
                string company = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
                _settingsFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    company, "MotionControl");
            }

            // Any load failure, including a missing or malformed file, starts from an empty device
            // list; the file is only created on disk by the next save.
            try
            {
                _xmlSettingsDocument.Load(Path.Combine(_settingsFolder, SettingsFileName));
           }
            catch (Exception)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(LogCategories.Error), "Creating new ThorlabsDeviceConfiguration.xml", null);
                _xmlSettingsDocument.LoadXml(DefaultSettingsXml);
            }
        }

        public void Dispose()
        {
            if(_xmlSettingsDocument != null)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(LogCategories.Error), "DeviceConfigurationMaager disposed", null);
                _xmlSettingsDocument = null;
            }
        }
        public static DeviceConfigurationManager Instance
        {
            get
            {
                // Double-checked lock so concurrent first calls build only one manager.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                            _instance = new DeviceConfigurationManager();
                    }
                }
                return _instance;
            }
        }
        #endregion
        /// <summary>
        /// Set the folder to use for configuration setting files
        /// </summary>
        /// <param name="settingsFolder"></param>
        public static void SetSettingsFolder(string settingsFolder)
        {
            _settingsFolder = settingsFolder;
        }

        /// <summary>
        /// Check whether the device settings name exists
        /// </summary>
        /// <param name="name">settings name to check</param>
        /// <param name="checkSettings">check loaded settings</param>
        /// <returns></returns>
        public bool IsDeviceConfigurationValid(string name, bool checkSettings)
        {
            lock (_lockObject)
            {
                try
                {
                    // False both for names never loaded and, with checkSettings, for names with no
                    // stored configuration.
                    if (!_boolMap.ContainsKey(name))
                    {
                        return false;
                    }
                    if(checkSettings && !_configurationMap.ContainsKey(name))
                    {
                        return false;
                    }
                    return _boolMap[name];
                }
                catch(Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "IsDeviceConfigurationValid failed: " + name, e);
                }
                return false;
            }
        }
        /// <summary>
        /// Get the configuration information for the device
        /// device node not yet populated, we want the device type first...
        /// </summary>
        /// <param name="name">device name</param>
        /// <param name="create">create the device if it doesn't exist ?</param>
        /// <param name="log">log (in debug mode)</param>
        /// <returns></returns>
        internal DeviceConfigurationNode GetDeviceConfigurationNode(string name, bool create, bool log)
        {
            lock (_lockObject)
            {
                try
                {
                    // Cached nodes are returned as-is; create is not consulted, so an unknown name
                    // is always loaded and added.
                    if (_nodeMap.ContainsKey(name))      // must get node first due to the way lazy loading works... 
                    {
                        return _nodeMap[name];
                    }
                    else
                        if (LoadDeviceConfiguration(name, log))
                    {
                        return _nodeMap[name];
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "GetDeviceConfigurationNode failed: " + name, e);
                }
                return null;
            }
        }

        /// <summary>
        /// GetDeviceConfiguration returns the device configration values.. 
        /// </summary>
        /// <returns></returns>
        public DeviceConfiguration GetDeviceConfiguration(string name)
        {
            lock (_lockObject)
            {
                try
                {
                    if (_configurationMap.ContainsKey(name))      // must get node first due to the way lazy loading works... 
                    {
                        return _configurationMap[name];
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "GetDeviceConfiguration failed: " + name, e);
                }
                return null;
            }
        }

        /// <summary>
        /// Save the configuration in the node to the xml settings
        /// </summary>
        /// <param name="persist">save as a presist node (e.g. not in a child process) </param>
        /// <param name="log"></param>
        /// <param name="name">settings node name to save</param>
        internal void SaveDeviceConfiguration(string name, bool persist, bool log)
        {
            if (log)
            {
                EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Saving), "Saving Device Configurations", new EventLogDataItem("Device", name));
            }
            lock (_lockObject)
            {
                try
                {
                    // Re-entering the same lock is allowed because Monitor locks are reentrant on
                    // one thread.
                    DeviceConfigurationNode node = GetDeviceConfigurationNode(name, true, log); //	ensure it's loaded
                    if (node != null)
                    {
                        string nodeName = string.Format("DeviceList/Devices/Device[@Name='{0}']", name);
                        // Select uses DeviceList/Devices, so the root must be named DeviceList;
                        // the name is inserted unescaped, so a quote in it breaks the XPath.
                        var xmlNode = _xmlSettingsDocument.SelectSingleNode(nodeName) as XmlElement;
                        // File is written only when the node reports it changed the element.
                        if (node.WriteXmlNode(xmlNode))
                        {
                            SaveDeviceConfiguration();
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "SaveDeviceConfiguration failed: " + name, e);
                }
            }
        }
        
        /// <summary>
        /// Save the xml file
        /// </summary>
        public void SaveDeviceConfiguration()
        {
            // Throws if the folder is missing or not writable; callers through
            // SaveDeviceConfiguration(name, ...) have this caught and logged.
            _xmlSettingsDocument.Save(Path.Combine(_settingsFolder, SettingsFileName));
        }

        /// <summary>
        /// Save the configuration in the node to the map
        /// </summary>
        /// <param name="name">node name to save</param>
        /// <param name="pSettings">device settings</param>
        internal void StoreDeviceConfiguration(string name, DeviceConfiguration pSettings)
        {
            lock (_lockObject)
            {
                try
                {
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Storing), "Storing Device Configurations", new EventLogDataItem("Device", name));
                    // Replaces any earlier configuration stored under the same name.
                    _configurationMap[name] = pSettings;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "StoreDeviceConfiguration failed: " + name, e);
                }
            }
        }

        /// <summary>
        /// create a device configuration 
        /// </summary>
        /// <param name="typeID">device type id</param>
        /// <param name="serialNo">device serial number</param>
        /// <param name="isMotor">create a motor configuration</param>
        public void CreateDeviceConfiguration(uint typeID, string serialNo, bool isMotor)
        {
            DeviceConfiguration settings = isMotor
                ? (DeviceConfiguration)new MotorConfiguration(typeID)
                : new DeviceConfiguration(typeID);
            // Loads before storing, so the stored configuration already holds the file values and
            // the node exists in the cache.
            settings.LoadConfiguration(serialNo, GeneralSettings.Instance);
            StoreDeviceConfiguration(serialNo, settings);
        }

        /// <summary>
        /// Get the configuration information for the device
        /// </summary>
        /// <param name="create">create the device if it doesn't exist ?</param>
        /// <returns></returns>
        internal DeviceConfigurationNode GetGeneralSettingsNode(bool create)
        {
            return GetDeviceConfigurationNode("General", create, true);
        }

        /// <summary>
        /// Save the configuration in the General node to the xml settings
        /// </summary>
        internal void SaveGeneralSettings()
        {
            SaveDeviceConfiguration("General", true, true);
        }

        /// <summary>
        /// get a list of all the Known Device Names
        /// </summary>
        /// <returns></returns>
        public List<string> GetKnownDeviceNames()
        {
            // Reads _configurationMap without taking _lockObject.
            try
            {
                return _configurationMap.Select(item => item.Key).ToList();
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "StoreDeviceConfiguration failed: ", e);
            }
            return null;
        }

        /// <summary>
        /// Get a list of all the device names
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllDeviceNames()
        {
            try
            {
                var deviceNameList = new List<string>();
                // Names come from the XML document, so this includes devices that were never
                // loaded in this run, unlike GetKnownDeviceNames.
                XmlNodeList devices = _xmlSettingsDocument.DocumentElement.SelectNodes("Devices/Device");
                if (devices != null)
                {
                    foreach (XmlNode node in devices)
                    {
                        if (node is XmlElement deviceElement)
                        {

                            XmlAttribute nameAttr = XmlUtilities.GetChildAttribute(deviceElement, "Name", false);
                            if (nameAttr != null)
                            {
                                deviceNameList.Add(nameAttr.InnerText);
                            }
                        }
                    }
                }
                return deviceNameList;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "GetAllDeviceNames failed: ", e);
            }
            return null;
        }

        /// <summary>
        /// Read a device configuration node from the xml file
        /// </summary>
        /// <param name="name"></param>
        /// <param name="node"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        private bool ReadDeviceConfiguration(string name, DeviceConfigurationNode node, bool log)
        {
            try
            {
                // Marked invalid first so a throw below leaves the name flagged as failed.
                _boolMap[name] = false;

                if (log)
                {
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Loading), "Reading Device Configurations", new EventLogDataItem("Device", name));
                }

                string nodeName = string.Format("Devices//Device[@Name='{0}']", name);

                // Recreates a root if the document has none so the child lookup has a parent.
                if (_xmlSettingsDocument.DocumentElement == null)
                {
                    _xmlSettingsDocument.AppendChild(_xmlSettingsDocument.CreateElement(RootNode));
                }
                // Passing true asks for the Device element to be created when absent, so a new
                // name gets an element in the document.
                var element = XmlUtilities.GetChildElement(_xmlSettingsDocument.DocumentElement, nodeName, true);
                node.ReadXmlNode(element);


                return true;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "ReadDeviceConfiguration failed: ", e);
            }
            return false;
        }

        /// <summary>
        /// Load the device configration values into a node. 
        /// returns false if the settings failed to load (or do not exist)
        /// </summary>
        /// <param name="name">device name</param>
        /// <param name="log">log (in debug mode)</param>
        /// <returns></returns>
        private bool LoadDeviceConfiguration(string name, bool log)
        {
            try
            {
                if (log)
                {
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Storing), "Loading Device Configurations", new EventLogDataItem("Device", name));
                }

                // Already-loaded names report their earlier read result instead of rereading the
                // file.
                if (_nodeMap.ContainsKey(name))
                {
                    return IsDeviceConfigurationValid(name, false);
                }

                var node = new DeviceConfigurationNode();
                _boolMap[name] = ReadDeviceConfiguration(name, node, log);
                // Node is cached even after a failed read, so later lookups do not retry.
                _nodeMap[name] = node;
                return true;
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Error), "LoadDeviceConfiguration failed: ", e);
            }
            return false;
        }
        #region Deleted File Code
        /// <summary>
        /// A missing file counts as success; the in-memory document is not cleared, so a later save
        /// writes it back.
        /// </summary>
        public bool DeleteFile()
        {
            var settingsFileName = Path.Combine(_settingsFolder, SettingsFileName);
            if (File.Exists(settingsFileName))
            {
                try
                {
                    File.Delete(settingsFileName);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(LogCategories.Deleting),
                        "Delete Configuration File", $"Error deleting {settingsFileName}. {e}");
                    return false;
                }
            }
            return true;
        }
        #endregion
        private static object _instanceLock = new object();
    }
}
