/*
 * Holds the test client's user settings as XML attributes and moves them to and from a file with
 * XmlSerializer. The constructor sets the defaults, Copy transfers every setting between
 * instances, SaveXML writes a config and reports success as a bool, and LoadConfig reads one back.
 * LoadConfig falls back to a fresh default instance when the file is absent or cannot be parsed.
 * Serializer errors are logged through the shared event logger instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis.TestClient.Model
{
    [Serializable]
    [XmlType("AppConfig")]
    public class AppConfig
    {
        /// <summary>
        /// Matches the true DefaultValue attributes.
        /// </summary>
        public AppConfig()
        {
            // XmlSerializer does not write a value equal to its DefaultValue, so a saved file
            // omits these two when they are true. Setting them here makes loading such a file give
            // true instead of the bool default false.
            KeepErrorsOnTop = true;
            LogInfo = true; // always default to true.
        }

        /// <summary>
        /// Gives an editor a separate instance, so its changes leave the source untouched until
        /// they are copied back.
        /// </summary>
        public AppConfig(AppConfig source)
        {
            Copy(source);
        }

        /// <summary>
        /// Overwrites each property of this instance from source. A property added to the class
        /// must also be added here, or it is lost whenever a copy is made.
        /// </summary>
        public void Copy(AppConfig source)
        {
            DisplayLogOutput = source.DisplayLogOutput; 
            LogDiagnostics = source.LogDiagnostics; 
            LogExtDiagnostics = source.LogExtDiagnostics;
            LogCommsRx = source.LogCommsRx;
            LogCommsTx = source.LogCommsTx;
            LogInfo = source.LogInfo;
            LogTiming = source.LogTiming;
            KeepErrorsOnTop = source.KeepErrorsOnTop;
            ResultsDirectory = source.ResultsDirectory;
        }

        public static bool SaveXML(string filename, AppConfig config)
        {
            // A bare name such as "a.config" gives an empty directory, so the method returns false
            // without writing anything.
            string directory = Path.GetDirectoryName(filename);

            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            try
            {
                // FileMode.Create truncates an existing file, so the stored settings are fully
                // replaced.
                using (Stream fs = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer formatter = new XmlSerializer(typeof(AppConfig));
                    formatter.Serialize(fs, config);
                }
            }
            catch (Exception e)
            {
                Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1),
                                        "SaveConfig",
                                        e, null, null);
                return false;
            }
            
            return true;
        }

        public static AppConfig LoadConfig(string filename)
        {
            if (!File.Exists(filename))
            {
                // A missing file is not treated as an error: callers get the defaults set by the
                // constructor.
                return new AppConfig();
            }

            AppConfig config;

            using (var fs = File.Open(filename, FileMode.Open, FileAccess.Read))
            {

                try
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(AppConfig));
                    config = (AppConfig)deserializer.Deserialize(fs);
                }
                catch (Exception e)
                {
                    Tools.Logging.EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(2),
                                            "LoadConfig",
                                            e, null,null);
                    // A corrupt or unreadable file is logged and replaced by defaults, so callers
                    // never receive null.
                    return new AppConfig();
                }
            }

            return config;
        }

        [XmlAttribute, DefaultValue(false)]
        public bool DisplayLogOutput { get; set; }

        [XmlAttribute, DefaultValue(true)]
        public bool KeepErrorsOnTop { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool LogDiagnostics { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool LogExtDiagnostics { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool LogCommsTx { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool LogCommsRx { get; set; }

        [XmlAttribute, DefaultValue(true)]
        public bool LogInfo { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool LogTiming { get; set; }

        [XmlAttribute, DefaultValue("")]
        public string ResultsDirectory { get; set; }
    }
}
