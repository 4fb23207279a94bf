/*
 * Tests the simulator models by driving them straight through their public methods and by watching
 * the events they raise, with no device host around them. Motion runs go through RunToEnd. It
 * subscribes to MoveUpdate and MoveComplete, starts the move, and blocks on an event until
 * completion. Device simulators are read through StatusUpdated handlers that keep the latest
 * status or set a wait handle. Transport tests use loopback TCP and named pipes: TcpOwner collects
 * the text delivered to it, and the pipe singletons built in the static constructor are shared by
 * every test. Each transport test closes, terminates or unregisters what it opened in a finally
 * block, so the next test finds the singletons idle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericPiezo;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 042's simulator models: motor moves, the TEC ramp, the parameter store and the list of
    /// simulations. The motor devices read their settings through App, a WPF Application, and do not
    /// load here; their move simulator does.
    /// </summary>
    public class SimulatorTests
    {
        /// <summary>
        /// Runs once, before the first test of this class touches it, so both pipe singletons exist
        /// before any device simulator is made and before the pipe tests read their Instance.
        /// </summary>
        static SimulatorTests()
        {
            // A pipe-served device sends through the shared pipe client and server, which the device
            // manager server builds first in the program.
            Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeClient.ConstructInstance(1000);
            Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeServer.ConstructInstance(1000);
        }

        /// <summary>
        /// Only the target and mode vary between tests; velocity 50 and acceleration 500 are fixed
        /// here. Move_WithoutVelocity_IsRefused sets Velocity afterwards to get a refused move.
        /// </summary>
        private static MoveSimulator.MoveParameters Move(decimal target, MoveSimulator.MoveModes mode = MoveSimulator.MoveModes.Move)
        {
            return new MoveSimulator.MoveParameters { TargetPosition = target, Velocity = 50, Acceleration = 500, MoveMode = mode };
        }

        /// <summary>
        /// The handlers are attached before Start, so neither the first update nor an immediate
        /// completion can be missed. Each call adds handlers to the simulator it is given, which is
        /// why each test builds its own simulator.
        /// </summary>
        private static MoveSimulator.MoveCompleteTypes RunToEnd(MoveSimulator simulator, MoveSimulator.MoveParameters parameters,
            List<decimal> positions, Action whileMoving = null)
        {
            var done = new ManualResetEventSlim();
            // The completion handler writes result before it calls Set, so once the wait succeeds
            // the returned value is always the reported completion type and never this default.
            var result = MoveSimulator.MoveCompleteTypes.Stalled;
            // Updates are added to the list under a lock, so concurrent handler calls cannot
            // corrupt it.
            simulator.MoveUpdate += update => { lock (positions) positions.Add(update.Position); };
            simulator.MoveComplete += (update, mode, completeType) => { result = completeType; done.Set(); };
            simulator.Start(parameters);
            // Runs on the test thread right after Start, so the callback acts while the move is
            // under way, as the profiled stop test needs.
            whileMoving?.Invoke();
            // A two-minute bound makes a simulation that never completes fail the assertion rather
            // than hang the run.
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)));
            return result;
        }

        /// <summary>
        /// Builds a one-item construction definition with a TTC001 actuator. The same id is used as
        /// the device ID and, as text, as the serial, so calling this twice with one id gives two
        /// models that clash in the device manager.
        /// </summary>
        private static TCubeTEC NewTec(long id)
        {
            var definition = new ConstructionDefinition(TCubeTEC.DeviceTypeID, TCubeTEC.DeviceTypeName,
                ConstructionDefinition.DeviceGroups.TCube, ConstructionDefinition.DeviceCatagories.Other, null, 1);
            definition[0] = new ConstructionDefinition.ConstructionDefinitionItem { ActuatorName = "TTC001" };
            return new TCubeTEC(definition, TCubeTEC.DeviceTypeID, id, id.ToString());
        }

        [Fact]
        public void Move_ReachesItsTargetOverItsTicks()
        {
            var simulator = new MoveSimulator(1, 0, 100, false);
            var positions = new List<decimal>();

            var result = RunToEnd(simulator, Move(10), positions);

            Assert.Equal(MoveSimulator.MoveCompleteTypes.Success, result);
            Assert.Equal(10m, simulator.Position);
            Assert.False(simulator.IsMoving);
            // An intermediate position strictly between 1 and 10 shows the move was reported over
            // several ticks rather than as a single jump to the target.
            Assert.Contains(positions, p => p > 1 && p < 10);
        }

        [Fact]
        public void Home_EndsHomedAtTheHomePosition()
        {
            var simulator = new MoveSimulator(1, 0, 100, false);
            // Starting at 5 leaves the home move some distance to travel back to 0.
            simulator.UpdateCurrentPosition(5);
            var homed = false;
            // This handler is attached before RunToEnd adds its own, and it records only whether
            // the completion update reports the stage as homed.
            simulator.MoveComplete += (update, mode, completeType) => homed = update.IsHomed;
            var parameters = Move(0, MoveSimulator.MoveModes.Home);
            // The home target is set on its own field, apart from the TargetPosition of 0 passed
            // through Move.
            parameters.TargetHomePosition = 0;

            var result = RunToEnd(simulator, parameters, new List<decimal>());

            Assert.Equal(MoveSimulator.MoveCompleteTypes.Success, result);
            Assert.True(homed);
            Assert.Equal(0m, simulator.Position);
        }

        [Fact]
        public void ProfiledStop_RampsDownShortOfTheTarget()
        {
            var simulator = new MoveSimulator(1, 0, 100, false);

            // The stop is requested 300 ms after Start. The 1 to 89 range then requires that the
            // stage moved and that it ramped down before reaching 90.
            var result = RunToEnd(simulator, Move(90), new List<decimal>(),
                () => { Thread.Sleep(300); simulator.Stop(MoveSimulator.StopModes.StopProfiled); });

            Assert.Equal(MoveSimulator.MoveCompleteTypes.UserStopped, result);
            Assert.InRange(simulator.Position, 1m, 89m);
        }

        [Fact]
        public void MoveOntoTheForwardSwitch_StopsThere()
        {
            var simulator = new MoveSimulator(1, 0, 100, false);
            // Only the forward switch is configured, at 3; the reverse limit keeps default
            // parameters.
            simulator.SetLimits(new MoveSimulator.LimitParams(),
                new MoveSimulator.LimitParams { Position = 3, Mode = LimitSwitchModes.LimitSwitchMakeOnContact });

            var result = RunToEnd(simulator, Move(10), new List<decimal>());

            Assert.Equal(MoveSimulator.MoveCompleteTypes.StoppedAtLimit, result);
            // The range accepts any position from the switch at 3 up to just short of the target
            // of 10, so it is enough that the move ended on the switch and before the target.
            Assert.InRange(simulator.Position, 3m, 9.99m);
            // The switch state is read from a Clone of the simulator after the move.
            Assert.True(simulator.Clone().ForwardLimitSwitch);
        }

        [Fact]
        public void Polarizer_MoveAbsolute_ReachesItsTarget()
        {
            // Initialize has to run before GetSimulator. The model is built with the Polarizer
            // type ID.
            var polarizer = new Polarizer3(Polarizer.DeviceTypeID, 38000001, "38000001");
            polarizer.Initialize();
            var simulator = polarizer.GetSimulator();
            var arrived = new ManualResetEventSlim();
            simulator.StatusUpdated += status =>
            {
                var paddle = status.GetChannelStatus(1);
                // Accepting 1369 or more allows one step short of the 1370 target, and arrival
                // also requires forward motion to have ended.
                if (paddle.Position >= 1369 && !paddle.InMotionMovingForward) arrived.Set();
            };

            // Paddle 1 to 1370 steps.
            Assert.True(simulator.MoveAbsolute(DeviceConstants.Commands.MOT_MOVE_ABSOLUTE, new byte[] { 1, 0, 0x5A, 0x05, 0, 0 }));

            Assert.True(arrived.Wait(TimeSpan.FromMinutes(1)));
            simulator.ShutDown();
        }

        [Fact]
        public void Polarizer_Stop_HaltsAMoveUnderWay()
        {
            var polarizer = new Polarizer3(Polarizer.DeviceTypeID, 38000002, "38000002");
            polarizer.Initialize();
            var simulator = polarizer.GetSimulator();
            PolarizerStatus last = null;
            simulator.StatusUpdated += status => last = status;
            // Paddle 1 towards 1,000,000 steps, far more than it travels before the stop.
            Assert.True(simulator.MoveAbsolute(DeviceConstants.Commands.MOT_MOVE_ABSOLUTE, new byte[] { 1, 0, 0x40, 0x42, 0x0F, 0 }));
            // The pause lets the long move get under way before the stop is sent.
            Thread.Sleep(200);

            Assert.True(simulator.MoveStop(DeviceConstants.Commands.MOT_MOVE_STOP, new byte[] { 1, 0 }));

            // last is read straight after MoveStop, so the test relies on a status having been
            // raised by then; if none was, last is still null and the test fails on it.
            Assert.False(last.GetChannelStatus(1).InMotionMovingForward);
            Assert.InRange(last.GetChannelStatus(1).Position, 1, 999999);
            simulator.ShutDown();
        }

        [Fact]
        public void FilterFlipper_ForwardJog_EndsAtPositionTwo()
        {
            var flipper = new FilterFlipper(FilterFlipper.DeviceTypeID, 37000001, "37000001");
            flipper.Initialize();
            var arrived = new ManualResetEventSlim();
            FilterFlipperStatus last = null;
            // Any non-zero position sets arrived; the assertions then require that this position
            // is 2 and that the forward hardware limit is reported.
            flipper.GetSimulator().StatusUpdated += status => { last = status; if (status.Position != 0) arrived.Set(); };

            // The data holds channel 1 followed by the forward direction cast to a byte.
            Assert.True(flipper.GetSimulator().MoveJog(DeviceConstants.Commands.MOT_MOVE_JOG, new byte[] { 1, (byte)TravelDirection.Forwards }));

            Assert.True(arrived.Wait(TimeSpan.FromMinutes(1)));
            Assert.Equal(2, last.Position);
            Assert.True(last.ForwardHardwareLimit);
        }

        [Fact]
        public void Move_WithoutVelocity_IsRefused()
        {
            var simulator = new MoveSimulator(1, 0, 100, false);
            var parameters = Move(10);
            parameters.Velocity = 0;

            // A zero velocity makes Start throw instead of beginning a move.
            Assert.Throws<MotorSimulatorException>(() => simulator.Start(parameters));
        }

        [Fact]
        public void Tec_RampsToItsSetTemperature()
        {
            var tec = NewTec(87000001);
            var simulator = new TCubeTECSimulator(tec.DeviceID, tec.DeviceType, 0x50, tec);
            Assert.True(simulator.InitializeSimulation(tec.DeviceID, "TTC001", TEC_DeviceTypes.TEC_Transducer));
            var reached = new ManualResetEventSlim();
            simulator.StatusUpdated += (status, data) =>
            {
                // Both conditions are needed: the set point must read 2020 and the actual
                // temperature must be within 5 of it, that is from 2015 to 2025.
                if (status.SetTemperature == 2020 && Math.Abs(status.ActualTemperature - 2020) <= 5) reached.Set();
            };

            simulator.SetTargetOutput(2020);

            Assert.True(reached.Wait(TimeSpan.FromMinutes(2)));
            // The status is fetched from the device model before ShutDown, and the range asserted
            // below matches the tolerance of 5 used in the handler.
            var reported = tec.RetrieveData<FixedTECStatus>(DeviceConstants.Getters.TEC_GET_STATUSUPDATE, 0x50);
            simulator.ShutDown();
            Assert.Equal((short)2020, reported.Value.Readings.SetTemperature);
            Assert.InRange(reported.Value.Readings.ActualTemperature, (short)2015, (short)2025);
        }

        [Fact]
        public void Ramp_StepsByTheBandOfItsDistance()
        {
            var ramp = new RampedOutputSimulator.SimulationData(1);
            ramp.SetTargetOutput(2500);
            var outputs = new List<short>();
            // The 100-update cap ends the loop if the ramp never settles, so the test fails on its
            // assertions instead of looping forever.
            while (ramp.CurrentOutput != ramp.TargetOutput && outputs.Count < 100)
            {
                ramp.UpdateCurrentOutput();
                outputs.Add(ramp.CurrentOutput);
            }

            // 500 away steps by 25; under 25 away the last step lands on the target.
            Assert.Equal((short)2025, outputs[0]);
            Assert.Equal((short)2500, outputs[outputs.Count - 1]);
            // The difference between the last two outputs is the final step; 1 to 24 means it was
            // cut short to land exactly on the target.
            Assert.InRange(outputs[outputs.Count - 1] - outputs[outputs.Count - 2], 1, 24);
            // One more update once the target is reached must report a rate of zero.
            ramp.UpdateCurrentOutput();
            Assert.Equal((short)0, ramp.CurrentRate);
        }

        [Fact]
        public void ParameterStore_KeepsValuesPerBayAndChannel()
        {
            var store = new ParameterStoreType1(1);
            // Bay 0x21 gets two channel stores; StoreParameter is refused for any bay whose store
            // was never created, as the next test shows.
            store.CreateStore(0x21, 1);
            store.CreateStore(0x21, 2);

            Assert.True(store.StoreParameter(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x21, 2, new byte[] { 1, 2, 3 }));
            // The overload without a channel writes to channel 1, since that value is read back
            // from channel 1 below.
            Assert.True(store.StoreParameter(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x21, new byte[] { 9 }));

            Assert.Equal(new byte[] { 1, 2, 3 }, store.RetrieveParameter(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x21, 2));
            Assert.Equal(new byte[] { 9 }, store.RetrieveParameter(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x21, 1));
            Assert.Equal(1, store.Size(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x21));
            // A getter that was never stored reads back as null, not as an empty array.
            Assert.Null(store.RetrieveParameter(DeviceConstants.Getters.MOT_GET_JOGPARAMS, 0x21));
        }

        [Fact]
        public void ParameterStore_RefusesABayNotCreated()
        {
            var store = new ParameterStoreType1(1);

            // Bay 0x22 was never created, so the store refuses the write and keeps nothing for it.
            Assert.False(store.StoreParameter(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x22, new byte[] { 1 }));
            Assert.False(store.Exists(DeviceConstants.Getters.MOT_GET_VELPARAMS, 0x22));
        }

        [Fact]
        public void DeviceManager_HoldsOneSimulationPerId()
        {
            var manager = new DeviceManager();
            var changes = new List<DeviceManager.DeviceChangeType>();
            // The recorded change types show that a refused add or remove raises no event, because
            // only one add and one remove appear at the end.
            manager.DeviceCollectionChanged += (sender, e) => changes.Add(e.ChangeType);

            Assert.True(manager.AddSimulation(NewTec(87000002)));
            // A second model with the same id is refused while the first is held.
            Assert.False(manager.AddSimulation(NewTec(87000002)));
            Assert.Equal(new List<long> { 87000002 }, manager.GetSimulationIDCollection());
            Assert.StartsWith("87,", manager.GetDefinition(87000002));

            Assert.True(manager.RemoveSimulation(87000002));
            // Removing an id that is already gone returns false.
            Assert.False(manager.RemoveSimulation(87000002));
            Assert.Empty(manager.GetSimulationIDCollection());
            Assert.Equal(new[] { DeviceManager.DeviceChangeType.DeviceAdded, DeviceManager.DeviceChangeType.DeviceRemoved }, changes.ToArray());
        }

        // Part 042, models: solenoid trigger, precision piezo control mode, LUT restart.

        [Fact]
        public void Solenoid_TriggerAfterDeactivation_LeavesTheShutterClosed()
        {
            var solenoid = new TCubeSolenoid(TCubeSolenoid.DeviceTypeID, 85000001, "85000001");
            solenoid.Initialize();
            var simulator = solenoid.GetSimulator();
            SolenoidStatus last = null;
            simulator.StatusUpdated += status => last = status;
            // The order matters: triggered mode is set and the device is activated and then
            // deactivated, all before the trigger arrives.
            simulator.SetOperatingMode(SolenoidSimulator.SolOperatingMode.Triggered);
            simulator.SetActiveState(SolenoidSimulator.SolActiveModes.Active);
            simulator.SetActiveState(SolenoidSimulator.SolActiveModes.Inactive);

            simulator.SetTrigger(true);

            Assert.False(simulator.IsTriggered);
            // last is read straight after SetTrigger, so a status must have been raised by the
            // earlier calls or by this one.
            Assert.False(last.IsOpen);
        }

        [Fact]
        public void PrecisionPiezo001_ClosedLoop_IsTakenWithoutOutputSimulators()
        {
            var definition = new ConstructionDefinition(BenchtopPrecisionPiezo001.DeviceTypeID, BenchtopPrecisionPiezo001.DeviceTypeName,
                ConstructionDefinition.DeviceGroups.Benchtop, ConstructionDefinition.DeviceCatagories.Piezo, null, 1);
            // The one-item definition gives the benchtop piezo a PFM450 actuator.
            definition[0] = new ConstructionDefinition.ConstructionDefinitionItem { ActuatorName = "PFM450" };
            var piezo = new BenchtopPrecisionPiezo001(definition, BenchtopPrecisionPiezo001.DeviceTypeID, 44000001, "44000001");
            piezo.Initialize();
            var simulator = piezo.GetSimulator(0x50);

            // Control mode is switched on just after Initialize, and the call is expected to
            // succeed.
            Assert.True(simulator.SimulateControlMode(true));
            simulator.ShutDown();
        }

        [Fact]
        public void PiezoLut_StartedTwice_StopsOnStop()
        {
            var piezo = new TCubePiezo(TCubePiezo.DeviceTypeID, 81000001, "81000001");
            piezo.Initialize();
            var simulator = piezo.GetSimulator(0x21);
            // A value of -1 stays if no status is ever raised, and that fails the final assertion.
            short voltage = -1;
            simulator.StatusUpdated += status => voltage = status.Voltage;
            // Both LUT samples are 1000; the run repeats every 100 ms (400 ms stored, divided by 4).
            for (int i = 0; i < 2; i++)
            {
                // The index goes in the low 16 bits and the sample in the high 16, so i = 1 gives
                // 1 | 65536000 = 65536001.
                piezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTLUT, 0x21, i | (1000 << 16), true);
                // Each stored LUT entry is passed on to the simulator right after it is written to
                // the device model.
                simulator.SimulateOutputLUTsample();
            }
            // cycleLength 2 matches the two samples just stored.
            piezo.UpdateData(DeviceConstants.Getters.PZ_GET_OUTPUTLUTPARAMS, 0x21,
                new LUTparams { mode = 1, cycleLength = 2, LUTValueDelay = 400, preCycleDelay = 400, postCycleDelay = 400 }, true);

            simulator.StartLUT(DeviceConstants.Commands.PZ_START_LUTOUTPUT, new byte[0]);
            // Starting twice checks that the later stop halts every run, not just the latest.
            simulator.StartLUT(DeviceConstants.Commands.PZ_START_LUTOUTPUT, new byte[0]);
            // Stop halfway between two samples, not on one.
            Thread.Sleep(250);
            simulator.StopLUT(DeviceConstants.Commands.PZ_STOP_LUTOUTPUT, new byte[0]);
            // This wait covers several 100 ms periods, so a run still going after the stop would
            // raise a status with 1000 in it, and the final voltage would not be 0.
            Thread.Sleep(800);

            simulator.ShutDown();
            Assert.Equal((short)0, voltage);
        }

        [Fact]
        public void LaserSource_SetParams_RunsThePowerAndDisplaySimulations()
        {
            var laser = new TCubeLaserSource(TCubeLaserSource.DeviceTypeID, 86000001, "86000001");
            laser.Initialize();
            var simulator = laser.GetSimulator(0x50);
            Thorlabs.MotionControl.KinesisSimulator.Model.GenericLaser.LaserSourceStatus last = null;
            simulator.StatusUpdated += status => last = status;
            // ProcessCommand is not public, so reflection calls it on the model as if a setter
            // command had arrived, with destination 0x50 and the given data. It returns a boxed
            // bool.
            var process = typeof(GenericDeviceBase).GetMethod("ProcessCommand",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Func<byte[], object> setParams = data => process.Invoke(laser, new object[] { (ushort)DeviceConstants.Setters.LA_SET_PARAMS, (byte)0x50, data });

            // Sub-parameter 1, the power set point, to 1234; then B, the display, to mW.
            Assert.True((bool)setParams(new byte[] { 0x01, 0, 0xD2, 0x04 }));
            // The status is read straight after the call, so ProcessCommand must have raised the
            // power update before it returned.
            Assert.Equal((short)1234, last.LaserPower);
            Assert.True((bool)setParams(new byte[] { 0x0B, 0, 100, 0, 2, 0, 0, 0 }));
            Assert.True(last.IsPower);
            Assert.False(last.IsCurrent);
            // Stop ends the simulator's runs before the test returns.
            simulator.Stop();
        }

        // Part 042 transports: the TCP channel (TcpIpTransport, TcpIpListener) on a free
        // loopback port, and the pipe client to the control software.

        private class TcpOwner : Thorlabs.MotionControl.KinesisSimulator.Model.Transport.ITransportOwner, IPipeServerOwner
        {
            /// <summary>
            /// Delivery threads add to the list while WaitFor polls it, so both hold the same lock.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            /// <summary>
            /// A fixed ID of 1 serves the TCP tests; the pipe tests register each owner under its
            /// own id.
            /// </summary>
            public int ID => 1;
            public void ProcessMessage(object sender, string str) { lock (Messages) Messages.Add(str); }
            /// <summary>
            /// Returns false if the count is not reached within 5 seconds.
            /// </summary>
            public bool WaitFor(int count) => SpinWait.SpinUntil(() => { lock (Messages) return Messages.Count >= count; }, 5000);
        }

        private static Thorlabs.MotionControl.KinesisSimulator.Model.Transport.TcpIpTransport StartTcpChannel(TcpOwner owner, out int port)
        {
            // Port 0 makes the system choose a free port; the probe is stopped so the transport
            // can bind that port itself.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var transport = new Thorlabs.MotionControl.KinesisSimulator.Model.Transport.TcpIpTransport(port,
                new Thorlabs.MotionControl.KinesisSimulator.Model.Transport.ComSpec("127.0.0.1", (uint)port));
            // InitiateComms starts listening, and received messages go to owner through
            // ProcessMessage.
            transport.InitiateComms(owner);
            return transport;
        }

        /// <summary>The listener binds on its own thread, so a refused connect is tried again.</summary>
        private static System.Net.Sockets.TcpClient ConnectTcp(int port)
        {
            // The exception filter catches only attempts 0 to 49, so the 51st failed connect
            // throws its SocketException to the caller after about 5 seconds of 100 ms retries.
            for (int attempt = 0; ; attempt++)
            {
                // NoDelay sends each small write at once, which the split-message test needs to
                // get two separate reads.
                try { return new System.Net.Sockets.TcpClient("127.0.0.1", port) { NoDelay = true }; }
                catch (System.Net.Sockets.SocketException) when (attempt < 50) { Thread.Sleep(100); }
            }
        }

        [Fact]
        public void TcpChannel_JoinsAMessageSplitAcrossReads()
        {
            var owner = new TcpOwner();
            var transport = StartTcpChannel(owner, out int port);
            var client = ConnectTcp(port);
            try
            {
                // Writing only after the transport reports the connection keeps the first bytes
                // from being sent before anything reads them.
                Assert.True(SpinWait.SpinUntil(() => transport.IsConnected, 5000));
                // A long message: its six byte header is flagged 0x80 and announces two data bytes,
                // which read as UTF-16 would be a high surrogate with no low one after it.
                var message = new byte[] { 0x13, 0x04, 0x02, 0x00, 0xD0, 0x01, 0x00, 0xD8 };
                client.GetStream().Write(message, 0, 4);
                // The pause makes the first four bytes arrive in a read of their own, so the
                // transport must hold them until the rest comes.
                Thread.Sleep(200);
                client.GetStream().Write(message, 4, 4);

                Assert.True(owner.WaitFor(1));
                // Code page 28591 maps each character to one byte, so the bytes recovered from the
                // delivered text must equal the eight bytes sent, none lost or changed.
                Assert.Equal(message, System.Text.Encoding.GetEncoding(28591).GetBytes(owner.Messages[0]));
            }
            finally
            {
                client.Close();
                transport.CloseComms();
            }
        }

        [Fact]
        public void TcpChannel_CloseCommsReturnsWhileTheClientSendsNothing()
        {
            var transport = StartTcpChannel(new TcpOwner(), out int port);
            var client = ConnectTcp(port);
            try
            {
                Assert.True(SpinWait.SpinUntil(() => transport.IsConnected, 5000));

                // CloseComms runs on a task bounded to 10 seconds, so a close that blocks on the
                // idle client fails the test instead of hanging it.
                Assert.True(System.Threading.Tasks.Task.Run(() => transport.CloseComms()).Wait(10000));
                Assert.False(transport.IsConnected);
            }
            finally
            {
                client.Close();
            }
        }

        [Fact]
        public void TcpChannel_ASecondClientKeepsItsLinkWhenTheFirstCloses()
        {
            var owner = new TcpOwner();
            var transport = StartTcpChannel(owner, out int port);
            var identify = new byte[] { 0x23, 0x02, 0x01, 0x00, 0x50, 0x01 };
            var first = ConnectTcp(port);
            System.Net.Sockets.TcpClient second = null;
            try
            {
                Assert.True(SpinWait.SpinUntil(() => transport.IsConnected, 5000));
                // The second client connects only after the first link is up, and its first
                // message confirms it is served.
                second = ConnectTcp(port);
                second.GetStream().Write(identify, 0, identify.Length);
                Assert.True(owner.WaitFor(1));

                first.Close();
                // The pause gives the transport time to see the first client leave before the
                // second writes again.
                Thread.Sleep(300);
                second.GetStream().Write(identify, 0, identify.Length);

                Assert.True(owner.WaitFor(2));
            }
            finally
            {
                first.Close();
                second?.Close();
                transport.CloseComms();
            }
        }

        [Fact]
        public void PipeClient_AWriteToAClosedPipe_IsReportedAsFailed()
        {
            // This is the singleton made in the static constructor; the test opens and closes it
            // itself.
            var client = (Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeClient)
                Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeClient.Instance;
            // The test plays the control software: a one-instance, inbound-only server on the name
            // the client opens.
            var server = new System.IO.Pipes.NamedPipeServerStream("Thorlabs.MotionControl.SimulatorToKinesis", System.IO.Pipes.PipeDirection.In, 1);
            // WaitForConnection throws once the server is disposed, and this background thread
            // swallows that so it cannot fail the run.
            var accept = new Thread(() => { try { server.WaitForConnection(); } catch (Exception) { } }) { IsBackground = true };
            accept.Start();
            try
            {
                Assert.True(client.OpenPipe());
                Assert.True(client.SendToPipe(1, "A"));
                // The control software, once connected, goes away, so the next write throws.
                Assert.True(accept.Join(5000));
                server.Dispose();

                Assert.False(client.SendToPipe(1, "B"));
            }
            finally
            {
                // The pipe is closed so that later pipe tests start from a closed client.
                client.ClosePipe();
                server.Dispose();
            }
        }

        /// <summary>
        /// Writes two prefixed messages as the control software does, in UTF-16 and in one write, so
        /// one read returns both; each owner must get only its own text.
        /// </summary>
        private static void AssertTwoMessagesInOneWriteReachTheirOwners(Action<int, TcpOwner> register, Action start)
        {
            // Both owners are registered before the server starts, so the first read already has
            // somewhere to deliver each message.
            TcpOwner first = new TcpOwner(), second = new TcpOwner();
            register(1, first);
            register(2, second);
            start();
            using (var client = new System.IO.Pipes.NamedPipeClientStream(".", "Thorlabs.MotionControl.KinesisToSimulator", System.IO.Pipes.PipeDirection.Out))
            {
                client.Connect(5000);
                // The two messages go in a single UTF-16 write; the bracketed number chooses the
                // owner and is not part of the delivered text.
                var bytes = System.Text.Encoding.Unicode.GetBytes("[1]DATA(23,02,00,00,50,01)[2]START: 83000001");
                client.Write(bytes, 0, bytes.Length);

                Assert.True(first.WaitFor(1));
                Assert.True(second.WaitFor(1));
            }
            // Each list must hold exactly one entry, so text spilling from one message into the
            // other, or an extra message, fails.
            Assert.Equal(new[] { "DATA(23,02,00,00,50,01)" }, first.Messages);
            Assert.Equal(new[] { "START: 83000001" }, second.Messages);
        }

        [Fact]
        public void SuperPipeServer_SendsTwoMessagesReadTogetherEachToItsOwner()
        {
            var server = (Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeServer)
                Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeServer.Instance;
            try
            {
                // Registration comes before Initialize, as the helper requires.
                AssertTwoMessagesInOneWriteReachTheirOwners((id, owner) => server.RegisterCallback(id, owner), server.Initialize);
            }
            finally
            {
                // Terminating and then unregistering both ids with null leaves the shared server
                // idle and holding none of this test's owners.
                server.Terminate();
                server.RegisterCallback(1, null);
                server.RegisterCallback(2, null);
            }
        }

        [Fact]
        public void GenericSuperPipeServer_SendsTwoMessagesReadTogetherEachToItsOwner()
        {
            // This is a second server type, built only for this test; TerminateInstance in finally
            // frees it.
            var server = Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.SuperPipeServer.ConstructInstance(1000);
            try
            {
                AssertTwoMessagesInOneWriteReachTheirOwners((id, owner) => server.RegisterCallback(id, owner), server.Initialize);
            }
            finally
            {
                Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.SuperPipeServer.TerminateInstance();
            }
        }

        [Fact]
        public void PipeClient_AfterAConnectTimeout_ConnectsOnceTheControlSoftwareListens()
        {
            var client = (Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeClient)
                Thorlabs.MotionControl.KinesisSimulator.Model.Transport.SuperPipeClient.Instance;

            // Nothing listens yet, so the connect times out after a second.
            Assert.False(client.OpenPipe());

            // The server appears only after the failed open, so the next OpenPipe call shows the
            // client can connect after a timeout.
            using (var server = new System.IO.Pipes.NamedPipeServerStream("Thorlabs.MotionControl.SimulatorToKinesis", System.IO.Pipes.PipeDirection.In, 1))
            {
                new Thread(() => { try { server.WaitForConnection(); } catch (Exception) { } }) { IsBackground = true }.Start();
                try
                {
                    Assert.True(client.OpenPipe());
                    Assert.True(client.IsRunning);
                }
                finally
                {
                    // ClosePipe runs before the using disposes the server, leaving the singleton
                    // closed for other tests.
                    client.ClosePipe();
                }
            }
        }
    }
}
