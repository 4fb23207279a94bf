using System;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.TCube.TECCLI;
using Thorlabs.MotionControl.TCube.TECUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The TEC panel's model: a held jog button repeats the jog until it is released.
    /// </summary>
    [Collection("NativeDevices")]
    public class LaserTecUITests
    {
        static LaserTecUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        [Fact]
        public void TECModel_HeldJog_RepeatsUntilReleased()
        {
            string file = Path.Combine(Path.GetTempPath(), "LaserTecUITests.devices");
            File.WriteAllLines(file, new[] { "87000201" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            TCubeTEC.RegisterDevice();
            using (var tec = (TCubeTEC)DeviceFactory.CreateDevice("87000201"))
            {
                tec.Connect("87000201");
                var model = new TCubeTECModel(tec);
                model.SetTemperature(20m);
                model.SetJogStepSize(0.5m);

                model.JogForward();
                Assert.Equal(20.5m, tec.GetTemperatureSet());

                Assert.True(model.StartJogging(TECLimits.TECJogDirection.Reverse));
                Assert.False(model.StartJogging(TECLimits.TECJogDirection.Forward));
                Thread.Sleep(900);
                model.StopJogging();
                Thread.Sleep(100);
                decimal released = tec.GetTemperatureSet();
                Assert.True(released <= 20m);
                Thread.Sleep(500);
                Assert.Equal(released, tec.GetTemperatureSet());
            }
        }
    }
}
