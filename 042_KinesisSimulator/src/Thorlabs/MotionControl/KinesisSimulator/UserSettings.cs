using System;
using System.Collections.Generic;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.KinesisSimulator
{
    /// <summary>
    /// This class controls user setting connected to simulation
    /// </summary>
    public static class UserSettings
    {
        #region Fields
        /// <summary>
        /// The XML settings document
        /// </summary>
        private static XmlDocument _XmlSettings = new XmlDocument();

        #endregion

        /// <summary>
        /// Gets the settings map.
        /// </summary>
        /// <value>The settings map.</value>
        public static Dictionary<string, object> SettingsMap { get; private set; }

        /// <summary>
        /// Initializes the static members of the <see cref="UserSettings"/> class.
        /// </summary>
        static UserSettings()
        {

            // Default values for each setting; it is assumed the common settings code uses them
            // when a key is absent from storage.
            SettingsMap = new Dictionary<string, object>
            {
                {SettingsNames.MRU_Size, 4 },
                {SettingsNames.MRU_List, "" },
                {SettingsNames.LogFileLimit, 10}, // This is the number of log files on disk
                {SettingsNames.LogBufferLimit, 1000}, // This the number of entries in the log window
                {SettingsNames.ErrorBufferLimit, 100},
                { SettingsNames.EventLogSettings, new ExtendedEventLogSettings() },
                { SettingsNames.Windows, new WindowStateData() },
            };

        }

        /// <summary>
        /// Reads the user setting.
        /// Setting values are serialized as XML.
        /// </summary>
        /// <typeparam name="T">Type of the propertyname</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="defaultValue">The default value.</param>
        public static T ReadUserSetting<T>(string propertyName, T defaultValue)
        {
            // Uses SettingsMap for known keys, passing defaultValue for the rest.
            return CommonUserSettings.ReadUserSetting(propertyName, defaultValue,SettingsMap);

        }

        /// <summary>
        /// Must run before the first read or write; App calls it at startup with the assembly
        /// title.
        /// </summary>
        public static void InitializeSettings(string appName)
        {
            CommonUserSettings.InitializeCommonSettings(SettingsMap, appName);
        }

        /// <summary>
        /// Writes the user setting.
        /// Setting values are serialized as XML.
        /// </summary>
        /// <typeparam name="T">Type of the propertyname</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        public static void WriteUserSetting<T>(string propertyName, T value)
        {
            // Written through the same map used for reads.
            CommonUserSettings.WriteUserSetting(propertyName, value, SettingsMap);
        }

    }
}
