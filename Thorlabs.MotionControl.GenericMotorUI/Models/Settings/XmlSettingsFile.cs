using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Thorlabs.MotionControl.PrivateInternal.Settings;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// Installs the default settings file shipped with the program into the settings folder, and
    /// replaces an installed copy written by an older program version.
    /// </summary>
    public static class XmlSettingsFile
    {
        private const string DefaultSettingsFileName = "ThorlabsDefaultSettings.xml";

        private const string VersionAttribute = "Version";

        /// <summary>
        /// The installed file last checked.
        /// </summary>
        internal static string SettingsFilePath { get; private set; }

        /// <summary>
        /// The shipped file beside the program, into the settings manager's default folder.
        /// </summary>
        public static void CheckAndUpdateFile()
        {
            var company = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(typeof(DeviceSettingsManager).Assembly, typeof(AssemblyCompanyAttribute)))?.Company ?? "";
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company, "MotionControl");
            var version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            CheckAndUpdateFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultSettingsFileName), Path.Combine(folder, DefaultSettingsFileName), version);
        }

        /// <summary>
        /// Copies source to destination when the destination is missing or was installed by an
        /// older version, then marks the copy with the version. Returns whether it copied.
        /// </summary>
        public static bool CheckAndUpdateFile(string sourceFile, string destinationFile, Version version)
        {
            SettingsFilePath = destinationFile;
            if (!File.Exists(sourceFile) || string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(destinationFile), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (File.Exists(destinationFile) && InstalledVersion(destinationFile) >= version)
            {
                return false;
            }
            var document = new XmlDocument();
            document.Load(sourceFile);
            document.DocumentElement.SetAttribute(VersionAttribute, version.ToString());
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationFile)));
            document.Save(destinationFile);
            return true;
        }

        private static Version InstalledVersion(string filename)
        {
            try
            {
                var document = new XmlDocument();
                document.Load(filename);
                Version version;
                return Version.TryParse(document.DocumentElement.GetAttribute(VersionAttribute), out version) ? version : new Version();
            }
            catch (XmlException)
            {
                return new Version();
            }
        }
    }
}
