using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Logging;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Runs against the device stand-in: each test lists its devices in a file that the
    /// MOTIONCONTROL_DEVICES_FILE variable names.
    /// </summary>
    [Collection("NativeDevices")]
    public class DeviceManagerCLITests
    {
        /// <summary>
        /// A fresh GUID in the name gives every run its own folder. Because the field is static,
        /// all tests in one run share it.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "DeviceManagerCLITests" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs once, before the first test. Saved configuration is then written under Folder,
        /// which is where the configuration test reads ThorlabsDeviceConfiguration.xml back from.
        /// </summary>
        static DeviceManagerCLITests()
        {
            Directory.CreateDirectory(Folder);
            Thorlabs.MotionControl.PrivateInternal.Settings.DeviceConfigurationManager.SetSettingsFolder(Folder);
        }

        public DeviceManagerCLITests()
        {
            ShippedSettings.Use();
        }

        /// <summary>
        /// Overwrites the same devices.txt on each call, so the list is replaced rather than
        /// extended. For example, ListDevices("27000001") followed by ListDevices("27000002")
        /// leaves only 27000002 listed, and a device dropped from the list stops counting as
        /// connected.
        /// </summary>
        private static void ListDevices(params string[] lines)
        {
            string path = Path.Combine(Folder, "devices.txt");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", path);
            DeviceManagerCLI.BuildDeviceList();
        }

        /// <summary>
        /// A minimal concrete device. Connect goes through ConnectDevice, so a failed connect
        /// raises a DeviceException whose FunctionName is "ConnectDevice", and CommsStatus is fixed
        /// at OK.
        /// </summary>
        private class TestDevice : ThorlabsGenericCoreDeviceCLI
        {
            public TestDevice(string serialNo)
            {
                SerialNo = serialNo;
            }

            public override void Connect(string serialNumber) => ConnectDevice(serialNumber);

            public override CommsStatusType CommsStatus => CommsStatusType.OK;

            public override DeviceTypes DeviceType => DeviceTypes.SingleDevice;
        }

        /// <summary>
        /// Adds nothing to DeviceConfiguration; it only gives the tests an instance for a serial
        /// number.
        /// </summary>
        private class TestConfiguration : DeviceConfiguration
        {
            public TestConfiguration(string serialNo) : base(serialNo)
            {
            }
        }

        /// <summary>
        /// Keeps every item passed to ProcessLogItems in Items, so tests can assert on which
        /// entries got past the logging mask.
        /// </summary>
        internal class TestLogCollector : LogCollector
        {
            public readonly List<LogItem> Items = new List<LogItem>();

            public TestLogCollector() : base(Folder)
            {
            }

            protected override bool ProcessLogItems(List<LogItem> logItems)
            {
                Items.AddRange(logItems);
                return true;
            }
        }

        /// <summary>
        /// Flattens each call to "eventID kind text" so a sequence's log can be compared as an
        /// ordered list of strings. The parameters and exceptions passed in are dropped.
        /// </summary>
        private class RecordingLogger : ISequenceLogger
        {
            public readonly List<string> Entries = new List<string>();

            public void LogDeviceEntry(string eventID, string text, Dictionary<string, object> parameters = null) => Entries.Add(eventID + " entry " + text);

            public void LogDeviceHeader(string eventID, string text) => Entries.Add(eventID + " header " + text);

            public void LogDeviceComments(string eventID, string text) => Entries.Add(eventID + " comment " + text);

            public void LogError(string eventID, string error, Exception ex) => Entries.Add(eventID + " error " + error);

            public void LogWarning(string eventID, string warning, string text = null, Dictionary<string, object> parameters = null) => Entries.Add(eventID + " warning " + warning);
        }

        /// <summary>
        /// The first CheckForConnectionChanges call sets the baseline. After the list changes, the
        /// second call reports 27000002 as added (true) and 27000001 as removed (false). A third
        /// call with nothing changed returns an empty dictionary.
        /// </summary>
        [Fact]
        public void CheckForConnectionChanges_ReportsDevicesAddedAndRemoved()
        {
            ListDevices("27000001");
            DeviceManagerCLI.CheckForConnectionChanges();
            ListDevices("27000002");

            Dictionary<string, bool> changes = DeviceManagerCLI.CheckForConnectionChanges();

            Assert.True(changes["27000002"]);
            Assert.False(changes["27000001"]);
            Assert.Empty(DeviceManagerCLI.CheckForConnectionChanges());
        }

        [Fact]
        public void CreateDevice_RegisteredType_ConnectsAndReportsItsInfo()
        {
            ListDevices("28000001");
            // The type number is the serial's digits before its last six, so "28000001" gives 28.
            // "29000001" gives type 29, which has no registration, so CreateDevice returns null
            // for it.
            Assert.True(DeviceFactory.RegisterDevice(28, (typeID, serialNo) => new TestDevice(serialNo)));
            try
            {
                IGenericCoreDeviceCLI device = DeviceFactory.CreateDevice("28000001");
                device.Connect("28000001");

                Assert.True(device.IsConnected);
                Assert.Equal(28, device.DeviceTypeNo);
                Assert.Equal("28000001", device.DeviceID);
                Assert.Equal(28000001u, device.GetDeviceInfo().SerialNumber);
                device.Disconnect(true);
                Assert.False(device.IsConnected);
                Assert.Null(DeviceFactory.CreateDevice("29000001"));
            }
            finally
            {
                // Unregistering in finally keeps the type-28 factory out of the other tests even
                // when an assertion fails.
                DeviceFactory.UnregisterDevice(28);
            }
        }

        [Fact]
        public void SoftwareVersion_ConnectedDevice_IsTheDevicesSoftwareVersion()
        {
            ListDevices("28000002");
            var device = new TestDevice("28000002");
            device.Connect("28000002");

            // Compares the property with the software version in the device's own info record, by
            // string form.
            Assert.Equal(((SingleDeviceInfo)device.GetDeviceInfo()).SoftwareVersion.ToString(), device.SoftwareVersion.ToString());
            device.Disconnect(true);
        }

        [Fact]
        public void Connect_DeviceNotListed_RaisesDeviceException()
        {
            ListDevices("28000001");
            var device = new TestDevice("28000009");

            DeviceException exception = Assert.Throws<DeviceException>(() => device.Connect("28000009"));

            Assert.Equal("28000009", exception.DeviceID);
            Assert.Equal("ConnectDevice", exception.FunctionName);
            Assert.False(device.IsConnected);
        }

        [Fact]
        public void DeviceConfiguration_SavedWithKnownSettingsName()
        {
            ListDevices("27000001");
            var configuration = new TestConfiguration("27000001");
            configuration.DeviceSettingsName = "MTS25-Z8";
            configuration.DeviceAlias = "Left stage";
            configuration.SaveConfiguration(true);

            var saved = new XmlDocument();
            saved.Load(Path.Combine(Folder, "ThorlabsDeviceConfiguration.xml"));
            string node = saved.SelectSingleNode("DeviceList/Devices/Device[@Name='27000001']").OuterXml;
            Assert.Contains("Left stage", node);
            Assert.Contains("MTS25-Z8", node);
            // "27000001" has the digits 27 before its last six, so the type ID is 27.
            Assert.Equal(27u, configuration.DeviceTypeID);
            Assert.True(DeviceSettingsManager.Instance.IsDeviceSettingsKnown(configuration.DeviceSettingsName, configuration.DeviceTypeID));
            Assert.Equal("MTS25-Z8", DeviceSettingsManager.Instance.StageName("MTS25-Z8"));
        }

        [Fact]
        public void DeviceConfiguration_UnknownSettingsName_FallsBackToCurrent()
        {
            ListDevices("30000002");
            var configuration = new TestConfiguration("30000002");

            // No stage named "NoSuchStage" is known for type 30, so the setter keeps the current
            // settings name instead.
            configuration.DeviceSettingsName = "NoSuchStage";

            Assert.Equal(DeviceSettingsManager.Instance.CurrentSettingsName(), configuration.DeviceSettingsName);
        }

        [Fact]
        public void LogCollector_CollectsTheEntriesTheMaskLetsThrough()
        {
            ListDevices("31000001");
            var device = new TestDevice("31000001");
            using (var collector = new TestLogCollector())
            {
                // The mask lets only errors through, so the information entry logged by a
                // successful connect is dropped.
                LogCollector.StartLogging((uint)LoggingCatagoryCLI.Error, 0);
                device.Connect("31000001");
                Assert.DoesNotContain(collector.Items, item => item.IDString == "31000001");

                // With information allowed as well, the disconnect adds one information entry for
                // 31000001. The failed connect of the unlisted 31000009 adds one error entry.
                LogCollector.SetMasks((uint)(LoggingCatagoryCLI.Error | LoggingCatagoryCLI.Information), 0);
                device.Disconnect(true);
                Assert.Throws<DeviceException>(() => new TestDevice("31000009").Connect("31000009"));

                LogItem information = Assert.Single(collector.Items, item => item.IDString == "31000001");
                Assert.Equal(EventCatagory.Information, information.Catagory);
                Assert.Equal(EventCatagory.Information, information.LogType);
                Assert.Null(information.ExtendedLogType);
                Assert.Equal("Device disconnected", information.Message);
                LogItem error = Assert.Single(collector.Items, item => item.IDString == "31000009");
                Assert.Equal(EventCatagory.Error, error.Catagory);
            }
            // Sets the mask back to zero so that connects and disconnects in later tests produce
            // no log entries.
            LogCollector.SetMasks(0, 0);
        }

        [Fact]
        public void FunctionActors_RunInOrder_LoggingEachStep()
        {
            ListDevices("32000001");
            var device = new TestDevice("32000001");
            device.Connect("32000001");
            var logger = new RecordingLogger();
            // The steps are: tag "Loop", log a header "Start", wait 250 ms, log "Step" as a
            // comment, then repeat to "Loop" three times.
            var sequence = new List<KeyValuePair<FunctionActor, Dictionary<string, object>>>
            {
                new KeyValuePair<FunctionActor, Dictionary<string, object>>(new NameTagActor(device), new Dictionary<string, object> { { "NameTag", "Loop" } }),
                new KeyValuePair<FunctionActor, Dictionary<string, object>>(new LogOutputActor(device), new Dictionary<string, object> { { "LogMessage", "Start" }, { "Header", true } }),
                new KeyValuePair<FunctionActor, Dictionary<string, object>>(new WaitActor(device), new Dictionary<string, object> { { "Time", "250" } }),
                new KeyValuePair<FunctionActor, Dictionary<string, object>>(new LogOutputActor(device), new Dictionary<string, object> { { "LogMessage", "Step" } }),
                new KeyValuePair<FunctionActor, Dictionary<string, object>>(new RepeatActor(device), new Dictionary<string, object> { { "RepeatCount", 3 }, { "NameTag", "Loop" } }),
            };

            var details = new List<string>();
            // Each step is invoked once, in list order; nothing jumps back for the repeat, so
            // "Step" is logged only once. Invoke gets a clone, and the details are read from the
            // original parameters. Worked outcome: 250 ms shows as "00:00.250", the repeat as
            // "Loop:3", and the name tag gives an empty string.
            foreach (var step in sequence)
            {
                FunctionParameters parameters = step.Key.CreateParameter();
                Assert.True(parameters.PopulateFromCollection(step.Value));
                Assert.True(step.Key.VerifyParameters(parameters));
                Assert.True(step.Key.Invoke(parameters.Clone(), logger));
                details.Add(parameters.GetDetails(null));
            }

            Assert.Equal(new[] { "32000001 header Start", "32000001 entry Waiting", "32000001 comment Step" }, logger.Entries);
            Assert.Equal(new[] { "", "Start", "00:00.250", "Step", "Loop:3" }, details);
        }

        [Fact]
        public void DigitalOutputPulse_EditorHasPortStateAndDuration()
        {
            // With 4 as the last argument the editor offers three definitions. With 1 the port
            // definition is left out, as the last assertion shows.
            var pulse = new DigitalOutput2Actor((IGenericDeviceCLI)null, 1, 4);
            var parameters = (DigitalOutput2ActorParameters)pulse.CreateParameter();
            parameters.TimerDurationMS = 20000;
            string feedback = null;

            Assert.Equal(new[] { "I/O Port", "I/O Port state", "Duration (ms)" }, pulse.FunctionDefinitions.Select(definition => definition.Name));
            // 20000 ms is above MaxTimedDurationMS. Validating with the flag set writes the
            // maximum back into the parameters and reports ModifiedValid.
            Assert.Equal(FunctionParameterDefinition.ValidationResult.ModifiedValid, pulse.FunctionDefinitions[2].ValidateParameter(parameters, true, ref feedback));
            Assert.Equal(TimedFunctionParameters.MaxTimedDurationMS, parameters.TimerDurationMS);
            Assert.Equal(new[] { "I/O Port state", "Duration (ms)" }, new DigitalOutput2Actor((IGenericDeviceCLI)null, 1, 1).FunctionDefinitions.Select(definition => definition.Name));
        }

        [Fact]
        public void RepeatCount_OutOfRange_FailsVerifyAndIsClampedByItsDefinition()
        {
            var repeat = new RepeatActor(new TestDevice("32000002"));
            var parameters = (RepeatFunctionParameters)repeat.CreateParameter();
            parameters.RepeatCount = 5000;
            string feedback = null;

            // A repeat count of 5000 fails verification. The definition's validation clamps it to
            // 1000, and after that verification passes.
            Assert.False(repeat.VerifyParameters(parameters));
            Assert.Equal(FunctionParameterDefinition.ValidationResult.ModifiedValid, repeat.FunctionDefinitions[0].ValidateParameter(parameters, true, ref feedback));
            Assert.Equal(1000, parameters.RepeatCount);
            Assert.True(repeat.VerifyParameters(parameters));
        }
    }
}
