using System;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Internal;
using Thorlabs.MotionControl.PrivateInternal.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal.MiscDevice
{
    /// <summary>
    /// Holds the single filter flipper section of one device.
    /// </summary>
    public class FilterFlipperSettingsCollection : DeviceSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterFlipperSettingsCollection" /> class.
        /// </summary>
        protected internal FilterFlipperSettingsCollection(DeviceSettingsDetails settingsState)
            : base(settingsState)
        {
            // The section must be registered here, because FilterFlipper() returns null for a
            // section that was never added.
            AddSettings(DeviceSettingsSectionIDs.FilterFlipperSettings, new FilterFlipperSettings());
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterFlipperSettingsCollection" /> class
        /// from an existing instance.
        /// </summary>
        protected internal FilterFlipperSettingsCollection(DeviceSettingsDetails settingsState, FilterFlipperSettingsCollection source)
            : base(source, settingsState)
        {
        }
        /// <summary>
        /// Finalizes an instance of the <see cref="FilterFlipperSettingsCollection" /> class.
        /// </summary>
        ~FilterFlipperSettingsCollection()
        {
        }
        /// <summary>
        /// Register the data factory with the device settings manager.
        /// </summary>
        public static void RegisterDeviceSettingsFactory(UInt32 deviceTypeId)
        {
            // The factory is stored for this device type id and is called later to build the
            // collection.
            DeviceSettingsManager.Instance().RegisterDeviceSettingsFactory(deviceTypeId,
                ConstructDeviceSettings);
        }
        /// <summary>
        /// Called by derived classes to construct an instance of the correct type.
        /// </summary>
        public static DeviceSettings ConstructDeviceSettings(DeviceSettingsDetails settingsState)
        {
            return new FilterFlipperSettingsCollection(settingsState);
        }
        /// <summary>
        /// Create a clone.
        /// </summary>
        public override DeviceSettings Clone(DeviceSettingsDetails settingsState)
        {
            return new FilterFlipperSettingsCollection(settingsState, this);
        }
        /// <summary>
        /// Reads the device setting associated with the specified device type.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        internal override void ReadSettings(XmlElement xmlElement)
        {
            try
            {
                // Any exception is logged and not rethrown, so a failed read leaves whatever
                // values the section already held.
                FilterFlipper().ReadSettings(xmlElement);
            }
            catch (Exception ex)
            {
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
                // A failure is only logged and not rethrown, so the caller is not told the write
                // failed.
                FilterFlipper().WriteSettings(xmlElement);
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
                // A failure is only logged and not rethrown, so the caller is not told the
                // override read failed.
                FilterFlipper().ReadOverrideSettings(xmlElement);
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
                // InternalVersion is set to 0 first, even when the method then returns early.
                InternalVersion = 0;
                // A defaultSettings of another collection type, or null, makes the method write
                // nothing and raise no error.
                FilterFlipperSettingsCollection otherSettings = defaultSettings as FilterFlipperSettingsCollection;
                // If this fails, it's a precondition violation.
                if (otherSettings == null)
                    return;
                FilterFlipper().WriteOverrideSettings(xmlElement, otherSettings.FilterFlipper());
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
            // The mergeMode argument is ignored; the section is always merged with
            // MergeLoadedSettings.
            MergeSettings(deviceSettings, mergeOption, DeviceSettingsSectionIDs.FilterFlipperSettings,
                DeviceSettingsSectionBase.MergeMode.MergeLoadedSettings);
        }
        /// <summary>
        /// Gets the Filter Flipper settings.
        /// </summary>
        /// <returns></returns>
        public FilterFlipperSettings FilterFlipper()
        {
            // Returns null when the section is missing or is not a FilterFlipperSettings.
            return GetSettings(DeviceSettingsSectionIDs.FilterFlipperSettings) as FilterFlipperSettings;
        }
    }
}
