/*
 * Checks the device scan and the shipped default settings. The constructor switches to the shipped
 * settings, writes a devices file with two serials into a unique temp folder, and names that file
 * in the environment variable. The test then builds the list, reads it back whole and filtered,
 * and asks whether the stage MTS25-Z8 is known for the number 27.
 */
using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The scan lists the stand-in devices and the stages of the default settings file that ships
    /// with the code are known.
    /// </summary>
    [Collection("NativeDevices")]
    public class DefaultSettingsTests
    {
        private const string Serial = "27000301";

        public DefaultSettingsTests()
        {
            ShippedSettings.Use();
            string folder = Path.Combine(Path.GetTempPath(), "DefaultSettingsTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string devices = Path.Combine(folder, "devices.txt");
            File.WriteAllLines(devices, new[] { Serial + " 1 motor", "83000301 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", devices);
        }

        [Fact]
        public void Scan_ListsTheStandInDevices()
        {
            DeviceManagerCLI.BuildDeviceList();

            // The full list comes back in the same order as the lines of the file.
            Assert.Equal(new[] { Serial, "83000301" }, DeviceManagerCLI.GetDeviceList());
            // Filtering with the list {83} keeps only the serial that begins with 83.
            Assert.Equal(new[] { "83000301" }, DeviceManagerCLI.GetDeviceList(new System.Collections.Generic.List<int> { 83 }));
            Assert.True(DeviceSettingsManager.Instance.IsDeviceSettingsKnown("MTS25-Z8", 27));
        }
    }
}
