using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.Kinesis
{
    /// <summary>
    /// Names of the user settings; the log limits are the names the programs share.
    /// </summary>
    internal static class SettingsNames
    {
        public static string LogFileLimit = CommonSettingsNames.LogFileLimit;
        public static string LogBufferLimit = CommonSettingsNames.LogBufferLimit;
        public static string ErrorBufferLimit = CommonSettingsNames.ErrorBufferLimit;

        public static string AppConfig = "AppConfig";
        public static string DeviceZoomLevel = "DeviceZoomLevel";
        public static string SequencerSettings = "SequencerSettings";
    }
}
