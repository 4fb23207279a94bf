using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Thorlabs.MotionControl.KCube.DCServoUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The scan and a panel's configuration load with only the default settings file that ships
    /// with the code.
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

            Assert.Equal(new[] { Serial, "83000301" }, DeviceManagerCLI.GetDeviceList());
            Assert.Equal(new[] { "83000301" }, DeviceManagerCLI.GetDeviceList(new System.Collections.Generic.List<int> { 83 }));
            Assert.True(DeviceSettingsManager.Instance.IsDeviceSettingsKnown("MTS25-Z8", 27));
        }

        [Fact]
        public void KCubeDCServo_ConfigurationLoads_WithTheNamedStagesTravel()
        {
            DeviceManagerCLI.BuildDeviceList();
            KCubeDCServo.RegisterDevice();
            using (var servo = (KCubeDCServo)DeviceFactory.CreateDevice(Serial))
            {
                servo.Connect(Serial);
                var model = new KCubeDCServoModel(servo);
                var configuration = model.LoadMotorConfiguration(Serial, DeviceConfiguration.DeviceSettingsUseOptionType.UseFileSettings);
                Assert.NotNull(configuration);

                configuration.DeviceSettingsName = "MTS25-Z8";
                configuration.UpdateCurrentConfiguration();
                model.SetSettings(KCubeDCMotorSettings.GetSettings(configuration), false);

                Assert.Equal(25m, model.MotorDeviceSettings.Physical.MaxPosUnit);
                Assert.Equal(0.25m, model.GetJogParams().StepSize);
            }
        }
    }
}
