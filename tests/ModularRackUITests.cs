/*
 * Checks the stepper and piezo channel models over a modular rack, opening the same listed rack
 * serial in each test as one kind of module or the other. Connect writes the serial with two
 * channels into the device list, rebuilds the list, creates the rack for the requested component
 * type and connects it. A using block disposes the rack when each test ends.
 */
using System;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.ModularRackUI.Model;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// 010's channel models over one stand-in modular rack, opened as its stepper module and as its
    /// piezo module (component types 50 and 51), as 001's modular view models open a rack.
    /// </summary>
    [Collection("NativeDevices")]
    public class ModularRackUITests
    {
        private const string Serial = "50000301";

        static ModularRackUITests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        private static ModularRack Connect(int componentType)
        {
            string file = Path.Combine(Path.GetTempPath(), "ModularRackUITests.devices");
            // Two channels, 1 and 2, are listed; the tests check that a change on one channel
            // leaves the other alone.
            File.WriteAllLines(file, new[] { Serial + " 2 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            ModularRack rack = ModularRack.CreateModularRack(componentType, Serial);
            rack.Connect(Serial);
            return rack;
        }

        [Fact]
        public void StepperChannelModel_HomesAndMoves()
        {
            using (ModularRack rack = Connect(ThorlabsModularRackComponentConstants.ModularStepperMotorUnit))
            {
                var model = new ModularRackStepperMotorModel(rack, 2);
                // As the channel's panel starts: the channel's configuration gives benchtop stepper settings.
                model.LoadMotorConfiguration(Serial + "-2", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                Assert.IsType<ThorlabsBenchtopStepperMotorSettings>(model.MotorDeviceSettings);

                using (var done = new ManualResetEventSlim())
                {
                    model.Home(id => done.Set());
                    // Home reports completion through its callback; the test waits at most one
                    // second for it.
                    Assert.True(done.Wait(1000));
                }
                Assert.True(model.Status.IsHomed);

                model.MoveTo(3m, 1000);
                Assert.Equal(3m, model.CurrentPosition());
                // A second model on channel 1 still reads 0, so the move reached channel 2 only.
                Assert.Equal(0m, new ModularRackStepperMotorModel(rack, 1).CurrentPosition());
            }
        }

        [Fact]
        public void PiezoChannelModel_SetsOutputVoltage()
        {
            using (ModularRack rack = Connect(ThorlabsModularRackComponentConstants.ModularPiezoUnit))
            {
                var model = new ModularRackPiezoModel(rack, 1);
                model.SetOutputVoltage(20m);

                Assert.InRange(model.Status.Voltage, 19.99m, 20.01m);
                // Channel 2 stays at 0, so the voltage reached channel 1 only.
                Assert.Equal(0m, new ModularRackPiezoModel(rack, 2).Status.Voltage);
            }
        }

        // A rack's stepper channel (050).

        [Fact]
        public void StepperChannel_Disconnected_ReportsNotConnected()
        {
            using (ModularRack rack = Connect(ThorlabsModularRackComponentConstants.ModularStepperMotorUnit))
            {
                var channel = rack.GetStepperChannel(1);
                Assert.True(channel.IsConnected);

                // Disconnecting one channel makes it report not connected while the rack itself
                // stays in its using block.
                channel.DisconnectDevice();
                Assert.False(channel.IsConnected);
            }
        }
    }
}
