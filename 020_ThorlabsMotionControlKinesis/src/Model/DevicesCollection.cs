using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model
{
    /// <summary>
    /// Keeps the detected serial numbers, their static info, the open device channels and the
    /// one-shot reconnect timers keyed by a per-request ID.
    /// </summary>
    public class DevicesCollection
    {
        public class ReconnectInfo
        {
            public int _uniqueID;
            public List<string> _reconnectDevices;
            public int _maxDelay;
        }

        public List<string> LoadableSerialNos { get; private set; }
        public List<string> UnloadableSerialNos { get; private set; }

        /// <summary>
        /// Minus one tells ParallelOptions to place no limit on concurrency.
        /// </summary>
        private const int MaxDegreeDegreeOfParallelism = -1;
        private Dictionary<string, IStaticDeviceInfo> _allDeviceInfos = new Dictionary<string, IStaticDeviceInfo>();
        private readonly List<DeviceReference> _deviceList = new List<DeviceReference>();
        private readonly Dictionary<int, Timer> _reconnectTimers = new Dictionary<int, Timer>();

        public List<string> AllDevices { get; private set; } = new List<string>();

        private int _uniqueIndex = 1;

        /// <summary>
        /// Initialize DevicesCollection - get list of devices and dictionary of device info
        /// </summary>
        public void Initialize()
        {
            AllDevices = DeviceModel.Instance.GetDeviceList();
            _allDeviceInfos = AllDevices.ToDictionary(item => item, item => (IStaticDeviceInfo)DeviceFactory.GetDeviceInfo(item));
        }

        /// <summary>
        /// Undertake all actions as part of closing. Should be called before application closing, 
        /// and suspending  device detection 
        /// </summary> 
        public void Disconnect()
        {
            // Removes the timers one at a time rather than with foreach, because changing a
            // Dictionary while enumerating it throws.
            while (_reconnectTimers.Count > 0)
            {
                var reconnectEntry = _reconnectTimers.First();
                reconnectEntry.Value.Dispose();
                _reconnectTimers.Remove(reconnectEntry.Key);
            }
        }

        /// <summary> 
        /// Create a timer which reconnects the specified devices 
        /// </summary> 
        /// <param name="reconnectInfo">timer reconnectInfo</param> 
        public void CreateReconnectTimer(ReconnectInfo reconnectInfo)
        {
            if (reconnectInfo._reconnectDevices.Count > 0)
            {
                var options = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeDegreeOfParallelism };
                Parallel.ForEach(reconnectInfo._reconnectDevices.Where(reconnectDevice => UnloadableSerialNos.Contains(reconnectDevice)), options,
                    reconnectDevice =>
                {
                    // Marks each device disconnected for the same period the reconnect timer
                    // waits, so the library does not act on it before the callback runs.
                    DeviceModel.Instance[reconnectDevice].CoreDevice.SetUSBConnectionState(ThorlabsConnectionManager.ConnectionStates.Disconnected, 1000 + reconnectInfo._maxDelay);
                });

                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventIdGroup.DevicesCollection), "Reconnecting Devices Timer Started");
                // A period of -1 makes the timer fire once; the delay is one second plus the
                // largest wake-up time, e.g. a 2000 wake-up gives a 3000 ms delay.
                _reconnectTimers[reconnectInfo._uniqueID] = new Timer(ReconnectTimerCallback, reconnectInfo, 1000 + reconnectInfo._maxDelay, Timeout.Infinite);
            }
        }

        private void ReconnectTimerCallback(object state)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventIdGroup.DevicesCollection), "Reconnecting Devices Timer Fired");

            var rInfo = state as ReconnectInfo;
            if (rInfo != null)
            {
                // The timer is disposed and removed first so that Disconnect cannot dispose it a
                // second time.
                if (_reconnectTimers.ContainsKey(rInfo._uniqueID))
                {
                    _reconnectTimers[rInfo._uniqueID].Dispose();
                    _reconnectTimers.Remove(rInfo._uniqueID);
                }

                foreach (var reconnectDevice in rInfo._reconnectDevices.Where(reconnectDevice => UnloadableSerialNos.Contains(reconnectDevice)))
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(EventIdGroup.DevicesCollection), "Reconnecting Devices - Reconnecting: " + reconnectDevice);
                    try
                    {
                        var deviceHolder = DeviceModel.Instance[reconnectDevice];
                        if (deviceHolder != null)
                        {
                            var timeoutDict = new Dictionary<short, int>();

                            //Disconnect device from library
                            foreach (var channel in deviceHolder.Channels)
                            {
                                timeoutDict.Add(channel, 250);
                                if (deviceHolder[channel].Device.IsConnected)
                                {
                                    deviceHolder[channel].Device.StopPolling();
                                }
                            }
                            // Polling has to stop before the connection is reset, otherwise polls
                            // would hit the device mid-reset.
                            Thread.Sleep(1000); //give time for device polling to stop before disconnecting

                            deviceHolder.CoreDevice.ResetConnection(reconnectDevice);
                            Thread.Sleep(500); //give time for device reconnect

                            foreach (var channel in deviceHolder.Channels)
                            {
                                if (deviceHolder[channel].Device.IsConnected)
                                {
                                    // Polling restarts only on channels that came back connected,
                                    // each at the 250 value stored per channel above.
                                    deviceHolder[channel].Device.StartPolling(timeoutDict[channel]);
                                }
                            }
                        }
                    }
                    catch (DeviceException ex)
                    {
                        // Only DeviceException is caught here; any other exception escapes the
                        // timer callback.
                        EventLogManager.DefaultLogger.RecordError(ex.DeviceID, "Reconnect failed", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns list of all loaded devices 
        /// </summary>
        public List<string> LoadedDevices => AllDevices.AsEnumerable().Where(DeviceModel.Instance.DeviceExists).ToList();

        /// <summary>
        /// Returns StaticDeviceInfo for specified device
        /// </summary>
        public IStaticDeviceInfo GetDeviceInfo(string serialNumber)
        {
            IStaticDeviceInfo deviceInfo = null;
            // Returns null for serial numbers that were never registered.
            _allDeviceInfos.TryGetValue(serialNumber, out deviceInfo);

            return deviceInfo;
        }

        /// <summary>
        /// Returns list of channel for specified device
        /// </summary>
        public List<short> GetChannels(string serialNumber)
        {
            return _deviceList.Where(device => device.SerialNo == serialNumber).Select(device => device.Channel).ToList();
        }

        /// <summary>
        /// Returns true if device doesn't exist
        /// </summary>
        public bool DoesNotExist(string serialNumber)
        {
            return _deviceList.All(item => item.SerialNo != serialNumber);
        }

        /// <summary>
        /// Removes all devices and device list
        /// </summary>
        public void ClearDevices()
        {
            AllDevices.Clear();
            _allDeviceInfos.Clear();
            _deviceList.Clear();
        }

        /// <summary>
        /// Closes Device
        /// </summary>
        public void CloseDevice(string serialNo)
        {
            if (DeviceModel.Instance.DeviceExists(serialNo))
            {
                DeviceModel.Instance.CloseDevice(serialNo);
                EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventIdGroup.DeviceManager), "Closed " + serialNo);
            }
        }

        /// <summary>
        /// Returns true if device is on the list
        /// </summary>
        public bool ContainsDevice(DeviceReference device)
        {
            return _deviceList.Contains(device);
        }

        /// <summary>
        /// Removes specified device from the list
        /// </summary>
        public bool RemoveDevice(DeviceReference device)
        {
            if (_deviceList.Contains(device))
            {
                _deviceList.Remove(device);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a new device to the list
        /// </summary>
        public bool AddDevice(DeviceReference device)
        {
            if (!_deviceList.Contains(device))
            {
                _deviceList.Add(device);
                return true;
            }

            return false;
        }

        public bool AddDevice(string device, out short wakeupTime)
        {
            // A serial number already known leaves the collection unchanged and reports a zero
            // wake-up time.
            if (AllDevices.Contains(device))
            {
                wakeupTime = 0;
                return false;
            }

            AllDevices.Add(device);

            if (!_allDeviceInfos.ContainsKey(device))
            {
                _allDeviceInfos.Add(device, DeviceFactory.GetDeviceInfo(device));
            }

            wakeupTime = _allDeviceInfos[device].GetWakeupTime();
            return true;
        }


        /// <summary>
        /// Returns a list of unused channels.
        /// </summary>
        public List<short> GetAvailableChannels(IStaticDeviceInfo deviceInfo, string serialNo)
        {
            var availableChannels = new List<short>();
            var deviceHolder = DeviceModel.Instance[serialNo];

            // if the device is not a rack then this can just return an empty list.
            if (!deviceInfo.IsRack())
            {
                return availableChannels;
            }

            if (deviceHolder != null)
            {
                // device is already loaded so count devices and exclusive ownership
                var usedChannels = _deviceList.Where(device => device.SerialNo == serialNo).Select(device => device.Channel).ToList();
                // Counts loaded channels that report themselves available; channel numbers are
                // then assumed to run from 1 up to that count.
                var maxChannelPossible = deviceHolder.Channels.Select(item => deviceHolder[item]).Count(item => (item != null) && item.IsDeviceAvailable);

                // Counts outside 1 to 3 produce no available channels at all.
                if ((maxChannelPossible >= 1) && (maxChannelPossible <= 3))
                {
                    availableChannels.AddRange(Enumerable.Range(1, maxChannelPossible).Select(channel => (short)channel).Where(channel => !usedChannels.Contains(channel)));
                }
            }
            else
            {
                // device not loaded
                deviceInfo.MaxChannels();
                var occupiedChannelFlags = deviceInfo.OccupiedChannelFlags();

                // For a device not yet loaded, each set bit in the 16-bit occupied-channel flags
                // adds channel bit+1, e.g. flags 0b101 yield channels 1 and 3.
                for (var i = 0; i < 16; ++i)
                {
                    var flagmask = 1 << i;
                    if (((occupiedChannelFlags & flagmask) >> i) == 1)
                    {
                        availableChannels.Add((short)(i + 1));
                    }
                }
            }

            return availableChannels;
        }

        /// <summary>
        /// This function will insert a new device if it is not already in the system, and then
        /// put together all the information to fire a reconnect timer.
        /// </summary>
        public ReconnectInfo GetReconnectInfo(List<string> newDevices)
        {
            // Each request gets a new ID so that overlapping reconnect timers do not overwrite one
            // another in the timer dictionary.
            var reconnectInfo = new ReconnectInfo { _uniqueID = ++_uniqueIndex, _maxDelay = 0 };                                            // Create a unique ID again to distinguish single reconnect timer fired
            // Only devices that already have open channels are reconnected; distinct removes
            // repeats from multi-channel devices.
            reconnectInfo._reconnectDevices = _deviceList.Where(item => newDevices.Contains(item.SerialNo)).Select(item => item.SerialNo).Distinct().ToList(); // Prepare connections list
            var allDevicesToInsert = newDevices.Where(s => !AllDevices.Contains(s)).ToDictionary(item => item, item => 0);                                 // Only insert devices not in the device manager list already

            // Iterates over a copy of the keys because the loop writes into the dictionary.
            foreach (var serialNo in new List<string>(allDevicesToInsert.Keys))
            {
                EventLogManager.DefaultLogger.RecordInfo(Logging.EventGroupId(EventIdGroup.DevicesCollection), string.Format("Device {0} Inserted", serialNo));

                short wakeupTime;
                AddDevice(serialNo, out wakeupTime);
                allDevicesToInsert[serialNo] = wakeupTime;                      // Note wakeup time for reconnect timer
            }

            // DefaultIfEmpty keeps Max from throwing when no new devices were inserted, giving a
            // delay of zero.
            reconnectInfo._maxDelay = allDevicesToInsert.Values.DefaultIfEmpty(0).Max();          // Get maximum wake-up time for reconnect delay (used for powered hubs and cube models which require power cycling)

            return reconnectInfo;
        }

        /// <summary>
        /// Update the list of loadable serial numbers to the supplied list
        /// </summary>
        public void UpdateLoadableSerialNos(List<string> updatedSerialNos)
        {
            LoadableSerialNos = updatedSerialNos.ToList();
        }

        /// <summary>
        /// Update the list of unloadable serial numbers to the supplied list
        /// </summary>
        public void UpdateUnloadableSerialNos(List<string> updatedSerialNos)
        {
            UnloadableSerialNos = updatedSerialNos.ToList();
        }
    }
}
