/*
 * Owns the currently loaded sequence and drives its execution by posting commands to the inherited
 * state machine. A single private lock guards _currentSequence, and most public members take it.
 * C# locks are reentrant, so RunSequence, ReplaceDevice and the others can call CreateSequence,
 * StopSequence or UsesDevice while already holding it. A sequence comes from an XML file, from an
 * in-memory SequenceXML, or by round-tripping the current sequence through SequenceXML and
 * rebuilding it against a device collection; reload and device replacement work this way. A load
 * or rebuild that throws is logged and leaves no sequence loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Xml.Serialization;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Kinesis.Model.Sequencer.XML;
using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class Sequencer: SequencerStateMachine
    {
        /// <summary>
        /// Null until a sequence is created, opened or rebuilt, and set back to null whenever a
        /// load or rebuild throws. Every read and write is made under _lockObject.
        /// </summary>
        private Sequence _currentSequence;

        /// <summary>
        /// Serialises access to _currentSequence and the posting of run commands, so a rebuild
        /// cannot swap the sequence while a command is issued.
        /// </summary>
        private readonly object _lockObject = new object();

        public Sequencer()
        {
            // Sets up the inherited state machine before any command can be posted to it.
            Initialize();
        }

        /// <summary>
        /// Gets a value indicating whether the sequencer is running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning
        {
            get 
            { 
                lock (_lockObject)
                {
                    // Any state other than Idle counts as running, so a paused sequence also
                    // reports true here.
                    return State != SequenceStates.Idle;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the sequencer is paused.
        /// </summary>
        /// <value>
        ///   <c>true</c> if paused; otherwise, <c>false</c>.
        /// </value>
        public bool IsPaused
        {
            get 
            { 
                lock (_lockObject)
                {
                    return State == SequenceStates.Paused;
                }
            }
        }
        
        /// <summary>
        /// The currently loaded Sequence.
        /// </summary>
        /// <value>
        /// The currently loaded Sequence.
        /// </value>
        public Sequence Sequence 
        {
            get 
            { 
                lock (_lockObject)
                {
                    return _currentSequence;
                }
            }
        }
        
        /// <summary>
        /// Closes the sequencer.
        /// </summary>
        public void CloseSequencer()
        {
            lock (_lockObject)
            {
                Terminate();
            }
        }

        public bool UsesDevice(DeviceReference deviceRef)
        {
            lock (_lockObject)
            {
                // With no sequence loaded, no device can be in use.
                if (_currentSequence != null)
                {
                    return _currentSequence.Devices.UsesDevice(deviceRef);
                }

                return false;
            }
        }

        public bool UsesDevice(string serialNo)
        {
            lock (_lockObject)
            {
                if (_currentSequence != null)
                {
                    return _currentSequence.Devices.UsesDevice(serialNo);
                }

                return false;
            }
        }

        public bool RemoveDevice(DeviceReference deviceRef)
        {
            lock (_lockObject)
            {
                // The removal is logged before the null check, so it is recorded even when no
                // sequence is loaded.
                EventLogManager.DefaultLogger.RecordDiagnostic(deviceRef.SerialNo, "Removing device " + deviceRef + " from Sequencer");

                if (_currentSequence != null)
                {
                    // This drops the device's entry from each event's per-device map only; the
                    // sequence's Devices collection is left as it is.
                    foreach (SequenceEvent sEvent in _currentSequence.SequenceEventCollection)
                    {
                        if (sEvent.DeviceSequences.ContainsKey(deviceRef))
                        {
                            sEvent.DeviceSequences.Remove(deviceRef);
                        }
                    }
                }

                // Returns true whether or not any event referenced the device, and also when no
                // sequence is loaded.
                return true;
            }            
        }
        
        /// <summary>
        /// Creates a new Sequence.
        /// </summary>
        public bool CreateSequence(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            // An empty collection is refused before the lock is taken, and any sequence already
            // loaded is kept. A null collection throws here instead.
            if (deviceCollection.Count == 0)
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(10), "CreateSequence", "Failed to create sequence as no devices were available");

                return false;
            }

            lock (_lockObject)
            {
                // The new sequence is empty; the device collection is only counted, not attached.
                _currentSequence = new Sequence();
            }

            return true;
        }
        
        /// <summary>
        /// Runs the sequence.
        /// </summary>
        /// <param name="sequenceName">Name of the sequence.</param>
        /// <param name="deviceCollection">The device collection.</param>
        public bool RunSequence(string sequenceName, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            lock (_lockObject)
            {
                
                // Creates an empty sequence on demand when nothing is loaded. If the device
                // collection is empty, the call fails at this point.
                if (_currentSequence == null)
                {
                    if (!CreateSequence(deviceCollection))
                    {
                        return false;
                    }
                }

                if (_currentSequence == null)
                {
                    return false;
                }

                // Posts a stop request if the machine is not Idle. Start below still refuses
                // unless State is Idle when it checks.
                StopSequence();

                // Tags the run's log parameters with the caller's name, which replaces any ID set
                // from a file name on open or save.
                _currentSequence.LogParameters.SetSequenceID(sequenceName);

                if (Start(deviceCollection, _currentSequence))
                {
                    // The run count goes up by 1 only once Start has accepted the sequence and
                    // queued the Start command.
                    SequenceDataStore.Instance.UpdateRunCount(SequenceData.SequencePath, 1, true, true);

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Halts the sequence.
        /// </summary>
        public bool StopSequence()
        {
            lock (_lockObject)
            {
                // When Idle, nothing is posted but the method still returns true, so callers
                // cannot tell whether a stop was requested.
                if (SequencerState != SequenceStates.Idle)
                {
                    Stop();
                }

                return true;
            }
        }
        
        /// <summary>
        /// Pauses the sequence.
        /// </summary>
        public void PauseSequence()
        {
            lock (_lockObject)
            {
                if (SequencerState != SequenceStates.Idle)
                {
                    // Pause is only queued; IsPaused turns true only once the state machine
                    // reaches the Paused state.
                    AddMessage(new ActionCommand(SequenceCommand.Pause));
                }
            }
        }

        /// <summary>
        /// Resumes the sequence.
        /// </summary>
        public void ResumeSequence()
        {
            lock (_lockObject)
            {
                // Resume is also allowed while Idle if the run data says Paused, unlike Pause and
                // the step commands, which need a non-Idle state.
                if (SequencerState != SequenceStates.Idle ||
                    SequenceData.State == SequencerData.RunningState.Paused)
                {
                    AddMessage(new ActionCommand(SequenceCommand.Resume));
                }
            }
        }

        /// <summary>
        /// Steps a single event forward in the sequence.
        /// </summary>
        public void StepForward()
        {
            lock (_lockObject)
            {
                if (SequencerState != SequenceStates.Idle)
                {
                    AddMessage(new ActionCommand(SequenceCommand.StepForward));
                }
            }
        }

        /// <summary>
        /// Steps a single event backward in the sequence.
        /// </summary>
        public void StepBack()
        {
            lock (_lockObject)
            {
                if (SequencerState != SequenceStates.Idle)
                {
                    AddMessage(new ActionCommand(SequenceCommand.StepBack));
                }
            }
        }

        
        /// <summary>
        /// Opens an existing Sequence from a file.
        /// </summary>
        /// <param name="path">Location of the file.</param>
        public bool OpenSequence(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, string path)
        {
            lock (_lockObject) 
            {
                try
                {
                    // FileAccess.Read leaves the file unmodified, and the using block closes it
                    // even if deserialising throws.
                    using (Stream openStrm = File.Open(path, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer reader = new XmlSerializer(typeof(SequenceXML));
                        SequenceXML xmlSeqData = (SequenceXML) reader.Deserialize(openStrm);
                        // Binds the deserialised definitions to the live device collection; a
                        // failure here is caught below like a parse error.
                        _currentSequence = new Sequence(xmlSeqData, deviceCollection);
                        // The sequence ID comes from the file name, so "scan.xml" gives the ID
                        // "scan".
                        _currentSequence.LogParameters.SetSequenceID(Path.GetFileNameWithoutExtension(path));
                    }
                }
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Loading Sequence", ex, null, path);

                    // A failed load discards the previously loaded sequence rather than keeping
                    // it.
                    _currentSequence = null;

                    return false;
                }

                return _currentSequence != null;
            }
        }

        public bool OpenSequence(SequenceXML xmlSequence, Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            lock (_lockObject)
            {
                try
                {
                    // Builds from an in-memory SequenceXML without touching the file system; the
                    // sequence ID is left as the Sequence constructor sets it.
                    _currentSequence = new Sequence(xmlSequence, deviceCollection);

                    return true;
                }
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Reloading Sequence", ex, null, null);

                    _currentSequence = null;

                    return false;
                }
            }
        }


        public bool Reload(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection)
        {
            lock (_lockObject)
            {
                try
                {
                    // Snapshots the current sequence into its XML form so the rebuild below can
                    // bind it to a possibly different device collection. With no sequence loaded,
                    // any exception this raises is caught below.
                    SequenceXML xmlSequence = new SequenceXML(_currentSequence);
                    _currentSequence = new Sequence(xmlSequence, deviceCollection);

                    return true;
                }
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Reloading Sequence", ex, null, null);

                    _currentSequence = null;

                    return false;
                }
            }
        }

        public bool ReplaceDeviceActuator(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, DeviceReference deviceRef,  string actuator)
        {
            lock (_lockObject)
            {
                try
                {
                    // Returns false without rebuilding when the device is not part of the loaded
                    // sequence; the sequence is kept.
                    if (!UsesDevice(deviceRef))
                    {
                        return false;
                    }

                    SequenceXML xmlSequence = new SequenceXML(_currentSequence);

                    // Finds the device's definition inside the XML copy, not the live sequence.
                    // Editing it therefore has no effect until the rebuild on the next step.
                    DeviceDefinition def = DeviceDefinition.GetDefinitionFromDeviceReference(xmlSequence.Devices, deviceRef);

                    if (def != null)
                    {
                        def.Actuator = actuator;
                    }

                    // The rebuild happens even when no definition matched, and the method then
                    // still reports success.
                    _currentSequence = new Sequence(xmlSequence, deviceCollection);

                    return true;
                }
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Reloading Sequence", ex, null, null);

                    _currentSequence = null;

                    return false;
                }
            }
        }

        public bool ReplaceDevice(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, DeviceReference deviceRef, DeviceDefinition deviceDefinition)
        {
            lock (_lockObject)
            {
                try
                {
                    // A device not in the sequence gives false and leaves the sequence unchanged.
                    if (!UsesDevice(deviceRef))
                    {
                        return false;
                    }

                    SequenceXML xmlSequence = new SequenceXML(_currentSequence);

                    DeviceDefinition def = DeviceDefinition.GetDefinitionFromDeviceReference(xmlSequence.Devices, deviceRef);

                    if (def != null)
                    {
                        // The copy's matching definition is passed to UpdateCopy on the supplied
                        // definition. Only what ends up in xmlSequence carries into the rebuilt
                        // Sequence.
                        deviceDefinition.UpdateCopy(def);
                    }

                    _currentSequence = new Sequence(xmlSequence, deviceCollection);

                    return true;
                }    
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Reloading Sequence", ex, null, null);

                    _currentSequence = null;

                    return false;
                }
            }
        }

        public bool ReplaceDevices(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, Dictionary<DeviceDefinition, DeviceDefinition> replacements)
        {
            lock (_lockObject)
            {
                try
                {
                    SequenceXML xmlSequence = new SequenceXML(_currentSequence);
                    // The run options are read before _currentSequence is replaced, because the
                    // rebuilt sequence no longer has them.
                    SequenceRunOptions oldOptions = _currentSequence.WorkingRunOptions;

                    foreach (var replacement in replacements)
                    {
                        // Each key names the device to find and its value supplies the update.
                        // Keys whose device the sequence does not use are skipped. An empty
                        // dictionary still rebuilds and returns true.
                        if (UsesDevice(replacement.Key.DeviceReference))
                        {
                            DeviceDefinition def = DeviceDefinition.GetDefinitionFromDeviceReference(xmlSequence.Devices, replacement.Key.DeviceReference);

                            if (def != null)
                            {
                                replacement.Value.UpdateCopy(def);
                            }
                        }
                    }
                    
                    _currentSequence = new Sequence(xmlSequence, deviceCollection);
                    // Only the kind of run options carries over: custom if the old ones were
                    // CustomRunOptions, otherwise not. The old option values are not copied.
                    _currentSequence.MakeRunOptions(oldOptions is CustomRunOptions);
                    return true;
                }
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(6);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Reloading Sequence", ex, null, null);

                    _currentSequence = null;

                    return false;
                }
            }
        }

        /// <summary>
        /// Saves the Sequence to a file.
        /// </summary>
        /// <param name="path">Location of the file.</param>
        public bool SaveSequence(string path)
        {
            lock (_lockObject)
            {
                try
                {
                    // The ID is written into the live sequence before serialising, so it changes
                    // even if the write then fails.
                    string seqId = Path.GetFileNameWithoutExtension(path);
                    _currentSequence.LogParameters.SetSequenceID(seqId);

                    SequenceXML xmlSeqData = new SequenceXML(_currentSequence);

                    // FileMode.Create truncates an existing file, so a failed Serialize can leave
                    // it partly written.
                    using (Stream openStrm = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
                    {
                        XmlSerializer writer = new XmlSerializer(typeof(SequenceXML));
                        writer.Serialize(openStrm, xmlSeqData);
                    }
                }
                
                catch (Exception ex)
                {
                    EventLogID eventID = Logging.EventGroupId(9);

                    EventLogManager.DefaultLogger.RecordError(eventID, "Error Saving Sequence", ex, null, path);

                    // Unlike the load paths, a failed save keeps the current sequence loaded.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes no lock itself and relies on RunSequence, its only caller, already holding
        /// _lockObject.
        /// </summary>
        private bool Start(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, Sequence sequence)
        {
            // Uses State, as IsRunning does, while StopSequence and the command methods test
            // SequencerState.
            if (State != SequenceStates.Idle)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(Logging.EventGroupId(25), "Sequence already running");

                return false;
            }

            // A false result is logged as an empty sequence; nothing has been queued at that
            // point.
            if (!InitializeSequence(deviceCollection, sequence))
            {
                EventLogManager.DefaultLogger.RecordWarning(Logging.EventGroupId(26), "Start", "Cannot run empty sequence");
                return false;
            }

            // The cycle count is reset to 0 before Start is queued, so the new run counts from
            // zero.
            if (sequence.WorkingRunOptions.RepeatOptions.ResetTotalCycleCount)
            {
                SequenceDataStore.Instance.UpdateCycleCount(SequenceData.SequencePath, 0, false, true);
            }

            // Start is only posted here; the run begins when the state machine handles the
            // message.
            AddMessage(new ActionCommand(SequencerStateMachine.SequenceCommand.Start));

            return true;
        }

        private void Stop()
        {
            // StopRequest is only posted; StopSequence calls this only when the machine is not
            // Idle.
            AddMessage(new ActionCommand(SequenceCommand.StopRequest));
        }
    }
}
