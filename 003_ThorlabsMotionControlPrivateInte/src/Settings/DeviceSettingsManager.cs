using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// The DeviceSettingsManager class implements the management of all of the Device Settings associated with the Thorlabs Motion Control Systems.
    /// This is a singleton class, and should not be inherited from.
    /// <para> The manager supports loading, saving, the creation and deletion of settings:</para>
    /// <para>Loading actions load Settings files from disk</para>
    /// <para>CreateCustomSettings creates new settings in one of the separate files provided for this purpose.</para>
    /// <para>DeleteCustomSettings removes a settings that was defined in a settings file provided for such</para>
    /// <para>Saving actions save settings to disk:</para>
    /// <para>SaveSettings stores customized settings in a second read/write file and per serial number overrides in the override file. </para>
    /// <para>
    /// During LoadDeviceSettingsList, a list of the Device Types and associated settings is created.
    /// The settings are also checked to see if they are based on other settings - i.e. custom settings to ensure that if saved, the
    /// base values (default settings) is used. Also, if the override file exists then, when the actuator or stage is en/numerated, the
    /// settings are loaded using the associated serial number. These settings for the hardware item are loaded as the current settings to the
    /// associated DeviceConfigurationManager as part of the DeviceConfigurationChannel plug-in for the Thorlabs.MotionControl.Common library.
    /// </para>  
    /// </summary>
    public class DeviceSettingsManager
    {
        #region Private Data



        // Device Settings settings files - The file names are hard coded, the folder path can be set using SetSettingsFolder
        private const string DefaultSettingsFileName = @"ThorlabsDefaultSettings.xml";							// This file contains definitions for all default settings

        // This file contains definitions for all the custom settings that are not associated with a specific hardware item
        // it also contains the list of device types and settings associated with the different Thorlabs Motion Controller hardware types
        private const string CustomSettingsFileName = @"ThorlabsCustomSettings.xml";

        // This file contains a list of device types (hardware items identified by their HardwareItemType and settings associated with the various serial numbers
        private const string SettingsOverrideFileName = @"ThorlabsSettingsOverrides.xml";

        // These string literals define the root of the XML structure of the file - identifying the first node in the XML file.
        private const string CustomRootNodeXml = "<?xml version='1.0' encoding='UTF-8'?><SettingsCollection><Devices /><DeviceSettingsList /></SettingsCollection>";
        private const string OverrideRootNodeXml = "<?xml version='1.0' encoding='UTF-8'?><SettingsCollection></SettingsCollection>";
        private const string RootNode = "SettingsCollection";

        // This string literal is the initial value of the default settings file if the file cannot be created or loaded 
        private const string DefaultSettingsXml = "<?xml version='1.0' encoding='UTF-8'?><DeviceList><Devices /></DeviceList>";

        // Singleton instance of this class
        private static DeviceSettingsManager _instance;
        private static object _instanceLock = new object();

        // The folder holding the settings XML files
        private static string _settingsFolder;

        // This is the state of the singleton manager object and indicates if the current device settings is valid
        private bool _isDeviceSettingsListValid;

        /// <summary>
        /// The LockObject is used to synchronise access to the DeviceSettingsManager singleton class instance for multi-threaded operation.
        /// </summary>
        private readonly object _lockObject = new object();

        // The default setting name - this is the name of the settings that refers only to the default device settings. If there are no settings files provided this will be the
        // default settings position - full device set to default
        // The default key is used to identify that the active settings are the default settings (and therefore these may not be saved dynamically)
        private string _defaultSettingsName = "Default";	
        
        
        // This is the settings map that is used to obtain the "state" of each settings - Valid, custom etc - it is created as the device settings are registered or built by
        // the external UI dialog pages
        private readonly Dictionary<string, DeviceSettingsDetails> _deviceSettingsStateMap = new Dictionary<string, DeviceSettingsDetails>();
        
        // This is the settings map which holds the list of settings for a given device instance - i.e. actuator/stage. This is created when individual
        // device settings are modied per serial number. Otherwise, the setting object will be created as the associated device is connected (and the settings
        // for the unit are read)
        // In the case of a stage, the settings refers only to the motor-bearing component of the system - e.g. a DC Motor stage will have a motor setting
        // but a manual stage will not have an associated motor setting
        private readonly Dictionary<string, Dictionary<string, DeviceSettings>> _deviceSettingsMap = new Dictionary<string, Dictionary<string, DeviceSettings>>();
        
        // This is the collection of devices keyed against the device ID - i.e. the device type
        private readonly Dictionary<uint, DeviceType> _deviceCollection = new Dictionary<uint, DeviceType>();

        // The factories here are used to create concrete instances of settings objects for a specific device type.
        // The settings are associated with a device type ID and this IDentifies device for which particular settings object provide the specific parameters
        private readonly Dictionary<uint, Func<DeviceSettingsDetails, DeviceSettings>> _registeredFactories = new Dictionary<uint, Func<DeviceSettingsDetails, DeviceSettings>>();
        
        // This is the state use to identify the cuurent setting or that for which we presently don't have a file
        // or the definition has not been found
        private readonly DeviceSettingsDetails _currentSettingsState = new DeviceSettingsDetails();


        // XML Input/Output File and Stream - the XML Documents are the respective contants of the XML files
        // The custom settings file is the read/write file,
        // The Override file is automatically loaded from an external source - such as the Device Tester or OEM software
        // The default file is the Thorlabs provided file - and can also be overwritten from an external source
        private readonly XmlDocument _xmlDefaultSettingsDocument = new XmlDocument();
        private readonly XmlDocument _xmlCustomSettingsDocument = new XmlDocument();
        private readonly XmlDocument _xmlSettingsOverrideDocument = new XmlDocument();

        /// <summary>
        /// Initialisation method for the singleton object. Checks the initial state of the settings and does initial file loading.
        /// </summary>
        private DeviceSettingsManager()
        {
            _currentSettingsState.Custom = false;
            _currentSettingsState.Valid = false;
            _currentSettingsState.UpLoaded = false;
            _currentSettingsState.Default = true;

            // If no settings folder has been set, use the company folder in the common application data folder

            if (string.IsNullOrEmpty(_settingsFolder))
            {
                // The folder name comes from the assembly's AssemblyCompany attribute. If that
                // attribute is absent, the cast result is null and reading Company throws, which
                // fails construction the same way.
                var companyName = ((System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(typeof(DeviceSettingsManager).Assembly, typeof(System.Reflection.AssemblyCompanyAttribute), false)).Company;
                _settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName, "MotionControl");
            }

            // If the default file is missing or malformed, DefaultSettingsXml is loaded in its place.
            try
            {
                _xmlDefaultSettingsDocument.Load(Path.Combine(_settingsFolder, DefaultSettingsFileName));
            }
            catch (Exception)
            {
                _xmlDefaultSettingsDocument.LoadXml(DefaultSettingsXml);
            }
            
            
            try
            {
                _xmlCustomSettingsDocument.Load(Path.Combine(_settingsFolder, CustomSettingsFileName));
            }
            catch (Exception)
            {
                // A missing or unreadable custom file is replaced in memory by an empty skeleton.
                // It is written to disk only on the first save.
                _xmlCustomSettingsDocument.LoadXml(CustomRootNodeXml);
            }

            try
            {
                _xmlSettingsOverrideDocument.Load(Path.Combine(_settingsFolder, SettingsOverrideFileName));
            }
            catch (Exception)
            {
                // The same applies to the override file: an empty root is used until
                // SaveOverrideSettings writes it out.
                _xmlSettingsOverrideDocument.LoadXml(OverrideRootNodeXml);
            }

            // The order matters. The false pass reads the default file and clears every map first.
            // The true pass then adds the custom file on top without clearing.
            // ReadDeviceSettingsType only adds names not already in the state map, so a name found
            // in both files keeps the details read from the default file.
            LoadDeviceSettingsList(false);
            LoadDeviceSettingsList(true);
        }

        #endregion

        #region Public Singleton instance, static initialization and static settings folder
        /// <summary>
        /// Returns the current instance of the device settings manager, creating it if required.
        /// </summary>       
        public static DeviceSettingsManager Instance() 
        {
            // Double-checked creation. The outer test avoids taking the lock once the instance
            // exists, and the inner test stops two threads that passed the outer test from both
            // constructing.
            if (null == _instance)
            {
                lock (_instanceLock) {
                    if (null == _instance)
                    {
                        try
                        {
                            _instance = new DeviceSettingsManager();
                        }
                        catch (Exception e)
                        {
                            // After a failed construction _instance stays null. Instance() returns
                            // null, and the next call tries to construct again.
                            Reset();
                            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManagerInstance), "Instance() failed", e, null, null);
                        }
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// Resets the singleton instance. No messages are sent to any connected signals
        /// </summary>
        public static void Reset()
        {
            // Reset only drops the reference. The old instance, its documents and its lock object
            // stay usable by anyone who still holds them.
            _instance = null;
        }


        /// <summary>
        /// Sets the static settluings folder path for the directory holding the settings XML files
        /// </summary>
        /// <param name="settingsFolder"></param>
        public static void SetSettingsFolder(string settingsFolder)
        {
            // The folder is read once by the constructor to load the files. Every later Save or
            // DeleteFiles combines the path again, so a change made after construction redirects
            // writes but not the documents already loaded.
            _settingsFolder = settingsFolder;
        }

        #endregion
        
        #region Public Settings CRUD operations and Accessors/Query operations
        #region SaveSettings
        /// <summary>
        /// Saves the device settings. This method is typically called for the DeviceSettingsInterface if the UI requests a settings save.
        ///at this point we need to decide where the changes are to be stored. The device settings should be saved probably as custom settings which need to be merged
        ///with the base settings and saved in the output document. Changes to base setting may then be saved in a different file. The override settings are
        ///now used to hold that data which is required to be held per device/serial number - i.e. only that data which should be saved at source.
        /// </summary>
        /// <param name="deviceSettingsName">Name of the device settings.</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="deviceTypeID">Type of the device.</param>
        /// <param name="saveAsBaseSettings">True if these are saved as base settings</param>
        /// <returns></returns>
        public bool SaveSettings(string deviceSettingsName, string serialNo, uint deviceTypeID, bool saveAsBaseSettings)
        {
            lock (_lockObject)
            {
                try
                {
                    // If we elect to save as custom settings then we rewrite the Custom Settings XML file saving the settings that we have read
                    if (SettingsDetails(deviceSettingsName).Custom && saveAsBaseSettings)
                    {
                        // Only the one device type is passed, and refreshList is false, so the
                        // Devices section of the custom file is not touched here.
                        var deviceTypeList = new List<uint>() {deviceTypeID};
                        if (!SaveCustomSettings(deviceSettingsName, serialNo, deviceTypeList, false))
                        {
                            return false;
                        }
                    }

                    // The override is written whether or not a custom save happened. It holds only
                    // values that differ from the file definition.
                    return SaveOverrideSettings(deviceSettingsName, serialNo, deviceTypeID);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "IsSettingsNameValid failed: " + deviceSettingsName, e, null, null);
                }
            }

            return false;
        }
        #endregion

        #region Check validity and accessors for SettingsDetails and device lists
        /// <summary>
        /// Determines whether the specified device settings name is a known device settings objects - this can be used with the LoadSettings, FindDevicesForSettings, CreateCustomSettings and DeleteSettings methods
        /// </summary>
        public bool IsSettingsNameValid(string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    // "Default" is accepted even though it is never a key in the state map.
                    if (deviceSettingsName == _defaultSettingsName) return true;
                    return _deviceSettingsStateMap.ContainsKey(deviceSettingsName);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "IsSettingsNameValid failed: " + deviceSettingsName, e, null, null);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the partnumber associated with the stage (which may be customised in the settings) or a null reference
        /// </summary>
        /// <param name="stage">The serial number of the stage with that is assocated with the part number.</param>
        public string GetPartNumberForStage(string stage)
        {
            if (_deviceSettingsStateMap.ContainsKey(stage))
            {
                // This falls back to ActuatorName when no part number is set. Names not in the map
                // return null.
                return string.IsNullOrEmpty(_deviceSettingsStateMap[stage].PartNumber) ? _deviceSettingsStateMap[stage].ActuatorName : _deviceSettingsStateMap[stage].PartNumber;
            }

            return null;
        } 


        /// <summary>
        /// Finds a list of devices which use the settings - returns a empty list if the settings cannot be found
        /// </summary>
        /// <param name="deviceSettingsName"></param>
        /// <returns>List of device types that use the settings</returns>
        public List<uint> FindDevicesForSettings(string deviceSettingsName)
        {
            try
            {
                
                // This query does not take _lockObject, unlike the other accessors. An exception
                // while enumerating is logged and yields an empty list.
                return _deviceCollection.Where(item => item.Value.DeviceSettingsList.Contains(deviceSettingsName))
                    .Select(item => item.Key).ToList();
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "FindDevicesForSettings failed: " + deviceSettingsName, e, null, null);
            }

            return new List<uint>();
        }


        /// <summary>
        /// Determines if the current device list is valid - the lists are only valid if the files have been successfully loaded
        /// </summary>
        /// <returns></returns>
        public bool IsDeviceSettingsListValid()
        {
            lock (_lockObject)
            {
                return _isDeviceSettingsListValid;
            }
        }

        /// <summary>
        /// Gets a collection of device settings details matching the specified device ID. Will return an empty list if the list has no matching device settings
        /// or can't be found 
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public List<DeviceSettingsDetails> DeviceSettingsDetailsCollection(uint deviceId)
        {
            lock (_lockObject)
            {
                var deviceSettingList = new List<DeviceSettingsDetails>();
                try
                {
                    if (_deviceCollection.ContainsKey(deviceId))
                    {
                        // Names listed for the device type but missing from the state map are left
                        // out, so the result can be shorter than DeviceSettingsList.
                        foreach (var deviceSettings in _deviceCollection[deviceId].DeviceSettingsList)
                        {
                            if (_deviceSettingsStateMap.ContainsKey(deviceSettings))
                            {
                                deviceSettingList.Add((_deviceSettingsStateMap[deviceSettings]));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "DeviceSettingsDetailsCollection failed: " + deviceId, e, null, null);
                }
                return deviceSettingList;
            }
        }

        /// <summary>
        /// Access the settings details metadata from the settings name.     
        /// </summary>
        /// <param name="deviceSettingsName"></param>
        /// <returns>
        /// Reference to a Live copy of the details if the settings exists or the current device settings state (strangely) if the settings are not found.
        /// This, for the system to work, must be checked using the IsSettingsNameVAlid() method.
     /// </returns>
        public DeviceSettingsDetails SettingsDetails(string deviceSettingsName)
        {
            lock (_lockObject ) {
                try
                {
                    // The default name is excluded on purpose, so it also falls through to
                    // _currentSettingsState. Every unknown name returns that same shared object,
                    // and any change a caller makes to it is seen by all of them.
                    if (deviceSettingsName != _defaultSettingsName && _deviceSettingsStateMap.ContainsKey(deviceSettingsName))
                    {
                        return _deviceSettingsStateMap[deviceSettingsName];
                    }
                }
                catch (Exception e) {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
                return _currentSettingsState;
            }
        }


        /// <summary>
        /// Determines whether the settings exists for the speciied device.
        /// </summary>
        /// <param name="deviceSettingsName">The setting name.</param>
        /// <param name="deviceID">The device identifier.</param>
        public bool DeviceSettingsExistForID(string deviceSettingsName, uint deviceID)
        {
            lock (_lockObject)
            {
                try
                {
                    // "Default" counts as available for every device ID, including IDs not in the
                    // collection.
                    if (deviceSettingsName == _defaultSettingsName) return true;
                    if (_deviceCollection.ContainsKey(deviceID))
                    {
                        if (_deviceCollection[deviceID].DeviceSettingsList.Contains(deviceSettingsName))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the settings exists as an entry in the settings details map.
        /// </summary>
        public bool DeviceSettingsDetailsExists(string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    if (deviceSettingsName == _defaultSettingsName) return true;
                    if (_deviceSettingsStateMap.ContainsKey(deviceSettingsName)) 
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the settings given the name and serial number of the device (which are assumed to ba valid)
        /// </summary>
        /// <param name="deviceSettingsName">Name of the settings.</param>
        /// <param name="serialNo">The serial no of the device.</param>
        /// <param name="deviceTypeID">The device identifier.</param>
        /// <returns>
        /// Returns the settings for the serial number, loading them with any overrides from the XML settings files if they are not yet loaded.
        /// Returns null for the default settings name or if the settings cannot be loaded.
        /// </returns>
        public DeviceSettings DeviceSettings(string deviceSettingsName, string serialNo, uint deviceTypeID) {
            lock (_lockObject)
            {
                try
                {
                    // Stops a new settings object being created and returns nothing to the caller

                    deviceSettingsName = string.IsNullOrEmpty(deviceSettingsName) ? _defaultSettingsName : deviceSettingsName;

                    // The settings must not be the default name - there is no actual actuator with the default name and the device will choke
                    if (deviceSettingsName == _defaultSettingsName) return null;
     
                    // The cache is per settings name and serial number. A second call for the same
                    // pair returns the same object without reading files again.
                    DeviceSettings item = FindSettings(deviceSettingsName, serialNo);
                    if (item != null)
                    {
                        return item;
                    }

                    // Load the settings for the device - from the XML file for the settings name with any overrides required for the device
                    if (LoadSettings(deviceSettingsName, serialNo, deviceTypeID))
                    {
                        // Overrides are applied only on a fresh load. A cached object returned
                        // above is not re-merged with the override file.
                        LoadOverrideSettings(deviceSettingsName, serialNo, deviceTypeID);
                    }

                    // Return the settings for the loaded settings - the same as item, if LoadSettings() worked correctly, but it may have failed
                    return FindSettings(deviceSettingsName, serialNo);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Reloads the device settings from the source document.
        /// This is used to restore the custom settings to their previous state - the settings are reread and sets overridden.
        /// </summary>
        public bool
            ReloadDeviceSettings(DeviceSettings settings, string deviceSettingsName)
        {
            lock (_lockObject) {
                try
                {
                    deviceSettingsName = string.IsNullOrEmpty(deviceSettingsName) ? _defaultSettingsName : deviceSettingsName;

                    // The settings must not be the default name - there is no actual actuator with the default name and the device will choke
                    if (deviceSettingsName == _defaultSettingsName) return false;
                    if (settings == null) return false;
                    var pathString = BuildXmlDefinitionPath(deviceSettingsName);
                    // The indexer throws for a name not in the state map. The catch then returns
                    // false. Custom sets are read from the custom document and all others from the
                    // default document.
                    var settingsXmlElement =
                        (_deviceSettingsStateMap[deviceSettingsName].Custom)
                            ? _xmlCustomSettingsDocument.DocumentElement.GetChildElement(pathString)
                            : _xmlDefaultSettingsDocument.DocumentElement.GetChildElement(pathString);
                    if (settingsXmlElement == null)
                    {
                        return false;
                    }

                    // This rereads into the caller's object, not the cached one, and does not
                    // apply serial-number overrides.
                    settings.ReadSettings(settingsXmlElement);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Create/Clone/Delete settings
        /// <summary>
        /// This method downloads a copy of the current device settings. It is used by the external UI to create a new, customised, set of device settings
        /// The settings created are provided in the input parameters, however, the deviceNo and serialNo are used to look up the settings
        /// </summary>
        public bool CreateCustomSettings(List<uint> deviceTypes, string deviceBase, string deviceSettingsName,string serialNo, uint deviceTypeID)
        {
            lock (_lockObject)
            {
                try
                {
                    // Can't have this as a custom setting - it's the default and already exists
                    if (deviceSettingsName == _defaultSettingsName) return false;
                    var eventList = new EventLogDataItem(){ { "Custom Name",deviceSettingsName}, { "Base Name",deviceBase}, {"Device Type",deviceTypeID}};
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.CreatingCustomSettings), "Creating Custom Settings", eventList);

                    // A duplicate name is refused, so an existing custom set cannot be replaced
                    // this way.
                    if (_deviceSettingsStateMap.ContainsKey(deviceSettingsName))
                    {
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.CreatingCustomSettings), "Creating Custom Settings",null);
                        return false;
                    }

                    if (!_deviceSettingsStateMap.ContainsKey(deviceBase))
                    {
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.BaseSettingsNotFound), "Base settings not found", null);
                        return false;
                    }

                    // Create a new custom settings state definition
                    // use the base settings as the actuator/stage
                    _deviceSettingsStateMap[deviceSettingsName] = new DeviceSettingsDetails(deviceSettingsName)
                    {
                        Valid = true,
                        Custom = true,
                        Default = false,
                        UpLoaded = false,
                        BasedOn = deviceBase
                    };

                    // The base's SettingsName is captured before the copy below. It is the
                    // definition name read from the file, while the new entry's SettingsName
                    // becomes its own name.
                    string deviceName = (deviceBase);
                    if (_deviceSettingsStateMap.ContainsKey(deviceBase))
                    {
                        deviceName = _deviceSettingsStateMap[deviceBase].SettingsName;
                        _deviceSettingsStateMap[deviceSettingsName].PartNumber =
                            _deviceSettingsStateMap[deviceBase].PartNumber;
                        _deviceSettingsStateMap[deviceSettingsName].HardwareRevisions =
                            _deviceSettingsStateMap[deviceBase].HardwareRevisions;
                        // Hardware-related metadata is copied from the base so that the custom set
                        // matches the same hardware.
                        _deviceSettingsStateMap[deviceSettingsName].StageIDs = _deviceSettingsStateMap[deviceBase].StageIDs;
                        _deviceSettingsStateMap[deviceSettingsName].SettingsName = deviceSettingsName;
                    }

                    var settingsList = GetSettingsBlock(deviceSettingsName);
                    
                    // Create new custom settings by basing the settings on the device name and settings name
                    // merged with the current settings of the connected device
                    var sourceSettings = DeviceConfigurationManager.Instance
                            .GetDeviceConfiguration(serialNo).GetCurrentDeviceSettings();

                    // ReadDeviceSettings uses deviceBase as the state-map key to choose between
                    // the custom and default documents.
                    var deviceSettings = ReadDeviceSettings(deviceBase, deviceName, deviceTypeID,
                        _deviceSettingsStateMap[deviceSettingsName]);

                    deviceSettings.Merge(sourceSettings, PrivateInternal.Internal.DeviceSettingsSectionBase.DeviceSettingsUseOptionType.UseFileSettings,
                        DeviceSettingsSectionBase.MergeMode.MergeDeviceSettingsOnly);

                    // The object must be cached under the serial number before saving, because
                    // SaveCustomSettings finds it through FindSettings.
                    settingsList[serialNo] = deviceSettings;

                    // Update the device list to indicate that these settings are associated with the device
                    foreach (var deviceType in deviceTypes)
                    {
                        // Device types not already in the collection are skipped here, and they
                        // are skipped again in SaveCustomSettings.
                        if (_deviceCollection.ContainsKey(deviceType))
                        {
                            _deviceCollection[deviceType].AddSettings(deviceSettingsName);
                        }
                    }

                    // Save all as custom settings - base and additional settings, overriding the previous custom settings 
                    return SaveCustomSettings(deviceSettingsName, serialNo, deviceTypes, true);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return false;
            }
        }


        /// <summary>
        /// This method downloads a copy of the current settings for the opened device. It is used by the external UI to create a new, customised, set of device settings and can be used save a
        /// set of customised settings. The settings created are provided in the input parameters and the deviceNo and serialNo are used to look up the settings
        /// </summary>
        /// <param name="sourceSettings">The source settings</param>
        /// <param name="deviceSettingsName">The new custom settings Name</param>
        /// <param name="serialNo">The serial number of the device used to load the settings from the currently connected HW</param>
        /// <param name="deviceTypeID">The device type id.</param>
        /// <param name="deviceName">Name of the device - typically the stage or actuator name</param>
        public bool CloneSettings(DeviceSettings sourceSettings, string deviceSettingsName, string serialNo, uint deviceTypeID, string deviceName)
        {
            lock (_lockObject)
            {
                try
                {
                    var eventList = new EventLogDataItem(){ { "Custom Name",deviceSettingsName}, {"Device Type",deviceTypeID}};
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.CreatingCustomSettings), "Cloning Custom Settings", eventList);

                    // A clone is marked both Custom and Default. Because of this,
                    // DeleteCustomSettings refuses to delete it.
                    if (!_deviceSettingsStateMap.ContainsKey(deviceSettingsName))
                    {
                        // It's not possible for the clone to based on another clone or custom settings - the clone is always a clone of the original (factory) settings
                        _deviceSettingsStateMap[deviceSettingsName] = new DeviceSettingsDetails(deviceSettingsName)
                        {
                            Valid = true, Custom = true, Default = true, UpLoaded = false, BasedOn = deviceName,
                            SettingsName = deviceSettingsName
                        };
                    }
                    else
                    {
                        // If we already have the settings entry then just modify the existing settings, if required
                        // the stage customisation aren't altered - these can't be saved to the file so can't be changed
                        _deviceSettingsStateMap[deviceSettingsName].Valid = true;
                        _deviceSettingsStateMap[deviceSettingsName].Custom = true;
                        _deviceSettingsStateMap[deviceSettingsName].Default = true;
                        _deviceSettingsStateMap[deviceSettingsName].UpLoaded = false;
                    }

                    var settingsList = GetSettingsBlock(deviceSettingsName);

                    // The clone replaces any cached settings for this serial number, and it is
                    // bound to the details entry for this name.
                    settingsList[serialNo] = sourceSettings.Clone(_deviceSettingsStateMap[deviceSettingsName]);

                    // Update the device list to indicate that these settings are associated with the device
                    if (!_deviceCollection.ContainsKey(deviceTypeID))
                    {
                        // Unlike CreateCustomSettings, an unknown device type is added here, named
                        // after deviceName.
                        _deviceCollection[deviceTypeID] = new DeviceType(deviceTypeID, deviceName);
                    }
                    _deviceCollection[deviceTypeID].AddSettings(deviceSettingsName);

                    // Write the clone settings information to existing custom settings in force/memory.
                    return SaveCustomSettings(deviceSettingsName, serialNo, new List<uint> {deviceTypeID}, true);
                    }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return false;
            }
        }

        /// <summary>
        /// This method deletes the specified custom settings from the file and will also set the default settings if the custom settings are currently being
        /// used to set the device. This method will return without action if a customisation is not found
        /// </summary>
        public bool DeleteCustomSettings(string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    var eventList = new EventLogDataItem("Settings Name", deviceSettingsName);
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.DeletingCustomSettings), "Deleting Custom Settings", eventList);

                    // Can't have this as a custom setting - it's the default and already exists
                    var deviceSettingsDetails = SettingsDetails(deviceSettingsName);
                    // An unknown name resolves to _currentSettingsState, which starts with Default
                    // true. So unknown names, factory sets and clones all stop here with false.
                    if ((deviceSettingsDetails.Default) || (!deviceSettingsDetails.Custom))
                    {
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.CannotDeleteDefaultSettings), "Cannot delete default settings", deviceSettingsName, null, null);
                        return false;
                    }

                    if (deviceSettingsName == _defaultSettingsName)
                    {
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.CannotDeleteCurrentSettings), "Cannot delete current settings", deviceSettingsName, null, null);
                        return true;
                    }

                    // Remove the settings from the map as if it never existed
                    if (_deviceSettingsMap.ContainsKey(deviceSettingsName))
                    {
                        // Cached per-serial objects for the name are dropped. Devices that still
                        // hold references keep their own copies.
                        _deviceSettingsMap.Remove(deviceSettingsName);
                    }

                    if (_deviceSettingsStateMap.ContainsKey(deviceSettingsName))
                    {
                        _deviceSettingsStateMap.Remove(deviceSettingsName);
                    }

                    // Remove any associated devices in memory /force
                    var deviceTypeIDs = new List<uint>();
                    // Only the names are removed from each list during enumeration. The dictionary
                    // itself is not modified, so the foreach is not invalidated.
                    foreach (var device in _deviceCollection)
                    {
                        if (device.Value.DeviceSettingsList.Contains(deviceSettingsName))
                        {
                            deviceTypeIDs.Add(device.Key);
                            device.Value.DeviceSettingsList.Remove(deviceSettingsName);
                        }
                    }
                    // Remove the settings references from the XML file
                    foreach (var deviceTypeID in deviceTypeIDs)
                    {
                        // deviceTypeID is passed as the first argument, which
                        // BuildXmlReferencePath names serialNumber.
                        var deviceTypeString = BuildXmlReferencePath(deviceTypeID, deviceSettingsName);
                        _xmlCustomSettingsDocument.DocumentElement.GetChildElement(deviceTypeString).DeleteChild();
                    }

                    // Remove the settings from the XML file
                    var settingsDefinitionString = BuildXmlDefinitionPath(deviceSettingsName);
                    // The in-memory maps are changed before the XML. If a node lookup fails here,
                    // the catch returns false after the memory entries have already gone.
                    _xmlCustomSettingsDocument.DocumentElement.GetChildElement(settingsDefinitionString).DeleteChild();

                    // Save the settings to the XML file
                    _xmlCustomSettingsDocument.Save(Path.Combine(_settingsFolder, CustomSettingsFileName));
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.CustomSettingsDeleted),
                        "Custom Settings Deleted", new EventLogDataItem("Settings", deviceSettingsName));
                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }
            return false;
        }


        // Internal struct used to house a record of the device associted with a "DeviceType"
        private struct DeviceType
        {
            /// <summary>
            /// Each instance gets its own list. Copies of the struct share that list, so changes
            /// through any copy are visible in _deviceCollection.
            /// </summary>
            public DeviceType(uint id, string name)
            {
                Id = id;
                Name = name;
                DeviceSettingsList = new List<string>();
            }

            public void AddSettings(string deviceSettings)
            {
                // Duplicates are ignored, so a name appears at most once per device type.
                if (!DeviceSettingsList.Contains(deviceSettings))
                {
                    DeviceSettingsList.Add(deviceSettings);
                }
            }

            public uint Id { get; }

            public string Name { get; }

            public List<string> DeviceSettingsList { get; }
        }
        #endregion

        /// <summary>
        /// This method requires that a settings factory object has already been registered using the device type ID object. This method will create suitable settings for
        /// the device with the values loaded from the Device Settings file connected to the manager. The settings values are for the default values NOT read
        /// from the device.
        /// </summary>
        public DeviceSettings CreateDeviceSettings(uint deviceTypeID)
        {
            lock (_lockObject)
            {
                try
                {
                    if (_registeredFactories.ContainsKey(deviceTypeID))
                    {
                        // The factory receives the shared _currentSettingsState, not a per-name
                        // details object.
                        return _registeredFactories[deviceTypeID](_currentSettingsState);
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceTypeID, e, null, null);
                }

                // Returns null when no factory is registered for the ID, or when the factory
                // throws.
                return null;
            }
        }


        /// <summary>
        /// Registers a settings factory object for the device type ID which may be used to create device settings objects.
        /// </summary>
        public bool RegisterDeviceSettingsFactory(uint deviceTypeID, Func<DeviceSettingsDetails, DeviceSettings> constructFn)
        {
            lock (_lockObject)
            {
                try
                {
                    // The first registration for an ID wins. A later one is ignored but still
                    // returns true.
                    if (!_registeredFactories.ContainsKey(deviceTypeID))
                    {
                        _registeredFactories[deviceTypeID] = constructFn;
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.RegisterSettingsFactory), "RegisterDeviceSettingsFactory",
                            new EventLogDataItem("Settings", deviceTypeID));
                    }
                    return true;
                }
                catch (Exception ea)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceTypeID, ea, null, null);
                }

                return false;
            }
        }

        /// <summary>
        /// Unregisters a settings factory object for the device type ID which may be used to create device settings objects.
        /// </summary>
        public bool UnregisterDeviceSettingsFactory(uint deviceTypeID) {

            lock (_lockObject)
            {
                try
                {
                    // Removing an ID that is not registered is not an error and returns true.
                    if (_registeredFactories.ContainsKey(deviceTypeID)) {
                       _registeredFactories.Remove(deviceTypeID);
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.UnregisterSettingsFactory),
                            "UnregisterDeviceSettingsFactory",
                            new EventLogDataItem("Settings", deviceTypeID));
                    }

                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "UnregisterDeviceSettingsFactory failed: " + deviceTypeID, e, null, null);
                }

                return false;
            }
        }
        #endregion

        #region Public Methods - Miscelenous
        /// <summary>
        /// Returns the currently selected settings name.
        /// </summary>
        /// <returns></returns>
        public string CurrentSettingsName()
        {
            lock (_lockObject)
            {
                // _defaultSettingsName is never reassigned in this class, so this always returns
                // "Default".
                return _defaultSettingsName;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Internal method to find the settings, given the device name, for the given serial number
        /// specific method used when the applicaton switches settings on the fly
        /// </summary>
        /// <param name="deviceSettingsName">The settings name.</param>
        /// <param name="serialNo">The serial no.</param>
        private DeviceSettings FindSettings(string deviceSettingsName, string serialNo)
        {
            lock (_lockObject)
            {
                try
                {

                    // Both levels are checked, so an unknown name or serial number gives null
                    // rather than throwing.
                    if (_deviceSettingsMap.ContainsKey(deviceSettingsName) && _deviceSettingsMap[deviceSettingsName].ContainsKey(serialNo))
                    {
                        return _deviceSettingsMap[deviceSettingsName][serialNo];
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return null;
            }
        }

        /// <summary>
        /// Determines whether the settings exists as an entry in the settings map for the device settings name.
        /// </summary>
        /// <remarks>
        /// There can be several settings available with the name, one for each device serial number. A specific instance of the settings may not exist for the device. If it does exist
        /// then the settings instance may be returned by the DeviceSettings method.
        /// </remarks>
        /// <param name="deviceSettingsName"></param>
        private bool HasSetSettingsBlock(string deviceSettingsName) {

            // This only tests the outer map. It says nothing about any particular serial number.
            return _deviceSettingsMap.ContainsKey(deviceSettingsName);
        }

        /// <summary>
        /// Gets the or creates settings block (list of settings keyed against serial no) for the settings name.
        /// </summary>
        /// <remarks>
        /// There can be several settings available with the name, one for each device serial number. The method will create an entry if it does not already exist
        /// This method is used for internal map access/creation (as the settings exist), the DeviceSettings method returns a potentially null entry for a named setting.
        /// </remarks>
        /// <param name="deviceSettingsName">The settings name.</param>
        private Dictionary<string, DeviceSettings> GetSettingsBlock(string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    if (!_deviceSettingsMap.ContainsKey(deviceSettingsName))
                    {
                        // The block is created on demand, so callers can assign by serial number
                        // straight away.
                        _deviceSettingsMap[deviceSettingsName] = new Dictionary<string, DeviceSettings>();
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                // This is outside the try so that the block is always returned. It exists, because
                // it was created above if it was missing.
                return _deviceSettingsMap[deviceSettingsName];
            }
        }


        /// <summary>
        /// Builds string containing xml path to the settings override
        /// </summary>
        /// <remarks>
        /// Profile node example:
        /// DeviceSettingsList/DeviceSettingsDefinition[@SerialNumber="serialNumber"]//DeviceSettingsType[@DeviceSettingsName="deviceSettingsName"]
        ///   <DeviceSettingsList SerialNumber="12345">
        ///      <DeviceSettingsDefinition DeviceSettingsName="PRM1-Z8" BasedOn="PRM1-Z8">
        /// </remarks>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="deviceSettingsName">The device settings name.</param>
        /// <returns>string containing xml path to settings</returns>
        private string BuildXmlOverridePath(string serialNumber, string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    // Names are inserted into single-quoted XPath literals. A serial number or
                    // name that contains an apostrophe produces an invalid expression, which the
                    // XML calls reject.
                    return string.Format("DeviceSettingsList[@SerialNumber='{0}']//DeviceSettingsDefinition[@Name='{1}']", serialNumber, deviceSettingsName);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return null;
            }
        }


        /// <summary>
        /// Builds string containing xml path to the settings definition
        /// </summary>
        /// <remarks>
        /// Profile node example:
        /// DeviceSettingsList/DeviceSettingsDefinition[@DeviceSettingsName="deviceSettingsName"]
        ///   <DeviceSettingsList>
        ///      <DeviceSettingsDefinition DeviceSettingsName="PRM1-Z8" BasedOn="PRM1-Z8">
        /// </remarks>
        /// <param name="deviceSettingsName">The device settings name.</param>
        /// <returns></returns>
        private string BuildXmlDefinitionPath(string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    // This matches the Name attribute, not DeviceSettingsName as the remarks show.
                    // "//" finds the definition at any depth below DeviceSettingsList.
                    return string.Format("DeviceSettingsList//DeviceSettingsDefinition[@Name='{0}']", deviceSettingsName);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return null;
            }
        }


        /// <summary>
        /// Builds string contining xml path to the settings reference node
        /// </summary>
        /// <remarks>
        /// Profile node example:
        /// Devices/DeviceType/DeviceSettings/DeviceSettingsType[@DeviceSettingsName="deviceSettingsName"]
        ///   <Devices>
        ///      <DeviceType ID="33793">
        ///         <DeviceSettings>
        ///            <DeviceSettingsType DeviceSettingsName="PRM1-Z8" Default="True" />
        /// </remarks>
        /// <param name="serialNumber">The device settings name.</param>
        /// <param name="deviceSettingsName">The device settings name.</param>
        /// <returns></returns>
        private string BuildXmlReferencePath(uint serialNumber, string deviceSettingsName)
        {
            lock (_lockObject)
            {
                try
                {
                    // The value inserted for ID is the device type ID supplied by the callers.
                    return string.Format("Devices/DeviceType[@ID='{0}']//DeviceSettings/DeviceSettingsType[@Name='{1}']", serialNumber, deviceSettingsName);
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return null;
            }
        }
        #endregion

        #region Private Methods - Device CollectionMnagement


        /// <summary>
        /// This method downloads the contents of the DeviceSettingsDevice
        /// </summary>
        private bool ReadDeviceSettingsType(DeviceType deviceType, XmlElement deviceSettingsElement, bool customSettings) {

            // Identify the settings type ID
            // Currently setting name (file name) are vestigial - and not used here

            // The name of the device settings class that created these settings parameters - this is used to identify settings that do not have custom settings
            // defined, - i.e. DefaultSettings="Y"
            var settingsName = deviceSettingsElement.ReadAttribute("Name");

            // Not completely sure about this attribute - it's the same a the settings name - typically the stage/actuator name
            var settingsFileName = deviceSettingsElement.ReadAttribute("Settings");

            // This is specifically required to read the settings, it defines the stage or actuator that is associated with the settings
            if (string.IsNullOrEmpty(settingsName)) return false;
 
            // Setup this settings, if we don't already have it.
            // Settings can be added by the event driven UI for custom settings. If we have those during a LoadSettings settings then the list will contain settings
            // that are not associated with the actuator/stage types. Since we can't rebuild these settings files we must allow them to remain in the available list
            // In the case where the settings are already listed, i.e. in the case of customsettings, we do not need to change them.
            // In the case of defaultsettings in the context of LoadSettings(), this following method will override the options to be defaults only
            // These may be overridden for a per-device/serial number basis by a device settrings override file or similar provided by an external agency
            // For the stage and actuator settings files the properties are read to guide the customisation options

            if (!deviceType.DeviceSettingsList.Contains(settingsName))
            {
                // DeviceType is a struct, so deviceType is a copy. DeviceSettingsList is still the
                // same List instance stored in _deviceCollection, so the name added here appears
                // there too.
                deviceType.AddSettings(settingsName);
            }

            // Any custom settings required for the device (specific serial number) will be loaded when the devices are connected.
 
            if (!_deviceSettingsStateMap.ContainsKey(settingsName))
            {
                // New Device Settings (not already included in this map)
                var deviceSettingsDetails = new DeviceSettingsDetails(settingsName)
                {
                    Valid = false,
                    UpLoaded = false,
                    Custom = customSettings // Will know this from the list contents
                };

                deviceSettingsElement.ReadAttribute("Default", out bool isDefault);
                // Every entry in the default file is marked Default. An entry in the custom file
                // is Default only when its Default attribute reads true.
                deviceSettingsDetails.Default = (!customSettings) || (isDefault); // Can't have a custom default - if it's default then it can't be custom - so this is OK

                if (deviceSettingsDetails.Default)
                {
                    // Settings definition in the default settings file are factory settings - for a stage or actuator, either of which has an association
                    // with a specific DeviceType i.e. DCServo
                    settingsFileName = deviceSettingsElement.ReadAttribute("Settings");
                    // The Settings attribute, when present, replaces the entry name as the
                    // definition name used for file lookups.
                    deviceSettingsDetails.SettingsName = (string.IsNullOrEmpty(settingsFileName)) ? settingsName : settingsFileName;

                    // If the settings name is not empty then this has been inherited and thus cannot be edited
                    deviceSettingsDetails.BasedOn = "";

                    var hardwareRevisions = deviceSettingsElement.ReadAttribute("HardwareRevision");

                    // An empty revision attribute is stored as "Any". Custom entries without a
                    // base get the same value.
                    deviceSettingsDetails.HardwareRevisions = (string.IsNullOrEmpty(hardwareRevisions))
                        ? "Any"
                        : hardwareRevisions; // Default attributes

                    var stageIDs = deviceSettingsElement.ReadAttribute("StageIDs");
                    deviceSettingsDetails.StageIDs = (string.IsNullOrEmpty(stageIDs)) ? "" : stageIDs;

                    // The part number may differ from the settings name - e.g. settings = DCA1000, actuator name = Z825B
                    // If no part number is given, the actuator image is used, otherwise the settings name.
                 
                    var partNumberString = deviceSettingsElement.ReadAttribute("PartNumber");

                    // If this is not empty then use it
                    if (!string.IsNullOrEmpty(partNumberString))
                    {
                        deviceSettingsDetails.PartNumber = partNumberString;
                    }
                    else
                    {
                        // else if the Actuator image is not empty use it - actuator settings
                        // some stages (linear) will have an actuator name
                        partNumberString = deviceSettingsElement.ReadAttribute("ActuatorImage");

                        // "NoImage" is treated as no image, so the chain falls through to the
                        // settings name.
                        if (!string.IsNullOrEmpty(partNumberString) && (partNumberString != "NoImage"))
                        {
                            deviceSettingsDetails.PartNumber = partNumberString;
                        }
                        else
                        {
                           // else the settings name - precussion stage settings will have this
                            deviceSettingsDetails.PartNumber = deviceSettingsDetails.SettingsName;
                           
                        }
                    }

                    // If these are not default - then these can't be written back to the file anyway so they are not loaded/not required in this table
                    // for custom or cloned settings - these aren't required/written back to the file as this settings are not requested form the actuator
                    // when it is connected, so will have the value they are created with this this method
                    deviceSettingsElement.ReadAttribute("Legacy", out bool isLegacy);
                    // Legacy is read only for Default entries. Custom entries inherit it from
                    // their base, when the base is known.
                    deviceSettingsDetails.Legacy = isLegacy;
                }
                else
                {
                    // if the settings Settings property is not set then this the customised settings for a settings that are not associated with an
                    // actuator or stage - i.e. they have no settingsName
                    deviceSettingsDetails.SettingsName = settingsName;
                    var basedOn = deviceSettingsElement.ReadAttribute("BasedOn");
                    deviceSettingsDetails.BasedOn = (string.IsNullOrEmpty(basedOn)) ? "" : basedOn;
                    // This stays empty unless a known base supplies the part number below.
                    deviceSettingsDetails.PartNumber = ""; // Not valid as these are custom settings - no hardware item
                    deviceSettingsDetails.HardwareRevisions = "Any";
                    deviceSettingsDetails.StageIDs = "";
                    // The base is looked up only in entries already read. Factory bases are always
                    // present because the default pass runs first. A custom set based on another
                    // custom set resolves only if that set appears earlier in the custom file.
                    // Otherwise the empty or "Any" values set above stay.
                    if (!string.IsNullOrEmpty(deviceSettingsDetails.BasedOn))
                    {
                        if (_deviceSettingsStateMap.ContainsKey(deviceSettingsDetails.BasedOn))
                        {
                            var dc = _deviceSettingsStateMap[deviceSettingsDetails.BasedOn];
                            deviceSettingsDetails.PartNumber = dc.PartNumber;
                            deviceSettingsDetails.HardwareRevisions = dc.HardwareRevisions;
                            deviceSettingsDetails.StageIDs = dc.StageIDs;
                            deviceSettingsDetails.Legacy = dc.Legacy;
                         }
                   }

                }
                // This runs only for new names, so an entry already in the map is never
                // overwritten by a later file.
                _deviceSettingsStateMap[settingsName] = deviceSettingsDetails;          
            }

            // The caller in LoadDeviceSettingsList ignores this return value, so the result of the
            // read has no effect.
            return false;
        }

        /// <summary>
        /// Loads the device settings list from xml file.
        /// </summary>
        /// <remarks>No DeviceSettings objects (keyed against serial numbers) will be provided by this method its purpose is to connect the
        /// items in the Device settings settings XML file with the SettingsDetails already registered with the settings manager singleton object
        /// Details are overwritten if they already exist. This provides the mechanism to read default settings files on per device basis or from an
        /// external source if it is required to configure the hardware. The combination of the existing settings and override settings will be 
        /// used to provide a derived settings based on a single device instance for a device type
        /// </remarks>
        /// <param name="customizeList">
        /// Loads the custom list from an XML file. 
        /// If true then only the custom settings are read otherwise the values in this file are used to overrride the values that are loaded with units
        /// set by the LoadDeviceSettingsList(true)
        /// </param>
        private bool LoadDeviceSettingsList(bool customizeList)
        {
            uint id = 0;
            string sectionString = customizeList ? "Loading Custom Settings List" : "Loading Device Settings List";
            lock (_lockObject)
            {
                if (!customizeList)
                {
                    // Only the default pass resets state. Loaded DeviceSettings objects and custom
                    // entries created at run time are discarded, and the list is marked invalid
                    // until the read completes.
                    _deviceCollection.Clear();
                    _deviceSettingsStateMap.Clear();
                    _deviceSettingsMap.Clear();

                    _isDeviceSettingsListValid = false;
                }

                try { 
                    //
                    // Read the custom or default settings file:
                    // e.g.: "Devices/DeviceType[attribute::ID='37633']", "Name"
                    //
                    // Check Devices exists before attempting to process the device types

                    var devicesXmlElement = (customizeList)
                        ? _xmlCustomSettingsDocument.DocumentElement.GetChildElement("Devices")
                        : _xmlDefaultSettingsDocument.DocumentElement.GetChildElement("Devices");

                    if (devicesXmlElement == null)
                    {
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsListLoadError), "Failed to find SettingsCollection/Device node", customizeList.ToString(), null, null);
                        // This happens when the document has no Devices child. For the custom
                        // pass, the fallback CustomRootNodeXml always includes Devices, so it
                        // passes this check.
                        return false;
                    }


                    // For each device type (:- the device has a device type ID associated with a list of possible stages or actuators)

                    var xe = devicesXmlElement.GetElementCollection("DeviceType");
                    foreach (XmlElement xmlElement in xe)
                    {
                        var deviceName = xmlElement.ReadAttribute("Name");
                        // A DeviceType element with no Name, or an ID that ReadAttribute cannot
                        // read, is skipped. id is declared once outside the loop and is
                        // overwritten by each successful read.
                        if (string.IsNullOrEmpty(deviceName) || (!xmlElement.ReadAttribute("ID", ref id))) continue;

                        // If we don't already have this ID then add one do the DeviceCollection at _deviceCollection, indexed against the id
                        if (!_deviceCollection.ContainsKey(id))
                        {
                            _deviceCollection[id] = new DeviceType(id, deviceName);
                        }

                        var deviceType = _deviceCollection[id];
 
                        var sr = xmlElement.GetElementCollection("DeviceSettings/DeviceSettingsType");
                        foreach (XmlElement srChild in sr)
                        {
                            ReadDeviceSettingsType(deviceType, srChild, customizeList);
                        }
                    }
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.DeviceSettingsListLoaded),sectionString + "Success", null);
                    // Either pass sets the flag true. A failed custom pass returns false without
                    // clearing it, so the list stays valid if the default pass succeeded.
                    _isDeviceSettingsListValid = true;
                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsListLoadError), "LoadDeviceSettingsList failed: " + customizeList, e, null, null);

                }
            }
            return false;
        }

        /// <summary>
        /// Loads the device settings from xml file based on the provided serial number and device type ID. If the settings are already loaded, then
        /// the method does nothing
        /// </summary>
        /// <remarks>items in the Device settings settings XML file with the SettingsDetails already registered with the settings manager singleton object</remarks>
        private  bool LoadSettings(string deviceSettingsName, string serialNo, uint actuatorID)
        {
            

            lock(_lockObject)
            {
                try
                {
                    // Stops a new settings object being created and returns nothing to the caller
                    if (deviceSettingsName == _defaultSettingsName) return true;

                    var deviceSettings = FindSettings(deviceSettingsName, serialNo);
                    if (deviceSettings != null)
                    {
                        // If we already have this load attempt to do this then just check that it's OK - don't actually do the load
                        return _deviceSettingsStateMap[deviceSettingsName].Valid;
                    }

                    // The indexer throws for names missing from the state map, and the catch
                    // returns false.
                    var deviceSettingsDetails = _deviceSettingsStateMap[deviceSettingsName];

                    // Valid stays false on every failure path below. LoadOverrideSettings and the
                    // save methods then refuse the name.
                    deviceSettingsDetails.Valid = false; // Invalidate the settings whilst we are loading - if this is set true then other operations/reads might be undertsken whilst the settings are being read.

                    // Can't read if the lists are not there yet. - the file has been corrupted or not loaded or lists were not created - provide a fail return value
                    if (!IsDeviceSettingsListValid())
                    {
                        return false;
                    }

                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.ReadingSettings),
                        "Reading Settings", new EventLogDataItem("Device", deviceSettingsName));

                    // At This point we need to know the device type, etc
                    // construct the required settings from:
                    // The settings name - this will be something like DCA1000 - it can be the name of the settings if these are custom settings but
                    // note that these cannot be overwritten
                    deviceSettings = ReadDeviceSettings(deviceSettingsDetails.ActuatorName, deviceSettingsDetails.SettingsName, actuatorID, deviceSettingsDetails);
                    if (deviceSettings == null)
                    {
                        // if the settings could not be found from the actual name then read them using the base file
                        // Must check here if we wish to write the settings back to the file
                        if ((deviceSettingsDetails.Custom) && (!deviceSettingsDetails.Default))
                        {
                            // And now try to read them using the settings they are based on
                            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.ReadingSettings), "Reading Default Settings",
                                new EventLogDataItem("Device", deviceSettingsName));
                            deviceSettings = ReadDeviceSettings(deviceSettingsDetails.ActuatorName, deviceSettingsDetails.BasedOn, actuatorID, deviceSettingsDetails);
                        }

                        if (deviceSettings == null)
                        {
                            EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.ReadingSettings), "Reading Default Settings: failed: ", deviceSettingsName, null, null);
                            return false;
                        }

                    }

                    var settingsList = GetSettingsBlock(deviceSettingsName);

                    settingsList[serialNo] = deviceSettings;
                    // This marks the details object bound to the new settings object, which is
                    // normally the same entry as deviceSettingsDetails.
                    deviceSettings.DeviceSettingsDetails.Valid = true;

                    deviceSettingsDetails.Valid = true; // Settings have been loaded.

                    return true; 
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }
            return false;
        }
        /// <summary>
        /// Loads the override settings from the override file, if present, and merges these settings with the
        /// device settings previously loaded by LoadSetttings(). This process is required to read per "serial-number" settings and allow an
        /// external, specific, agency, to customise the operation of the device - without altering the program installation it's self.
        /// </summary>
        private bool LoadOverrideSettings(string deviceSettingsName, string serialNumber, uint deviceTypeID)
        {
            lock (_lockObject)
            {
                try
                {
                    // Unloaded or unknown names stop here. Overrides are applied only to settings
                    // that LoadSettings has cached.
                    if (! SettingsDetails(deviceSettingsName).Valid)
                    {
                        return false;
                    }

                    // This is reached only when _currentSettingsState is Valid, because the
                    // default name resolves to it.
                    if (deviceSettingsName == _defaultSettingsName) return true;

                    var eventList = new EventLogDataItem(){{"Device Settings Name",deviceSettingsName},{"Device ID",deviceTypeID}, {"Serial Number",serialNumber}};

                    var deviceSettings = FindSettings(deviceSettingsName, serialNumber);

                    // We might elect to load the override settings after the device has been used to set the device- i.e. refresh the settings after an initial creation
                    if (deviceSettings == null)
                    {
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.OverrideDefaultSettingsNotFound), "Default Settings not found", eventList);
                        return false;
                    }

                    var settingsString = BuildXmlOverridePath(serialNumber, deviceSettingsName);
                    var xmlElement = _xmlSettingsOverrideDocument.DocumentElement.GetChildElement(settingsString);

                    if (xmlElement == null)
                    {
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.NoOverrideSettings), "No Override Settings present", eventList);
                        // A missing override entry is the normal case, so it counts as success.
                        return true; // no override settings
                    }

                    // Override values are applied on top of the values already read from the
                    // definition.
                    deviceSettings.ReadOverrideSettings(xmlElement);

                    eventList.MergeLeft(deviceSettings.LogSettings(true));

                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.OverrideSettingsLoaded), "Loaded Override Settings",
                        eventList);

                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }

            return false;
        }

        /// <summary>
        /// Given a device settings details object, this method creates a specfic type of settings wrapper for the >100**(in hex)* device type of
        /// the device - i.e. all of the PZ class devices will return and instance of TpzSettings - which includes the specific fields for the TPZ/BPC devices
        /// TCubeDCServo class device will return an instance of a TCubeMotorSettings class etc. The settings will be loaded with the values from XML or the
        /// default settings value for the settings
        /// </summary>
        /// <param name="deviceTypeID">The device type ID as >100 in hex.</param>
        /// <param name="settingsState">The settings state.</param>
        private DeviceSettings CreateDeviceSettings(uint deviceTypeID, DeviceSettingsDetails settingsState)
        {
            lock (_lockObject)
            {
                try
                {
                    if (_registeredFactories.ContainsKey(deviceTypeID))
                    {
                        // The factory decides the concrete settings type. An ID with no factory
                        // gives null.
                        return _registeredFactories[deviceTypeID](settingsState);
                    }
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceTypeID, e, null, null);
                }

                return null;
            }
        }

        /// <summary>
        /// Saves the settings to an XML file - the custom settings file (which is a read/write file). The description of the settings is provided
        /// by the method.
        /// </summary>
        /// <param name="deviceSettingsName">The settings name.</param>
        /// <param name="serialNo"> The serial no.</param>
        /// <param name="deviceTypeIDs">List of device type IDs to save. This is required to add the settings name to the available list for the device requested
        /// to save the settings</param>
        /// <param name="refreshList">
        /// If true the the device settings type lists are regenerated to include the settings identified by the deviceSettingsName parameter
        /// otherwise this process is skipped.
        /// </param>
        /// <returns></returns>
        private bool SaveCustomSettings(string deviceSettingsName, string serialNo, List<uint> deviceTypeIDs, bool refreshList)
        {
 
            lock (_lockObject)
            {
                try
                {
                    // The set must have been loaded first. SaveSettings and the create and clone
                    // paths all make sure of that before calling here.
                    if (!SettingsDetails(deviceSettingsName).Valid)
                    {
                        return false;
                    }

                    // Settings must not be the default name - there is no actual actuator with the default name and the device will choke
                    if (deviceSettingsName == _defaultSettingsName) return true;

                    var deviceSettings = FindSettings(deviceSettingsName, serialNo);

                    // cannot save if these settings cannot be found - or did not exist
                    if ((null == deviceSettings) || (!deviceSettings.DeviceSettingsDetails.Custom))
                    {
                        return false;
                    }

                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.SavingCustomSettings),
                        "Saving Custom Settings", new EventLogDataItem("Device", deviceSettingsName));

                    if (refreshList)
                    {
                        // Update the device settings for each device that are associated with the device type being updated
                        foreach (var deviceTypeID in deviceTypeIDs)
                        {
                            if (_deviceCollection.ContainsKey(deviceTypeID))
                            {
                                // Creates the device type collection if it doesn't already exist
                                var xmlElement = _xmlCustomSettingsDocument.DocumentElement.GetChildElement(string.Format("Devices//DeviceType[@ID='{0}']", deviceTypeID), true);

                                xmlElement.WriteAttribute("Name", _deviceCollection[deviceTypeID].Name);

                                // Modify/overrides the settings references associated with a given device type - that is, allow the settings to be associated with
                                // different device types

                                var settingsRefElement = xmlElement.GetChildElement(string.Format("DeviceSettings//DeviceSettingsType[@Name='{0}']", deviceSettingsName), true);
                                var deviceSettingsDetails = SettingsDetails(deviceSettingsName);
                                // For a clone, Default is written as True and no BasedOn attribute
                                // is written.
                                settingsRefElement.WriteAttribute("Default", deviceSettingsDetails.Default.ToString());
                                if (!deviceSettingsDetails.Default)
                                {
                                    // If they have a base then write this back to the file
                                    settingsRefElement.WriteAttribute("BasedOn", deviceSettingsDetails.BasedOn);
                                }

                            }
                        }
                    }
                    var settingsDefinitionString = BuildXmlDefinitionPath(deviceSettingsName);
                    //
                    // Read the XML file and map the settings into a device settings structure the XML file MUST already have a DeviceSettingsDefinition defined for an existing
                    // setting OR be providing a new definition for a custom setting
                    //

                    var xmlSettingsElement = _xmlCustomSettingsDocument.DocumentElement.GetChildElement(settingsDefinitionString, true);
                    deviceSettings.WriteSettings(xmlSettingsElement);
                    // The document is saved only after both the device references and the
                    // definition have been written.
                    _xmlCustomSettingsDocument.Save(Path.Combine(_settingsFolder, CustomSettingsFileName));
                    var eventList = deviceSettings.LogSettings(false);
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.CustomSettingsSaved), "Saved Custom Settings", eventList);

                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }

                return false;
            }
        }


        /// <summary>
        /// Saves the settings to override file. The device settings must already have been loaded.
        /// </summary>
        private bool SaveOverrideSettings(string deviceSettingsName, string serialNumber, uint deviceTypeID)
        {
            lock (_lockObject)
            {
                try
                {
                    if (!SettingsDetails(deviceSettingsName).Valid)
                    {
                        return false;
                    }

                    if (deviceSettingsName == _defaultSettingsName) return true;

                    // Nothing has been loaded for this name, so there is nothing to compare or
                    // write.
                    if (!_deviceSettingsMap.ContainsKey(deviceSettingsName))
                    {
                        return false;
                    }

                    var deviceSettings = FindSettings(deviceSettingsName, serialNumber);
                    if (null == deviceSettings)
                    {
                        EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.OverrideSettingsSaved), "No settings to save", null);
                        return false;
                    }

                    var eventList = new EventLogDataItem(){{"Device Settings Name",deviceSettingsName},{"Device ID",deviceTypeID}, {"Serial Number",serialNumber}};


                    // A fresh copy is read from the definition as the baseline, so the override
                    // holds only values that differ from it. Example: if only one field differs,
                    // only that field is written.
                    var defaultSettings = ReadDeviceSettings(_deviceSettingsStateMap[deviceSettingsName].ActuatorName, _deviceSettingsStateMap[deviceSettingsName].SettingsName,deviceTypeID, _deviceSettingsStateMap[deviceSettingsName]);

                    // Updates all device settings with the matching xml element in the device settings file. The items must create element paths by their settings type (gt) name
                    // and update data only flag (get is always called with the create flag).

                    var settingsString = BuildXmlOverridePath(serialNumber, deviceSettingsName);
                    // The create flag builds the serial-number and definition nodes when they are
                    // missing.
                    var xmlElement = _xmlSettingsOverrideDocument.DocumentElement.GetChildElement(settingsString, true);

                    deviceSettings.WriteOverrideSettings(xmlElement, defaultSettings); // writes only the settings that are different from the default

                    eventList.MergeLeft(deviceSettings.LogSettings(true));

                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.OverrideSettingsSaved), "Saved Override Settings",eventList);

                    // The file is written only after the in-memory document has been updated.
                    _xmlSettingsOverrideDocument.Save(Path.Combine(_settingsFolder, SettingsOverrideFileName));

                    return true;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + deviceSettingsName, e, null, null);
                }
            }

            return false;
        }



        /// <summary>
        /// Creates a settings object for the device type and reads its values from the settings file, given the settings name.
        /// </summary>
        /// <param name="actuatorName">The device name.</param>
        /// <param name="deviceSettingsName">desired settings name to load - either custom or default.</param>
        /// <param name="deviceTypeID">The device type ID.</param>
        /// <param name="settingsState">The settings state.</param>
        /// <returns>
        /// Returns the Created settings, or null if the settings definition cannot be found or the settings cannot be created.
        /// </returns>
        private DeviceSettings ReadDeviceSettings(string actuatorName, string deviceSettingsName, uint deviceTypeID, DeviceSettingsDetails settingsState)
        {
            lock (_lockObject) {
                try
                {
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.ReadingDeviceSettings), "Reading Device Settings List",
                        new EventLogDataItem("Device", actuatorName));
                    var sectionString = BuildXmlDefinitionPath(deviceSettingsName);

                    // The actuatorName key must exist in the state map, or the indexer throws and
                    // the method returns null.
                    var xmlSettingsElement = (_deviceSettingsStateMap[actuatorName].Custom)
                        ? _xmlCustomSettingsDocument.DocumentElement.GetChildElement(sectionString)
                        : _xmlDefaultSettingsDocument.DocumentElement.GetChildElement(sectionString);

                    if (xmlSettingsElement == null)
                    {
                        var eventList = new EventLogDataItem("Path", sectionString);
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsNotFound), "SettingsDetails failed: " , "Failed to find SettingsCollection/Device node ", eventList, null);                     
                        return null;
                    }

                    // With no factory registered for deviceTypeID this is null. The ReadSettings
                    // call below then throws, and the catch returns null.
                    var deviceSettings = CreateDeviceSettings(deviceTypeID, settingsState);


                    // Updates all device settings with matching xml element in the device settings file. The items must create element paths by their settings type (gt) name
                    // and update the data only flag (get is always called with the create flag).
                    deviceSettings.ReadSettings(xmlSettingsElement);
                    var eventList2 = deviceSettings.LogSettings(false);
                    EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventGroups.DeviceSettingsLoaded), "Loaded Device Settings", eventList2);

                    return deviceSettings;
                }
                catch (Exception e)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DeviceSettingsManager), "SettingsDetails failed: " + actuatorName, e, null, null);
                }
                return null;
            }
        }

        #endregion


        #region DeleteFile method
        //
        // This method is not expected to be called as part of normal operation - it is to support the erase setting function
        // This method deletes all settings files, returning true if none of them remain and false if one of them can't be deleted.
        // Deleting the files does not invalidate the settings already loaded, these will manage to reload and save if required.
        public bool DeleteFiles()
        {
            var result = true;
            // Delete the default settings file if it exists
            var filePathString = Path.Combine(_settingsFolder, DefaultSettingsFileName);
            // Each && short-circuits. Once one file fails to delete, the remaining files are not
            // attempted.
            result = result && CheckExistsAndDelete(filePathString);
            filePathString = Path.Combine(_settingsFolder, CustomSettingsFileName);
            result = result && CheckExistsAndDelete(filePathString);
            filePathString = Path.Combine(_settingsFolder, SettingsOverrideFileName);
            result = result && CheckExistsAndDelete(filePathString);
            return result;
        }

        private bool CheckExistsAndDelete(string filePath)
        {
            var result = true;

            // A file that does not exist counts as deleted.
            if (File.Exists(filePath))
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception e)
                {
                    // Only the failure is logged. The caller sees it through the false result.
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(EventGroups.DefaultSettings), "Delete Settings Files", $"Error deleting {filePath}. {e}", null, null);
                    result = false;
                }
            }

            return result;
        }
        #endregion
    }
}
