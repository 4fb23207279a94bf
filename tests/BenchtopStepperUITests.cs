/*
 * Drives a benchtop stepper's channel model the way a channel panel does. The test writes a
 * one-line devices file, points the environment variable at it, rebuilds the device list and
 * connects the motor. It then loads channel 2's configuration, homes and moves that channel, and
 * checks that channel 1 stays at zero. The static constructor runs DeviceManagerCLITests' static
 * setup before any test here.
 */
using System;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.Benchtop.StepperMotorUI.Model;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Benchtop.StepperMotorUI's channel model over a stand-in two-channel benchtop stepper
    /// (prefix 70), as a channel's panel drives it.
    /// </summary>
    [Collection("NativeDevices")]
    public class BenchtopStepperUITests
    {
        private const string Serial = "70000101";

        static BenchtopStepperUITests()
        {
            // RunClassConstructor runs a type's static constructor at most once, so this call adds
            // nothing if DeviceManagerCLITests has already been initialised.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        [Fact]
        public void ChannelModel_HomesAndMovesChannel2()
        {
            string file = Path.Combine(Path.GetTempPath(), "BenchtopStepperUITests.devices");
            // The file path is fixed and WriteAllLines overwrites it, so each run replaces the
            // earlier list instead of adding to it.
            File.WriteAllLines(file, new[] { Serial + " 2 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            using (BenchtopStepperMotor motor = BenchtopStepperMotor.CreateBenchtopStepperMotor(Serial))
            {
                motor.Connect(Serial);
                // The model is bound to channel 2, and the configuration key on the next line is
                // the serial with "-2" appended to match that channel.
                var model = new BenchtopStepperMotorModel(motor, 2);
                // As the channel's panel starts: the channel's configuration gives benchtop stepper settings.
                model.LoadMotorConfiguration(Serial + "-2", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                Assert.IsType<ThorlabsBenchtopStepperMotorSettings>(model.MotorDeviceSettings);

                using (var done = new ManualResetEventSlim())
                {
                    // The home callback sets the event. Wait(1000) limits the wait to one second,
                    // and if it returns false the assertion fails instead of the test hanging.
                    model.Home(id => done.Set());
                    Assert.True(done.Wait(1000));
                }
                Assert.True(model.Status.IsHomed);

                model.MoveTo(3m, 1000);
                Assert.Equal(3m, model.CurrentPosition());
                // A second model over the same motor, bound to channel 1, reads 0, so the move on
                // channel 2 left channel 1 where it was.
                Assert.Equal(0m, new BenchtopStepperMotorModel(motor, 1).CurrentPosition());
            }
        }
    }
}
