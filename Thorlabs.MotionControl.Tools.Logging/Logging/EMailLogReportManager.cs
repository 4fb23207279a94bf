using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.Logging
{
    /// <summary>
    /// Gathers the settings and log files into one zip file to send in.
    /// </summary>
    public static class EMailLogReportManager
    {
        /// <summary>
        /// Writes (replacing) zipPath with the settings folder's .xml files, appName.config and the
        /// .log files of its Logs folder; returns zipPath.
        /// </summary>
        public static string CreateZipFile(string zipPath, string settingsPath, string appName)
        {
            var files = Directory.GetFiles(settingsPath, "*.xml").Select(file => new { file, entry = Path.GetFileName(file) }).ToList();
            var config = Path.Combine(settingsPath, appName + ".config");
            if (File.Exists(config))
            {
                files.Add(new { file = config, entry = Path.GetFileName(config) });
            }
            var logs = Path.Combine(settingsPath, "Logs");
            if (Directory.Exists(logs))
            {
                files.AddRange(Directory.GetFiles(logs, "*.log").Select(file => new { file, entry = "Logs/" + Path.GetFileName(file) }));
            }
            File.Delete(zipPath);
            using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var item in files)
                {
                    zip.CreateEntryFromFile(item.file, item.entry);
                }
            }
            return zipPath;
        }
    }
}
