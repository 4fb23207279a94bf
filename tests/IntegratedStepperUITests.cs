using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Controls.Model;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI;
using Thorlabs.MotionControl.IntegratedStepperMotorsUI.Model;
using Thorlabs.MotionControl.KCube.DCServoCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 019's entry class and models, and 001's device model as its motor panels build it, over
    /// stand-in devices. The entry class's RegisterDevice and views, and the 001 panels themselves,
    /// name WPF types and do not load here.
    /// </summary>
    [Collection("NativeDevices")]
    public class IntegratedStepperUITests
    {
        static IntegratedStepperUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static void ListDevices(params string[] serials)
        {
            string file = Path.Combine(Path.GetTempPath(), "IntegratedStepperUITests.devices");
            File.WriteAllLines(file, Array.ConvertAll(serials, serial => serial + " 1 motor"));
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        [Fact]
        public void EntryClass_OpensLongTravelStage_WhichItsModelHomesAndMoves()
        {
            ListDevices("45000601");
            var device = IntegratedStepperMotorsUI.CreateDevice("45000601");
            var stage = Assert.IsType<LongTravelStage>(device);
            using (stage)
            {
                stage.Connect("45000601");
                var model = new LongTravelStageModel(stage);

                using (var done = new ManualResetEventSlim())
                {
                    model.Home(id => done.Set());
                    Assert.True(done.Wait(1000));
                }
                Assert.True(model.Status.IsHomed);
                model.MoveTo(120m, 1000);
                Assert.Equal(120m, model.CurrentPosition());
            }
        }

        [Fact]
        public void ControlsDeviceModel_OpensOnlyItsTypeAndConnects()
        {
            ListDevices("26000601", "27000601");
            // As KCubeDCServoViewModel builds it.
            var deviceModel = new DeviceModel(new List<int> { 27 }, KCubeDCServo.CreateKCubeDCServo);

            Assert.False(deviceModel.CreateDevice("26000601"));
            Assert.True(deviceModel.CreateDevice("27000601"));
            Assert.True(Assert.IsType<KCubeDCServo>(deviceModel.Device).IsConnected);
            Assert.True(deviceModel.CloseDevice());
        }
    }
}
