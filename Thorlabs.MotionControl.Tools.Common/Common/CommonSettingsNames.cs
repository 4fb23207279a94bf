/*
 * Holds the names under which shared user settings are stored and read.
 */
namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// Names of the user settings the programs share.
    /// </summary>
    public static class CommonSettingsNames
    {
        /// <summary>
        /// Each value is the key itself, so changing a string makes the program look for a
        /// different setting.
        /// </summary>
        public const string MRU_Size = "MRU_Size";
        public const string MRU_List = "MRU_List";
        public const string LogFileLimit = "LogFileLimit";
        public const string LogBufferLimit = "LogBufferLimit";
        public const string ErrorBufferLimit = "ErrorBufferLimit";
        public const string EventLogSettings = "EventLogSettings";
        public const string Windows = "Windows";
    }
}
