/*
 * Exercises the Kinesis application's device collection, device model, options dialog and event
 * log against devices listed in a temporary file that the MOTIONCONTROL_DEVICES_FILE environment
 * variable points to. Each test writes its serial numbers with ListDevices, then has
 * DeviceManagerCLI read the list through BuildDeviceList or CheckForConnectionChanges before it
 * touches the models. The static constructor runs DeviceManagerCLITests' static constructor and
 * creates a per-run folder that holds the device list, the saved options and the log. The class is
 * in the "NativeDevices" collection, so xUnit runs it one test at a time with the other device
 * test classes, which all rewrite the same process-wide variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Thorlabs.MotionControl.Benchtop.StepperMotorCLI;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis;
using Thorlabs.MotionControl.Kinesis.Model;
using Thorlabs.MotionControl.Kinesis.ViewModels;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels.FactoryInterfaces;
using Xunit;

namespace MotionControl.Tests
{
    /// <summary>
    /// Part 020's models on the device stand-in. DeviceModel's constructor (the permitted device
    /// types) reaches App, a WPF Application, and is not run here.
    /// </summary>
    [Collection("NativeDevices")]
    public class KinesisTests
    {
        /// <summary>
        /// A GUID makes the folder unique per process, so separate runs do not read each other's
        /// device list, options or logs.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "KinesisTests" + Guid.NewGuid().ToString("N"));

        static KinesisTests()
        {
            // The device list tests set up the settings folder that listing a device reads.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DeviceManagerCLITests).TypeHandle);
            // Created here so the folder exists before ListDevices or the settings store write
            // into it.
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// Replaces the whole list with one entry per line; callers follow it with BuildDeviceList
        /// or CheckForConnectionChanges so the new list is read.
        /// </summary>
        private static void ListDevices(params string[] lines)
        {
            string path = Path.Combine(Folder, "devices.txt");
            File.WriteAllLines(path, lines);
            // The variable is process-wide, so it also redirects every other test class that reads
            // it until one of them sets it again.
            Environment.SetEnvironmentVariable("MOTIONCONTROL_DEVICES_FILE", path);
        }

        /// <summary>
        /// A minimal core device that reports OK communications and a single-device type; Connect
        /// calls the base ConnectDevice directly, which produces the "Device connected" event the
        /// logging test looks for.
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
        /// Records how the options dialog was closed: true after CloseDialog, false after
        /// CancelDialog, and null if neither was called.
        /// </summary>
        private class Dialog : IDialogCloseFactory
        {
            public bool? Result;

            public void CloseDialog() => Result = true;

            public void CancelDialog() => Result = false;
        }

        [Fact]
        public void DeviceScan_InsertsTheDevicesThatAppeared()
        {
            ListDevices("83020001", "45020002");
            // CheckForConnectionChanges pairs each serial with a flag; keeping the true entries
            // gives the devices that appeared, here both listed serials.
            List<string> added = DeviceManagerCLI.CheckForConnectionChanges().Where(item => item.Value).Select(item => item.Key).ToList();
            var devices = new DevicesCollection();

            // After this call both serials are in the collection, as the next assertion shows; a
            // fresh collection has nothing to reconnect.
            DevicesCollection.ReconnectInfo reconnect = devices.GetReconnectInfo(added);

            Assert.Equal(new[] { "45020002", "83020001" }, devices.AllDevices.OrderBy(item => item));
            // The type id is the serial's first two digits: 83020001 gives 83 and 45020002 gives
            // 45.
            Assert.Equal(83UL, devices.GetDeviceInfo("83020001").GetTypeID());
            Assert.Equal(45UL, devices.GetDeviceInfo("45020002").GetTypeID());
            Assert.Empty(reconnect._reconnectDevices);
            // A serial already present is refused, and the wakeup time comes back as 0.
            Assert.False(devices.AddDevice("83020001", out short wakeupTime));
            Assert.Equal(0, wakeupTime);
        }

        [Fact]
        public void ConnectDevice_GivesAMultiChannelControllerItsChannels()
        {
            // The 3 after the serial matches the three channels, 1 to 3, that the assertions below
            // expect.
            ListDevices("70020003 3 motor");
            DeviceManagerCLI.BuildDeviceList();
            BenchtopStepperMotor.RegisterDevice();
            // Made without its constructor, which registers the UI libraries beside App's exe.
            var model = (DeviceModel)FormatterServices.GetUninitializedObject(typeof(DeviceModel));
            // The object never ran its constructor, so its finalizer is suppressed and cannot run
            // over fields that were never set up.
            GC.SuppressFinalize(model);
            // ConnectDevice and the indexer work on this dictionary, which would otherwise still
            // be null in the uninitialized model.
            typeof(DeviceModel).GetField("_devices", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, new Dictionary<string, GenericDeviceHolder>());

            Assert.True(model.ConnectDevice("70020003"));
            GenericDeviceHolder holder = model["70020003"];
            Assert.Equal(new short[] { 1, 2, 3 }, holder.Channels.OrderBy(channel => channel));
            Assert.All(holder.Channels, channel => Assert.True(holder[channel].IsDeviceAvailable));
            model.CloseDevice("70020003");
        }

        [Fact]
        public void DeviceList_KeepsEachChannelOnce()
        {
            var devices = new DevicesCollection();
            var channel1 = new DeviceReference(50, "50020003", 1);
            // Built from channel1 with channel number 2, so both references carry serial 50020003.
            var channel2 = new DeviceReference(channel1, 2);

            Assert.True(devices.AddDevice(channel1));
            Assert.True(devices.AddDevice(channel2));
            // A new object with the same type, serial and channel counts as a duplicate and is
            // refused.
            Assert.False(devices.AddDevice(new DeviceReference(50, "50020003", 1)));

            Assert.Equal(new short[] { 1, 2 }, devices.GetChannels("50020003"));
            Assert.True(devices.RemoveDevice(channel1));
            // The serial stays known while any of its channels remains; only after channel 2 is
            // removed as well does DoesNotExist return true.
            Assert.False(devices.DoesNotExist("50020003"));
            Assert.True(devices.RemoveDevice(channel2));
            Assert.True(devices.DoesNotExist("50020003"));
        }

        /// <summary>
        /// The dialog runs on an empty device list: a device's options view model names
        /// DeviceReferenceViewModel, whose image is a WPF type.
        /// </summary>
        [Fact]
        public void Options_SavedAndLoadedBack()
        {
            UserSettings.InitializeSettings(Path.Combine(Folder, "Kinesis"));
            var config = new AppConfig();
            config.Load();
            // Set before the dialog opens; the dialog never edits it, yet it must survive the save
            // made by OK.
            config.DeviceSettings("45020004").GroupChannels = true;
            var dialog = new Dialog();
            var viewModel = new OptionsViewModel(config, new OptionsModel()) { DialogCloseFactory = dialog };

            viewModel.LoadAllDevicesOnStart = true;
            viewModel.NewDeviceTarget = AppConfig.OpenNewDeviceTargets.AlwaysMinimize;
            // OK copies the dialog's values into config, saves them and closes the dialog through
            // the Dialog class.
            viewModel.ClickOKCommand.Execute(null);

            Assert.True(dialog.Result);
            Assert.True(config.LoadAllDevicesOnStart);
            // Reinitialized before a fresh AppConfig loads, so the values checked below come from
            // what was saved.
            UserSettings.InitializeSettings(Path.Combine(Folder, "Kinesis"));
            var loaded = new AppConfig();
            loaded.Load();
            Assert.True(loaded.LoadAllDevicesOnStart);
            Assert.Equal(AppConfig.OpenNewDeviceTargets.AlwaysMinimize, loaded.OpenNewDeviceTarget);
            Assert.True(loaded.DeviceSettings("45020004").GroupChannels);
            // A serial and channel never configured give default settings, in which DisplayFull is
            // false.
            Assert.False(loaded.DeviceSettings("45020005", 2).DisplayFull);
        }

        [Fact]
        public void LoggedDeviceEvent_ReachesTheLoggerTheHistoryShows()
        {
            ListDevices("31020005");
            DeviceManagerCLI.BuildDeviceList();
            var received = new List<EventLoggerEntry>();
            // Collects every entry of each change notice; the handler is removed in finally so
            // later tests' events do not reach this list.
            EventHandler<EventListChangeEventArgs> handler = (sender, args) => received.AddRange(args.EventList);
            EventLogManager.DefaultLogger.EventListChanged += handler;
            try
            {
                using (new LogManager(Folder))
                {
                    // Turns on the Information category; SetMasks(0, 0) in finally turns logging
                    // off again even if connecting throws.
                    LogCollector.StartLogging((uint)LoggingCatagoryCLI.Information, 0);
                    new TestDevice("31020005").Connect("31020005");
                }
            }
            finally
            {
                EventLogManager.DefaultLogger.EventListChanged -= handler;
                LogCollector.SetMasks(0, 0);
            }

            // Exactly one entry has the serial as its event id; entries with other ids are
            // allowed.
            EventLoggerEntry entry = Assert.Single(received, item => item.EventID == "31020005");
            Assert.Equal("Device connected", entry.Description);
            Assert.Equal(EventCatagory.Information, entry.Type);
        }
    }
}
