/*
 * Re-exposes the shared common setting names under the simulator's own class, so UserSettings can
 * key its defaults map through SettingsNames.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.KinesisSimulator
{
    /// <summary>
    /// Names of the user settings used by the simulator
    /// </summary>
    internal static class SettingsNames
    {
        /// <summary>
        /// Each field takes its value once, when the class is first used; reassigning one here does
        /// not change CommonSettingsNames.
        /// </summary>
        public static string MRU_Size = CommonSettingsNames.MRU_Size;
        public static string MRU_List = CommonSettingsNames.MRU_List;
        public static string LogFileLimit = CommonSettingsNames.LogFileLimit;
        public static string LogBufferLimit = CommonSettingsNames.LogBufferLimit;
        public static string ErrorBufferLimit = CommonSettingsNames.ErrorBufferLimit;
        public static string EventLogSettings = CommonSettingsNames.EventLogSettings;
        public static string Windows = CommonSettingsNames.Windows;
    }
}
