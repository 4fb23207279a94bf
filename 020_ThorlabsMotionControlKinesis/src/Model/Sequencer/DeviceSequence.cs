/*
 * Holds the ordered actions one device performs in a sequence, plus a tree built from them that
 * groups repeated sections and gives the total run time. Actions loaded from XML are bound to the
 * device's function collection when the device is valid, or built as simulations otherwise. Every
 * constructor that fills the list also builds the tree; after actions or their parameters change,
 * BuildSequenceStructure or RecalculateRunTimes must be called again to keep the tree and RunTime
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class DeviceSequence
    {
        private readonly List<IDeviceAction> _deviceActions;
        private DeviceSequenceTree _deviceSequenceTree;

        private readonly DeviceReference _deviceRef;
        private TimeSpan _timeS;

        /// <summary>
        /// Starts with no actions and no tree, so SequenceTree is null and RunTime is zero until
        /// BuildSequenceStructure is called.
        /// </summary>
        public DeviceSequence(DeviceReference deviceRef)
        {
            _deviceRef = deviceRef;
            _deviceActions = new List<IDeviceAction>();
            IsDeviceValid = true;
            _timeS = new TimeSpan();
        }

        public DeviceSequence(DeviceSequenceXML deviceSequence, 
              Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection,
              DeviceReference deviceRef, bool isValid)
        {
            _deviceRef = deviceRef;
            IsDeviceValid = isValid;

            FunctionActorCollection deviceFunctionCollection = new FunctionActorCollection();
            if (isValid)
            {
                // Channel 0 takes functions from the core device, and only if it implements
                // IGetFunctionCollection, else the empty collection is used; other channels use
                // their channel device. The indexer throws if the reference is not in
                // deviceCollection.
                if (deviceRef.Channel == 0)
                {
                    var functionCollection = deviceCollection[_deviceRef].CoreDevice as IGetFunctionCollection;
                    if (functionCollection != null)
                    {
                        deviceFunctionCollection = functionCollection.GetFunctionCollection();
                    }
                }
                else
                {
                    deviceFunctionCollection = deviceCollection[_deviceRef].Device.GetFunctionCollection();
                }
                _deviceActions = (from item in deviceSequence.DeviceActions
                                  select item.BuildObject(deviceFunctionCollection)).ToList();

            }
            else
            {
                _deviceActions = (from item in deviceSequence.DeviceActions
                                  select item.BuildSimulation()).ToList();
            }
            BuildSequenceStructure();
        }

        /// <summary>
        /// Each action is cloned and the tree rebuilt, so the copy can be edited without touching
        /// the source.
        /// </summary>
        public DeviceSequence(DeviceSequence deviceSequence)
        {
            _deviceRef = deviceSequence._deviceRef;
            IsDeviceValid = deviceSequence.IsDeviceValid;

            _deviceActions = (from item in deviceSequence._deviceActions
                              select item.Clone()).ToList();
            BuildSequenceStructure();
        }

        public List<IDeviceAction> DeviceActions { get { return _deviceActions; } }

        public DeviceReference DeviceReference
        {
            get { return _deviceRef; }
        }

        public DeviceSequenceTree SequenceTree
        {
            get { return _deviceSequenceTree; }
        }

        public TimeSpan RunTime
        {
            get { return _timeS; }
        }

        public bool IsDeviceValid
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Gives "No Action", the single function name, or the names joined like "{Move,
            // Wait}".
            switch (_deviceActions.Count)
            {
                case 0:
                    return "No Action";
                case 1:
                    return _deviceActions[0].FunctionName;
                default:
                    return "{" + (_deviceActions.Select(i => i.FunctionName).Aggregate((s, i) => s + ", " + i)) + "}";
            }
        }

        /// <summary>
        /// Only entries that are DeviceAction instances are queued, in list order.
        /// </summary>
        public Queue<DeviceAction> ToQueue()
        {
            Queue<DeviceAction> queue = new Queue<DeviceAction>();
            foreach (var deviceAction in DeviceActions.OfType<DeviceAction>())
            {
                queue.Enqueue(deviceAction);
            }
            return queue;
        }

        /// <summary>
        /// The tree is built over the DeviceAction entries only, so its indices refer to that
        /// filtered list rather than to DeviceActions.
        /// </summary>
        public void BuildSequenceStructure()
        {
            _deviceSequenceTree = new DeviceSequenceTree(DeviceActions.OfType<DeviceAction>().ToList());
            _deviceSequenceTree.BuildTree();
            RecalculateRunTimes();
        }

        /// <summary>
        /// Does nothing before a tree exists; otherwise re-evaluates the tree and copies its run
        /// time.
        /// </summary>
        public void RecalculateRunTimes()
        {
            if (_deviceSequenceTree != null)
            {
                _deviceSequenceTree.EvaluateTree();
                _timeS = _deviceSequenceTree.RunTime;
            }

        }

        public DeviceSequence Clone()
        {
            return new DeviceSequence(this);
        }
    }
}
