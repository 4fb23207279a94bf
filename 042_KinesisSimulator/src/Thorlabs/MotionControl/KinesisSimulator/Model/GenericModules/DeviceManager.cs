/*
 * Keeps the simulated devices in a dictionary keyed by serial number, and starts, stops, lists and
 * describes them for callers such as the pipe command server. Adding or removing a device raises
 * DeviceCollectionChanged, which listeners use to push add and remove notices to a client. Saving
 * and loading go through the SimulationSettings singleton. Before a save, every registered device
 * is copied into the singleton's XML collection, and that collection is then written to a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    public partial interface ISimulatorCollection
    {
        /// <summary>
        /// GetSimulations returns every registered device, whatever its transport.
        /// </summary>
        List<GenericDeviceBase> GetSimulations();
    }

    public class DeviceManager : ISimulatorCollection
    {
        public enum DeviceChangeType
        {
            DeviceAdded,
            DeviceRemoved,
        }

        public class DeviceCollectionChangedArgs : EventArgs
        {
            public DeviceCollectionChangedArgs(DeviceChangeType changeType, long deviceID)
            {
                ChangeType = changeType;
                DeviceID = deviceID;
            }

            public DeviceChangeType ChangeType { get; private set; }

            public long DeviceID { get; private set; }
        }

        /// <summary>
        /// Keyed by DeviceID, so a serial number can be registered only once.
        /// </summary>
        private readonly Dictionary<long, GenericDeviceBase> _devices = new Dictionary<long, GenericDeviceBase>();

        public event EventHandler<DeviceCollectionChangedArgs> DeviceCollectionChanged;

        public bool AddSimulation(GenericDeviceBase device)
        {
            // A duplicate serial number is rejected with false, and the existing entry is left
            // untouched.
            if (_devices.ContainsKey(device.DeviceID))
            {
                return false;
            }

            _devices.Add(device.DeviceID, device);

            // Ethernet devices are started as soon as they are added, and the start result is
            // returned. This path returns before DeviceCollectionChanged is raised.
            if (device.CommsMode == SimulationServer.CommsModeType.Ethernet)
            {
                return _devices[device.DeviceID].StartServer();
            }

            DeviceCollectionChanged?.Invoke(this, new DeviceCollectionChangedArgs(DeviceChangeType.DeviceAdded, device.DeviceID));
            return true;
        }

        public bool RemoveSimulation(long id)
        {
            if (!_devices.ContainsKey(id))
            {
                return false;
            }

            // Ethernet devices are always stopped before removal; devices on other transports are
            // stopped only when they report IsConnected.
            if ((_devices[id].CommsMode == SimulationServer.CommsModeType.Ethernet) || _devices[id].IsConnected)
            {
                StopSimulation(id);
            }
            
            _devices.Remove(id);

            // Raised after the entry is gone, so a handler calling GetDefinition for this id gets
            // null.
            DeviceCollectionChanged?.Invoke(this, new DeviceCollectionChangedArgs(DeviceChangeType.DeviceRemoved, id));
            return true;
        }

        /// <summary>
        /// Get Simulation by serial number
        /// </summary>
        public GenericDeviceBase GetSimulation(long id)
        {
            return (_devices.ContainsKey(id)) ? _devices[id] : null;
        }

        public List<GenericDeviceBase> GetSimulations()
        {
            return _devices.Select(kvp => kvp.Value).ToList();
        }

        public List<Int64> GetSimulationIDCollection()
        {
            // Only pipe-server devices are listed, so Ethernet devices never appear in the counts
            // or id lists built from this method.
            return _devices.Where(pair => (pair.Value.CommsMode == SimulationServer.CommsModeType.PipeServer)).Select(kvp => kvp.Key).ToList();
        }

        /// <returns>boolean indication started</returns>
        public bool StartSimulation(long id)
        {
            if (!_devices.ContainsKey(id))
                return false;

            var device = _devices[id];

            // The result of StartServer is not used here; success is judged by IsRunning once
            // start-up has ended.
            device.StartServer();

            // Polls every 100 ms and blocks the calling thread until the device leaves its
            // starting state.
            while (device.IsStarting)
            {
                System.Threading.Thread.Sleep(100);
            }

            return device.IsRunning;
        }

        /// <returns>Indication if device was running</returns>
        public bool StopSimulation(long id)
        {
            // Returns true for any known id, whether or not its server was running.
            if (!_devices.ContainsKey(id)) 
                return false;

            _devices[id].CloseServer();
            // Adds a fixed 100 ms pause after CloseServer before returning.
            System.Threading.Thread.Sleep(100);

            return true;
        }

        public bool SimulationRunning(long id)
        {
            // A simulation counts as running here only when the device reports IsConnected.
            return _devices.ContainsKey(id) && _devices[id].IsConnected;
        }

        public string GetDefinition(long id)
        {
            return _devices.ContainsKey(id) ? _devices[id].GetDefinition() : null;
        }

        /// <summary>
        /// Save Simulations to ThorlabsDefaultSimulations.xml, saved into App folder
        /// </summary>
        public void SaveDefaultSimulations()
        {
            UpdateXmlSimulations();
            SimulationSettings.Instance.SaveDefaultsSimulations();
        }

        public void SaveSimulations( String name )
        {
            UpdateXmlSimulations();
            SimulationSettings.Instance.SaveXML(name);
        }

        public bool LoadSimulations(String name)
        {
            // Only replaces the settings' XML collection; no devices are created in or removed
            // from this dictionary.
            return SimulationSettings.Instance.LoadXML(name);
        }

        private void UpdateXmlSimulations()
        {
            // Update the XmlSimulationSettings
            SimulationSettings.Instance.SimulationCollection.Simulations.Clear();
            // The singleton list has just been cleared, so the saved file holds exactly the
            // currently registered devices, each converted by its own Simulation method.
            foreach (KeyValuePair<Int64, GenericDeviceBase> device in _devices)
            {
                SimulationSettings.Instance.SimulationCollection.Simulations.Add(device.Value.Simulation());
            }
        }
    }    
}
