using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    /// <summary>
    /// An enhanced wrapper around a Dictionary<DeviceReference, DeviceStateMachine> container that provides thread safety for changes within the dictionary.
    /// <para>This class provides additional method access to devices directly</para>
    /// </summary>
    public class DeviceCollection
    {
        private readonly Dictionary<DeviceReference, DeviceStateMachine> _devices = new Dictionary<DeviceReference, DeviceStateMachine>();

        #region GetStateMachine
        /// <summary>
        /// Find the device specified by the DeviceReference and return its statemachine
        /// </summary>
        /// <param name="deviceReference">The key to be looked up in the collection</param>
        /// <returns>Device State Machine is found otherwise null</returns>
        public DeviceStateMachine GetStateMachine(DeviceReference deviceReference)
        {
            // Every member locks the dictionary itself, so all reads and writes are serialised
            // with one another.
            lock (_devices)
            {
                if (_devices.ContainsKey(deviceReference))
                {
                    return _devices[deviceReference];
                }
                return null;
            }
        }
        #endregion

        #region Keys
        /// <summary>
        /// Gets the a list of Deviceref keys that can be used to lookup the sate machines in this collection
        /// <para>The keys can be used with GetStateMachine</para>
        /// </summary>
        /// <value>List of DeviceReferences to use to look up devices</value>
        /// <seealso cref="#GetStateMachine"/>
        public List<DeviceReference> Keys
        {
            get
            {
                lock (_devices)
                    return _devices.Keys.AsEnumerable().ToList();
            }
        }
        #endregion

        #region Values
        /// <summary>
        /// The Values contained within the collection
        /// </summary>
        public List<DeviceStateMachine> Values
        {
            get
            {
                lock (_devices)
                    return _devices.Values.AsEnumerable().ToList();
            }
        }

        /// <summary>
        /// Gets a clone of a dictionary containing a DeviceReference and the current State of the StateMachine
        /// </summary>
        public Dictionary<DeviceReference, DeviceStateMachineInt.DeviceStates> DeviceStates
        {
            get
            {
                lock (_devices)
                    return _devices.ToDictionary(item => item.Key, item => item.Value.State);
            }
        } 
        #endregion

        #region Find
        public KeyValuePair<DeviceReference, DeviceStateMachine> Find(DeviceStateMachine stateMachine)
        {
            lock (_devices)
                return _devices.FirstOrDefault(item => item.Value == stateMachine);
        } 
        #endregion

        #region Add
        public void Add(DeviceReference deviceReference, DeviceStateMachine deviceStateMachine)
        {
            lock (_devices)
            {
                // A reference already present is silently ignored; the existing state machine is
                // kept.
                if (!_devices.ContainsKey(deviceReference))
                {
                    _devices.Add(deviceReference, deviceStateMachine);
                }
            }
        }
        #endregion

        #region Removed
        /// <summary>
        /// Returns the removed state machine, or null if the reference was not present.
        /// </summary>
        public DeviceStateMachine Remove(DeviceReference deviceReference)
        {
            lock (_devices)
            {
                if (_devices.ContainsKey(deviceReference))
                {
                    var device = _devices[deviceReference];
                    _devices.Remove(deviceReference);
                    return device;
                }
                return null;
            }
        } 
        #endregion


    }


}
