/*
 * Keeps one DeviceDefinition per DeviceReference and offers several views of them: a read-only
 * wrapper, a validity map, the distinct serial numbers, fresh copies, and filtered dictionaries.
 * UpdateDevices is the only method shown that changes the collection after construction. It adds
 * new definitions, giving each a new alias, and removes old ones. Each removed definition is kept
 * in a cache so that, if the same reference is added again later, the cached entry is passed to
 * UpdateCopy on the new definition. Listeners get DevicesUpdated once per call that changed
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class DeviceDefinitionCollection
    {
        private readonly Dictionary<DeviceReference, DeviceDefinition> _devices;
        public event EventHandler DevicesUpdated;

        /// <summary>
        /// Holds the last removed definition for each reference, so UpdateDevices can hand it to a
        /// re-added device.
        /// </summary>
        private readonly Dictionary<DeviceReference, DeviceDefinition> _cacheDefinitions = new Dictionary<DeviceReference, DeviceDefinition>();

        public DeviceDefinitionCollection()
        {
            _devices = new Dictionary<DeviceReference, DeviceDefinition>();
        }

        public DeviceDefinitionCollection(IEnumerable<DeviceDefinition> deviceDefinitions)
        {
            // ToDictionary throws ArgumentException if two definitions share a DeviceReference.
            _devices = deviceDefinitions.ToDictionary(item => item.DeviceReference, item => item);
        }

        public System.Collections.ObjectModel.ReadOnlyDictionary<DeviceReference, DeviceDefinition> Collection
        {
            get
            {
                // The wrapper views the live dictionary rather than a copy, so later UpdateDevices
                // calls show through it.
                return new System.Collections.ObjectModel.ReadOnlyDictionary<DeviceReference, DeviceDefinition>(_devices);
            }
        }

        public Dictionary<DeviceDefinition,bool> ValidDefinitions
        {
            // The value is true only for DeviceValidTypes.Valid, and false for every other state.
            get { return _devices.ToDictionary(item => item.Value, item => item.Value.IsValid == DeviceDefinition.DeviceValidTypes.Valid); }

        }

        /// <summary>
        /// Gets the distinct serial numbers of all devices in the collection.
        /// </summary>
        public List<String> SerialNumbers
        {
            get
            {
                // Keys are distinct references, but several can carry the same SerialNo, hence
                // Distinct.
                return _devices.Select(item => item.Key.SerialNo).Distinct().ToList();
            }
        }

        public int Count { get { return _devices.Count; } }
        public bool Contains(DeviceReference deviceReference)
        {
            return _devices.Keys.Contains(deviceReference);
        }
        public bool Contains(DeviceDefinition deviceDefinition)
        {
            return _devices.Values.Contains(deviceDefinition);
        }

        public List<DeviceDefinition> Definitions { get {return _devices.Values.ToList();}}
        /// <summary>
        /// Builds a new DeviceDefinition from each stored one, so edits to the returned items do
        /// not touch the stored entries.
        /// </summary>
        public List<DeviceDefinition> CloneDeviceDefinition { get { return _devices.Values.Select(item => new DeviceDefinition(item)).ToList(); }}
        public bool UsesDevice(DeviceReference deviceRef)
        {
            return _devices.Any(item => item.Key == deviceRef);
        }
        public bool UsesDevice(string serialNo)
        {
            // Unlike the overload above, this matches on the definition's SerialNo rather than on
            // the key.
            return _devices.Any(item => item.Value.SerialNo == serialNo);
        }

        public Dictionary<DeviceReference, DeviceDefinition> AllDevicesBut(DeviceReference device)
        {
            return _devices.Where(item => item.Key != device).ToDictionary(item => item.Key, item => item.Value);
        }
        public Dictionary<DeviceReference, DeviceDefinition> AllDevicesBut(IEnumerable<DeviceReference> devices)
        {
            return _devices.Where(item => !devices.Contains(item.Key)).ToDictionary(item => item.Key, item => item.Value);
        }

        public void UpdateDevices(List<DeviceDefinition> newDevices, List<DeviceDefinition> removedDevices)
        {
            var needsUpdate = false;
            foreach (var device in newDevices)
            {
                if (_cacheDefinitions.ContainsKey(device.DeviceReference))
                {
                    device.UpdateCopy(_cacheDefinitions[device.DeviceReference]);

                }
                // Definitions is read again for each device, so it already includes devices added
                // earlier in this loop, and each gets an alias chosen against them.
                device.DeviceAlias = DeviceDefinition.GetNewDeviceAlias(Definitions);
                // Add throws if the reference is already present, which stops the loop and skips
                // the event.
                _devices.Add(device.DeviceReference, device);
                needsUpdate = true;
            }
            foreach (var device in removedDevices)
            {
                // Removing an absent reference does nothing, but it is still cached and still
                // counts as a change.
                _devices.Remove(device.DeviceReference);
                // The indexer replaces any earlier cached entry for the same reference.
                _cacheDefinitions[device.DeviceReference] = device;
                needsUpdate = true;
            }
            // Raised with a null EventArgs, and only when either list was non-empty.
            if (DevicesUpdated != null && needsUpdate)
                DevicesUpdated(this, null);
        }




    }
}
