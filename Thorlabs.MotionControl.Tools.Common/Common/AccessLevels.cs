using System;
using System.IO;
using System.Linq;

namespace Thorlabs.MotionControl.Tools.Common
{
    /// <summary>
    /// The access level of the running program. It starts at the user level and is raised by a
    /// command line argument or by the first line of the user override file; it never drops.
    /// </summary>
    public static class AccessLevels
    {
        private enum Level
        {
            User,
            RestrictedSettings,
            AllCommsLogging,
        }

        private static Level _level = Level.User;

        public static bool EnableRestrictedSettings
        {
            get { return _level >= Level.RestrictedSettings; }
        }

        public static bool EnableAllCommsLoggingLevels
        {
            get { return _level >= Level.AllCommsLogging; }
        }

        /// <summary>
        /// Takes a level name with or without a leading '-' or '/', e.g. "-RestrictedSettings";
        /// anything else is ignored.
        /// </summary>
        public static void SetLevel(string level)
        {
            string name = (level ?? string.Empty).TrimStart('-', '/');
            Level parsed = Enum.GetValues(typeof(Level)).Cast<Level>().FirstOrDefault(item => string.Equals(item.ToString(), name, StringComparison.OrdinalIgnoreCase));
            if (parsed > _level)
            {
                _level = parsed;
            }
        }

        public static void ReadUserLevel(string filename)
        {
            if (File.Exists(filename))
            {
                SetLevel(File.ReadLines(filename).FirstOrDefault());
            }
        }

        /// <summary>
        /// The title, followed by the level when above the user level.
        /// </summary>
        public static string AccessLevelString(string title)
        {
            return _level == Level.User ? title : string.Format("{0} ({1})", title, _level);
        }
    }
}
