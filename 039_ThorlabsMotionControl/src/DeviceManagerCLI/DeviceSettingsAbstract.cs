/*
 * Defines the shared base for settings sections. Each section records whether its values must come
 * from the device, must come from a file, or may come from either, and uses that to decide whether
 * it is active for a given load option. DeviceSettingsSectionItems groups a titled property
 * dictionary with its use type. Both enums take their numbers from
 * DeviceConfiguration.DeviceSettingsUseOptionType, so values can be cast between the types.
 */
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Design;                             // for the design time type conversion

using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    ///     DeviceSettingsSectionBase is a DeviceSettingsSectionBase class for holding the common settings for all devices.
    /// </summary>
    public abstract class DeviceSettingsSectionBase 
    {
        #region Properties

        /// <summary>
        /// The values 1, 2 and 3 match UseDeviceSettings, UseFileSettings and
        /// UseConfiguredSettings, and StringValue holds the display text.
        /// </summary>
        public enum SettingsUseType
	    {
		    [StringValueAttribute("Must use settings from device")]
            OnlyUseDeviceSettings = (int)DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings,

            [StringValueAttribute("Must use settings from file")]
            OnlyUseFileSettings = (int)DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings,

            [StringValueAttribute("Can use stored or device settings")]
            UseEitherSettings = (int)DeviceConfiguration.DeviceSettingsUseOptionType.UseConfiguredSettings
        }

        /// <summary>
        /// Only the device and file choices exist here. The configured option is resolved
        /// elsewhere, for example in WorkingSettingsLoadOption.
        /// </summary>
        public enum SettingsUseOptionType
        {
            [StringValueAttribute("Use settings from device")]
            UseDeviceSettings = (int)DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings,      // Use the setttings stored in the device
            
            [StringValueAttribute("Use settings stored locally")]
            UseFileSettings = (int)DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings,
        }

        public SettingsUseType UseType
        {
            get { return _settingsUseType; }
        }


        /// <summary>Return a list of the properties checked by the attribute in this class</summary>
        public abstract Dictionary<string, object> PropertyList();

        /// <summary>
        /// A file-only section is always active. An either-source section is active only for the
        /// file option. A device-only section is never active. For example, UseEitherSettings with
        /// UseDeviceSettings returns false.
        /// </summary>
        public bool IsActiveSettings(SettingsUseOptionType settingsLoadOption)
        {
            switch ( _settingsUseType)
            {
                case SettingsUseType.OnlyUseFileSettings:
                    return true;

                case SettingsUseType.UseEitherSettings:
                    if (settingsLoadOption == SettingsUseOptionType.UseFileSettings)
                        return true;
                    break;
            }

            return false;
        }
        #endregion
        #region Construction

        /// <summary>Set the setting type</summary>
        protected DeviceSettingsSectionBase(SettingsUseType settingsUseType )
        {
            // The use type is set only here and is exposed read-only through UseType.
            _settingsUseType = settingsUseType;
        }

        /// <summary>Set the setting type from the wrapped section's own use type</summary>
        protected DeviceSettingsSectionBase(Thorlabs.MotionControl.PrivateInternal.Internal.DeviceSettingsSectionBase.DeviceSettingsUseType settingsUseType)
            : this((SettingsUseType)settingsUseType)
        {
        }
        #endregion
        #region Private Members

        SettingsUseType _settingsUseType;
        #endregion
    }

    public class DeviceSettingsSectionItems
    {
        private string _title;
        private Dictionary<string, object> _items;
        private DeviceSettingsSectionBase.SettingsUseType _useType;

        public DeviceSettingsSectionItems(string title, Dictionary<string, object> items, DeviceSettingsSectionBase.SettingsUseType useType)
        {
            _title = title;
            // The dictionary is stored by reference, so later changes to the caller's dictionary
            // show through Items.
            _items = items;
            _useType = useType;
        }

        public Dictionary<string, object> Items
        {
            get { return _items; }
        }

        public DeviceSettingsSectionBase.SettingsUseType UseType
        {
            get { return _useType; }
        }

        public string Title
        {
            get { return _title; }
        }
    }


}
