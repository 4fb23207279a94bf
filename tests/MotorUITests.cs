using System;
using System.IO;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.TCube.BrushlessMotorCLI;
using Thorlabs.MotionControl.TCube.BrushlessMotorUI.Model;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Thorlabs.MotionControl.TCube.DCServoUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The device models of the T-Cube motor UI parts over stand-in devices.
    /// </summary>
    [Collection("NativeDevices")]
    public class MotorUITests
    {
        static MotorUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static void ListDevices(string serial)
        {
            string file = Path.Combine(Path.GetTempPath(), "MotorUITests.devices");
            File.WriteAllLines(file, new[] { serial + " 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        [Fact]
        public void DCServoModel_FindsActuatorFromStageIdReportedByDevice()
        {
            ListDevices("83000401");
            TCubeDCServo.RegisterDevice();
            using (var servo = (TCubeDCServo)DeviceFactory.CreateDevice("83000401"))
            {
                servo.Connect("83000401");
                var model = new TCubeDCServoModel(servo);
                model.FetchDeviceInfo();

                // The stand-in reports no stage, and ids 0 and 1 name no actuator.
                Assert.Equal(0, model.GetStageID());
                Assert.Null(model.FindActuatorFromDeviceInfo(model.GetStageID()));
                Assert.Equal("Z825", model.FindActuatorFromDeviceInfo(9));
            }
        }

        [Fact]
        public void BrushlessModel_ResetsStageToDefaultsOnlyOnce()
        {
            ListDevices("67000401");
            TCubeBrushlessMotor.RegisterDevice();
            using (var motor = (TCubeBrushlessMotor)DeviceFactory.CreateDevice("67000401"))
            {
                motor.Connect("67000401");
                var model = new TCubeBrushlessMotorModel(motor);
                var loop = model.GetPosLoopParams();
                loop.ProportionalGain = 120;
                model.SetPosLoopParams(loop);

                model.ResetStageToDefaults();
                Assert.True(model.ResetStageToDefaultsActive);
                Assert.Equal(0, model.GetPosLoopParams().ProportionalGain);

                model.SetPosLoopParams(loop);
                model.ResetStageToDefaults();
                Assert.Equal(120, model.GetPosLoopParams().ProportionalGain);
            }
        }
    }
}
