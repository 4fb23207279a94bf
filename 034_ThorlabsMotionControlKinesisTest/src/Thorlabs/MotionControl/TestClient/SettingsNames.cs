/*
 * Gathers the keys used for user settings. Most reuse the shared CommonSettingsNames strings, so
 * this client and the common library agree on them. DeviceWindowHeight and DeviceOutputWidth are
 * local keys whose defaults are set in UserSettings.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.TestClient
{
    internal static class SettingsNames
    {
        public static string MRU_Size = CommonSettingsNames.MRU_Size;
        public static string MRU_List = CommonSettingsNames.MRU_List;

        public static string LogFileLimit = CommonSettingsNames.LogFileLimit;
        public static string LogBufferLimit = CommonSettingsNames.LogBufferLimit;
        public static string ErrorBufferLimit = CommonSettingsNames.ErrorBufferLimit;
        public static string EventLogSettings = CommonSettingsNames.EventLogSettings;

        public static string Windows = CommonSettingsNames.Windows;

        public static string  DeviceWindowHeight = "DeviceWindowHeight";
        public static string  DeviceOutputWidth = "DeviceOutputWidth";

    }
}
