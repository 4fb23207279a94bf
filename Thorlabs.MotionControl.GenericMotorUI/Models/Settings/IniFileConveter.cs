using System;
using System.IO;

namespace Thorlabs.MotionControl.GenericMotorUI.Models.Settings
{
    /// <summary>
    /// The settings names users chose for their devices in the older software, kept in its ini
    /// file: %LOCALAPPDATA%\Kinesis\UserDevices.ini, one "device reference=settings name" a line.
    /// </summary>
    public static class IniFileConveter
    {
        private static string IniFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Kinesis", "UserDevices.ini");

        /// <summary>
        /// The device reference of an older-software device name (serial number, with its channel
        /// when it has one): the name without surrounding blanks.
        /// </summary>
        public static string DeviceReferenceFromAPTString(string aptString)
        {
            return aptString?.Trim();
        }

        /// <summary>
        /// The settings name stored for the device, null when none is.
        /// </summary>
        public static string ReadUserIniFile(string deviceReference)
        {
            if (deviceReference == null || !File.Exists(IniFilePath))
            {
                return null;
            }
            foreach (string line in File.ReadAllLines(IniFilePath))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && line.Substring(0, separator).Trim() == deviceReference)
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return null;
        }
    }
}
