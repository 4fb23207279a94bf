/*
 * Finds attached HID input devices, keeps one of them selected, and runs two background threads
 * that read and process its input while polling is on. RefreshDeviceList enumerates and filters
 * the devices, keeps one per product name, loads or creates each one's configuration and then
 * reselects a device. SelectDevice opens that device and gathers its buttons, analog values and
 * hat buttons into one control list. ConnectMappings and DisconnectMappings walk that list to
 * attach or detach the actions named in the device's selected map. StartController runs refresh,
 * mapping and polling in that order, and the selected device reaches the threads through a
 * lock-guarded holder.
 */
namespace Thorlabs.MotionControl.Joystick.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    using HidInput;

    using Tools.Logging;

    using Configuration;

    using ActionManager;
    using System.Globalization;

    /// <summary>
    /// Manage a collection of HID Devices
    /// </summary>
    public class HidDeviceManager
    {
        /// <summary>
        /// Shown as SelectedDeviceName whenever no device is selected, including before the first
        /// refresh.
        /// </summary>
        public static readonly string BlankName = "None";
        /// <summary>
        /// Keyed by product name with one device per name; stays null until the first refresh,
        /// which is why HasDevices and CleanUpDevices check for null.
        /// </summary>
        private Dictionary<string, IHidDevice> _deviceList;
        /// <summary>
        /// Runs PollDevices; the thread clears this field itself when it ends, and the loop also
        /// stops once the field no longer refers to it.
        /// </summary>
        private Thread _pollingThread;
        /// <summary>
        /// Runs UpdateDevices, which sets this field back to null as it ends.
        /// </summary>
        private Thread _updateThread;
        /// <summary>
        /// Shared stop flag for both threads; setting it false makes each loop end on its next
        /// check, and IsRunning reports it.
        /// </summary>
        private bool _polling;
        private static HidDeviceManager _instance;
        private static readonly object _instanceLock = new object();

        /// <summary>
        /// Raised with the current polling flag and selected device name after StartPolling and
        /// after StopPolling.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> StateChangeUpdate;

        /// <summary>
        /// Longest string MakeShortName returns unchanged, and also the length of a shortened
        /// result including its "..." suffix.
        /// </summary>
        const int _shortNameLength = 50;
        /// <summary>
        /// Every control of the selected device, used by the mapping methods; SelectDevice replaces
        /// it, and an empty list means no control gets an action.
        /// </summary>
        private List<HidControlBase> _allControls = new List<HidControlBase>();

        /// <summary>
        /// Class used to hold the currently selected device in a thread-safe manner
        /// </summary>
        private class SelectedDeviceHolder
        {
            /// <summary>
            /// Read by both worker threads on every loop pass while other callers replace it, so
            /// each access goes through the lock below.
            /// </summary>
            private IHidDevice _selectedDevice;
            private readonly object _lockObject = new object();

            public SelectedDeviceHolder()
            {
                _selectedDevice = null;
            }

            public IHidDevice GetDevice()
            {
                lock (_lockObject)
                {
                    return _selectedDevice;
                }
            }

            public void SetDevice(IHidDevice device)
            {
                lock (_lockObject)
                {
                    _selectedDevice = device;
                }
            }
        }

        /// <summary>
        /// The only path by which the worker threads see which device to read.
        /// </summary>
        private readonly SelectedDeviceHolder _selectedDevice = new SelectedDeviceHolder();

        /// <summary>
        /// Carries whether polling is on after the change and the name of the selected device.
        /// </summary>
        public class StateChangeEventArgs : EventArgs
        {
            public StateChangeEventArgs(bool running, string controller)
            {
                Running = running;
                Controller = controller;
            }
            public bool Running { get; private set; }
            public string Controller { get; private set; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HidDeviceManager" /> class.
        /// </summary>
        private HidDeviceManager()
        {
            // Starts at BlankName so the first refresh falls through to the remembered or first
            // device.
            SelectedDeviceName = BlankName;
            _deviceList = null;
        }

        /// <summary>
        /// Returns the singleton instance of the class
        /// </summary>
        /// <returns></returns>
        public static HidDeviceManager Instance()
        {
            // The outer check skips the lock once the instance exists; the inner check stops two
            // threads that both saw null from each creating an instance.
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                        _instance = new HidDeviceManager();
                }
            }

            return _instance;
        }

        /// <summary>
        /// Cuts long names to a fixed length. For example, a 60-character name becomes its first 47
        /// characters plus "...", giving 50 characters. Null, empty or names of 50 characters or
        /// fewer are returned as they are.
        /// </summary>
        public static string MakeShortName(string longString)
        {
            if (string.IsNullOrEmpty(longString) || longString.Length <= _shortNameLength)
            {
                return longString;
            }
            return longString.Substring(0, _shortNameLength-3) + "...";
        }

        /// <summary>
        /// Returns true only when the refresh succeeds and at least one device is found, in which
        /// case mappings are attached before the threads start. Any exception is shown in a message
        /// box and then rethrown to the caller.
        /// </summary>
        public bool StartController()
        {
            try
            {
                if (RefreshDeviceList())
                {
                    ConnectMappings();
                    StartPolling();
                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Exception");
                throw;
            }

            return false;
        }

        /// <summary>
        /// Polling stops before the mappings are detached, so the threads are no longer feeding
        /// control states while the actions are removed.
        /// </summary>
        public void StopController()
        {
            StopPolling();
            DisconnectMappings();
        }

        /// <summary>
        /// Gets a value indicating whether the device manager is polling and updating the HID devices
        /// </summary>
        public bool IsRunning { get { return _polling; } }

        /// <summary>
        /// Each thread is created only if its field is null, so calling this while running starts
        /// no second copy but still raises StateChangeUpdate.
        /// </summary>
        internal void StartPolling()
        {
            if (null == _pollingThread)
            {
                _polling = true;
                _pollingThread = new Thread(PollDevices);
                _pollingThread.Start();
            }

            if (null == _updateThread)
            {
                _polling = true;
                _updateThread = new Thread(UpdateDevices);
                _updateThread.Start();
            }

            if (StateChangeUpdate != null)
            {
                StateChangeUpdate(this, new StateChangeEventArgs(_polling, SelectedDeviceName));
            }
        }

        /// <summary>
        /// Clears the flag and waits up to one second for each thread. If the polling thread is
        /// still alive after its wait, every device is closed with forceClose set to true. The
        /// fields are then set to null whether or not the threads ended, and StateChangeUpdate
        /// reports the new state.
        /// </summary>
        internal void StopPolling()
        {
            // Each thread clears its own field as it ends, so each field is read once here.
            Thread pollingThread = _pollingThread;
            Thread updateThread = _updateThread;
            if (null != pollingThread)
            {
                _polling = false;

                if (pollingThread.IsAlive)
                {
                    try
                    {
                        // A false return from Join is not treated as an error here; the IsAlive
                        // check that follows decides what happens.
                        pollingThread.Join(1000);
                        if (pollingThread.IsAlive)
                        {
                            CleanUpDevices(true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Setting the field to null also ends the loop in PollDevices, whose condition
                // requires the field to refer to the running thread.
                _pollingThread = null;
            }
            if (null != updateThread)
            {
                _polling = false;
                if (updateThread.IsAlive)
                {
                    updateThread.Join(1000);
                }
                _updateThread = null;
            }

            if (StateChangeUpdate != null)
            {
                StateChangeUpdate(this, new StateChangeEventArgs(_polling, SelectedDeviceName));
            }
        }

        /// <summary>
        /// Calls ProcessDeviceStates on the selected device about every 100 ms while polling is on;
        /// the sleep sits inside the null check, so it applies only while a device is selected.
        /// </summary>
        private void UpdateDevices()
        {
            while (_polling)
            {
                HidDevice device = _selectedDevice.GetDevice() as HidDevice;
                if (null != device)
                {
                    device.ProcessDeviceStates();
                    Thread.Sleep(100);
                }
            }
            // Clears its own field so that a later StartPolling creates a new update thread.
            _updateThread = null;
        }

        /// <summary>
        /// Reads the selected device's state again and again with no sleep between reads; the
        /// device is fetched on each pass, so a new selection takes effect on the next read.
        /// </summary>
        private void PollDevices()
        {
            // The thread check ends this loop once StopPolling has set the field to null, even if
            // a later start has set the flag true again.
            while (_polling && _pollingThread == Thread.CurrentThread)
            {
                HidDevice device = _selectedDevice.GetDevice() as HidDevice;
                if (null != device)
                {
                    device.ReadDeviceStates();
                }
            }
            // Clears the field only if it still refers to this thread, so a newer polling thread
            // stored there is kept.
            Interlocked.CompareExchange(ref _pollingThread, null, Thread.CurrentThread);
        }

        /// <summary>
        /// Accepts only devices whose capability usage is 1, 4 or 5. These are the controller
        /// usages that the stock name tables in HidButton and HidNumericBase are keyed by.
        /// </summary>
        internal bool RefreshDeviceList()
        {
            if (RefreshDeviceList(new List<int> { 1, 4, 5 }))
            {
                return HasDevices();
            }
            return false;
        }

        /// <summary>
        /// Does the _deviceList contain any items?
        /// </summary>
        /// <returns>True if the _deviceList is not null and contains item </returns>
        public bool HasDevices()
        {
            return ((_deviceList != null) && (_deviceList.Count > 0));
        }

        /// <summary>
        /// Returns true when enumeration and configuration succeed, even if no device was found.
        /// Any exception is logged, clears the selected device and returns false. A null
        /// permittedDevices list accepts every device.
        /// </summary>
        private bool RefreshDeviceList(List<int> permittedDevices)
        {
            try
            {
                HidConfigManager configManager = HidConfigManager.Instance();
                // Devices from the previous list are deactivated and closed before the dictionary
                // is replaced.
                CleanUpDevices(false);
                _selectedDevice.SetDevice(null);
                List<IHidDevice> devices = HidDevices.Enumerate().Where(device => (permittedDevices == null || permittedDevices.Contains(device.Capabilities.Usage))).ToList();
                // Devices that share a product name fall into one group, and only the first of
                // each group is kept, because the dictionary key is the product name.
                var grps = devices.GroupBy(device => device.Product);
                _deviceList = grps.ToDictionary(
                    group => group.Key,
                    group => group.First());

                // Every enumerated device is logged, including those dropped as duplicates.
                foreach (IHidDevice device in devices)
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(101),
                        string.Format(CultureInfo.CurrentCulture, "HID Device Found {0} - {1}", device.Product, device.Description), null);
                }

                // read configs for each device
                foreach (IHidDevice hidDevice in _deviceList.Values)
                {
                    // Products that already have a stored configuration are loaded from it. Other
                    // products get the default calibration, which is then stored for them.
                    if (configManager.DeviceExists(hidDevice.Product))
                    {
                        configManager.ReadDevice(hidDevice);
                    }
                    else
                    {
                        configManager.ReadDefaultCalibration(hidDevice);
                        configManager.StoreDevice(hidDevice, false);
                    }
                }
                // If we already have a device name, then reselect,
                //   otherwise, check for a remembered one and select that
                //   otherwise, select the first one
                if (!string.IsNullOrEmpty(SelectedDeviceName) && DeviceList.Keys.Contains(SelectedDeviceName))
                {
                    // SelectDevice stops polling if it is on and does not restart it;
                    // StartController starts polling after the refresh.
                    SelectDevice(SelectedDeviceName);
                    configManager.SelectedDevice = SelectedDeviceName;
                }
                else
                {
                    // With no current name in the list, the name remembered in the configuration
                    // is tried first, then the first device in the dictionary.
                    if (_deviceList.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(configManager.SelectedDevice) && _deviceList.Keys.Contains(configManager.SelectedDevice))
                        {
                            SelectDevice(configManager.SelectedDevice);
                        }
                        else
                        {
                            SelectDevice(_deviceList.First().Key);
                            configManager.SelectedDevice = SelectedDeviceName;
                        }
                    }
                    else
                    {
                        // No devices: SelectDevice(null) sets BlankName and empties the control
                        // lists.
                        SelectDevice(null);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(100), "HID Manager",
                    exception);
                _selectedDevice.SetDevice(null);
            }
            return false;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, and is null before the first refresh.
        /// </summary>
        internal Dictionary<string, IHidDevice> DeviceList
        {
            get
            {
                return _deviceList;
            }
        }

        /// <summary>
        /// Gets the name of the selected (active) device
        /// </summary>
        /// <value>
        /// The name of the selected device.
        /// </value>
        public string SelectedDeviceName { get; private set; }

        /// <summary>
        /// Cleans up items connected to the device
        /// </summary>
        private void CleanUpDevices(bool forceClose)
        {
            // Called before each refresh and selection; it does nothing until a device list
            // exists.
            if (_deviceList == null)
            {
                return;
            }
            foreach (IHidDevice device in _deviceList.Values)
            {
                device.IsActive = false;
                if (device.IsOpen)
                {
                    // forceClose is true only from StopPolling, when the polling thread has not
                    // ended after its wait.
                    device.CloseDevice(forceClose);
                }
            }
        }

        /// <summary>
        /// Returns false and resets everything to empty when the name is null, empty or not a key
        /// of the current list. Otherwise it opens that device, rebuilds the control lists from it
        /// and records the name in the configuration.
        /// </summary>
        internal bool SelectDevice(string deviceName)
        {
            // Stopping first keeps the worker threads from reading a device while it is being
            // closed or replaced.
            if (IsRunning)
            {
                StopPolling();
            }
            CleanUpDevices(false);

            if (string.IsNullOrEmpty(deviceName) || !(_deviceList.Keys.Contains(deviceName)))
            {
                SelectedDeviceName = BlankName;
                _selectedDevice.SetDevice(null);
                Buttons = new List<HidButton>();
                Values = new List<HidNumericBase>();
                HatButtons = new List<HidHatButton>();
                _allControls = new List<HidControlBase>();
                return false;
            }

            CleanUpDevices(false);
            SelectedDeviceName = deviceName;
            _selectedDevice.SetDevice(_deviceList[deviceName]);
            IHidDevice device = _selectedDevice.GetDevice();

            // Buttons and analog controls are read from the device's dictionaries, so their order
            // follows those dictionaries.
            Buttons = device.Buttons.Select(item => item.Value).ToList();
            Values = device.AnalogCtrls.Select(item => item.Value).ToList();
            // Each hat control exposes several hat buttons; they are flattened into one list so
            // each can be mapped on its own.
            HatButtons = device.AnalogCtrls.Values.OfType<HidHat>().Aggregate(new List<HidHatButton>(), (list, item) => list.Concat(item.Buttons).ToList());
            // Union drops duplicate entries, so a control present in two lists appears once in the
            // list that the mapping methods walk.
            _allControls = Buttons.Union<HidControlBase>(Values).Union(HatButtons).ToList();

            device.IsActive = true;
            device.OpenDevice();

            // Stored so that a later refresh can reselect this device after the device list has
            // been rebuilt.
            HidConfigManager.Instance().SelectedDevice = SelectedDeviceName;
            return true;
        }

        /// <summary>
        /// Finds the selected device in the configuration, then its selected map name, then the map
        /// from control name to action name. Each control whose name has an entry and whose action
        /// is found gets that action attached. Attach succeeds only on a control with no action
        /// yet, so running this twice changes nothing.
        /// </summary>
        internal void ConnectMappings()
        {
            string deviceName = HidConfigManager.Instance().SelectedDevice;
            string mapName = HidConfigManager.Instance().GetSelectedMap(deviceName);
            Dictionary<string, string> map = HidConnectionManager.Instance().GetSelectedMap(deviceName, mapName);

            if (map != null)
            {
                HidActionManager hidActionManager = HidActionManager.Instance();

                foreach (HidControlBase item in _allControls)
                {
                    // Controls the map does not name keep whatever action they already have.
                    string target = map.ContainsKey(item.Name) ? map[item.Name] : null;
                    if (null != target)
                    {
                        HidActionMapItem actionMapItem = hidActionManager.FindAction(target);
                        if (null != actionMapItem)
                        {
                            item.Attach(actionMapItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches only mapped actions whose names start with target, compared ordinally. For
        /// example, target "Stage" matches "Stage" and "StageX" but not "XStage". An empty target
        /// matches every name, the same as the overload with no argument.
        /// </summary>
        public void ConnectMappings(string target)
        {
            string deviceName = HidConfigManager.Instance().SelectedDevice;
            string mapName = HidConfigManager.Instance().GetSelectedMap(deviceName);
            Dictionary<string, string> map = HidConnectionManager.Instance().GetSelectedMap(deviceName, mapName);

            if (map != null)
            {
                var hidActionManager = HidActionManager.Instance();

                foreach (HidControlBase item in _allControls)
                {
                    string mapTarget = map.ContainsKey(item.Name) ? map[item.Name] : null;
                    if (null != mapTarget && mapTarget.IndexOf(target, StringComparison.Ordinal) == 0)
                    {
                        HidActionMapItem actionMapItem = hidActionManager.FindAction(mapTarget);
                        if (null != actionMapItem)
                        {
                            item.Attach(actionMapItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ConnectMappings. Detach clears a control's action only when its UniqueKey
        /// matches the one found for the mapped name.
        /// </summary>
        internal void DisconnectMappings()
        {
            string deviceName = HidConfigManager.Instance().SelectedDevice;
            string mapName = HidConfigManager.Instance().GetSelectedMap(deviceName);
            Dictionary<string, string> map = HidConnectionManager.Instance().GetSelectedMap(deviceName, mapName);

            if (map != null)
            {
                var hidActionManager = HidActionManager.Instance();

                foreach (HidControlBase item in _allControls)
                {
                    string target = map.ContainsKey(item.Name) ? map[item.Name] : null;
                    if (null != target)
                    {
                        HidActionMapItem actionMapItem = hidActionManager.FindAction(target);
                        if (null != actionMapItem)
                        {
                            item.Detach(actionMapItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches only mapped actions whose names start with target, using the same ordinal
        /// prefix test as ConnectMappings(string).
        /// </summary>
        public void DisconnectMappings(string target)
        {
            string deviceName = HidConfigManager.Instance().SelectedDevice;
            string mapName = HidConfigManager.Instance().GetSelectedMap(deviceName);
            Dictionary<string, string> map = HidConnectionManager.Instance().GetSelectedMap(deviceName, mapName);

            if (map != null)
            {
                var hidActionManager = HidActionManager.Instance();

                foreach (HidControlBase item in _allControls)
                {
                    string mapTarget = map.ContainsKey(item.Name) ? map[item.Name] : null;
                    if (null != mapTarget && mapTarget.IndexOf(target, StringComparison.Ordinal) == 0)
                    {
                        HidActionMapItem actionMapItem = hidActionManager.FindAction(mapTarget);
                        if (null != actionMapItem)
                        {
                            item.Detach(actionMapItem);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilt by SelectDevice, and empty after a failed or blank selection.
        /// </summary>
        internal List<HidButton> Buttons { get; private set; }

        internal List<HidNumericBase> Values { get; private set; }
        internal List<HidHatButton> HatButtons { get; private set; }
    }
}
