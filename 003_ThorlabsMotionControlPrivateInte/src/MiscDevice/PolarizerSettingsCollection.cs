using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.MiscDevice
{
    /// <summary>
    /// Groups the parameter section and the paddle section of one polariser device under one
    /// settings object.
    /// </summary>
    public class PolarizerSettingsCollection : DeviceSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PolarizerSettingsCollection" /> class.
        /// </summary>
        protected internal PolarizerSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // Both sections must be registered here, because Parameters() and Paddles() return
            // null for a section that was never added.
            AddSettings(DeviceSettingsSectionIDs.PolarizerSettings, new ParameterSettings());
            AddSettings(DeviceSettingsSectionIDs.PolarizerPaddleSettings, new PaddleSettings());
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PolarizerSettingsCollection" /> class
        /// from an existing instance.
        /// </summary>
        protected internal PolarizerSettingsCollection(DeviceSettingsDetails settingsState, PolarizerSettingsCollection source)
            : base(source, settingsState)
        {
        }
        /// <summary>
        /// Finalizes an instance of the <see cref="PolarizerSettingsCollection" /> class.
        /// </summary>
        ~PolarizerSettingsCollection()
        {
        }
        /// <summary>
        /// Register the data factory with the device settings manager.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            // The factory is stored for this device type id, so the collection is built on demand
            // rather than here.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId,
                ConstructDeviceSettings);
        }
        /// <summary>
        /// Called by derived classes to construct an instance of the correct type.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new PolarizerSettingsCollection(settingsState);
        }
        /// <summary>
        /// Create a clone.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new PolarizerSettingsCollection(settingsState, this);
        }
        /// <summary>
        /// Reads the device setting associated with the specified device type.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Both calls sit in one try, so an exception from the parameter section stops the
                // paddle section from being read.
                Parameters().ReadSettings(xmlElement);
                Paddles().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown; callers cannot tell from this method
                // whether the read succeeded.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1073),
                    "ReadSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Writes the specified device setting.
        /// </summary>
        internal override void WriteSettings(XmlElement xmlElement)
        {
            try
            {
                // An exception from the first section stops the second one from being written, and
                // the error is only logged.
                Parameters().WriteSettings(xmlElement);
                Paddles().WriteSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(
                    Logging.EventGroupId(1074),
                    "WriteSettings failed: ", ex); ;
            }
        }
        /// <summary>
        /// Reads the device setting associated with the specified device type.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        internal override void ReadOverrideSettings(XmlElement xmlElement)
        {
            try
            {
                // An exception from the first section skips the paddle override and is only
                // logged.
                Parameters().ReadOverrideSettings(xmlElement);
                Paddles().ReadOverrideSettings(xmlElement);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(
                    Logging.EventGroupId(1075), 
                    "ReadSettings failed: ", ex);
            }
        }
        /// <summary>
        /// Writes a settings file containing the settings from this instance that are different
        /// to the values provided from the firmware.
        /// </summary>
        internal override void WriteOverrideSettings(XmlElement xmlElement, DeviceSettings defaultSettings)
        {
            try
            {
                // InternalVersion is reset to 0 before anything is written, even if the method
                // then returns early.
                InternalVersion = 0;
                // A defaultSettings of another collection type, or null, writes nothing and raises
                // no error.
                PolarizerSettingsCollection otherSettings = defaultSettings as PolarizerSettingsCollection;
                // If this fails, it's a precondition violation.
                if (otherSettings == null)
                    return;
                Parameters().WriteOverrideSettings(xmlElement, otherSettings.Parameters());
                Paddles().WriteOverrideSettings(xmlElement, otherSettings.Paddles());
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(
                    Logging.EventGroupId(1074),
                    "WriteSettings failed: ", ex);
            }
        }

        /// <summary>
        /// Merges the supplied settings with this instance.
        /// </summary>
        /// <param name="deviceSettings">Device Settings</param>
        /// <param name="mergeOption">Merge option.</param>
        /// <param name="mergeMode">Merge mode options</param>
        public override void Merge(DeviceSettings deviceSettings, DeviceSettingsSectionBase.DeviceSettingsUseOptionType mergeOption, DeviceSettingsSectionBase.MergeMode mergeMode)
        {
            // The mergeMode argument is ignored; both sections are always merged with
            // MergeLoadedSettings.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PolarizerSettings,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.PolarizerPaddleSettings,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary>
        /// Gets the Polarizer parameter settings.
        /// </summary>
        /// <returns></returns>
        public ParameterSettings Parameters()
        {
            // Returns null when the stored section is missing or of another type.
            return GetSettings(DeviceSettingsSectionIDs.PolarizerSettings) as ParameterSettings;
        }
        /// <summary>
        /// Get the Polarizer paddle settings
        /// </summary>
        /// <returns></returns>
        public PaddleSettings Paddles()
        {
            return GetSettings(DeviceSettingsSectionIDs.PolarizerPaddleSettings) as PaddleSettings;
        }
    }
}
