using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using DeviceSettingsSectionBase = Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase;

namespace Thorlabs.MotionControl.PrivateInternal.Settings
{
    /// <summary>
    /// Named set of settings sections keyed by section ID, plus the details of the settings it came
    /// from; derived types supply cloning, merging and XML reading and writing.
    /// </summary>
    public abstract class DeviceSettings
    {
        public abstract DeviceSettings Clone(DeviceSettingsDetails settingsState);
        public abstract void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode);

        /// <summary>
        /// create device settings
        /// </summary>
        /// <param name="deviceSettingsDetails">settings details, including the actuator name</param>
        protected internal DeviceSettings(DeviceSettingsDetails deviceSettingsDetails)
        {
            // Device name is taken from the actuator name in the details.
            DeviceName = deviceSettingsDetails.ActuatorName;
            DeviceSettingsDetails = deviceSettingsDetails;
            InternalVersion = 0;
        }

        /// <summary>
        /// cloning copy constructor
        /// </summary>
        /// <param name="source"></param>
        protected internal DeviceSettings(DeviceSettings source, DeviceSettingsDetails deviceSettingsDetails)
        {
            DeviceName = source.DeviceName;
            DeviceSettingsDetails = deviceSettingsDetails;
            InternalVersion = source.InternalVersion;
            // Sections are cloned individually so the copy does not share section objects with the
            // source.
            foreach (var settingsKvp in source._settingsMap)
            {
                _settingsMap[settingsKvp.Key] = settingsKvp.Value.Clone();
            }

        }

        /// <summary>
        /// add a seetings block
        /// </summary>
        /// <param name="id">settings id</param>
        /// <param name="section">settings ksection</param>
        /// <returns></returns>
        internal bool AddSettings(DeviceSettingsSectionIDs id, DeviceSettingsSectionBase section)
        {
            // An existing section is never replaced; false reports the duplicate and the first one
            // stays.
            if(_settingsMap.ContainsKey(id))
            {
                return false;
            }
            _settingsMap[id] = section;
            return true;
        }
        /// <summary>
        /// gets a settings block
        /// </summary>
        /// <param name="id">settings id</param>
        /// <returns>returns null if not found</returns>
        internal DeviceSettingsSectionBase GetSettings(DeviceSettingsSectionIDs id)
        {
            if(_settingsMap.ContainsKey(id))
            {
                return _settingsMap[id];
            }
            return null;
        }

        /// <summary>
        /// Removes a Setiings block
        /// </summary>
        /// <param name="id">settings ID</param>
        internal virtual void RemoveSettings(DeviceSettingsSectionIDs id)
        {
            if (_settingsMap.ContainsKey(id))
            {
                _settingsMap.Remove(id);
            }
        }

        /// <summary>
        /// device settings name, immutable
        /// </summary>
        public string DeviceSettingsBaseOn
        {
            get { return DeviceSettingsDetails.BasedOn; }
        }

        /// <summary>
        /// device name, actuator model name e.g. 'Z806', 'DRV'
        /// </summary>
        public string DeviceName { get; set; }


        /// <summary>
        /// is custom settings
        /// </summary>
        public bool IsCustomSettings
        {
            get { return DeviceSettingsDetails.Custom; }
        }

        /// <summary>
        /// is uploaded settings
        /// </summary>
        public bool IsUploadedSettings
        {
            get { return DeviceSettingsDetails.UpLoaded; }
        }

        /// <summary>
        /// is valid settings ?
        /// </summary>
        public bool IsValidSettings
        {
            get { return DeviceSettingsDetails.Valid; }
        }

        /// <summary>
        /// is default settings ?
        /// </summary>
        public bool IsDefaultSettings
        {
            get { return DeviceSettingsDetails.Default; }
        }

        public int InternalVersion
        {
            get;
            set;
        }
        /// <summary>
        /// returns a map of the device settings properties
        /// </summary>
        public Dictionary<string, object> PropertyList()
        {
            var list = new Dictionary<string, object>();
            // Name is only listed for valid settings, otherwise the map is empty.
            if (IsValidSettings) { list.Add("Name", DeviceName); }
            return list;
        }

        internal virtual void MergeSettings(DeviceSettings settings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeType, DeviceSettingsSectionIDs id, DeviceSettingsSectionBase.MergeMode mergeMode = DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings)
        {
            var loadedSettings = settings.GetSettings(id);
            var settingsSection = GetSettings(id);
            // Merge does nothing unless both sets hold a section with this ID.
            if (loadedSettings == null || settingsSection == null)
            {
                return;
            }

            settingsSection.MergeSettings(loadedSettings, mergeType, mergeMode);


        }
        /// <summary>
        /// Read the settings from the configuration
        /// </summary>
        /// <param name="element">device settingns element</param>
        internal virtual void ReadSettings(XmlElement element){}
        /// <summary>
        /// Write the settings to the xml configuration
        /// </summary>
        /// <param name="element">device settings element</param>
        internal virtual void WriteSettings(XmlElement element){}
        
        /// <summary>
        /// Read any settings from the over-ride configuration
        /// </summary>
        /// <param name="element">device settings element</param>
        internal virtual void ReadOverrideSettings(XmlElement element) { }

        /// <summary>
        /// Write any settings to the over-ride configuration
        /// </summary>
        /// <param name="element">device settings element</param>
        internal virtual void WriteOverrideSettings(XmlElement element, DeviceSettings defaultSettings) { }

        /// <summary>
        /// Log all settings of the device settings
        /// </summary>
        /// <param name="overload"></param>
        /// <returns></returns>
        internal EventLogDataItem LogSettings(bool overload)
        {
            EventLogDataItem loggingItems = new EventLogDataItem();

            // Each section appends its own entries to the shared item, in dictionary order.
            foreach (var setting in _settingsMap.Values)
            {
                setting.LogSettings(loggingItems, overload);
            }
            return loggingItems;
        }
        /// <summary>
        /// The settings map
        /// </summary>
        private readonly Dictionary<DeviceSettingsSectionIDs, DeviceSettingsSectionBase> _settingsMap = new Dictionary<DeviceSettingsSectionIDs, DeviceSettingsSectionBase>();
        /// <summary>
        /// The settings details
        /// </summary>
        public DeviceSettingsDetails DeviceSettingsDetails { get; private set; }
    }

}
