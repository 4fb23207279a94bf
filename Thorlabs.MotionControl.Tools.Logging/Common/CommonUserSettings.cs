using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// The per user settings file of a program: each setting is an element holding its value
    /// serialized as XML. Problems met before the logger exists are kept until
    /// LogPreInitializationEntries.
    /// </summary>
    public static class CommonUserSettings
    {
        private const string RootNode = "UserSettings";
        private static readonly object _lockObject = new object();
        private static readonly List<string> _preInitializationEntries = new List<string>();
        private static Dictionary<string, object> _settingsMap = new Dictionary<string, object>();
        private static XmlDocument _document = NewDocument();
        private static string _filename;

        /// <summary>
        /// Loads the settings file of the named program; the map holds the default of each known
        /// setting, whose type is the type the setting is read back as.
        /// </summary>
        public static void InitializeCommonSettings(Dictionary<string, object> settingsMap, string appName)
        {
            lock (_lockObject)
            {
                _settingsMap = settingsMap ?? new Dictionary<string, object>();
                _filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName, "UserSettings.xml");
                _document = NewDocument();
                if (!File.Exists(_filename))
                {
                    return;
                }
                try
                {
                    _document.Load(_filename);
                }
                catch (Exception ex)
                {
                    _document = NewDocument();
                    _preInitializationEntries.Add("User settings unreadable, defaults used: " + _filename + " - " + ex.Message);
                }
            }
        }

        public static T ReadUserSetting<T>(string propertyName, T defaultValue)
        {
            return ReadUserSetting(propertyName, defaultValue, _settingsMap);
        }

        /// <summary>
        /// The stored value, or defaultValue when nothing readable is stored under the name.
        /// </summary>
        public static T ReadUserSetting<T>(string propertyName, T defaultValue, Dictionary<string, object> settingsMap)
        {
            lock (_lockObject)
            {
                XmlElement element = _document.DocumentElement.GetChildElement(propertyName);
                if (element?.FirstChild == null)
                {
                    return defaultValue;
                }
                Type type = settingsMap != null && settingsMap.TryGetValue(propertyName, out object known) && known is T ? known.GetType() : typeof(T);
                try
                {
                    return (T)new XmlSerializer(type).Deserialize(new XmlNodeReader(element.FirstChild));
                }
                catch (Exception ex)
                {
                    _preInitializationEntries.Add("User setting unreadable, default used: " + propertyName + " - " + ex.Message);
                    return defaultValue;
                }
            }
        }

        public static void WriteUserSetting<T>(string propertyName, T value)
        {
            WriteUserSetting(propertyName, value, _settingsMap);
        }

        /// <summary>
        /// Stores the value, as the type of the map's default for the name when it has one, and
        /// saves the file.
        /// </summary>
        public static void WriteUserSetting<T>(string propertyName, T value, Dictionary<string, object> settingsMap)
        {
            lock (_lockObject)
            {
                Type type = settingsMap != null && settingsMap.TryGetValue(propertyName, out object known) && known?.GetType().IsInstanceOfType(value) == true ? known.GetType() : value?.GetType() ?? typeof(T);
                XmlElement element = _document.DocumentElement.GetChildElement(propertyName, true);
                element.RemoveAll();
                var text = new StringWriter();
                new XmlSerializer(type).Serialize(text, value);
                var serialized = new XmlDocument();
                serialized.LoadXml(text.ToString());
                element.AppendChild(_document.ImportNode(serialized.DocumentElement, true));
                Save();
            }
        }

        /// <summary>
        /// Deletes the stored settings, so every setting reads its default.
        /// </summary>
        public static void ResetConfig()
        {
            lock (_lockObject)
            {
                _document = NewDocument();
                if (_filename != null && File.Exists(_filename))
                {
                    File.Delete(_filename);
                }
            }
        }

        /// <summary>
        /// Records in the default log what the settings met before the log was started.
        /// </summary>
        public static void LogPreInitializationEntries()
        {
            List<string> entries;
            lock (_lockObject)
            {
                entries = new List<string>(_preInitializationEntries);
                _preInitializationEntries.Clear();
            }
            foreach (string entry in entries)
            {
                EventLogManager.DefaultLogger.RecordWarning("User Settings", entry);
            }
        }

        private static void Save()
        {
            if (_filename == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_filename));
            _document.Save(_filename);
        }

        private static XmlDocument NewDocument()
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateElement(RootNode));
            return document;
        }
    }
}
