/*
 * Holds process-wide general options and per-device settings configuration. GeneralSettings is
 * created once on first access. It reads three options from the general settings node of
 * DeviceConfigurationManager, falling back to fixed values, and can write them back and persist
 * them. Both loading and saving log the current values. DeviceConfiguration lazily creates the
 * working settings for one device type, saves named settings through DeviceSettingsManager, and
 * resolves display names from each name's settings details.
 */
using System;

using Thorlabs.MotionControl.Tools.Logging;

using Thorlabs.MotionControl.PrivateInternal.Internal;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    // ReSharper disable once InconsistentNaming
    public class GeneralSettings : IGeneralSettings
    {
        #region Settings Singleton

        /// <summary>
        /// Guards creation of the single instance so that concurrent first calls construct at most
        /// one object.
        /// </summary>
        private static object _instanceLock = new object();

        private static GeneralSettings _instance;

        // Constructor is 'private'
        private GeneralSettings()
        {
        }

        /// <summary>
        /// The first access builds the instance and immediately loads its values from
        /// configuration. Every later access returns that same object without reloading.
        /// </summary>
        public static GeneralSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GeneralSettings();
                            _instance.LoadSettings();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region Settings Loading/Saving
        public bool LoadSettings()
        {
            var settingsNode = DeviceConfigurationManager.Instance.GetGeneralSettingsNode(true);
            // ReadSettings accepts a null node and falls back to its built-in values, so a missing
            // node never throws here.
            this.ReadSettings(settingsNode);

            var log = new EventLogDataItem();
            this.LogSettings(log);
            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventType.LOADED_SETTINGS), "Loaded General Settings", log);

            return true;
        }
        public bool SaveSettings()
        {
            var settingsNode = DeviceConfigurationManager.Instance.GetGeneralSettingsNode(true);
            this.WriteSettings(settingsNode);
            // The node is updated in memory first, then the manager is asked to persist it.
            // Reversing these steps would save the old values.
            DeviceConfigurationManager.Instance.SaveGeneralSettings();

            var log = new EventLogDataItem();
            this.LogSettings(log);
            EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventType.SAVED_SETTINGS), "Loaded Saved Settings", log);

            return true;
        }

        public LoggingCatagoryCLI OutputDebugMask { get; set; }
        public LoggingCatagoryCLI OutputLoggingMask { get; set; }
        public SettingsUseOptionType SetSettingsLoadOption { get; set; }

        /// <summary>
        /// Each GetParameter call is given a fallback value as its second argument, and the
        /// null-node branch assigns those same three values. The keys here must match the ones
        /// WriteSettings uses. Note that OutputLoggingMask is stored under "OutputLogMask".
        /// </summary>
        internal void ReadSettings(DeviceConfigurationNode node)
        {
            if (node != null)
            {
                this.OutputDebugMask = node.GetParameter("OutputDebugMask", LoggingCatagoryCLI.StdOutput);
                this.OutputLoggingMask = node.GetParameter("OutputLogMask", LoggingCatagoryCLI.StdLogging);
                this.SetSettingsLoadOption = node.GetParameter("LoadSettingsOption", SettingsUseOptionType.UseFileSettings);
            }
            else
            {
                this.OutputDebugMask = LoggingCatagoryCLI.StdOutput;
                this.OutputLoggingMask = LoggingCatagoryCLI.StdLogging;
                this.SetSettingsLoadOption = SettingsUseOptionType.UseFileSettings;
            }
        }

        internal void WriteSettings(DeviceConfigurationNode node)
        {
            // When node is null, nothing is written and no error is raised. SaveSettings still
            // goes on to persist and returns true.
            if (node != null)
            {
                node.AddParameter("OutputDebugMask", this.OutputDebugMask, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("OutputLogMask", this.OutputLoggingMask, DeviceConfigurationNode.ParameterType.ParameterType);
                node.AddParameter("LoadSettingsOption", this.SetSettingsLoadOption, DeviceConfigurationNode.ParameterType.ParameterType);
            }
        }

        /// <summary>
        /// Uses the same keys as the stored parameters, so logged entries line up with the
        /// configuration file names.
        /// </summary>
        public void LogSettings(EventLogDataItem loggingCollection)
        {
            loggingCollection.Add("OutputDebugMask", this.OutputDebugMask);
            loggingCollection.Add("OutputLogMask", this.OutputLoggingMask);
            loggingCollection.Add("LoadSettingsOption", this.SetSettingsLoadOption);
        }
        #endregion
    }

    public class DeviceConfiguration : DeviceConfigurationBase
    {
        /// <summary>
        /// Explicit values 1, 2 and 3 are assigned; these numbers are what gets compared or stored,
        /// not the names.
        /// </summary>
        public enum DeviceSettingsUseOptionType
        {
            UseDeviceSettings = 0x1,   // Use Settings already in device
            UseFileSettings = 0x2,       // Use Settings from file
            UseConfiguredSettings = 0x3,    // Use Settings from Device Configuration
        }

        /// <summary>
        /// Static, so one value is shared by every DeviceConfiguration instance.
        /// </summary>
        public static DeviceSettingsUseOptionType ApplicationSettingsLoadOption { get; set; }

        public DeviceConfiguration(UInt32 deviceTypeID)
            : base(deviceTypeID)
        {
            // Left null so that GetCurrentDeviceSettings builds the settings on first use.
            this.CurrentSettings = null;
        }

        protected DeviceSettings CurrentSettings { get; set; }

        /// <summary>
        /// Hides the base member of the same name and forwards both get and set to it, making it
        /// reachable through this type.
        /// </summary>
        public new string DeviceSettingsName
        {
            get { return base.DeviceSettingsName; }
            set { base.DeviceSettingsName = value; }
        }

        public new string DeviceData
        {
            get { return base.DeviceData; }
            set { base.DeviceData = value; }
        }

        /// <summary>
        /// Creates settings from DeviceTypeID on the first call only, marking them non-custom at
        /// that moment. Later calls return the same object with any changes made since, including
        /// Custom being set back to true.
        /// </summary>
        public virtual DeviceSettings GetCurrentDeviceSettings()
        {
            if (this.CurrentSettings == null)
            {
                this.CurrentSettings = DeviceSettingsManager.Instance().CreateDeviceSettings(this.DeviceTypeID);
                this.CurrentSettings.DeviceSettingsDetails.Custom = false;
            }

            return this.CurrentSettings;
        }

        public virtual DeviceSettings GetDeviceSettings()
        {
            // Queries the manager on every call by name, serial number and type; nothing is cached
            // here.
            return DeviceSettingsManager.Instance().DeviceSettings(this.DeviceSettingsName, this.SerialNo, this.DeviceTypeID);
        }

        // If the name specified is null then this.DeviceSettingsName is used
        // Note: this method DOES NOT update this.DeviceSettingsName with the new settings name

        #region Save Device Settings
        public bool SaveDeviceSettings(string deviceSettingsName, bool saveAsBaseSettings)
        {
            // A null argument falls back to the stored name. Saving is refused, returning false,
            // when the resolved name equals the manager's current settings name. Otherwise the
            // method returns true whatever SaveSettings does.
            string tName = deviceSettingsName ?? this.DeviceSettingsName;

            // if attempting to save to default settings then ignore
            if (tName == DeviceSettingsManager.Instance().CurrentSettingsName())
            {
                return false;
            }

            // save the actual settings			
            DeviceSettingsManager.Instance().SaveSettings(tName, this.SerialNo, this.DeviceTypeID, saveAsBaseSettings);
            return true;
        }
        #endregion

        #region Device Settings Name/File Copnversion
        /// <summary>
        /// These accessors look up the details for DeviceSettingsName afresh on every read.
        /// </summary>
        public string DeviceSettingsBasedOnName
        {
            get
            {
                return DeviceSettingsManager.Instance().SettingsDetails(this.DeviceSettingsName).BasedOn;
            }
        }
        public string DeviceSettingsUnaliasedName
        {
            get
            {
                return DeviceSettingsManager.Instance().SettingsDetails(this.DeviceSettingsName).SettingsName;
            }
        }
        public string DeviceSettingsPartNumber
        {
            get
            {
                return DeviceSettingsManager.Instance().SettingsDetails(this.DeviceSettingsName).PartNumber;
            }
        }
        /// <summary>
        /// Prefers the base settings' own name. For example, BasedOn "A" whose details have
        /// SettingsName "B" yields "B". If A's SettingsName is empty, it yields "A". With no
        /// BasedOn, a non-empty own SettingsName "C" yields "C". Otherwise DeviceSettingsName is
        /// returned. Only "" counts as empty, so a null BasedOn takes the first branch.
        /// </summary>
        public string DeviceSettingsGenericName
        {
            get
            {
                var settingsDetails = DeviceSettingsManager.Instance().SettingsDetails(this.DeviceSettingsName);

                if (settingsDetails.BasedOn != "")
                {
                    var basedOnDetails = DeviceSettingsManager.Instance().SettingsDetails(settingsDetails.BasedOn);
                    if (basedOnDetails.SettingsName != "") return basedOnDetails.SettingsName;
                    return settingsDetails.BasedOn;
                }

                if (settingsDetails.SettingsName != "") return settingsDetails.SettingsName;

                return this.DeviceSettingsName;
            }
        }
        #endregion

    }
}
