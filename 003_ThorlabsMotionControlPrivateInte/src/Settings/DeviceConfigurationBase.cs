using System.Linq;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Common state for one unit's configuration: settings name, alias, logging masks, position
    /// logging and load option, read from and written to that unit's node in the shared device
    /// configuration file.
    /// </summary>
    public class DeviceConfigurationBase : IDeviceConfiguration
    {
        /// <summary>
        /// Absent PositionLogging entry means this value, which is why WriteConfiguration removes
        /// the entry instead of writing false.
        /// </summary>
        const bool PositionLoggingDefaultValue = false;
        /// <summary>
        /// Base class for devices configuration settings
        /// </summary>
        /// <param name="deviceTypeID">Device type id from serial number (may be 0 if unknown) </param>
        protected DeviceConfigurationBase(uint deviceTypeID)
        {
            DeviceTypeID = deviceTypeID;
            OutputDebugMask = LoggingCatagoryCLI.StdOutput;
            OutputLoggingMask = LoggingCatagoryCLI.StdOutput;
            CollateLogging = false;
            DeviceAlias = "";
            DeviceData = "";
            PositionLogging = false;
            LoadSettingsOption = SettingsUseOptionType.UseFileSettings;
        }

        /// <summary>
        /// Read the configuration for the device
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="generalSettings">defualt and override settings</param>
        /// <returns></returns>
        public bool LoadConfiguration(string serialNo, GeneralSettings generalSettings)
        {
            SerialNo = serialNo;
            // Creates the node when the serial number has none yet, so ReadConfiguration only gets
            // null if the lookup itself failed.
            var deviceConfigurationNode = DeviceConfigurationManager.Instance.GetDeviceConfigurationNode(serialNo, true, true);
            ReadConfiguration(deviceConfigurationNode, generalSettings);
            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Startup), "Loaded Device Settings", LogConfiguration());
            return true;
        }

        /// <summary>
        /// Save the configuration for the device
        /// </summary>
        /// <param name="persist">if True save to disk, else store in memory </param>
        /// <returns></returns>
        public bool SaveConfiguration(bool persist)
        {
            // A name equal to the current settings name is not written out, and false is returned
            // without touching the file.
            if (DeviceSettingsName == DeviceSettingsManager.Instance().CurrentSettingsName())
            {
                return false; //normally we save device configuration settings when we're actually updating the value, not senary 'load settings'
            }

            // Passing false for create only matters on first lookup; if the node is null here,
            // AddParameter throws, so a prior load is expected.
            var deviceConfigurationNode = DeviceConfigurationManager.Instance.GetDeviceConfigurationNode(SerialNo, false, true);
            // Written again by WriteConfiguration; both go to the same parameter, so the later
            // value wins.
            deviceConfigurationNode.AddParameter("SettingsName", DeviceSettingsName, DeviceConfigurationNode.ParameterType.ParameterType);
            WriteConfiguration(deviceConfigurationNode);
            // Saving writes the whole shared file, not just this unit's node.
            DeviceConfigurationManager.Instance.SaveDeviceConfiguration(SerialNo, persist, true);
            
                EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(LogCategories.Shutdown), "Saved Device Settings", LogConfiguration());
            return true;
        }
        /// <summary>
        /// Device type id
        /// </summary>
        public uint DeviceTypeID { get; private set; }

        /// <summary>
        /// Current device setting name
        /// </summary>
        public string DeviceSettingsName { get; protected set; }

        /// <summary>
        /// device specific data for future versions
        /// </summary>
        public string DeviceData { get; protected set; }

        /// <summary>
        /// Alias  device 'MyServoX'
        /// </summary>
        public string DeviceAlias { get; set; }
        /// <summary>
        /// Serial Number
        /// </summary>
        public string SerialNo { get; private set; }   
        /// <summary>
        /// Category masking to use for debug output
        /// </summary>
        public LoggingCatagoryCLI OutputDebugMask { get; set; }

        /// <summary>
        /// Category masking to use for Event Logging output
        /// </summary>
        public LoggingCatagoryCLI OutputLoggingMask { get; set; }

        /// <summary>
        /// save events and commands as they happened 
        /// </summary>
        public bool CollateLogging { get; set; }

        /// <summary>
        /// log all positions retrieved
        /// </summary>
        public bool PositionLogging { get; set; }

        /// <summary>
        /// Load settings option - whether to use file settings, app settings or device settings or ask the user (callback function)
        /// </summary>
        public SettingsUseOptionType LoadSettingsOption { get; set; }   
        

        /// <summary>
        /// Check whether the device setting name is valid
        /// </summary>
        /// <param name="replace">should replace with 'current' if invalid</param>
        /// <returns>Whetehr name is valid</returns>
        public bool VerifyDeviceSettingsName(bool replace)
        {
            // With replace set, an invalid name falls back to the current settings name, and the
            // result is true only if that name is not empty.
            var ret = DeviceSettingsManager.Instance().IsSettingsNameValid(DeviceSettingsName);
            if (!ret && replace)
            {
                DeviceSettingsName = DeviceSettingsManager.Instance().CurrentSettingsName();
                ret = DeviceSettingsName != "";
            }
            return ret;
        }

        /// <summary>
        /// read from xml
        /// // Note 'Device Override' settings will have been applied BEFORE we got this call (i.e. this call overwrites 'override' settings)
        /// </summary>
        /// <param name="node"></param>
        /// <param name="generalSettings"></param>
        internal virtual void ReadConfiguration(DeviceConfigurationNode node, GeneralSettings generalSettings)
        {
            if (node != null)
            {
                DeviceSettingsName = node.GetParameter("SettingsName", "");
                DeviceAlias = node.GetParameter("DeviceAlias", "");
                DeviceData = node.GetParameter("DeviceData", "");
                CollateLogging = node.GetParameter("CollateLogging", false);
                // Stored values win; general settings, then the built-in mask, only fill in absent
                // entries. The logging fallback is StdLogging here, while the constructor uses
                // StdOutput.
                OutputDebugMask = node.GetParameter("OutputDebugMask", generalSettings?.OutputDebugMask ?? LoggingCatagoryCLI.StdOutput);
                OutputLoggingMask = node.GetParameter("OutputLogMask", generalSettings?.OutputLoggingMask ?? LoggingCatagoryCLI.StdLogging);
                PositionLogging = node.GetParameter("PositionLogging", false);
                LoadSettingsOption = node.GetParameter("LoadSettingsOption", generalSettings?.SetSettingsLoadOption ?? SettingsUseOptionType.UseFileSettings);


                // An unknown or empty stored name is replaced by the current settings name, so
                // DeviceSettingsName is not left invalid.
                if (!VerifyDeviceSettingsName(true))
                {
                    DeviceSettingsName = DeviceSettingsManager.Instance().CurrentSettingsName();
                }

                // A type passed to the constructor is kept; the stored type is only used when the
                // constructor was given 0.
                if (DeviceTypeID == 0)
                {
                    DeviceTypeID = node.GetParameter("DeviceTypeID", 0U);
                }
            }
            else
            {
                DeviceSettingsName = DeviceSettingsManager.Instance().CurrentSettingsName();
                DeviceAlias = "";
                DeviceData = "";
                CollateLogging = false;
                OutputDebugMask = generalSettings?.OutputDebugMask ?? LoggingCatagoryCLI.StdOutput;
                OutputLoggingMask = generalSettings?.OutputLoggingMask ?? LoggingCatagoryCLI.StdLogging;
                PositionLogging = false;
                LoadSettingsOption = generalSettings?.SetSettingsLoadOption ?? SettingsUseOptionType.UseFileSettings;
            }

            // sanity check the type
            if (DeviceTypeID == 0
                && uint.TryParse(SerialNo, out var dt))
            {
                if (dt > 1000000)
                {
                    DeviceTypeID = dt / 1000000;
                }
            }
        }

        /// <summary>
        /// write to xml
        /// </summary>
        internal virtual void WriteConfiguration(DeviceConfigurationNode node)
        {
            if (node != null)
            {
                node.AddParameter("SettingsName", DeviceSettingsName, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("DeviceAlias", DeviceAlias, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("DeviceData", DeviceData, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("CollateLogging", CollateLogging, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("OutputDebugMask", OutputDebugMask, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("OutputLogMask", OutputLoggingMask, DeviceConfigurationNode.ParameterType.ParameterType);
                // Off is stored as no entry, keeping the default out of the file.
                if (!PositionLogging)
                {
                    node.RemoveParameter("PositionLogging");
                }
                else
                {
                    node.AddParameter("PositionLogging", PositionLogging, DeviceConfigurationNode.ParameterType.ParameterType);
                }
                node.AddParameter("LoadSettingsOption", LoadSettingsOption, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("DeviceTypeID", DeviceTypeID, DeviceConfigurationNode.ParameterType.ParameterType);              
            }
        }

        /// <summary>
        /// set settings name and verify it.. if not valid, set to 'current'
        /// </summary>
        /// <param name="deviceSettingsName"></param>
        public void SetDeviceSettingsName(string deviceSettingsName)
        {
            DeviceSettingsName = deviceSettingsName;
            if (!VerifyDeviceSettingsName(true))
            {
                DeviceSettingsName = DeviceSettingsManager.Instance().CurrentSettingsName();
            }
        }

        /// <summary>
        /// PositionLogging and DeviceTypeID are not part of this log record.
        /// </summary>
        public EventLogDataItem LogConfiguration()
        {
            return new EventLogDataItem
            {
                {"SettingsName", DeviceSettingsName},
                {"DeviceAlias", DeviceAlias},
                {"DeviceData", DeviceData},
                {"CollateLogging", CollateLogging},
                {"OutputDebugMask", OutputDebugMask},
                {"OutputLogMask", OutputLoggingMask},
                {"LoadSettingsOption", LoadSettingsOption}
            };
        }
    }
}
