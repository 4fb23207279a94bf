using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Manages the device settings within the .Net Framework..
    /// This class is provided for reference purposes. Errors in                                   
    /// settings files may lead to unpredictable behaviour                                         
    /// and Thorlabs is unable to provide support in this area.                                    
    /// This class is a singleton and accessed via its Instance method.
    /// </summary>
    public class DeviceSettingsManager
    {
        /// <summary>
        /// Created lazily on the first read of Instance; the private constructor below means no
        /// other instance of this wrapper can be made.
        /// </summary>
        private static DeviceSettingsManager _instance;
        /// <summary>
        /// Private so callers must go through Instance. Every public member forwards to the
        /// internal manager captured here.
        /// </summary>
        private DeviceSettingsManager()
        {
            // Fetched once and kept for the lifetime of the wrapper. All settings operations below
            // delegate to this object.
            _internal = Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Instance();
        }

        /// <summary>
        /// Returns the Singleton Instance of the DeviceSettingsManager
        /// </summary>
        public static DeviceSettingsManager Instance
        {
            get
            {
                // The internal manager is not touched until Instance is first read.
                if (_instance == null)
                    _instance = new DeviceSettingsManager();
                return _instance;
            }
        }

        /// <summary>
        /// Sets the folder containing the device settings. This must match the Motors() folder
        /// where the ThorLabs.MotionControl.DeviceManager.dll is located.
        /// </summary>
        /// <param name="settingsFolder">The folder containing the settings,</param>
        public static void SetSettingsFolder(string settingsFolder)
        {
            // Static and independent of Instance, so the folder can be set before the singleton
            // wrapper exists.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.SetSettingsFolder(settingsFolder);
        }


        /// <summary>
        /// Returns the name of a device or stage from its settings.
        /// </summary>
        /// <param name="deviceSettingsName">The name of the Device Settings to use.</param>
        /// <returns>The name of the stage or device.</returns>
        public  string StageName(string deviceSettingsName)
        {

            // The base name the settings derive from is preferred. Only when BasedOn is exactly ""
            // does the requested settings name itself come back. For example, settings "A" based
            // on "B" return "B", while "A" with no base returns "A".
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails details = _internal.SettingsDetails(deviceSettingsName);
            // Wrapped in the public DeviceSettingsDetails type so BasedOn is read the same way as
            // in DeviceSettingsBasedOn.
            var settings = new DeviceSettingsDetails(details);
            string empty = "";
            var name = settings.BasedOn;
            if (name != empty)
            {
                return name;
            }
            else
            {
                return deviceSettingsName;
            }
        }

        /// <summary>
        /// Returns the Part number for a stage
        /// </summary>
        /// <param name="stage">The stage to search</param>
        /// <returns>The stage part no.</returns>
        public string GetPartNumberForStage(string stage)
        {
            return _internal.GetPartNumberForStage(stage);
        }


        /// <summary>
        /// Returns the name of a device from base settings.
        /// </summary>
        /// <param name="deviceSettingsName">The name of the Device Settings to use.</param>
        /// <returns>The name of the Device.</returns>
        public string DeviceSettingsBasedOn(string deviceSettingsName)
        {
            var details = new DeviceSettingsDetails(_internal.SettingsDetails(deviceSettingsName));
            // Unlike StageName, there is no fallback here. BasedOn is returned exactly as stored.
            return (details.BasedOn);
        }


        /// <summary>
        /// Determines if the device settings are valid. Used when loading settings data.
        /// </summary>
        /// <returns>True if valid </returns>
        public bool IsDeviceSettingsListValid()
        {
            return _internal.IsDeviceSettingsListValid();
        }

        /// <summary>
        /// Determines if device settings are known. These are device and device type specific.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="deviceID">The device type identifier (327, 47, ...).</param>
        /// <returns>True if the device settings are known.</returns>
        public bool IsDeviceSettingsKnown(string deviceName, uint deviceID)
        {
            // This overload checks existence for one device type ID. The name-only overload below
            // checks the details without an ID.
            return (_internal.DeviceSettingsExistForID(deviceName, deviceID));
        }

        /// <summary>
        /// Determines if device settings are known. These are device and device type specific.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>True if the device settings are known.</returns>
        public bool IsDeviceSettingsKnown(string deviceName)
        {
            return (_internal.DeviceSettingsDetailsExists(deviceName));
        }

        /// <summary>
        /// Determines if device settings are known and valid.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>True if the device settings are known and valid</returns>
        public bool IsDeviceSettingsValid(string deviceName)
        {
            // Unlike IsDeviceSettingsKnown, this reads the Valid flag from the looked-up details.
            return _internal.SettingsDetails(deviceName).Valid;
        }

        /// <summary>
        /// Returns the device settings for a device in the specified type.
        /// Once retreived these settings are available in with the relevant class hiearachy.
        /// </summary>
        /// <param name="deviceSettingsName">The name of the Device Setup, i.e. name of the specialised configuration.</param>
        /// <param name="serialNo">The serial nummber of the device: for use with custom settings.</param>
        /// <param name="deviceTypeID">The device type ID: for use with custom settings.</param>
        /// <returns>The device settings corresponding to the selected Type</returns>
        public T GetDeviceSettings<T>(string deviceSettingsName, string serialNo, uint deviceTypeID) where T : DeviceSettings
        {
            // When the internal lookup returns null, the result is default(T). That is null here
            // because T is constrained to the DeviceSettings class, so callers must check for
            // null.
            var deviceSettings = _internal.DeviceSettings(deviceSettingsName, serialNo, deviceTypeID);
            if (deviceSettings == null) return default(T);
            // nonPublic is true, so T may declare a private or protected parameterless
            // constructor. Without any parameterless constructor, Activator throws
            // MissingMethodException.
            var properDeviceSettings = (T)Activator.CreateInstance(typeof(T), true);
            // Binds the newly created wrapper to the internal settings found above.
            properDeviceSettings.Initialize(deviceSettings);
            return properDeviceSettings;
        }

        /// <summary>
        /// Returns the Device Settings Details (description of the settings).
        /// </summary>
        /// <param name="settingsName">The name of the settings.</param>
        /// <returns>The device settings description</returns>
        public DeviceSettingsDetails SettingsDetails(string settingsName)
        {
            return new DeviceSettingsDetails(_internal.SettingsDetails(settingsName));
        }

        /// <summary>
        /// List of device settings available for the specified device
        /// </summary>
        /// <param name="deviceID">The device type identifier (327, 47, ...).</param>
        /// <returns>The collection of DeviceSettingsDetails</returns>
        public List<DeviceSettingsDetails> DeviceSettingsDetailsCollection(uint deviceID)
        {
            // A new list of new wrappers is returned. Adding to it or removing from it does not
            // alter the internal collection.
            List<DeviceSettingsDetails> collection = new List<DeviceSettingsDetails>();
            foreach (var details in _internal.DeviceSettingsDetailsCollection(deviceID))
            {
                collection.Add(new DeviceSettingsDetails(details));
            }

            return collection;
        }

        /// <summary>
        /// Create custom settings based on a device name, rather than a specific device id.
        /// This creates custom settings for all the device types that share the event name (e.g. KST
        /// which is device (69, 73).
        /// </summary>
        /// <param name="deviceTypes">The list of device types.</param>
        /// <param name="deviceBase">The device base (e.g. CCss).</param>
        /// <param name="customName">The device settings name.</param>
        /// <param name="serialNo">The devices serial number (which will be appended to the settings guid).</param>
        /// <param name="deviceTypeID">The device type (as in 73, 47 etc.).</param>
        /// <returns>True if settings created</returns>
        public bool CreateCustomSettings(List<uint> deviceTypes, string deviceBase, string customName, string serialNo,
            uint deviceTypeID)
        {
            // deviceTypes is passed through as given. The overload below derives it from
            // deviceBase instead.
            return _internal.CreateCustomSettings(deviceTypes, deviceBase, customName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Create custom settings based on a device name, rather than a specific device id.
        /// This creates custom settings for all the device types that share the event name (e.g. KST
        /// which is device (69, 73).
        /// </summary>
        /// <param name="deviceBase">The device base (e.g. CCss).</param>
        /// <param name="customName">The device settings name.</param>
        /// <param name="serialNo">The devices serial number (which will be appended to the settings guid).</param>
        /// <param name="deviceTypeID">The device type (as in 73, 47 etc.).</param>
        /// <returns>True if settings created</returns>
        public bool CreateCustomSettings(string deviceBase, string customName, string serialNo, uint deviceTypeID)
        {
            // The device types are looked up from the base name, so every type sharing that base
            // gets custom settings. An example is the two IDs in the summary.
            List<uint> deviceTypes = _internal.FindDevicesForSettings(deviceBase);
            return _internal.CreateCustomSettings(deviceTypes, deviceBase, customName, serialNo, deviceTypeID);
        }

        /// <summary>
        /// Copies the device settings into a new DeviceSettings class with the                   
        /// defined type.                                                                         
        /// </summary>
        /// <param name="sourceSettings">Must not be null.</param>
        /// <param name="customName">The custom name for the device sSettings</param>
        /// <param name="serialNo">The devices serial number (which will be appended to the settings guid).</param>
        /// <param name="deviceTypeID">The device type (as in 73, 47 etc.).</param>
        /// <param name="deviceName">The device name (as in 0x49 etc.).</param>
        /// <returns>bool if successful</returns>
        public bool CloneSettings(DeviceSettings sourceSettings, string customName, string serialNo, uint deviceTypeID, string deviceName)
        {
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager internalManager = _internal;
            // sourceSettings is dereferenced here, so a null argument throws
            // NullReferenceException before the internal manager is called. Settings held in a
            // native block have no internal object: the device type's registered settings stand in.
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettings src = sourceSettings.Internal ?? internalManager.CreateDeviceSettings(deviceTypeID);
            return internalManager.CloneSettings(src, customName, serialNo, deviceTypeID,deviceName);
        }

        /// <summary>
        /// Deletes an existing custom device settings object.
        /// </summary>
        /// <param name="customName">The custom name for the device sSettings</param>
        /// <returns>bool if successful</returns>
        public bool DeleteCustomSettings(string customName)
        {
            return _internal.DeleteCustomSettings(customName);
        }


        /// <summary>
        /// Get active settings details for the persisted device
        /// </summary>
        /// <returns> Returns the DeviceSettingsDetails name </returns>
        public string CurrentSettingsName()
        {
            return _internal.CurrentSettingsName();
        }

        /// <summary>
        /// Reloads device settings for the named stage.
        /// </summary>
        /// <param name="pSettings">The current Device Settings.</param>
        /// <param name="deviceSettingsName">The Device setting name.</param>
        /// <returns>True if the settings were reloaded.</returns>
        public bool ReloadDeviceSettings(DeviceSettings pSettings, string deviceSettingsName)
        {
            // pSettings is dereferenced here, so it must not be null.
            return _internal.ReloadDeviceSettings(pSettings.Internal, deviceSettingsName);
        }

        /// <summary>
        /// Deletes the .dll and .xml files.
        /// This will delete all files and folders asscocited with the current device settings.
        /// </summary>
        /// <returns> Returns true if there as no problem in deletion of the files </returns>
        public bool DeleteFiles()
        {
            return _internal.DeleteFiles();
        }

        #region Private Memebers
        /// <summary>
        /// Assigned once in the constructor and never replaced.
        /// </summary>
        private Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager _internal;
        #endregion Private Memebers
    }
}
