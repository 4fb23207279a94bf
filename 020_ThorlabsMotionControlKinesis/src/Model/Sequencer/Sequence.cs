/*
 * Holds one sequencer program: an ordered list of events, the device definitions it uses, and its
 * run and log options. It is built either empty or from a SequenceXML plus a map of connected
 * devices. In the second case each device definition is checked against that map and the actuator
 * settings before the events are created from the XML. Once the event list exists,
 * BuildSequenceStructure wraps it in a SequenceEventTree, which supplies nested step numbering and
 * total run time. MakeRunOptions must run before RunEnabledDefinitions, because it is what sets
 * WorkingRunOptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer;
using DeviceConfigurationManager = Thorlabs.MotionControl.Kinesis.ViewModels.Sequencer.DeviceConfigurationManager;


namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class Sequence
    {
        /// <summary>
        /// The tree is built from this list, so after adding, removing or reordering events, call
        /// BuildSequenceStructure so that numbering and run time match.
        /// </summary>
        private readonly List<SequenceEventBase> _sequenceEventCollection;
        private readonly StandardRunOptions _defaultRunOptions = new StandardRunOptions();
        private readonly CustomRunOptions _customRunOptions = new CustomRunOptions();
        private SequenceEventTree _sequenceEventTree;
        /// <summary>
        /// Null until MakeRunOptions picks the default or custom options.
        /// </summary>
        private SequenceRunOptions _workingRunOptions;
        private readonly SequenceLogParameters _logParameters = new SequenceLogParameters();

        public Sequence()
        {
            Devices = new DeviceDefinitionCollection();
            _sequenceEventCollection = new List<SequenceEventBase>();
            // An empty sequence has no device events that could be invalid.
            AreDevicesValid = true;
            BuildSequenceStructure();
        }

        public Sequence(SequenceXML sequence, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            Devices = new DeviceDefinitionCollection(sequence.Devices);

            // Only the default options receive the repeat settings from the XML; custom options
            // start with their own defaults and copy these in MakeRunOptions.
            DefaultRunOptions.RepeatOptions.RepeatCount = sequence.RepeatCount;
            DefaultRunOptions.RepeatOptions.RepeatRun = sequence.RepeatRun;
            DefaultRunOptions.RepeatOptions.RepeatContinuously = sequence.RepeatContinuously;
            DefaultRunOptions.RepeatOptions.ResetTotalCycleCount = sequence.ResetTotalCycleCount;

            LogParameters.AppendSequenceLog = sequence.AppendSequenceLog;
            LogParameters.EnableSequenceLog = sequence.EnableSequenceLog;
            LogParameters.LogComments = sequence.LogComments;
            LogParameters.LogDeviceEvents = sequence.LogDeviceEvents;
            LogParameters.LogHeader = sequence.LogHeader;
            LogParameters.LogInfoToMainLog = sequence.LogInfoToMainLog;
            LogParameters.LogSequenceEvents = sequence.LogSequenceEvents;
            // A null or empty stored path falls back to a "Sequence Logs" folder under
            // App.UserPath.
            LogParameters.SequenceLogPath = string.IsNullOrEmpty(sequence.SequenceLogPath) ? Path.Combine(App.UserPath, "Sequence Logs") : sequence.SequenceLogPath;
            LogParameters.DateAttribute = sequence.DateAttribute;
            LogParameters.IncrementAttribute = sequence.IncrementAttribute;


            foreach (var device in Devices.Definitions)
            {
                // A definition with no connected device is marked Invalid; a connected one is
                // marked Valid first and may then be downgraded to InvalidActuator below.
                if (deviceCollection.ContainsKey(device.DeviceReference))
                {
                    device.IsValid = DeviceDefinition.DeviceValidTypes.Valid;
                    var dev = deviceCollection[device.DeviceReference];

                    device.PostSequenceDeviceOptions = dev.Device.CanRestorePreSequenceState();

                    //This is to import legacy Sequence files
                    if (sequence.Version < 2)
                    {
                        // For files below version 2 the restore flags come from the device
                        // default: RestoreParametersAndParams sets both flags, any other non-None
                        // value sets only RestoreParameters, and None clears both.
                        device.FullRestore = dev.Device.DefaultRestorePreSequenceState() == PostSequenceRestoreTypes.RestoreParametersAndParams;
                        device.RestoreParameters = dev.Device.DefaultRestorePreSequenceState() != PostSequenceRestoreTypes.None;
                    }
                    
                    // The actuator check applies only to devices that use actuators or are
                    // actuators themselves.
                    if (dev.CoreDevice.UsesActuators || dev.CoreDevice.IsActuator)
                    {
                        var deviceSettings = DeviceConfigurationManager.GetSettings(device.DeviceReference);

                        // If the device's current settings name already equals the stored
                        // actuator, it is accepted without a lookup; otherwise it must appear
                        // among the actuator names available for that device type and prefix.
                        if (deviceSettings.DeviceSettingsGenericName != device.Actuator)
                        {
                            var settingsForDev = DeviceManagerUI.Models.DeviceSettingsManagerExt.SettingsIDFromDeviceID((uint)device.DevicePrefix, device.Actuator);
                            var availableActuators = DeviceManagerUI.Models.DeviceSettingsManagerExt.DeviceSettingsDetailsCollection(deviceSettings.DeviceTypeID, null, settingsForDev).Select(item => item.ActuatorName).ToList();
                            if (!availableActuators.Contains(device.Actuator))
                            {
                                device.IsValid = DeviceDefinition.DeviceValidTypes.InvalidActuator;
                            }
                        }
                    }
                }
                else
                {
                    device.IsValid = DeviceDefinition.DeviceValidTypes.Invalid;
                }
            }

            // Events are built after validation so that CreateSequenceEvent sees each definition's
            // final IsValid value.
            _sequenceEventCollection = sequence.SequenceEventCollection.AsEnumerable().Select((item) => item.CreateSequenceEvent(deviceCollection, Devices.Definitions)).ToList();

            // Only device events count, and All returns true when there are none, so a sequence of
            // only tags and repeats is valid.
            AreDevicesValid = SequenceDeviceEvents.All((item) => item.AreDevicesValid);

            BuildSequenceStructure();
        }

        public List<SequenceEventBase> SequenceEventCollection
        {
            get { return _sequenceEventCollection; }
        }

        public List<SequenceEvent> SequenceDeviceEvents
        {
            get
            {
                // Drops tag, repeat and other non-device events, keeping the list order.
                return _sequenceEventCollection.Select((item) => item as SequenceEvent).Where((item) => item != null).ToList();
            }
        }

        public SequenceRunOptions DefaultRunOptions
        {
            get { return _defaultRunOptions; }
        }

        public SequenceRunOptions CustomRunOptions
        {
            get { return _customRunOptions; }
        }

        public SequenceRunOptions WorkingRunOptions
        {
            get { return _workingRunOptions; }
        }

        public SequenceLogParameters LogParameters
        {
            get
            {
                return _logParameters;
            }
        }

        /// <summary>
        /// Custom mode reuses the same CustomRunOptions instance. It refreshes that instance with
        /// the currently valid devices and the current tree's step labels, then copies the default
        /// repeat settings into it so both modes repeat the same way.
        /// </summary>
        public SequenceRunOptions MakeRunOptions(bool custom)
        {
            if (custom)
            {
                _customRunOptions.UpdateDeviceList(Devices.ValidDefinitions);
                _customRunOptions.UpdateSequenceSteps(_sequenceEventTree.GetDisplayableSequenceList());
                _workingRunOptions = _customRunOptions;
                _workingRunOptions.RepeatOptions.Set(_defaultRunOptions.RepeatOptions);   
            }
            else
            {
                _workingRunOptions = _defaultRunOptions;
            }

            return _workingRunOptions;
        }

        public bool AreDevicesValid { get; set; }
        public SequenceEventTree SequenceTree{get{ return _sequenceEventTree;}}

        public DeviceDefinitionCollection Devices { get; private set; }

        public Dictionary<DeviceDefinition,bool> RunEnabledDefinitions()
        {
            // Keeps only valid definitions that the working options enable; it throws a null
            // reference error if MakeRunOptions has not run and there is at least one valid
            // definition.
            return Devices.ValidDefinitions.Where((item)=>WorkingRunOptions.IsDeviceEnabled(item.Key)).ToDictionary((item) => item.Key, (item) => item.Value);
        }

        /// <summary>
        /// Counts every event, including tags and repeats, not just device steps.
        /// </summary>
        public int GetStepCount()
        {
            return _sequenceEventCollection.Count;
        }

        public void BuildSequenceStructure()
        {
            // A new tree is created on every call, so any reference to the old SequenceTree stops
            // tracking the sequence.
            _sequenceEventTree = new SequenceEventTree(_sequenceEventCollection);

            _sequenceEventTree.BuildTree();

            ReEvaluateTree();
        }

        public TimeSpan ReEvaluateTree()
        {
            // Returns zero only when no tree exists; both constructors build one.
            if (_sequenceEventTree != null)
            {
                _sequenceEventTree.EvaluateTree();
                return _sequenceEventTree.RunTime;
            }
            return TimeSpan.Zero;
        }
    }
}
