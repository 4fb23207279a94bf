/*
 * Represents one sequence step that drives several devices at once. It keeps a per-device action
 * list keyed by DeviceReference in a sorted dictionary, so Devices and LogDetail list devices in
 * key order. A step can be created empty, from XML (finding each device through its alias in the
 * definitions), or as a copy that clones each DeviceSequence. The step's duration is the longest
 * device run time. LogDetail adds one entry per device, read from the live run data in
 * SequencerData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.Common;


namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceEvent : SequenceEventBase
    {
        private readonly System.Collections.Generic.SortedDictionary<DeviceReference, DeviceSequence> _deviceSequences;        
      
        public SequenceEvent() : base("Event")
        {
            _deviceSequences = new System.Collections.Generic.SortedDictionary<DeviceReference, DeviceSequence>();
            AreDevicesValid = true;

        }
        public SequenceEvent(SequenceEventXML sequenceEvent, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, List<DeviceDefinition> deviceDefinitions) :
            base(sequenceEvent)
        {
            _deviceSequences = new SortedDictionary<DeviceReference, DeviceSequence>();
            foreach (var deviceSeq in sequenceEvent.DeviceSequences)
            {
                var findDevice = DeviceDefinition.GetDefinitionFromAlias(deviceDefinitions, deviceSeq.DeviceName);
                // The alias lookup result is used directly. A definition that is not Valid still
                // produces a DeviceSequence, but flagged as holding an invalid device.
                var newSeq = new DeviceSequence(deviceSeq, deviceCollection, findDevice.DeviceReference,findDevice.IsValid == DeviceDefinition.DeviceValidTypes.Valid);
                // Two device sequences that resolve to the same DeviceReference make Add throw,
                // because the keys must be unique.
                _deviceSequences.Add(newSeq.DeviceReference, newSeq);
            }

            // True when there are no device sequences.
            AreDevicesValid = _deviceSequences.All((item) => item.Value.IsDeviceValid);
           
        }

        public SequenceEvent(SequenceEvent sequenceEvent) : base(sequenceEvent)
        {
            _deviceSequences = new SortedDictionary<DeviceReference, DeviceSequence>();
            foreach (var pair in sequenceEvent.DeviceSequences)
            {
                // Keys are shared with the source, but each value is replaced by its own Clone()
                // result, so the copy can be edited separately.
                _deviceSequences.Add(pair.Key, pair.Value.Clone());
            }

            AreDevicesValid = _deviceSequences.All((item) => item.Value.IsDeviceValid);
        }

        public override SequenceEventBaseXML GetXMLSequenceEvent(List<DeviceDefinition> devices)
        {
            return new SequenceEventXML(this, devices);
        }

        public SortedDictionary<DeviceReference, DeviceSequence> DeviceSequences
        {
            get { return _deviceSequences; }
        }

        /// <summary>
        /// Gets the duration of this event. Note the call to the device needs to be optimized as this is called many many times
        /// if used with a sequence.
        /// </summary>
        /// <returns>The duration of the event.</returns>
        public override System.TimeSpan GetEventDuration()
        {
            // The guard is needed because Max over an empty set of TimeSpan values throws.
            if(_deviceSequences.Count == 0)
            {
                return System.TimeSpan.Zero;
            }

            // For example, device run times of 2 s and 5 s give a 5 s step.
            return _deviceSequences.Values.Max((deviceSeq) => deviceSeq.RunTime);            
        }

        public bool AreDevicesValid { get; set; }

        public override List<BaseLogEvent> LogDetail(SequencerData source, string indexStr)
        {
          
            // The Step, Name and Description entries come first; device entries follow in key
            // order.
            var log = base.LogDetail(source, indexStr);

            foreach (var device in _deviceSequences)
            {
                // Devices absent from RunningDevices are logged as "Not Running".
                if (source.RunningDevices.Contains(device.Key))
                {
                    // Item1 is the index of the current action, Item2 the display prefix and Item3
                    // the pause state.
                    Tuple<int, string,DeviceStateMachineInt.PauseStates> details = source.DeviceRunDetailsCollection.GetItem(device.Key);

                    // A running device with no detail record is logged as "Complete".
                    if (details != null)
                    {
                        // An index outside the action list still adds an entry for the device, but
                        // with an empty detail.
                        if ((details.Item1 >= 0) && (details.Item1 < device.Value.DeviceActions.Count))
                        {
                            IDeviceAction action = device.Value.DeviceActions[details.Item1];

                            string eventLogDetail = "";

                            switch (details.Item3)
                            {
                                case DeviceStateMachineInt.PauseStates.Running:
                                    // For example, Item2 "3" gives "3. - " followed by the
                                    // action's FunctionName and its FunctionDetail(null) text.
                                    eventLogDetail = string.Format("{0}. - {1} {2}",
                                                                    details.Item2,
                                                                    action.FunctionName,
                                                                    action.FunctionDetail(null)
                                                                    );
                                    break;
                                case DeviceStateMachineInt.PauseStates.Paused:
                                case DeviceStateMachineInt.PauseStates.PauseRequested:
                                    eventLogDetail = string.Format("{0}. - {1} - {2}",
                                                                    details.Item2,
                                                                    action.FunctionName,
                                                                    details.Item3.GetStringValue()
                                                                    );
                                    break;
                                // Any other state leaves the detail empty but still adds an entry.
                                default:
                                    break;
                            }
                            log.Add(new LogDeviceEvent(device.Key, eventLogDetail));

                        }
                        else
                        {

                            log.Add(new LogDeviceEvent(device.Key, ""));
                        }
                    }
                    else
                    {
                        log.Add(new LogDeviceEvent(device.Key, "Complete"));
                    }

                }
                else
                {
                    log.Add(new LogDeviceEvent(device.Key, "Not Running"));
                }



            }

            return log;
        }

        public List<DeviceReference> Devices
        {
            // Returns a new list in sorted key order; changing it does not change the step.
            get { return _deviceSequences.Select((item) => item.Key).ToList(); }
        }

        public override SequenceEventBase Clone()
        {
            return new SequenceEvent(this);
        }

        /// <summary>
        /// A log entry that uses the device reference's string form as its name.
        /// </summary>
        public class LogDeviceEvent : BaseLogEvent
        {
            public LogDeviceEvent(DeviceReference deviceReference, object eventDetail) : base(eventDetail)
            {
                Device = deviceReference;
            }

            public override string EventName
            {
                get { return Device.ToString(); }
            }

            public DeviceReference Device { get; }
        }
    }
}
