using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Settings
{
    public partial class ControlSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class AnalogOutputSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class DisplayModeSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class FeedbackLoopSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class InputSourceSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class HubInputSourceSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

    public partial class OutputVoltageRangeSettings
    {
        /// <summary>The section may come from the device or the file: it is active when the file is used.</summary>
        public bool IsActiveSettings(DeviceSettingsSectionBase.SettingsUseOptionType settingsLoadOption)
        {
            return settingsLoadOption == DeviceSettingsSectionBase.SettingsUseOptionType.UseFileSettings;
        }
    }

}
