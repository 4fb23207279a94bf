using System;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace MotionControl.Tests
{
    /// <summary>
    /// Points the settings managers at the default settings file that ships with the code
    /// (003's ThorlabsDefaultSettings.xml, copied beside the test assembly).
    /// </summary>
    internal static class ShippedSettings
    {
        public static string Folder => AppDomain.CurrentDomain.BaseDirectory;

        public static void Use()
        {
            DeviceSettingsManager.SetSettingsFolder(Folder);
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsManager.Reset();
            typeof(DeviceSettingsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
        }
    }
}
