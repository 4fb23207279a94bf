namespace Thorlabs.MotionControl.PrivateInternal.TEC
{
    using System;
    using System.Xml;
    using Thorlabs.MotionControl.PrivateInternal.Internal;
    using Thorlabs.MotionControl.PrivateInternal.Settings;
    using Thorlabs.MotionControl.Tools.Logging;

    /// <summary>
    /// TEC specific settings.
    /// </summary>
    public class TCubeTECSettings : DeviceSettings
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeTECSettings"/> class.
        /// </summary>
        /// <param name="settingsState">provides basic state info</param>
        protected internal TCubeTECSettings(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Each section is registered under the same ID that its getter below looks up. A
            // mismatch would make that getter return null.
            AddSettings(DeviceSettingsSectionIDs.TECControlSettings, new ControlSettings());
            AddSettings(DeviceSettingsSectionIDs.TECDisplaySettings, new DisplaySettings());
            AddSettings(DeviceSettingsSectionIDs.TECDisplayModeSetting, new DisplayModeSettings());
            AddSettings(DeviceSettingsSectionIDs.TECCurrentLimitSetting, new CurrentLimitSetting());
            AddSettings(DeviceSettingsSectionIDs.TECSensorSetting, new SensorSettings());
            AddSettings(DeviceSettingsSectionIDs.TECFeedbackLoopSettings, new FeedbackLoopSettings());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TCubeTECSettings"/> class.
        /// </summary>
        /// <param name="settingsState">provides basic state info</param>
        /// <param name="source">The source.</param>
        protected internal TCubeTECSettings(DeviceSettingsDetails settingsState, TCubeTECSettings source)
            : base(source, settingsState)
        {
        }
        #endregion

        #region Destruction

        /// <summary>
        /// The finalizer body is empty.
        /// </summary>
        ~TCubeTECSettings()
        {
        }
        #endregion
   

        #region Public methods

        /// <summary>
        /// Register the device settings factory callback to create a controller settings.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            // The factory is stored under deviceTypeId. The manager then builds TCubeTECSettings
            // through ConstructDeviceSettings.
            Func<DeviceSettingsDetails, DeviceSettings> createSettings = ConstructDeviceSettings;
            DeviceSettingsManager instance = DeviceSettingsManager.Instance();
            instance.RegisterDeviceSettingsFactory(deviceTypeId, createSettings);
        }

        /// <summary>
        /// Construct controller settings for a given settings state.
        /// </summary>
        /// <param name="settingsState">provides basic state info</param>
        /// <returns>The settings for a controller.</returns>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            // Always builds a fresh instance with every section at its defaults.
            return new TCubeTECSettings(settingsState);
        }

        /// <summary>
        /// cloning for controller settings
        /// </summary>
        /// <param name="settingsState">provides basic state info</param>
        /// <returns>The controller settings.</returns>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            // Passes this instance as the source so the base constructor can copy its sections.
            return new TCubeTECSettings(settingsState, this);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Overridable to implement controller specific parts of reading 
        ///      the settings from XML. The settings have already been cleared 
        ///      so do not clear.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            // Sections are read in a fixed order. Any exception stops the remaining sections and
            // is only logged, so later sections keep their cleared values.
            try
            {
                this.Control().ReadSettings(xmlElement);
                this.DisplayMode().ReadSettings(xmlElement);
                this.DisplayIntensity().ReadSettings(xmlElement);
                this.Sensor().ReadSettings(xmlElement);
                this.CurrentLimit().ReadSettings(xmlElement);
                this.FeedbackLoop().ReadSettings(xmlElement);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so callers cannot tell that a read partly
                // failed.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073), "ReadSettings failed: ", e, null, null);
            }
        }

        /// <summary>
        /// Overridable to implement controller specific parts of writing 
        ///      the settings to XML.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            // An exception stops writing the remaining sections. The error is logged, not
            // rethrown.
            try
            {
                this.Control().WriteSettings(xmlElement);
                this.DisplayMode().WriteSettings(xmlElement);
                this.DisplayIntensity().WriteSettings(xmlElement);
                this.Sensor().WriteSettings(xmlElement);
                this.CurrentLimit().WriteSettings(xmlElement);
                this.FeedbackLoop().WriteSettings(xmlElement);
            }
            catch (Exception e)
            {
                // This uses the same event group 1074 as WriteOverrideSettings.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e, null, null);
            }
        }

        /// <summary>
        /// OVerridable to implement controller-specific parts of the  settings from XML.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // These are the override reads, in the same section order as ReadSettings.
                this.Control().ReadOverrideSettings(xmlElement);
                this.DisplayMode().ReadOverrideSettings(xmlElement);
                this.DisplayIntensity().ReadOverrideSettings(xmlElement);
                this.Sensor().ReadOverrideSettings(xmlElement);
                this.CurrentLimit().ReadOverrideSettings(xmlElement);
                this.FeedbackLoop().ReadOverrideSettings(xmlElement);
            }
            catch (Exception e)
            {
                // Event group 1075 keeps override read errors apart from plain read errors (1073).
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1075), "ReadSettings failed: ", e, null, null);
            }
        }

        /// <summary>
        /// Overridable to implement controller-specific parts of writing 
        ///     the override settings to XML.
        /// </summary>
        /// <param name="xmlElement">The xml element.</param>
        /// <param name="defaultSettings">The default settings.</param>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // The version is reset before the type check, so it is set to 0 even when nothing
                // is written.
                this.InternalVersion = 0;

                // When defaultSettings is not a TCubeTECSettings, including null, nothing is
                // written and no error is logged.
                if (!(defaultSettings is TCubeTECSettings defaultControllerSettings))
                    return;

                // Each section writes its overrides against the matching section of the default
                // settings.
                this.Control().WriteOverrideSettings(xmlElement, defaultControllerSettings.Control());
                this.DisplayMode().WriteOverrideSettings(xmlElement, defaultControllerSettings.DisplayMode());
                this.DisplayIntensity().WriteOverrideSettings(xmlElement, defaultControllerSettings.DisplayIntensity());
                this.Sensor().WriteOverrideSettings(xmlElement, defaultControllerSettings.Sensor());
                this.CurrentLimit().WriteOverrideSettings(xmlElement, defaultControllerSettings.CurrentLimit());
                this.FeedbackLoop().WriteOverrideSettings(xmlElement, defaultControllerSettings.FeedbackLoop());
            }
            catch (Exception e)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1074), "WriteSettings failed: ", e, null, null);
            }
        }

        /// <summary>
        /// Merges the specified device settings.
        /// </summary>
        /// <param name="deviceSettings">The device settings.</param>
        /// <param name="mergeOption">Merge options.</param>
        /// <param name="mergeMode">merge mode</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // Every section is merged with MergeLoadedSettings. The mergeMode argument is not used
            // here.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECControlSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECDisplaySettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECDisplayModeSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECSensorSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECCurrentLimitSetting, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.TECFeedbackLoopSettings, DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        #endregion

        #region Public Data (public members and structures)
            
        /// <summary>
        /// Get Control settings
        /// </summary>
        public ControlSettings Control()
        {
            // Returns null if no section is stored under this ID or the stored section is another
            // type.
            return GetSettings(DeviceSettingsSectionIDs.TECControlSettings) as ControlSettings;
        }

        /// <summary>
        /// Get Display Intesity settings
        /// </summary>
        public DisplaySettings DisplayIntensity()
        {
            return GetSettings(DeviceSettingsSectionIDs.TECDisplaySettings) as DisplaySettings;
        }

        /// <summary>
        /// Get Display Mode settings
        /// </summary>
        public DisplayModeSettings DisplayMode()
        {
            return GetSettings(DeviceSettingsSectionIDs.TECDisplayModeSetting) as DisplayModeSettings;
        }

        /// <summary>
        /// Get Sensor type settings
        /// </summary>
        public SensorSettings Sensor()
        {
            return GetSettings(DeviceSettingsSectionIDs.TECSensorSetting) as SensorSettings;
        }

        /// <summary>
        /// Get Current Limit settings.
        /// </summary>
        public CurrentLimitSetting CurrentLimit()
        {
            return GetSettings(DeviceSettingsSectionIDs.TECCurrentLimitSetting) as CurrentLimitSetting;
        }

        /// <summary>
        /// Get Feedback loop settings.
        /// </summary>
        public FeedbackLoopSettings FeedbackLoop()
        {
            return GetSettings(DeviceSettingsSectionIDs.TECFeedbackLoopSettings) as FeedbackLoopSettings;
        }

        #endregion
    }
}
