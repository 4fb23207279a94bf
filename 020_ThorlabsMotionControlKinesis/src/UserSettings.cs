using System.Collections.Generic;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis
{
    /// <summary>
    /// The program's user settings, kept by the common settings file; the map holds each known
    /// setting's default.
    /// </summary>
    public static class UserSettings
    {
        static UserSettings()
        {
            SettingsMap = new Dictionary<string, object>
            {
                { SettingsNames.LogFileLimit, 10 },
                { SettingsNames.LogBufferLimit, 1000 },
                { SettingsNames.ErrorBufferLimit, 100 },
                { SettingsNames.DeviceZoomLevel, 1.0m },
                { SettingsNames.AppConfig, new AppConfig.PrivateData() }
            };
        }

        public static Dictionary<string, object> SettingsMap { get; private set; }

        /// <summary>
        /// Called once at startup with the application name, before any read or write.
        /// </summary>
        public static void InitializeSettings(string appName)
        {
            CommonUserSettings.InitializeCommonSettings(SettingsMap, appName);
        }

        public static T ReadUserSetting<T>(string propertyName, T defaultValue)
        {
            return CommonUserSettings.ReadUserSetting(propertyName, defaultValue, SettingsMap);
        }

        public static void WriteUserSetting<T>(string propertyName, T value)
        {
            CommonUserSettings.WriteUserSetting(propertyName, value, SettingsMap);
        }
    }
}
