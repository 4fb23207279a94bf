/*
 * Keeps a map of default values keyed by SettingsNames and passes it, together with every read,
 * write and initialisation call, to CommonUserSettings. The static constructor fills the map
 * before any member runs, so InitializeSettings, which App calls during startup with the
 * application name, always sees every default.
 */
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.TestClient
{
    public static class UserSettings
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate key. If two SettingsNames entries resolve to the
        /// same string, type initialisation fails and every member of this class becomes unusable.
        /// </summary>
        static UserSettings()
        {
            _XmlSettings = new XmlDocument();

            SettingsMap = new Dictionary<string, object>();
            SettingsMap.Add(SettingsNames.MRU_Size, 4);
            SettingsMap.Add(SettingsNames.MRU_List, "");

            SettingsMap.Add(SettingsNames.LogFileLimit, 10);
            SettingsMap.Add(SettingsNames.LogBufferLimit, 1000);
            SettingsMap.Add(SettingsNames.ErrorBufferLimit, 100);
            SettingsMap.Add(SettingsNames.EventLogSettings, new ExtendedEventLogSettings());

            SettingsMap.Add(SettingsNames.Windows, new WindowStateData());

            SettingsMap.Add(SettingsNames.DeviceWindowHeight, 250);
            SettingsMap.Add(SettingsNames.DeviceOutputWidth, 500);



        }

        private static XmlDocument _XmlSettings;
        public static Dictionary<string, object> SettingsMap { get; private set; }

        public static void InitializeSettings(string appName)
        {
            CommonUserSettings.InitializeCommonSettings(SettingsMap, appName);
        }

        public static T ReadUserSetting<T>(string propertyName, T defaultValue)
        {
            return CommonUserSettings.ReadUserSetting<T>(propertyName, defaultValue, SettingsMap);
        }


        public static void WriteUserSetting<T>(string propertyName, T value)
        {
            CommonUserSettings.WriteUserSetting<T>(propertyName, value, SettingsMap);
        }


    }
}
