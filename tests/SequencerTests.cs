/*
 * Builds device sequences for one channel of a connected brushless motor and checks saving,
 * loading and running them. Steps are built from that channel's function collection, ordered into
 * a DeviceSequence, round-tripped through DeviceSequenceXML, and run by a DeviceStateMachine whose
 * logger writes into a per-run temp folder. Objects whose constructors are not called here are
 * created uninitialized, and only the fields the called code uses are set by reflection. Further
 * tests cover event merging with SequenceEventXML, the repeat queue, legacy step names, name tags,
 * and run and cycle counts. Connect rewrites the device list file named by a process-wide
 * environment variable, which is why the class sits in the NativeDevices collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.SequenceManager;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 020's sequencer on a stand-in benchtop brushless motor (channel 1 of two, whose actors
    /// include name tag and repeat). Sequence, SequenceXML and SequencerData (so Sequencer and
    /// SequencerStateMachine) build SequenceLogParameters, whose constructor reads App.UserPath of
    /// the WPF Application, and DeviceDefinition returns a BitmapImage: these and the view models
    /// over them do not load here, so the jobs run on what they are made of, a device's sequence
    /// (DeviceSequence, its XML, DeviceStateMachine), and the manager's merge on SequenceEventXML.
    /// </summary>
    [Collection("NativeDevices")]
    public class SequencerTests
    {
        private const string Serial = "73000102";
        /// <summary>
        /// Each run gets its own folder from a new GUID, so the RepeatRun*.log search cannot pick
        /// up log files left by an earlier run.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "SequencerTests" + Guid.NewGuid().ToString("N"));

        static SequencerTests()
        {
            // Forces DeviceManagerCLITests' static constructor to run first, so its setup is in
            // place before any device is created here. The folder is then made once for the class.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
            Directory.CreateDirectory(Folder);
        }

        private static BenchtopBrushlessMotor Connect()
        {
            // The list names the serial with two channels. RegisterDevice comes before
            // CreateDevice, whose result is cast to the brushless type and connected before it is
            // returned.
            string file = Path.Combine(Folder, "devices.txt");
            File.WriteAllLines(file, new[] { Serial + " 2 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            BenchtopBrushlessMotor.RegisterDevice();
            var controller = (BenchtopBrushlessMotor)DeviceFactory.CreateDevice(Serial);
            controller.Connect(Serial);
            return controller;
        }

        private static IDeviceAction Step(FunctionActorCollection functions, string name, Action<FunctionParameters> set)
        {
            // The parameters come from the collection under the function name. The caller's
            // delegate fills them before the action is built with the matching display name.
            FunctionParameters parameters = functions.GetFunctionParameters(name);
            set(parameters);
            return DeviceAction.BuildDeviceAction(name, functions.GetFunctionDisplayName(name), parameters);
        }

        /// <summary>Repeat "A" three times: a 1 mm relative move, then the tag "A"; then a wait.</summary>
        private static DeviceSequence RepeatedMove(GenericDeviceHolder.GenericDevice device)
        {
            // All functions come from the one channel, so every step is for that channel.
            FunctionActorCollection functions = device.Device.GetFunctionCollection();
            var sequence = new DeviceSequence(device.ID);
            sequence.DeviceActions.Add(Step(functions, "MoveRelative", p => ((MoveRelativeFunctionParameters)p).StepSize = 1m));
            sequence.DeviceActions.Add(Step(functions, "NameTag", p => ((NameTagFunctionParameters)p).NameTag = "A"));
            // Inserted at index 0 after the move and the tag were added, giving the order Repeat,
            // MoveRelative, NameTag, Wait. The repeat's tag "A" matches the tag step.
            sequence.DeviceActions.Insert(0, Step(functions, "Repeat", p => { ((RepeatFunctionParameters)p).NameTag = "A"; ((RepeatFunctionParameters)p).RepeatCount = 3; }));
            sequence.DeviceActions.Add(Step(functions, "Wait", p => ((WaitFunctionParameters)p).TimeMS = 200));
            // Turns the flat list into the SequenceTree that runs use. The copy test calls this
            // again after editing a step.
            sequence.BuildSequenceStructure();
            return sequence;
        }

        private static DeviceSequenceXML SaveAndLoad(DeviceSequence sequence)
        {
            var serializer = new XmlSerializer(typeof(DeviceSequenceXML));
            var text = new StringWriter();
            // Serializes with the device name "Stage" and deserializes the text, so the returned
            // object holds only what the XML kept.
            serializer.Serialize(text, new DeviceSequenceXML(sequence, "Stage"));
            return (DeviceSequenceXML)serializer.Deserialize(new StringReader(text.ToString()));
        }

        /// <summary>
        /// The logger of a run writing into Folder. Its constructor and that of its parameters read
        /// App.UserPath, so both are built without them and given what those set.
        /// </summary>
        private static SequenceLogger Logger(string sequenceId)
        {
            // The log parameters get the folder, every log switch turned on, and the sequence ID
            // that the log file name starts with.
            var parameters = (SequenceLogParameters)FormatterServices.GetUninitializedObject(typeof(SequenceLogParameters));
            parameters.SequenceLogPath = Folder;
            parameters.EnableSequenceLog = parameters.LogSequenceEvents = parameters.LogDeviceEvents = parameters.LogComments = parameters.LogHeader = true;
            parameters.SetSequenceID(sequenceId);
            var logger = (SequenceLogger)FormatterServices.GetUninitializedObject(typeof(SequenceLogger));
            // Sets the lock that the skipped constructor would create. Initialize then takes the
            // parameters.
            typeof(SequenceLogger).GetField("_lockObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(logger, new object());
            logger.Initialize(parameters);
            return logger;
        }

        /// <summary>Starts the device's run and waits for it to come back to Idle.</summary>
        private static void Run(DeviceStateMachine machine, DeviceSequenceTree tree, Action whileRunning = null)
        {
            using (var idle = new ManualResetEventSlim())
            {
                // The started flag ignores any Idle raised before the run leaves Idle, so only the
                // return to Idle sets the event.
                bool started = false;
                EventHandler<Thorlabs.MotionControl.Tools.Common.StateMachine.StateMachine<DeviceStateMachineInt.DeviceStates>.StateChangeEventArgs> changed = (s, e) =>
                {
                    started |= e.NewState != DeviceStateMachineInt.DeviceStates.Idle;
                    if (started && e.NewState == DeviceStateMachineInt.DeviceStates.Idle) idle.Set();
                };
                machine.ChangeState += changed;
                machine.Start(tree);
                // whileRunning runs on the test thread after Start returns, while the run is still
                // going.
                whileRunning?.Invoke();
                // Waits five seconds at most. The handler is removed afterwards so it cannot
                // signal during later runs on the same machine.
                Assert.True(idle.Wait(5000));
                machine.ChangeState -= changed;
            }
        }

        [Fact]
        public void DeviceSequence_SavedToXml_LoadsBackOnTheMotor()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                DeviceSequence sequence = RepeatedMove(device);

                DeviceSequenceXML xml = SaveAndLoad(sequence);
                // The dictionary maps the saved device ID to the connected device. The steps come
                // back in their saved order, with the repeat loaded as a DeviceRepeatAction.
                var loaded = new DeviceSequence(xml, new Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> { { device.ID, device } }, device.ID, true);

                Assert.Equal("Stage", xml.DeviceName);
                Assert.Equal(new[] { "Repeat", "MoveRelative", "NameTag", "Wait" }, loaded.DeviceActions.Select(a => a.FunctionName));
                Assert.IsType<DeviceRepeatAction>(loaded.DeviceActions[0]);
                Assert.Equal(3, ((DeviceRepeatAction)loaded.DeviceActions[0]).Parameters.RepeatCount);
                Assert.Equal(1m, ((MoveRelativeFunctionParameters)((DeviceAction)loaded.DeviceActions[1]).FunctionParameters).StepSize);
                // The run time equals the single 200 ms wait.
                Assert.Equal(TimeSpan.FromMilliseconds(200), loaded.RunTime);
            }
        }

        [Fact]
        public void AbsentDevice_KeepsItsStepsAsAbsentDeviceActions()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                DeviceSequenceXML xml = SaveAndLoad(RepeatedMove(device));

                // With no device in the dictionary and false passed, the steps load as unassigned
                // AbsentDeviceActions and the tree is empty. Saving them again gives back the same
                // parameters, so the steps are kept while the device is absent.
                var absent = new DeviceSequence(xml, new Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice>(), device.ID, false);

                Assert.False(absent.IsDeviceValid);
                Assert.All(absent.DeviceActions, a => Assert.False(Assert.IsType<AbsentDeviceAction>(a).IsAssignedToDevice));
                Assert.Equal(0, absent.SequenceTree.ElementCount);
                DeviceSequenceXML saved = new DeviceSequenceXML(absent, "Stage");
                Assert.Equal(xml.DeviceActions.SelectMany(a => a.Parameters), saved.DeviceActions.SelectMany(a => a.Parameters));
            }
        }

        [Fact]
        public void Run_MovesTheMotorThreeTimes_AndWritesItsLog()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                SequenceLogger logger = Logger("RepeatRun");
                var machine = new DeviceStateMachine(device.ID.Fullname, device.ID.ToString(), device.Device);
                // The logger is initialized into the machine and logging is started with the
                // serial before the start position is taken.
                machine.Initialize(logger);
                logger.StartLogging(new List<string> { Serial });
                decimal start = controller.GetChannel(1).DevicePosition;

                // Repeating "A" three times over a 1 mm relative move takes the channel from start
                // to start + 3 mm.
                Run(machine, RepeatedMove(device).SequenceTree);
                // StopLogging's text closes the log and appears as its last entry, "Sequence
                // Completed: 1 cycle".
                logger.StopLogging("1 cycle");
                machine.Terminate();

                Assert.Equal(start + 3m, controller.GetChannel(1).DevicePosition);
                // Single holds because the per-run folder contains exactly one file matching
                // RepeatRun*.log.
                var log = new SequenceLogFile(Directory.GetFiles(Folder, "RepeatRun*.log").Single());
                var entries = new List<Thorlabs.MotionControl.Tools.Logging.EventLoggerEntry>();
                using (var loaded = new ManualResetEventSlim())
                {
                    // StartLoading delivers entries in batches, and the event with Completed set
                    // ends the wait.
                    log.SequenceLoadEvent += (s, e) => { entries.AddRange(e.NewEntries); if (e.Completed) loaded.Set(); };
                    log.StartLoading();
                    Assert.True(loaded.Wait(5000));
                }
                Assert.Equal(3, entries.Count(e => e.Description.Trim() == "Move Relative"));
                Assert.Equal("Sequence Completed: 1 cycle", entries.Last().Description);
            }
        }

        [Fact]
        public void CopiedSequence_EditedRepeatCount_IsWhatTheCopySaves()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                DeviceSequence copy = RepeatedMove(device).Clone();

                // As the repeat step's view model edits it.
                ((DeviceRepeatAction)copy.DeviceActions[0]).Parameters.RepeatCount = 5;
                // The structure is rebuilt after the edit and before the save, so the loaded copy
                // reads 5 rather than the original 3.
                copy.BuildSequenceStructure();
                var loaded = new DeviceSequence(SaveAndLoad(copy), new Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> { { device.ID, device } }, device.ID, true);

                Assert.Equal(5, ((DeviceRepeatAction)loaded.DeviceActions[0]).Parameters.RepeatCount);
            }
        }

        [Fact]
        public void MissingLogFile_LoadCompletes_WithItsErrorEntry()
        {
            var log = new SequenceLogFile(Path.Combine(Folder, "Missing.log"));
            var entries = new List<Thorlabs.MotionControl.Tools.Logging.EventLoggerEntry>();
            using (var loaded = new ManualResetEventSlim())
            {
                log.SequenceLoadEvent += (s, e) => { entries.AddRange(e.NewEntries); if (e.Completed) loaded.Set(); };
                log.StartLoading();
                Assert.True(loaded.Wait(5000));
            }
            // A missing file still completes loading, with one error entry.
            Assert.Equal("Failed to load sequence log", Assert.Single(entries).Description);
        }

        [Fact]
        public void Pause_HoldsTheRunUntilResumed()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                FunctionActorCollection functions = device.Device.GetFunctionCollection();
                // The target is 5 mm beyond the start, so a finished move can be told apart from
                // none.
                decimal target = controller.GetChannel(1).DevicePosition + 5m;
                var sequence = new DeviceSequence(device.ID);
                sequence.DeviceActions.Add(Step(functions, "Wait", p => ((WaitFunctionParameters)p).TimeMS = 1000));
                sequence.DeviceActions.Add(Step(functions, "MoveTo", p => ((MoveToFunctionParameters)p).Position = target));
                sequence.BuildSequenceStructure();
                var machine = new DeviceStateMachine(device.ID.Fullname, device.ID.ToString(), device.Device);
                machine.Initialize(Logger("PauseRun"));

                // Pause comes about 100 ms into the 1000 ms wait, and the checks follow 500 ms
                // later, still within the wait's span. The machine is expected to report Paused
                // with the move to target not yet run, and Resume then lets the run finish.
                Run(machine, sequence.SequenceTree, () =>
                {
                    Thread.Sleep(100);
                    machine.Pause();
                    Thread.Sleep(500);
                    Assert.Equal(DeviceStateMachineInt.DeviceStates.Paused, machine.State);
                    Assert.Equal(DeviceStateMachineInt.PauseStates.Paused, machine.PausedFlag);
                    Assert.NotEqual(target, controller.GetChannel(1).DevicePosition);
                    machine.Resume();
                });
                machine.Terminate();

                Assert.Equal(target, controller.GetChannel(1).DevicePosition);
                // After Resume and the end of the run, PausedFlag is back to Running.
                Assert.Equal(DeviceStateMachineInt.PauseStates.Running, machine.PausedFlag);
            }
        }

        private static DeviceSequenceXML Device(string name, params string[] functions)
        {
            // Each action carries only a function name and an empty parameter list, which is
            // enough for tests that compare names only.
            var xml = new DeviceSequenceXML(name);
            xml.DeviceActions.AddRange(functions.Select(f => new DeviceActionXML { FunctionName = f, Parameters = new List<NameValuePair<object>>() }));
            return xml;
        }

        [Fact]
        public void ManagerMerge_JoinsEvents_AndAsksForEachDeviceInBoth()
        {
            var first = new SequenceEventXML { Name = "Scan", DeviceSequences = { Device("Stage", "Home", "MoveTo"), Device("Filter", "Home") } };
            var second = new SequenceEventXML { Name = "Park", DeviceSequences = { Device("Stage", "MoveRelative"), Device("Shutter", "Wait") } };
            var asked = new List<string>();

            // The resolver is called once for each device found in both events, here only Stage.
            // It also loads that pair into the merge view model singleton, whose Results are
            // checked below.
            first.MergeEvent((a, b) =>
            {
                asked.Add(a.DeviceName);
                MergeDeviceSequenceViewModel.Instance.SetData(new MergeDeviceSequenceViewModel.Data(a, b));
                MergeDeviceSequenceViewModel.Instance.MergeResolution = MergeConfictResult.UseSecondBeforeFirst;
                return MergeDeviceSequenceViewModel.Instance.MergeResolution;
            }, second);

            Assert.Equal(new[] { "Stage" }, asked);
            // The names are joined with " + ", and the devices keep first's order with second's
            // new ones appended. UseSecondBeforeFirst puts MoveRelative ahead of Home and MoveTo.
            Assert.Equal("Scan + Park", first.Name);
            Assert.Equal(new[] { "Stage", "Filter", "Shutter" }, first.DeviceSequences.Select(d => d.DeviceName));
            Assert.Equal(new[] { "MoveRelative", "Home", "MoveTo" }, first.DeviceSequences[0].DeviceActions.Select(a => a.FunctionName));
            Assert.Equal(new[] { "MoveRelative", "Home", "MoveTo" }, MergeDeviceSequenceViewModel.Instance.Results.Cast<DeviceActionXMLViewModel>().Select(r => r.Name));
        }

        [Theory]
        [InlineData(MergeConfictResult.UseFirst, "Home")]
        [InlineData(MergeConfictResult.UseSecond, "Wait")]
        [InlineData(MergeConfictResult.UseFirstBeforeSecond, "Home,Wait")]
        public void MergeEvent_TakesTheChosenActionsOfADeviceInBoth(MergeConfictResult choice, string expected)
        {
            var first = new SequenceEventXML { Name = "A", DeviceSequences = { Device("Stage", "Home") } };
            // When both sides share the name, it stays "A" rather than "A + A". Each choice keeps
            // the first side's steps, the second side's, or both in order.
            first.MergeEvent((a, b) => choice, new SequenceEventXML { Name = "A", DeviceSequences = { Device("Stage", "Wait") } });

            Assert.Equal("A", first.Name);
            Assert.Equal(expected, string.Join(",", first.DeviceSequences.Single().DeviceActions.Select(a => a.FunctionName)));
        }

        [Fact]
        public void RepeatToEnd_RepeatsTheRestOfTheSequence()
        {
            using (var controller = Connect())
            {
                var device = new GenericDeviceHolder(controller)[1];
                FunctionActorCollection functions = device.Device.GetFunctionCollection();
                var sequence = new DeviceSequence(device.ID);
                // Repeating to the End tag with a count of 2 runs the 100 ms wait twice, for a run
                // time of 200 ms.
                sequence.DeviceActions.Add(Step(functions, "Repeat", p => { ((RepeatFunctionParameters)p).NameTag = DeviceNameTagAction.End; ((RepeatFunctionParameters)p).RepeatCount = 2; }));
                sequence.DeviceActions.Add(Step(functions, "Wait", p => ((WaitFunctionParameters)p).TimeMS = 100));
                sequence.BuildSequenceStructure();

                var queue = new DeviceQueue(functions);
                // InitializeRun loads the tree. GetNextAction then yields Wait twice, then null,
                // after which IsComplete is true.
                queue.InitializeRun(sequence.SequenceTree);

                Assert.Equal(TimeSpan.FromMilliseconds(200), sequence.RunTime);
                Assert.Equal("Wait", queue.GetNextAction().FunctionName);
                Assert.Equal("Wait", queue.GetNextAction().FunctionName);
                Assert.Null(queue.GetNextAction());
                Assert.True(queue.IsComplete);
            }
        }

        [Fact]
        public void SingleChannelServo_LoadsItsSteps()
        {
            string file = Path.Combine(Folder, "servo.txt");
            // A one-channel servo, so its ID is not MultiChannel. The step's parameter named
            // MoveTo loads into Position as 4.
            File.WriteAllLines(file, new[] { "83000102 1 motor" });
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", file);
            DeviceManagerCLI.BuildDeviceList();
            Thorlabs.MotionControl.TCube.DCServoCLI.TCubeDCServo.RegisterDevice();
            using (var servo = (Thorlabs.MotionControl.TCube.DCServoCLI.TCubeDCServo)DeviceFactory.CreateDevice("83000102"))
            {
                servo.Connect("83000102");
                var device = new GenericDeviceHolder(servo)[1];
                var xml = new DeviceSequenceXML("Servo");
                xml.DeviceActions.Add(new DeviceActionXML { FunctionName = "MoveTo", Parameters = new List<NameValuePair<object>> { new NameValuePair<object>("MoveTo", 4m) } });

                var loaded = new DeviceSequence(xml, new Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> { { device.ID, device } }, device.ID, true);

                Assert.False(device.ID.MultiChannel);
                Assert.Equal(4m, ((MoveToFunctionParameters)((DeviceAction)loaded.DeviceActions.Single()).FunctionParameters).Position);
            }
        }

        [Fact]
        public void LegacyStepName_LoadsAsItsNewFunction()
        {
            using (var controller = Connect())
            {
                FunctionActorCollection functions = controller.GetChannel(1).GetFunctionCollection();
                // A JogBy step with a Step parameter builds as MoveRelative, with its 2.5 going
                // into StepSize.
                var xml = new DeviceActionXML { FunctionName = "JogBy", Parameters = new List<NameValuePair<object>> { new NameValuePair<object>("Step", 2.5m) } };

                var action = (DeviceAction)xml.BuildObject(functions);

                Assert.Equal("MoveRelative", action.FunctionName);
                Assert.Equal(2.5m, ((MoveRelativeFunctionParameters)action.FunctionParameters).StepSize);
            }
        }

        [Fact]
        public void NameTags_AreMadeUnique_ByCountingUp()
        {
            var tags = new NameTagCollection();
            tags.AddNameTag(0, "Scan");
            tags.AddNameTag(3, "Scan-1");

            // Adding Scan again fails. MakeUniqueNameTag counts past the taken Scan-1 to Scan-2,
            // and Loop08, listed as taken, becomes Loop09 with its two digits kept.
            Assert.False(tags.AddNameTag(5, "Scan"));
            Assert.Equal("Scan-2", tags.MakeUniqueNameTag("Scan"));
            Assert.Equal("Loop09", tags.MakeUniqueNameTag("Loop08", new List<string> { "Loop08" }));
            // The same tag passes at index 2 but fails at index 4, so the check depends on the
            // index as well as the name.
            Assert.True(tags.VerifyNameTag(2, "Scan-1"));
            Assert.False(tags.VerifyNameTag(4, "Scan-1"));
        }

        [Fact]
        public void CycleAndRunCounts_AddUp_OrAreReset()
        {
            var data = new SequenceDataXML(1);
            // Run counts add up to 1 + 1 = 2 and cycle counts to 2 + 1 = 3. The item's name is the
            // path's file name without folder or extension.
            data.UpdateRunCount("seq/a.xml", 1);
            data.UpdateCycleCount("seq/a.xml", 2);
            data.UpdateCycleCount("seq/a.xml", 1);
            data.UpdateRunCount("seq/a.xml", 1);

            SequenceDataItem item = data.FindSequenceData("seq/a.xml");
            Assert.Equal("a", item.SequenceName);
            Assert.Equal(3, item.CycleCounter);
            Assert.Equal(2, item.RunCounter);
            // With false, the count is set rather than added, and the change shows through the
            // item found earlier.
            data.UpdateCycleCount("seq/a.xml", 0, false);
            Assert.Equal(0, item.CycleCounter);
        }

        /// <summary>
        /// Sequencer's constructor builds a SequenceLogger, which reads App.UserPath: it is built
        /// without it, holding no sequence as before the first is opened.
        /// </summary>
        [Fact]
        public void SaveSequence_NothingLoaded_ReturnsFalse()
        {
            var sequencer = (Sequencer)FormatterServices.GetUninitializedObject(typeof(Sequencer));
            // Only the lock is set, and every other field keeps its default. The sequencer
            // therefore holds no sequence, and SaveSequence returns false.
            typeof(Sequencer).GetField("_lockObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sequencer, new object());

            Assert.False(sequencer.SaveSequence(Path.Combine(Folder, "Empty.xml")));
        }
    }
}
