/*
 * Tests joystick HID configuration and action binding, graph point filtering and axis ranging,
 * event-log source ids and the generic data logger. The joystick managers are shared singletons,
 * so tests use GUID-suffixed names to keep their entries apart, and any test that changes a
 * settings file or a private device list puts it back in a finally block. An in-memory IHidDevice
 * supplies one button and one analog control. The logger subclass uses minute-long timers and
 * calls its timer callbacks by reflection, so each reading is taken at a known step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Thorlabs.MotionControl.DataLogger.DataLogger;
using Thorlabs.MotionControl.DataLogger.Graphing.Model;
using Thorlabs.MotionControl.DataLogger.Graphing.ViewModels;
using Thorlabs.MotionControl.Joystick.Model;
using Thorlabs.MotionControl.Joystick.Model.ActionManager;
using Thorlabs.MotionControl.Joystick.Model.Configuration;
using Thorlabs.MotionControl.Joystick.Model.HidInput;
using Thorlabs.MotionControl.Joystick.ViewModels;
using Thorlabs.MotionControl.Tools.WPF.UI.ViewModels;
using Xunit;
using Point = System.Windows.Point;

namespace MotionControl.Tests
{
    public class WpfBaseTests
    {
        /// <summary>
        /// In-memory IHidDevice that never opens and has no handle. It holds button 1 and analog
        /// control 48, and its Product also serves as Description and DevicePath, so stored
        /// configuration is keyed by the product string.
        /// </summary>
        private class FakeHid : IHidDevice
        {
            public FakeHid(string product)
            {
                Product = product;
                Buttons = new Dictionary<short, HidButton> { { 1, new HidButton(4, 1, 0) } };
                AnalogCtrls = new Dictionary<short, HidNumericBase> { { 48, new HidAnalog(4, 1, 48, 1, 0, 1023, 10, 0, 1023) } };
            }

            /// <summary>
            /// The cast throws if a test replaces entry 48 with a control that is not a HidAnalog.
            /// </summary>
            public HidAnalog Axis => (HidAnalog)AnalogCtrls[48];
            public IntPtr Handle => IntPtr.Zero;
            public bool IsOpen => false;
            public bool IsConnected => true;
            public string Description => Product;
            public string Product { get; }
            public int Usage => 4;
            public int UsagePage => 1;
            public bool IsActive { get; set; }
            public HidDeviceCapabilities Capabilities => null;
            public HidDeviceAttributes Attributes => null;
            public Dictionary<short, HidButton> Buttons { get; }
            public Dictionary<short, HidNumericBase> AnalogCtrls { get; }
            public string DevicePath => Product;
            public bool MonitorDeviceEvents => false;
            public void OpenDevice() { }
            public void CloseDevice(bool forceClose) { }
        }

        /// <summary>
        /// Counts RebuildOutput calls. The event-log test expects four rebuilds after four property
        /// assignments in filter-item initializers, which is one rebuild per assignment.
        /// </summary>
        private class FilterOwner : IEventLogDisplayFilterOwner
        {
            public int Rebuilds;
            public bool RebuildOutput() { Rebuilds++; return true; }
        }

        /// <summary>
        /// Passing true lets Activator call the non-public constructor, so the result is a new
        /// manager that loads settings again instead of the shared Instance().
        /// </summary>
        private static HidConfigManager FreshConfigManager() => (HidConfigManager)Activator.CreateInstance(typeof(HidConfigManager), true);

        /// <summary>
        /// Uses each value's position as X, so Points(3, 5) gives (0,3) and (1,5).
        /// </summary>
        private static List<Point> Points(params double[] ys) => ys.Select((y, i) => new Point(i, y)).ToList();

        [Fact]
        public void Joystick_ConfigurationIsSavedAndLoadedBack()
        {
            // A unique product keeps this entry from matching devices stored by other tests or
            // earlier runs.
            string product = "Test Stick " + Guid.NewGuid().ToString("N");
            var stored = new FakeHid(product);
            stored.Axis.SetCalibrationValues(-100, 100, 0, 3, 5, true, 0, null);
            HidConfigManager manager = HidConfigManager.Instance();
            manager.StoreDevice(stored, true);
            manager.SelectedDevice = product;
            Assert.True(manager.SaveConfiguration());

            // Reading through a separately constructed manager shows that the calibration came
            // back from the saved configuration and not from the shared instance's memory.
            HidConfigManager reloaded = FreshConfigManager();
            var fresh = new FakeHid(product);
            // ReadDevice matches on product and writes the stored calibration into the new
            // device's axis, which starts uncalibrated.
            Assert.True(reloaded.ReadDevice(fresh));
            Assert.Equal(product, reloaded.SelectedDevice);
            Assert.Equal(-100, fresh.Axis.MinValue);
            Assert.Equal(100, fresh.Axis.MaxValue);
            Assert.Equal(3, fresh.Axis.DeadZone);
            Assert.True(fresh.Axis.InvertSense);
        }

        [Fact]
        public void Joystick_UnknownDeviceIsNotReadAndKnownProductsGetDefaultCalibration()
        {
            // A product with no stored entry makes ReadDevice return false.
            Assert.False(FreshConfigManager().ReadDevice(new FakeHid("Never Stored " + Guid.NewGuid())));

            // This product name gets built-in defaults. Its extra control 56 is remapped to -7..7,
            // while control 48 keeps a minimum of 0.
            var shuttle = new FakeHid("ShuttleXpress");
            shuttle.AnalogCtrls[56] = new HidAnalog(4, 1, 56, 2, 0, 255, 8, 0, 255);
            Assert.True(HidConfigManager.Instance().ReadDefaultCalibration(shuttle));
            var jog = (HidAnalog)shuttle.AnalogCtrls[56];
            Assert.Equal(-7, jog.MinValue);
            Assert.Equal(7, jog.MaxValue);
            Assert.Equal(0, shuttle.Axis.MinValue);
        }

        [Fact]
        public void Joystick_UnreadableFileIsCleanedOfNullCharacterReferences()
        {
            // The test uses the real settings file, so its previous contents are captured and
            // restored afterwards.
            string path = HidUtilities.SettingPath("HID Controller Configuration.xml", HidUtilities.ApplicationName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                // The &#x0; reference is not allowed in XML 1.0. The expected "Pad;" shows that
                // the reference is stripped down to its trailing semicolon and the file is still
                // read.
                File.WriteAllText(path, "<?xml version=\"1.0\"?><Configuration><SelectedDevice>Pad&#x0;</SelectedDevice><Devices /></Configuration>");
                Assert.Equal("Pad;", FreshConfigManager().SelectedDevice);
            }
            finally
            {
                // Either puts back the user's file or removes the one the test created.
                if (saved != null) File.WriteAllText(path, saved); else File.Delete(path);
            }
        }

        [Fact]
        public void Joystick_ActionMapAppliedToButtonFiresAction()
        {
            int fired = 0;
            string target = "Stage " + Guid.NewGuid().ToString("N");
            HidActionManager actions = HidActionManager.Instance();
            // The lambda counts each invocation and returns true.
            actions.AddAction(new FireAction(target, "Home", () => ++fired > 0));
            var button = new HidButton(4, 1, 0);
            // The map stored for "Pad"/"Map 1" links the button name to the action's unique key.
            // FindAction later resolves that key back to the registered action.
            HidConnectionManager.Instance().UpdateMap("Pad", "Map 1", new Dictionary<string, string> { { button.Name, HidActionMapItem.MakeUniqueKey(target, "Home") } });

            Dictionary<string, string> map = HidConnectionManager.Instance().GetSelectedMap("Pad", "Map 1");
            Assert.True(button.Attach(actions.FindAction(map[button.Name])));
            // Three state changes (press, release, press) give two fires, so a FireAction runs
            // only when the state becomes true.
            button.State = true;
            button.State = false;
            button.State = true;

            Assert.Equal(2, fired);
        }

        [Fact]
        public void Joystick_ControlHoldsOneActionAndPressActionsSeeRelease()
        {
            var states = new List<bool>();
            // A PressAction receives each state change as its argument, releases included.
            var press = new PressAction("Stage", "Jog " + Guid.NewGuid(), s => { states.Add(s); return true; });
            var button = new HidButton(4, 2, 1);
            Assert.True(button.Attach(press));
            // Attach fails while another action is bound, because a control holds one action at a
            // time.
            Assert.False(button.Attach(new FireAction("Stage", "Other", () => true)));
            button.State = true;
            button.State = false;
            // A new PressAction that only shares the ActionKey detaches the original, so Detach
            // matches by key. After that, the next press records nothing.
            Assert.True(button.Detach(new PressAction("Stage", press.ActionKey, s => true)));
            button.State = true;

            Assert.Equal(new[] { true, false }, states);
            // The test expects FromUniqueKey to return null for a key without a separator. In the
            // stored binding below, "+" splits the target from the action.
            Assert.Null(HidActionMapItem.FromUniqueKey("NoSeparator"));
            // The test expects "Disabled" to be the first target listed.
            Assert.Equal("Disabled", HidActionManager.Instance().GetTargets(null)[0]);
        }

        [Fact]
        public void Joystick_UnresolvedStoredBindingKeepsItsActionAndIsSavedBackUnchanged()
        {
            string product = "Pad " + Guid.NewGuid().ToString("N");
            var device = new FakeHid(product);
            string buttonName = device.Buttons[1].Name;
            // The binding names a target and action that no registered action matches.
            HidConnectionManager.Instance().UpdateMap(product, "Map 1", new Dictionary<string, string> { { buttonName, "SomeTarget+SomeAction" } });
            HidDeviceManager manager = HidDeviceManager.Instance();
            // The device list is read from the HID driver, which is not here.
            FieldInfo deviceList = typeof(HidDeviceManager).GetField("_deviceList", BindingFlags.NonPublic | BindingFlags.Instance);
            // A single-device dictionary is injected so the view model lists this product.
            deviceList.SetValue(manager, new Dictionary<string, IHidDevice> { { product, device } });
            try
            {
                var viewModel = new HidDeviceManagerViewModel();
                viewModel.SelectedDevice = viewModel.DeviceCollection[product];
                // The unresolved key is still split into target and action for display.
                Assert.Equal("SomeTarget", viewModel.Buttons[0].Target);
                Assert.Equal("SomeAction", viewModel.Buttons[0].Action);

                viewModel.ClickSaveMapCommand.Execute(null);
                // Saving the map writes the unresolved binding back exactly as it was read.
                Assert.Equal("SomeTarget+SomeAction", HidConnectionManager.Instance().GetSelectedMap(product, "Map 1")[buttonName]);
            }
            finally
            {
                // Polling is stopped, the blank device is selected again and the list is nulled,
                // so the singleton is restored for later tests.
                manager.StopPolling();
                manager.SelectDevice(HidDeviceManager.BlankName);
                deviceList.SetValue(manager, null);
            }
        }

        [Fact]
        public void Graph_PointsAddedAreFilteredToTheLimit()
        {
            // Traced result for five points and limit 4: (0,0) and (1,2) average to (0.5,1), and
            // (2,4) and (3,6) average to (2.5,5). The fifth point does not appear in DataPoints.
            var filter = new PointDataFilter { DataLimit = 4, FilterMode = PointDataFilter.FilterModes.Filter };
            filter.AddData(Points(0, 2, 4, 6, 8));

            Assert.Equal(Points(1, 5).Select(p => p.Y), filter.DataPoints.Select(p => p.Y));
            Assert.Equal(new[] { 0.5, 2.5 }, filter.DataPoints.Select(p => p.X));
        }

        [Fact]
        public void Graph_TakeLastKeepsNewestAndRemovalCountsRawPoints()
        {
            // TakeLast drops the oldest points and keeps the newest DataLimit points, so 1..5
            // becomes 3, 4, 5.
            var last = new PointDataFilter { DataLimit = 3, FilterMode = PointDataFilter.FilterModes.TakeLast };
            last.AddData(Points(1, 2, 3, 4, 5));
            Assert.Equal(new[] { 3.0, 4, 5 }, last.DataPoints.Select(p => p.Y));

            var averaged = new PointDataFilter { DataLimit = 2, FilterMode = PointDataFilter.FilterModes.Filter };
            // Three points under limit 2 give one filtered point. Three more give two points, and
            // removing three raw points clears them all, so RemovePoints counts input points, not
            // filtered ones.
            averaged.AddData(Points(0, 2, 4));
            Assert.Single(averaged.DataPoints);
            averaged.AddData(Points(6, 8, 10));
            Assert.Equal(2, averaged.DataPoints.Count);
            averaged.RemovePoints(3);
            Assert.Empty(averaged.DataPoints);
        }

        [Fact]
        public void Graph_RangeSnapsToDecadeStepsAndSetsGrid()
        {
            var axis = new DataAxis();
            // -3.2..33.7 becomes -4..34 with a major interval of 5. The identical second call
            // returns false because nothing changed.
            Assert.True(axis.SetLogicalRange(-3.2, 33.7));
            Assert.Equal(34, axis.MaxAxis, 6);
            Assert.Equal(-4, axis.MinAxis, 6);
            Assert.Equal(5, axis.MajorInterval, 6);
            Assert.False(axis.SetLogicalRange(-3.2, 33.7));

            // A zero-width range of 5 is widened to 4.5..5.5, which is 10% of the value either
            // side.
            Assert.True(axis.SetSpecificValues(5, 5));
            Assert.Equal(5.5, axis.MaxAxis, 6);
            Assert.Equal(4.5, axis.MinAxis, 6);
        }

        [Fact]
        public void EventLog_SourceIdsParseCompareAndFilter()
        {
            // The id with a dash is a device id whose part after the dash is V2 = 12. The "$" id
            // is flagged as a dollar id.
            var device = new EventLogItemIndex("83000001-12");
            Assert.True(device.IsDevice);
            Assert.Equal(12, device.V2);
            Assert.True(new EventLogItemIndex("$240010").IsDollarId);
            // The bare "5" sorts before "5-1", and the test expects "A7" and "B7" to be equal.
            Assert.True(new EventLogItemIndex("5").CompareTo(new EventLogItemIndex("5-1")) < 0);
            Assert.Equal(new EventLogItemIndex("A7"), new EventLogItemIndex("B7"));

            var owner = new FilterOwner();
            var between = new EventLogDisplayFilterItemBetween(owner) { LowerValue = 10, UpperValue = 20 };
            Assert.True(between.Filter(new EventLogItemIndex("15")));
            // The Between filter accepts 15 in 10..20 and rejects the non-numeric "Main".
            Assert.False(between.Filter(new EventLogItemIndex("Main")));
            var contains = new EventLogDisplayFilterItemContains(owner) { FilterValue = "Stage", StartsWith = true };
            // With StartsWith set, "My Stage" fails because it only contains "Stage".
            Assert.False(contains.Filter(new EventLogItemIndex("My Stage")));
            Assert.Equal(4, owner.Rebuilds);
        }

        // Part 043 (data logger and graphing): readings flushed at stop, streaming switch,
        // one-reading cap, axis for constant large negative data.
        private class Reading : IIndexedItem, ICloneable
        {
            public ulong Index { get; set; }
            /// <summary>
            /// MemberwiseClone makes a shallow copy, which for this single ulong field is a full
            /// copy.
            /// </summary>
            public object Clone() => MemberwiseClone();
        }

        /// <summary>
        /// Minute-long log and update intervals keep the real timers from firing during a test, so
        /// readings arrive only through Tick. Sent records the indices delivered by each
        /// DataLoggingUpdate.
        /// </summary>
        private class Logger : DataLogger<Reading>
        {
            public readonly List<ulong> Sent = new List<ulong>();

            public Logger()
            {
                MaxReadings = 100;
                LogInterval = 60000;
                UpdateInterval = 60000;
                // Events whose args are not DataLoggingDataEventArgs, or that carry no NewData,
                // add nothing.
                DataLoggingUpdate += (s, e) => Sent.AddRange((e as DataLoggingDataEventArgs)?.NewData?.Select(r => r.Index) ?? new ulong[0]);
            }

            protected override Reading GetLogItem(TimeSpan logTime) => new Reading { Index = NextIndex };
            public override Reading FromString(string[] souce, ulong id) => new Reading { Index = id };
            public override string ToOutputString(Reading item) => "R" + item.Index;
            public override string BuildHeader() => "Header";

            /// <summary>
            /// Looks up the private callback on DataLogger&lt;Reading&gt; by name and passes the
            /// logger as its one argument. A misspelt name makes GetMethod return null, and the
            /// Invoke call then throws.
            /// </summary>
            public void Tick(string callback) =>
                typeof(DataLogger<Reading>).GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { this });
        }

        [Fact]
        public void Logger_ReadingsSinceLastUpdateAreStreamedAtStopAndOnlyWhenStreaming()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Two readings are taken but no update tick runs, so StopLogging has to deliver
                // both to the event and the stream file, with the header written first.
                var streamed = new Logger { StreamDataToFile = true, StreamDataFile = Path.Combine(dir, "log.txt") };
                streamed.StartLogging(true);
                streamed.Tick("OnLogTimerCallback");
                streamed.Tick("OnLogTimerCallback");
                streamed.StopLogging();
                Assert.Equal(new ulong[] { 0, 1 }, streamed.Sent);
                Assert.Equal(new[] { "Header", "R0", "R1" }, File.ReadAllLines(streamed.StreamDataFile));

                // In Stop mode the logger halts itself on reaching two readings and still delivers
                // both.
                var capped = new Logger { MaxReadings = 2, MaxReadingMode = DataLogger.MaxReadingModes.Stop };
                capped.StartLogging(true);
                capped.Tick("OnLogTimerCallback");
                capped.Tick("OnLogTimerCallback");
                Assert.False(capped.IsRunning);
                Assert.Equal(new ulong[] { 0, 1 }, capped.Sent);

                // Streaming is off here, so the update tick sends reading 0, stopping sends
                // nothing more, and no file is created.
                var quiet = new Logger { StreamDataFile = Path.Combine(dir, "quiet.txt") };
                quiet.StartLogging(true);
                quiet.Tick("OnLogTimerCallback");
                quiet.Tick("OnUpdateTimerCallback");
                quiet.StopLogging();
                Assert.Equal(new ulong[] { 0 }, quiet.Sent);
                Assert.False(File.Exists(quiet.StreamDataFile));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Logger_KeepLatestWithOneReadingCapKeepsTheNewest()
        {
            // With a cap of one in RemoveFirst mode, reading 0 is dropped when reading 1 arrives.
            var logger = new Logger { MaxReadings = 1, MaxReadingMode = DataLogger.MaxReadingModes.RemoveFirst };
            logger.StartLogging(true);
            logger.Tick("OnLogTimerCallback");
            logger.Tick("OnLogTimerCallback");
            logger.StopLogging();
            Assert.Equal(new ulong[] { 1 }, logger.CloneData().Select(r => r.Index));
        }

        [Fact]
        public void Graph_ConstantLargeNegativeDataGetsARangeAroundIt()
        {
            var specific = new DataAxis();
            var logical = new DataAxis();
            // Running on a task with a five-second wait turns a hang into a failed test. Both axes
            // should give ±10% around -200, the same rule as the 5 case above.
            Task both = Task.Run(() => { specific.SetSpecificValues(-200, -200); logical.SetLogicalRange(-200, -200); });
            Assert.True(both.Wait(5000), "axis calculation hangs");
            Assert.Equal(-220, specific.MinAxis, 6);
            Assert.Equal(-180, specific.MaxAxis, 6);
            Assert.Equal(-220, logical.MinAxis, 6);
            Assert.Equal(-180, logical.MaxAxis, 6);
        }
    }
}
