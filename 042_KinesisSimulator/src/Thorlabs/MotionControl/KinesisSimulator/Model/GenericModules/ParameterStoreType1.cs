/*
 * Stores raw parameter bytes for a device, one table per bay and channel, keyed by the getter
 * command they answer. A store must be made with CreateStore before StoreParameter can write to
 * it. Reads of a missing store or command give null or zero instead of failing, and one lock
 * guards all access.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public class ParameterStoreType1
    {
        /// <summary>
        /// The key is (bay, channel). Calls that take only a bay use channel 1, so CreateStore(2)
        /// and CreateStore(2, 1) name the same table.
        /// </summary>
        private readonly Dictionary<Pair<int, int>, Dictionary<DeviceConstants.Getters, byte[]>> _deviceParameters =
            new Dictionary<Pair<int, int>, Dictionary<DeviceConstants.Getters, byte[]>>();

        private readonly object _lockObject = new object();

        public ParameterStoreType1(long deviceID)
        {
            DeviceID = deviceID;
        }

        public long DeviceID { get; private set; }

        /// <summary>
        /// Dictionary.Add throws if that key already has a store, so each bay, or bay and channel
        /// pair, can be created only once.
        /// </summary>
        public void CreateStore(int bay)
        {
            lock (_lockObject)
            {
                _deviceParameters.Add(ToIndex(bay), new Dictionary<DeviceConstants.Getters, byte[]>());
            }
        }

        public void CreateStore(int bay, int channel)
        {
            lock (_lockObject)
            {
                _deviceParameters.Add(ToIndex(bay, channel), new Dictionary<DeviceConstants.Getters, byte[]>());
            }
        }

        public bool Exists(DeviceConstants.Getters command, byte bay)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay);
                return _deviceParameters.ContainsKey(key) && _deviceParameters[key].ContainsKey(command);
            }
        }

        /// <summary>
        /// Gives 0 both when nothing is stored and when a null array was stored, so the two cases
        /// cannot be told apart.
        /// </summary>
        public int Size(DeviceConstants.Getters command, byte bay)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay);
                if (_deviceParameters.ContainsKey(key) && _deviceParameters[key].ContainsKey(command))
                {
                    byte[] data = _deviceParameters[key][command];
                    if (data != null)
                        return data.Length;
                }

                return 0;
            }
        }



        /// <summary>
        /// Overwrites any earlier value for the command. If no store exists for the bay, the call
        /// logs an error and returns false without creating one.
        /// </summary>
        public bool StoreParameter(DeviceConstants.Getters command, byte bay, byte[] parameterData)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay);
                if (_deviceParameters.ContainsKey(key))
                {
                    _deviceParameters[key][command] = parameterData;
                    return true;
                }
                EventLogManager.DefaultLogger.RecordError(DeviceID.ToString(), "Pipe Error", "Invalid bay", new Dictionary<string, object> { { "Parameter", command }, { "Destination", bay } }, null);
                return false;
            }
        }

        public bool StoreParameter(DeviceConstants.Getters command, byte bay, int channel, byte[] parameterData)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay, channel);
                if (_deviceParameters.ContainsKey(key))
                {
                    _deviceParameters[key][command] = parameterData;
                    return true;
                }
                // Logged with the bay and channel taken from the key, so the failing destination
                // can be found in the event log.
                EventLogManager.DefaultLogger.RecordError(DeviceID.ToString(), "Pipe Error", "Invalid index", new Dictionary<string, object> { { "Parameter", command }, { "Destination", key.V1 }, { "Channel", key.V2 } }, null);
                return false;
            }
        }

        /// <summary>
        /// Returns the stored array itself, or null when the bay or the command is absent.
        /// </summary>
        public byte[] RetrieveParameter(DeviceConstants.Getters command, byte bay)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay);
                if (_deviceParameters.ContainsKey(key) && _deviceParameters[key].ContainsKey(command))
                {
                    return _deviceParameters[key][command];
                }

                return null;
            }
        }

        public byte[] RetrieveParameter(DeviceConstants.Getters command, byte bay, int channel)
        {
            lock (_lockObject)
            {
                Pair<int, int> key = ToIndex(bay, channel);
                if (_deviceParameters.ContainsKey(key) && _deviceParameters[key].ContainsKey(command))
                {
                    return _deviceParameters[key][command];
                }

                return null;
            }
        }

        /// <summary>
        /// The channel defaults to 1, the channel used by every bay-only method here.
        /// </summary>
        private Pair<int, int> ToIndex(int bay, int channel = 1)
        {
            return new Pair<int, int>(bay, channel);
        }

        protected virtual void InitializeCommandHandlers()
        {

        }
    }
}
