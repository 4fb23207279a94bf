using System;
using System.Collections.Generic;
using System.IO;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericNanoTrakUI
{
    /// <summary>
    /// Class that manages gathering log files an diagnostic information to send to Thorlabs via email.
    /// </summary>
    public class EMailLogReportManager
    {
        /// <summary>
        /// Local copy of singleton instance.
        /// </summary>
        private static EMailLogReportManager _instance;

        /// <summary>
        /// Path to system temp directory.
        /// </summary>
        private readonly string _tempPath;

        #region Constructors etc

        /// <summary>
        /// Gets instance of the singleton class.
        /// </summary>
        public static EMailLogReportManager Instance
        {
            get
            {
                // Created on first access; later calls return the same instance.
                return _instance ?? (_instance = new EMailLogReportManager());
            }
        }

        /// <summary>
        /// Private constructor for singleton class.
        /// </summary>
        private EMailLogReportManager()
        {
            // The temp folder is read once, when the singleton is created.
            _tempPath = Path.GetTempPath();
        }
        #endregion

        /// <summary>
        /// Entry point for gathering logs and sending them via email.
        /// </summary>
        /// <param name="settingsPath">The settings path that contains the log files</param>
        /// <param name="appName">Name of the calling application</param>
        public void Run(string settingsPath, string appName, string recipient = null)
        {
            string zipPath = CreateZipFile(settingsPath, appName);

            if (String.IsNullOrEmpty(zipPath))
            {
                return;
            }

            List<string> attachments = new List<string>{zipPath};

            // Only a result code of 0 counts as success; any other code is turned into a message
            // by EMailByMapi and logged.
            int resultCode = EMailManager.SendEMailUsingMAPI(appName + " - Automatic Report", "This EMail has been generated automatically from " + appName, null, attachments);
            
            if (resultCode == 0)
            {
                System.Windows.MessageBox.Show("Report sent succesfully");
            }
            else
            {
                // On failure the user sees no message box; the error only goes to the event log.
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(20), "Error sending e-mail report", EMailByMapi.GetErrorMessage(resultCode));
            }
        }

        /// <summary>
        /// Creates a Zip file containing all the pertinent log information.
        /// </summary>
        /// <param name="settingsPath">The settings path that contains the log files</param>
        /// <param name="appName">Name of the calling application</param>
        /// <returns>A zip file containing current diagnostic information</returns>
        public string CreateZipFile(string settingsPath, string appName)
        {
            List<string> logFiles = new List<string>();

            logFiles.Add(Path.Combine(settingsPath, "ThorlabsDefaultSettings.xml"));
            logFiles.Add(Path.Combine(settingsPath, "ThorlabsSettingsOverrides.xml"));
            logFiles.Add(Path.Combine(settingsPath, "ThorlabsCustomSettings.xml"));
            logFiles.Add(Path.Combine(settingsPath, "ThorlabsDeviceConfiguration.xml"));
            // The config file is named after the caller, e.g. appName "MyApp" gives
            // "MyApp.config".
            logFiles.Add(Path.Combine(settingsPath, appName + ".config"));

            // The archive name is fixed, so every run writes to the same file in the temp folder.
            string zipPath = Path.Combine(_tempPath, "ThorLab_MotionControl_Logs.zip");

            ZipWriter zipMaker = new ZipWriter(zipPath, true);
            zipMaker.AddFiles(logFiles);
            // Only files in the "logs" subfolder matching "Thorlabs.MotionControl*.log" are added;
            // other logs there are left out.
            zipMaker.AddFolderContents(Path.Combine(settingsPath, "logs"), "Thorlabs.MotionControl*.log");
            
            return zipPath;
        }



    }
}
