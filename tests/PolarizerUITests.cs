using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.PolarizerUI.ViewModels;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The polarizer panel's paddle view model on a stand-in polarizer.
    /// </summary>
    [Collection("NativeDevices")]
    public class PolarizerUITests
    {
        static PolarizerUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        [Fact]
        public void PaddleViewModel_HeldJogButton_MovesUntilReleased()
        {
            string file = Path.Combine(Path.GetTempPath(), "PolarizerUITests.devices");
            File.WriteAllLines(file, new[] { "38000301 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            Polarizer.RegisterDevice();
            using (var polarizer = (Polarizer)DeviceFactory.CreateDevice("38000301"))
            {
                polarizer.Connect("38000301");
                polarizer.SetPolParams(new PolarizerParams { Velocity = 50, JogSize1 = 10m });
                var model = new PolarizerModel(polarizer);

                // The display view model base builds a device reference whose image Mono can't
                // load, so the paddle is built without its constructor and given the model, the
                // paddle, the hold delay (at the shortest keyboard delay) and the jog lock that it sets.
                var paddle = (PaddleViewModel)FormatterServices.GetUninitializedObject(typeof(PaddleViewModel));
                Set(paddle, "_polarizerModel", model);
                Set(paddle, "_jogLock", new object());
                Set(paddle, "_paddle", PolarizerPaddles.Paddle1);
                Set(paddle, "_mouseDelay", 250);

                // Held past the delay, the paddle moves on slowly towards the end of its travel.
                paddle.ForwardButtonPressed = true;
                Assert.True(SpinWait.SpinUntil(() => polarizer.Position(PolarizerPaddles.Paddle1) == polarizer.GetMaxTravel(), 2000));
                Assert.True(model.InContinuousMove);
                Assert.Equal(10, polarizer.GetPolParams().Velocity);

                // The release stops the move and gives the paddle back its velocity.
                paddle.ForwardButtonPressed = false;
                Assert.False(model.InContinuousMove);
                Assert.Equal(50, polarizer.GetPolParams().Velocity);
            }
        }

        private static void Set(PaddleViewModel paddle, string field, object value)
        {
            typeof(PaddleViewModel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(paddle, value);
        }
    }
}
