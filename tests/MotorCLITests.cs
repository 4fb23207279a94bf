/*
 * Exercises servo, stepper, brushless, rack, flipper, polarizer and rotator classes through
 * DeviceManagerCLI. Most tests follow the same path: write a device list file, point an
 * environment variable at it, rebuild the list, register the device class, create the device from
 * the factory by serial, and connect. Moves pass a wait of 1000, and the asserts then read back
 * positions, status types and parameters. Sequencer function actors run through Run, which blocks
 * until their completion callback fires. ServoSettings supplies settings with chosen travel
 * limits, and SequenceLog keeps the texts logged by each step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.FilterFlipperCLI;
using Thorlabs.MotionControl.GenericMotorCLI.KCubeMotor;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor;
using Thorlabs.MotionControl.IntegratedStepperMotorsCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.KCube.StepperMotorCLI;
using Thorlabs.MotionControl.ModularRackCLI.Rack;
using Thorlabs.MotionControl.PrivateInternal.Motor;
using Thorlabs.MotionControl.TCube.DCServoCLI;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// A T-Cube DC servo through the device stand-in, created and driven as its UI part does.
    /// </summary>
    [Collection("NativeDevices")]
    public class MotorCLITests
    {
        /// <summary>
        /// Used for the list entry, factory creation and Connect, and expected back as the DeviceID
        /// of a refused move.
        /// </summary>
        private const string Serial = "83000101";

        /// <summary>
        /// RunClassConstructor runs a type's static constructor at most once per process, so
        /// calling it here adds no second setup if that class already ran.
        /// </summary>
        static MotorCLITests()
        {
            // The device list tests set up the settings folder that listing a motor reads.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
        }

        /// <summary>DC motor settings over a fresh T-Cube DC servo settings collection.</summary>
        private class ServoSettings : DCMotorSettings
        {
            /// <summary>
            /// Builds a new T-Cube DC servo settings collection from the "Z8" details, then sets
            /// the minimum and maximum positions through Physical. The limit tests pass 0 to 25 or
            /// 0 to 10.
            /// </summary>
            public ServoSettings(decimal minPosition, decimal maxPosition)
            {
                _internal = new TCubeDCServoMotorSettingsCollection(new Thorlabs.MotionControl.PrivateInternal.Settings.DeviceSettingsDetails("Z8"));
                Physical.MinPosUnit = minPosition;
                Physical.MaxPosUnit = maxPosition;
            }
        }

        /// <summary>
        /// Only entry texts and error texts go into Entries, while headers, comments and warnings
        /// are dropped. An error logged by a step therefore shows up in the list and breaks the
        /// equality asserts.
        /// </summary>
        private class SequenceLog : ISequenceLogger
        {
            public readonly List<string> Entries = new List<string>();

            public void LogDeviceEntry(string eventID, string text, Dictionary<string, object> parameters = null) => Entries.Add(text);

            public void LogDeviceHeader(string eventID, string text) { }

            public void LogDeviceComments(string eventID, string text) { }

            public void LogError(string eventID, string error, Exception ex) => Entries.Add(error);

            public void LogWarning(string eventID, string warning, string text = null, Dictionary<string, object> parameters = null) { }
        }

        /// <summary>
        /// Invoke gets a callback that sets the event. Wait returns false once 1000 ms pass without
        /// it, so a step that never completes fails the assert instead of hanging. If the callback
        /// runs inside Invoke, Wait returns at once.
        /// </summary>
        private static void Run(WaitableFunctionActor actor, FunctionParameters parameters, ISequenceLogger log)
        {
            using (var done = new ManualResetEventSlim())
            {
                actor.Invoke(parameters, log, id => done.Set());
                Assert.True(done.Wait(1000));
            }
        }

        /// <summary>
        /// Every call overwrites the same temp file and sets a process-wide variable, so each
        /// test's list replaces the last. In tests whose line has 2 in it, the asserts expect
        /// channels or bays 1 and 2 and a null for 3.
        /// </summary>
        private static void ListDevices(params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "MotorCLITests.devices");
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
        }

        /// <summary>
        /// The order is list, register, create, connect. The caller owns the returned servo and
        /// disposes it.
        /// </summary>
        private static TCubeDCServo ConnectServo()
        {
            ListDevices(Serial + " 1 motor");
            TCubeDCServo.RegisterDevice();
            var servo = (TCubeDCServo)DeviceFactory.CreateDevice(Serial);
            servo.Connect(Serial);
            return servo;
        }

        [Fact]
        public void TCubeDCServo_Listed_Created_Homed_Moved_Jogged_Stopped()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                Assert.Contains(Serial, DeviceManagerCLI.GetDeviceList());
                Assert.True(servo.IsConnected);
                Assert.True(servo.IsSettingsInitialized());

                // Starts away from zero so the Home call has something to reset. After homing, the
                // device-unit position is 0.
                servo.MoveTo_DeviceUnit(1500, 1000);
                servo.Home(1000);
                Assert.True(servo.Status.IsHomed);
                Assert.Equal(0, servo.Position_DeviceUnit);

                // 2.5 absolute, plus 1 forward gives 3.5. A jog of 0.5 backward then gives 3, and
                // the target position follows to 3.
                servo.MoveTo(2.5m, 1000);
                Assert.Equal(2.5m, servo.DevicePosition);
                servo.MoveRelative(MotorDirection.Forward, 1m, 1000);
                Assert.Equal(3.5m, servo.DevicePosition);

                servo.SetJogStepSize(0.5m);
                servo.MoveJog(MotorDirection.Backward, 1000);
                Assert.Equal(3m, servo.DevicePosition);
                Assert.Equal(3m, servo.TargetPosition);

                // A continuous move is reported as both moving and busy until Stop ends it.
                servo.MoveContinuous(MotorDirection.Forward);
                Assert.True(servo.Status.IsMoving);
                Assert.True(servo.IsDeviceBusy);
                servo.Stop(1000);
                Assert.False(servo.Status.IsInMotion);
                Assert.IsType<DCStatus>(servo.Status);
            }
        }

        [Fact]
        public void MoveTo_OutsideTravelLimits_IsRefused()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                // Travel is 0 to 25. Moving to 25 itself is accepted, so the upper limit is
                // inclusive.
                servo.SetSettings(new ServoSettings(0m, 25m), true, false);
                servo.MoveTo(25m, 1000);

                // 25.5 is refused, the exception carries the serial, and the position stays at 25.
                var exception = Assert.Throws<MoveToInvalidPositionException>(() => servo.MoveTo(25.5m, 1000));
                Assert.Equal(Serial, exception.DeviceID);
                Assert.Equal(25m, servo.DevicePosition);
                // 26 backward from 25 would end at -1, below the minimum of 0.
                Assert.Throws<MoveToInvalidPositionException>(() => servo.MoveRelative(MotorDirection.Backward, 26m, 1000));
            }
        }

        [Fact]
        public void PartialMovePolicy_ClipsTargetToLimit()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                servo.SetSettings(new ServoSettings(0m, 10m), true, false);
                // With partial moves allowed, a target of 12 past the maximum of 10 is cut to 10
                // instead of being refused.
                servo.SetLimitsSoftwareApproachPolicy(Thorlabs.MotionControl.GenericMotorCLI.Settings.LimitSettings.LimitsSoftwareApproachPolicies.AllowPartialMoves);

                servo.MoveTo(12m, 1000);

                Assert.Equal(10m, servo.DevicePosition);
            }
        }

        [Fact]
        public void MoveToStep_RotationModeLimits()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                var settings = new ServoSettings(0m, 360m);
                settings.Physical.TravelMode = Thorlabs.MotionControl.GenericMotorCLI.Settings.PhysicalSettings.TravelModes.Rotational;
                // MaxValue follows the settings only when UpdateSettings is called, so the call is
                // repeated after each mode change. The ranged mode caps at 360, and unlimited mode
                // goes beyond it.
                var position = new SetPositionFunction(servo, "Position", "Target Position");

                settings.Rotation.RotationMode = RotationSettings.RotationModes.RotationalRange;
                position.UpdateSettings(settings);
                Assert.Equal(360m, position.MaxValue);

                settings.Rotation.RotationMode = RotationSettings.RotationModes.RotationalUnlimited;
                position.UpdateSettings(settings);
                Assert.True(position.MaxValue > 360m);
            }
        }

        [Fact]
        public void SequencerActors_HomeAndMoveTo_RunOnConnectedServo()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                var log = new SequenceLog();
                servo.MoveTo_DeviceUnit(700, 1000);

                // The Home actor brings the servo back from 700 device units to 0.
                Run((WaitableFunctionActor)servo.GetFunctionActor("Home"), new HomeFunctionParameters(), log);
                Assert.Equal(0, servo.Position_DeviceUnit);

                // Parameters come from the servo and only Position is changed. The log then holds
                // each step's text in order: "Homing", then "Move Absolute".
                var moveTo = (MoveToFunctionParameters)servo.GetFunctionParameters("MoveTo");
                moveTo.Position = 1.5m;
                Run((WaitableFunctionActor)servo.GetFunctionActor("MoveTo"), moveTo, log);

                Assert.Equal(1.5m, servo.DevicePosition);
                Assert.Equal(new[] { "Homing", "Move Absolute" }, log.Entries);
            }
        }

        [Fact]
        public void BenchtopBrushless_EachBayChannelMovesOnItsOwn()
        {
            ListDevices("73000101 2 motor");
            BenchtopBrushlessMotor.RegisterDevice();
            // Created for a list line that names two channels. Channel 3 does not exist and comes
            // back null.
            using (var controller = (BenchtopBrushlessMotor)DeviceFactory.CreateDevice("73000101"))
            {
                controller.Connect("73000101");
                Assert.Null(controller.GetChannel(3));

                BrushlessMotorChannel channel = controller.GetChannel(2);
                // 2 forward on channel 2 leaves channel 1 at 0 and the controller no longer busy.
                // Disconnecting the controller also disconnects the channel.
                channel.MoveRelative(MotorDirection.Forward, 2m, 1000);

                Assert.Equal(2m, channel.DevicePosition);
                Assert.Equal(0m, controller.GetChannel(1).DevicePosition);
                Assert.False(controller.IsDeviceBusy);
                controller.Disconnect(true);
                Assert.False(channel.IsConnected);
            }
        }

        [Fact]
        public void MotorCommands_BeforeConnect_RaiseDeviceNotReady()
        {
            // Created without a list entry or Connect, so both a move and a parameter read raise
            // DeviceNotReadyException.
            TCubeDCServo servo = TCubeDCServo.CreateTCubeDCServo(Serial);

            Assert.Throws<DeviceNotReadyException>(() => servo.Home(1000));
            Assert.Throws<DeviceNotReadyException>(() => servo.GetVelocityParams_DeviceUnit());
        }

        [Fact]
        public void SequencerActors_JogAndStop_RunOnConnectedServo()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                var log = new SequenceLog();
                // Homing first makes the 0.25 jog land at exactly 0.25.
                servo.Home(1000);
                servo.SetJogStepSize(0.25m);

                Run((WaitableFunctionActor)servo.GetFunctionActor("Jog"), new JogFunctionParameters { Direction = MotorDirection.Forward }, log);
                Assert.Equal(0.25m, servo.DevicePosition);

                // The Stop actor ends a continuous move, and the log then reads "Jog", "Stop
                // Move".
                servo.MoveContinuous(MotorDirection.Forward);
                Run((WaitableFunctionActor)servo.GetFunctionActor("Stop"), new StopMoveFunctionParameters(), log);
                Assert.False(servo.Status.IsInMotion);
                Assert.Equal(new[] { "Jog", "Stop Move" }, log.Entries);
            }
        }

        [Fact]
        public void Settings_SavedToDevice_LoadedBack()
        {
            using (TCubeDCServo servo = ConnectServo())
            {
                var saved = new ServoSettings(0m, 25m);
                saved.Jog.JogStepSize = 0.75m;
                saved.Home.HomeVel = 1.5m;
                // Four potentiometer thresholds and velocities are written pairwise by index, with
                // each threshold cast to int because Positions holds integers.
                decimal[] thresholds = { 10m, 40m, 80m, 120m }, velocities = { 0.5m, 1m, 1.5m, 2m };
                for (int i = 0; i < 4; i++)
                {
                    saved.Potentiometer.Positions[i] = (int)thresholds[i];
                    saved.Potentiometer.VelocityUnit[i] = velocities[i];
                }
                servo.SetSettings(saved, true, false);

                var loaded = new ServoSettings(0m, 25m);
                // The settings are read back into a fresh object so that every value compared has
                // travelled to the device and back.
                servo.GetSettings(loaded);

                Assert.Equal(0.75m, loaded.Jog.JogStepSize);
                Assert.Equal(1.5m, loaded.Home.HomeVel);
                for (int i = 0; i < 4; i++)
                {
                    Assert.Equal((int)thresholds[i], loaded.Potentiometer.Positions[i]);
                    // Velocities are compared after rounding to three places, so a difference
                    // beyond the third decimal does not fail the test.
                    Assert.Equal(velocities[i], Math.Round(loaded.Potentiometer.VelocityUnit[i], 3));
                }
                Assert.Equal(0.75m, servo.GetJogStepSize());
            }
        }

        [Fact]
        public void KCubeStepper_CreatedByPrefix_ReportsEncoderStatusAndLocksPanel()
        {
            ListDevices("26000101 1 motor");
            KCubeStepper.RegisterDevice();
            using (var stepper = (KCubeStepper)DeviceFactory.CreateDevice("26000101"))
            {
                stepper.Connect("26000101");
                stepper.Home(1000);
                stepper.MoveTo(1.25m, 1000);

                Assert.Equal(1.25m, stepper.DevicePosition);
                Assert.IsType<KCubeStepperStatus>(stepper.Status);
                // The two-argument Invoke on this actor returns a bool directly, with no
                // completion callback. The front panel is then reported as locked.
                Assert.True(((SetLockingOnActor)stepper.GetFunctionActor("SetLockingOn")).Invoke(new SetLockingOnOffFunctionParameters(), new SequenceLog()));
                Assert.True(stepper.GetFrontPanelLocked());
                // Loading with the device-settings option is expected to give the K-Cube stepper
                // settings type.
                stepper.LoadMotorConfiguration("26000101", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                Assert.IsType<ThorlabsKCubeStepperMotorSettings>(stepper.MotorDeviceSettings);
            }
        }

        [Fact]
        public void ModularRackStepper_EachBayMovesOnItsOwn()
        {
            ListDevices("50000101 2 motor");
            ModularRack.RegisterDevice();
            using (var rack = (ModularRack)DeviceFactory.CreateDevice("50000101"))
            {
                rack.Connect("50000101");
                // Bays are reached by index. Bay 2 moves to 3 while bay 1 stays at 0, and bay 3 is
                // null.
                var bay2 = (GenericAdvancedMotorCLI)rack[2];
                bay2.MoveTo(3m, 1000);

                Assert.Equal(3m, bay2.DevicePosition);
                Assert.Equal(0m, ((GenericAdvancedMotorCLI)rack[1]).DevicePosition);
                Assert.Null(rack[3]);
            }
        }

        [Fact]
        public void FilterFlipper_FlipsBetweenItsTwoPositions()
        {
            ListDevices("37000101 1 motor");
            FilterFlipper.RegisterDevice();
            using (var flipper = (FilterFlipper)DeviceFactory.CreateDevice("37000101"))
            {
                flipper.Connect("37000101");
                StatusBase reported = null;
                // The handler keeps the last status raised. If RequestStatus raised nothing,
                // reported would stay null and the PositionInfo read would throw.
                flipper.StatusChanged += (sender, e) => reported = e.Status;
                flipper.SetPosition(2, 1000);

                Assert.Equal(2u, flipper.Position);
                flipper.RequestStatus();
                Assert.Equal(2, ((SimpleStatus)reported).PositionInfo.DevicePosition);
                // Homing returns the flipper from position 2 to position 1.
                flipper.Home(1000);
                Assert.Equal(1u, flipper.Position);
            }
        }

        [Fact]
        public void Polarizer_PaddlesMoveAndJogWithinTravel()
        {
            ListDevices("38000101 1 motor");
            Polarizer.RegisterDevice();
            using (var polarizer = (Polarizer)DeviceFactory.CreateDevice("38000101"))
            {
                polarizer.Connect("38000101");
                // The jog size of 10 applies to paddle 3, which moves to 175 and then jogs forward
                // once.
                polarizer.SetPolParams(new PolarizerParams { Velocity = 50, JogSize3 = 10m });
                polarizer.MoveTo(175m, PolarizerPaddles.Paddle3, 1000);
                polarizer.MoveJog(MotorDirection.Forward, PolarizerPaddles.Paddle3);

                // The test expects the paddle to end at GetMaxTravel(), so the jog is held at the
                // end of travel. Paddle 1 stays at 0, and a negative target on paddle 2 is
                // refused.
                Assert.Equal(polarizer.GetMaxTravel(), polarizer.Position(PolarizerPaddles.Paddle3));
                Assert.Equal(0m, polarizer.Position(PolarizerPaddles.Paddle1));
                Assert.Equal(PolarizerPaddles.Paddle3, polarizer.Status(PolarizerPaddles.Paddle3).paddle);
                Assert.Throws<MoveToInvalidPositionException>(() => polarizer.MoveTo(-1m, PolarizerPaddles.Paddle2));
            }
        }

        [Fact]
        public void IntegratedStepper_PrefixPicksTheStage()
        {
            ListDevices("55000101 1 motor");
            IntegratedStepperMotor.RegisterDevice();
            // The cast throws InvalidCastException unless the factory picks CageRotator for this
            // serial. Its settings type is then checked after loading the configuration.
            using (var rotator = (CageRotator)DeviceFactory.CreateDevice("55000101"))
            {
                rotator.Connect("55000101");
                rotator.MoveTo(90m, 1000);

                Assert.Equal(90m, rotator.DevicePosition);
                rotator.LoadMotorConfiguration("55000101", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                Assert.IsType<CageRotatorMotorSettings>(rotator.MotorDeviceSettings);
            }
        }

        [Fact]
        public void SequenceSteps_RestoreParametersFlag_SurvivesSaveLoadAndCopy()
        {
            ListDevices("73000102 1 motor");
            BenchtopBrushlessMotor.RegisterDevice();
            using (var controller = (BenchtopBrushlessMotor)DeviceFactory.CreateDevice("73000102"))
            {
                controller.Connect("73000102");
                FunctionActorCollection functions = controller.GetChannel(1).GetFunctionCollection();
                // For each step name, Reset is set on fresh parameters, a step is built, and the
                // step is round-tripped through its XML form and through Clone. Both results must
                // keep Reset true, and the name passed to each assert shows which step failed.
                foreach (string name in new[] { "MoveToAt", "MoveRelativeAt", "JogAt" })
                {
                    FunctionParameters parameters = functions.GetFunctionParameters(name);
                    ((IResetParamsFunction)parameters).Reset = true;
                    IDeviceAction step = DeviceAction.BuildDeviceAction(name, functions.GetFunctionDisplayName(name), parameters);

                    var loaded = (DeviceAction)new DeviceActionXML(step).BuildObject(functions);
                    var copied = (DeviceAction)step.Clone();

                    Assert.True(((IResetParamsFunction)loaded.FunctionParameters).Reset, name);
                    Assert.True(((IResetParamsFunction)copied.FunctionParameters).Reset, name);
                }
            }
        }

        [Fact]
        public void SetJogParamsStep_SubUnitStepSize_IsAccepted()
        {
            ListDevices("70000104 1 motor");
            // Created directly by serial, with no RegisterDevice call.
            using (BenchtopStepperMotor motor = BenchtopStepperMotor.CreateBenchtopStepperMotor("70000104"))
            {
                motor.Connect("70000104");
                StepperMotorChannel channel = motor.GetChannel(1);
                // The channel configuration is loaded under the serial plus "-1", renamed
                // "DRV013", updated, and then turned into settings for channel 1 before the jog
                // parameters are checked.
                MotorConfiguration configuration = channel.LoadMotorConfiguration("70000104-1", DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings);
                configuration.DeviceSettingsName = "DRV013";
                configuration.UpdateCurrentConfiguration();
                channel.SetSettings(ThorlabsBenchtopStepperMotorSettings.GetSettings(configuration), false);

                FunctionActorCollection functions = channel.GetFunctionCollection();
                var parameters = (SetJogParsFunctionParameters)functions.GetFunctionParameters("SetJogParams");
                // 0.5 is less than one user unit, and VerifyParameters is expected to accept it.
                parameters.StepSize = 0.5m;

                Assert.True(functions.VerifyParameters("SetJogParams", parameters));
            }
        }

        [Fact]
        public void LCDMoveDeviceUnitCopy_PresetWrite_LeavesSourceUnchanged()
        {
            var source = new LCDMoveParameters_DeviceUnit();
            source.PresetPositions[1] = 100;
            // After the copy, writing the copy's preset 1 must leave the source at 100, so the two
            // objects do not share the preset array.
            var copy = new LCDMoveParameters_DeviceUnit(source);

            copy.PresetPositions[1] = 200;

            Assert.Equal(100, source.PresetPositions[1]);
            Assert.Equal(200, copy.PresetPositions[1]);
        }
    }
}
