using System.IO;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// Where calibration files named without a folder are looked for.
    /// </summary>
    public static class CalibrationSettingsModel
    {
        public static string DefaultFilePath { get; set; }

        public static string FullPath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || string.IsNullOrEmpty(DefaultFilePath))
            {
                return path;
            }
            return Path.Combine(DefaultFilePath, path);
        }
    }
}
