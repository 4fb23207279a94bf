/*
 * Drives the device layer on listed devices through the same calls that the UI parts, test client
 * and sequencer use. Each test writes one fixed temp devices file, points the environment variable
 * at it, rebuilds the device list, registers the device type with DeviceFactory, then creates a
 * device by serial and connects it. The tests cover disconnecting while polling, a free-form
 * message from the test client, storing and restoring pre-sequence state, and readings that depend
 * on device state. The static constructor runs DeviceManagerCLITests' static setup first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels;
using Thorlabs.MotionControl.Kinesis.TestClient.ViewModels.FreeFormMessages;
using Thorlabs.MotionControl.KCube.StrainGaugeCLI;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.TCube.InertialMotorCLI;
using Thorlabs.MotionControl.TCube.PiezoCLI;
using Thorlabs.MotionControl.TCube.TECCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// The device layer driven as the UI parts, the test client and the sequencer drive it, on
    /// stand-in devices.
    /// </summary>
    [Collection("NativeDevices")]
    public class DeviceLayerTests
    {
        static DeviceLayerTests()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>
        /// Every AddItem overload discards its input, so the free message view model can log
        /// without a window.
        /// </summary>
        private class Output : IOutputView
        {
            public void AddItem(OutputViewModel.OutputTypes outputType, string text) { }

            public void AddItem(OutputViewModel.OutputTypes outputType, string text, Dictionary<string, object> data) { }

            public void AddItem(OutputViewModel.OutputTypes outputType, string text, Exception ex) { }

            public void AddItem(OutputViewModel.OutputItem item) { }
        }

        /// <summary>
        /// xUnit runs tests in the NativeDevices collection one at a time, so no two tests rewrite
        /// this shared file or the process-wide environment variable at once.
        /// </summary>
        private static void ListDevices(params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "DeviceLayerTests.devices");
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        /// <summary>
        /// Lists the serial, registers TCubeTEC with the factory, and returns a connected TEC that
        /// the caller must dispose.
        /// </summary>
        private static TCubeTEC ConnectTEC(string serialNo)
        {
            ListDevices(serialNo);
            TCubeTEC.RegisterDevice();
            var tec = (TCubeTEC)DeviceFactory.CreateDevice(serialNo);
            tec.Connect(serialNo);
            return tec;
        }

        [Fact]
        public void Polarizer_ClosedWhilePollingAndHoming_StopsPolling()
        {
            ListDevices("38000201 1 motor");
            Polarizer.RegisterDevice();
            using (var polarizer = (Polarizer)DeviceFactory.CreateDevice("38000201"))
            {
                polarizer.Connect("38000201");
                // Polling every 5 ms and a home on paddle 1 are both running when Disconnect is
                // called.
                polarizer.StartPolling(5);
                polarizer.Home(PolarizerPaddles.Paddle1);

                polarizer.Disconnect(true);
                // The 100 ms sleep leaves time for polling to wind down before PollingDuration is
                // read.
                Thread.Sleep(100);

                // A polling duration of 0 is how the test sees that polling has stopped.
                Assert.Equal(0, polarizer.PollingDuration());
                Assert.False(polarizer.IsConnected);
            }
        }

        [Fact]
        public void InertialMotor_DisconnectedDuringAStatusPoll_WaitsUntilThePollHasReadItsChannels()
        {
            ListDevices("65000201 1");
            TCubeInertialMotor.RegisterDevice();
            using (var motor = (TCubeInertialMotor)DeviceFactory.CreateDevice("65000201"))
            using (var polled = new ManualResetEventSlim())
            using (var read = new ManualResetEventSlim())
            {
                motor.Connect("65000201");
                Exception readError = null;
                // The handler acts only on the first status update. It signals the test, sleeps
                // 200 ms so that Disconnect is called while the handler is still running, then
                // reads the channel status and records any exception.
                motor.StatusUpdate += (sender, e) =>
                {
                    if (polled.IsSet) return;
                    polled.Set();
                    Thread.Sleep(200);
                    try { motor.ChannelStatus(e.Status.Channel); }
                    catch (Exception ex) { readError = ex; }
                    read.Set();
                };
                motor.StartPolling(5);
                Assert.True(polled.Wait(10000));

                // Disconnect runs while the handler sleeps. The test expects the channel read to
                // succeed anyway, so readError must stay null.
                motor.Disconnect(true);

                Assert.True(read.Wait(10000));
                Assert.Null(readError);
                Assert.False(motor.IsConnected);
            }
        }

        [Fact]
        public void TestClientFreeMessage_ReachesATEC()
        {
            using (TCubeTEC tec = ConnectTEC("87000201"))
            {
                var heard = new List<string>();
                // The listener is enabled before subscribing, and each message heard adds its
                // SettingsID to the list.
                tec.EnableCommsListener(true);
                tec.CommsListener += (sender, e) => heard.Add(e.SettingsID);
                // A null first argument and the discarding Output are enough for the view model to
                // send a message.
                var message = new FreeMessageViewModel(null, tec, new Output());
                message.Initialize();

                message.ClickSendOutputCommand.Execute(null);

                Assert.Single(heard);
                // Exactly one message arrives, and its SettingsID equals the sent bytes as
                // BitConverter.ToString writes them: hyphen-separated hex pairs.
                Assert.Equal(BitConverter.ToString(message.Message.OutputBytes().ToArray()), heard[0]);
            }
        }

        [Fact]
        public void TEC_PreSequenceState_StoredAndRestored()
        {
            using (TCubeTEC tec = ConnectTEC("87000202"))
            {
                // GenericDeviceHolder indexed by 1 gives the TEC's generic device interface, the
                // one the sequencer works through.
                IGenericDeviceCLI device = new GenericDeviceHolder(tec)[1].Device;
                // Worked case: set point 22, store, change to 30, then restore; the set point must
                // read back as 22.
                tec.SetTemperature(22m);
                device.StorePreSequenceState();
                tec.SetTemperature(30m);

                Assert.NotEqual(PostSequenceRestoreTypes.None, device.CanRestorePreSequenceState());
                device.RestorePreSequenceState(true);

                Assert.Equal(22m, tec.GetTemperatureSet());
            }
        }

        [Fact]
        public void BenchtopBrushless103_CreatedFromTheScan()
        {
            ListDevices("103000201 1 motor");
            BenchtopBrushlessMotor.RegisterDevice();

            // The device is created from the first serial the scan returns, so this checks that
            // the factory maps that serial to BenchtopBrushlessMotor. If the type differs, "as"
            // yields null and the NotNull assertion catches it.
            using (var controller = DeviceFactory.CreateDevice(DeviceManagerCLI.GetDeviceList()[0]) as BenchtopBrushlessMotor)
            {
                Assert.NotNull(controller);
                controller.Connect("103000201");
                // Connecting the controller also leaves channel 1 connected.
                Assert.True(controller.GetChannel(1).IsConnected);
            }
        }

        [Fact]
        public void TEC_ActualTemperatureAndCurrent_ComeFromTheDevice()
        {
            using (TCubeTEC tec = ConnectTEC("87000203"))
            {
                // Before EnableDevice the actual value stays at 20 even though the set point is
                // 25. After enabling, it reads 25 and the current reads 50.
                tec.SetTemperature(25m);
                Assert.Equal(20m, tec.Status.ActualValue);

                tec.EnableDevice();

                Assert.Equal(25m, tec.Status.ActualValue);
                Assert.Equal(50, tec.Status.ActualCurrent);
            }
        }

        [Fact]
        public void StrainGauge_ReadsTheStageThePiezoDrives()
        {
            // The piezo and the strain gauge are listed together so that the gauge can read the
            // stage the piezo drives.
            ListDevices("81000201", "59000201");
            using (TCubePiezo piezo = TCubePiezo.CreateTCubePiezo("81000201"))
            using (KCubeStrainGauge gauge = KCubeStrainGauge.CreateKCubeStrainGauge("59000201"))
            {
                piezo.Connect("81000201");
                gauge.Connect("59000201");
                // Position display mode makes GetReading comparable with GetMaxTravel.
                gauge.SetDisplayMode(Thorlabs.MotionControl.GenericPiezoCLI.Settings.DisplayModeSettings.TSGDisplayModes.Position);

                // Driving the piezo at its maximum output voltage is expected to put the gauge
                // reading at full travel.
                piezo.SetOutputVoltage(piezo.GetMaxOutputVoltage());

                Assert.Equal(gauge.GetMaxTravel(), gauge.GetReading());
            }
        }
    }
}
