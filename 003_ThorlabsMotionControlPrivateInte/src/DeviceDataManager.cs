/*
 * Keeps one process-wide XML document of per-device data, loaded once from a settings file and
 * written back only when SaveData is called. The folder is derived from the assembly's company
 * attribute under the common application data folder unless SetSettingsFolder supplied one before
 * the first Instance access. If the file cannot be loaded, an empty DeviceList document is used
 * instead and a diagnostic is logged. GetDeviceNode looks up Device elements by Name inside that
 * document, and DeleteFile removes the file on disk. Logging offsets each event id by a shared
 * group base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.PrivateInternal
{
    /// <summary>
    /// Singleton instance connects device data with ThorlabsDeviceData.xml
    /// </summary>
    public class DeviceDataManager
    {
        private static DeviceDataManager _instance;
        private static object _instanceLock = new object();
        private Dictionary<string, string> _data = new Dictionary<string, string>();
        private static String _settingsFolder;
        private const string SettingsFileName = "ThorlabsDeviceData.xml";
        private const string DefaultSettingsXml = "<?xml version='1.0' encoding='UTF-8'?><DeviceList><Devices /></DeviceList>";
        private XmlDocument _xmlSettingsDocument = new XmlDocument();
        private const string RootNode = "DeviceList";

        public static DeviceDataManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // constructing one.
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DeviceDataManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private DeviceDataManager()
        {
            // A folder set through SetSettingsFolder is kept; otherwise, for a company value of X,
            // the path becomes CommonApplicationData\X\MotionControl.
            if (string.IsNullOrEmpty(_settingsFolder))
            {
                string company = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company;
                _settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company, "MotionControl");
            }

            try
            {
                _xmlSettingsDocument.Load(Path.Combine(_settingsFolder, SettingsFileName));
            }
            catch (Exception)
            {
                // Any load failure, such as a missing or malformed file, ends here; nothing is
                // written to disk until SaveData runs.
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(1182), "Creating new ThorlabsDeviceData.xml");
                _xmlSettingsDocument.LoadXml(DefaultSettingsXml);
            }
        }

        public void Dispose()
        {
            if (_xmlSettingsDocument != null)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(1182), "DeviceDataManager disposed");
                // _instance is not cleared, so Instance keeps returning this same object after
                // Dispose.
                _xmlSettingsDocument = null;
            }
        }

        public static void SetSettingsFolder(String settingsFolder)
        {
            // SaveData and DeleteFile read this value on every call, but loading uses it only if
            // it is set before the first Instance access.
            _settingsFolder = settingsFolder;
        }

        public void SaveData()
        {
            _xmlSettingsDocument.Save(Path.Combine(_settingsFolder, SettingsFileName));
        }

        public XmlElement GetDeviceNode(string deviceID, bool create)
        {
            // Matches Device elements at any depth below Devices whose Name attribute equals
            // deviceID.
            string xpath = String.Format("Devices//Device[@Name='{0}']", deviceID);
            return XmlUtilities.GetChildElement (_xmlSettingsDocument.DocumentElement, xpath, create);
        }

        public bool DeleteFile()
        {
            string filename = Path.Combine(_settingsFolder, SettingsFileName);
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception exception)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(7888), "Delete Device Data File",
                        String.Format("Error deleting {0}. {1}", filename, exception));
                    // False is returned only when deletion throws; a file that does not exist
                    // counts as success.
                    return false;
                }
            }

            return true;
        }
    }

    internal class Logging
    {
        public static String EventGroupId(int eventId)
        {
     		// Worked example: eventId 1182 with the group base 300000 gives "$301182".
     		return String.Format("${0}", eventId + Logging.EventGroup);
        }

        public static int EventGroup = 300000;
    }
}
