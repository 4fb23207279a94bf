using System;
using System.IO;
using System.Reflection;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Xunit;

// Mono on this machine now and then crashes when several test collections start loading the
// project's assemblies at once, so the collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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

    /// <summary>
    /// Before the first stand-in test: the shipped settings, and device configurations saved to a
    /// folder of the run's own.
    /// </summary>
    public class ShippedSettingsFixture
    {
        public ShippedSettingsFixture()
        {
            ShippedSettings.Use();
            string folder = Path.Combine(Path.GetTempPath(), "MotionControlTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            DeviceConfigurationManager.SetSettingsFolder(folder);
        }
    }

    [CollectionDefinition("NativeDevices")]
    public class NativeDevicesCollection : ICollectionFixture<ShippedSettingsFixture>
    {
    }
}
