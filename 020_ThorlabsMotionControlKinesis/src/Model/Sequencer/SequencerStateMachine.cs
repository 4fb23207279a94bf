using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Common.StateMachine;
using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    /// <summary>
    /// Defines the state machine for sequence mode
    /// </summary>
    /// <seealso cref="Tools.Common.StateMachine.StateMachine{SequenceStates}" />
    /// <seealso cref="ISequenceEventSource" />
    public class SequencerStateMachine : StateMachine<SequencerStateMachine.SequenceStates>, ISequenceEventSource
    {
        #region Types
        /// <summary>
        /// The states of the state machine
        /// </summary>
        public enum SequenceStates
        {
            /// <summary>
            /// Idle state
            /// </summary>
            Idle,
            /// <summary>
            /// A sequence event is running
            /// </summary>
            Working,
            /// <summary>
            /// A wait event is running
            /// </summary>
            Waiting,
            /// <summary>
            /// A pause event is running or the state machine has been paused
            /// </summary>
            Paused,
            /// <summary>
            /// State entered when the state machine is paused in the middle of a sequence event. State implementation not currently used.
            /// </summary>
            PreWorkingPaused,
            /// <summary>
            /// State is waiting for devices to complete running a sequence event before entering the idle state
            /// </summary>
            Stopping
        }

        /// <summary>
        /// Commands passed to <see cref="StateBase{SequenceStates}.Process" />
        /// </summary>
        protected enum SequenceCommand
        {
            /// <summary>
            /// Start the sequence
            /// </summary>
            [StringValue("Start command")]
            Start,

            /// <summary>
            /// Message for internal use when a device state changes
            /// </summary>
            [StringValue("Device state change")]
            DeviceStateChange,

            /// <summary>
            /// Message for internal use when a state is entered but no devices have anything to run for the current sequence event (occurs in some states when an empty sequence tree is provided)
            /// </summary>
            [StringValue("NoDeviceAction")]
            NoDeviceAction,

            /// <summary>
            /// Request to stop the sequence (will wait for running devices to reach idle before switching to idle state)
            /// </summary>
            [StringValue("Stop request")]
            StopRequest,

            /// <summary>
            /// Immediately stop the sequence and enter the idle state
            /// </summary>
            [StringValue("Stop")]
            Stop,

            /// <summary>
            /// Pause the sequence at the next sequence pause event
            /// </summary>
            [StringValue("Pause")]
            Pause,

            /// <summary>
            /// Resume execution of the sequence from after a sequence pause event
            /// </summary>
            [StringValue("Pause")]
            Resume,

            /// <summary>
            /// Whilst paused, skip over the current pause event and check if the next sequence event is a pause event
            /// </summary>
            [StringValue("Step forward")]
            StepForward,

            /// <summary>
            /// Whilst paused, reset to the start of the current sequence event and check if the previous sequence event is a pause event
            /// </summary>
            [StringValue("Step back")]
            StepBack
        }
        #endregion

        #region Base Classes
        /// <summary>
        /// Specialization of <see cref="Tools.Common.StateMachine.MessageQueue.MessageQueueItem" /> defining a process message to send to the state machine
        /// </summary>
        /// <seealso cref="Tools.Common.StateMachine.MessageQueue.MessageQueueItem" />
        protected class ActionCommand : MessageQueueItem
        {
            /// <summary>
            /// Only the command takes part in CompareTo, so two ActionCommands with the same
            /// command compare as equal.
            /// </summary>
            private readonly SequenceCommand _command;

            /// <summary>
            /// Initializes a new instance of the <see cref="ActionCommand"/> class.
            /// </summary>
            /// <param name="command">The command.</param>
            public ActionCommand(SequenceCommand command)
                : base("Action: " + EnumAttribute.GetStringValue(command))
            {
                _command = command;
            }

            /// <summary>
            /// Gets the command.
            /// </summary>
            /// <value>
            /// The command.
            /// </value>
            public SequenceCommand Command
            {
                get { return _command; }
            }

            /// <summary>
            /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
            /// </summary>
            /// <param name="obj">An object to compare with this instance.</param>
            /// <returns>
            /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This instance follows <paramref name="obj" /> in the sort order.
            /// </returns>
            public override int CompareTo(object obj)
            {
                // CompareTo gives only 0 for a match or -1 otherwise. It serves as an equality
                // test for the queue rather than as an ordering.
                ActionCommand command = obj as ActionCommand;
                if (command == null)
                {
                    return -1;
                }

                if (_command != command._command)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Specialization of <see cref="ActionCommand" /> defining a process message to send to the state machine on a device state change
        /// </summary>
        /// <seealso cref="ActionCommand" />
        protected class DeviceStatusChange : ActionCommand
        {
            private readonly string _name;
            private readonly DeviceStateMachineInt.DeviceStates _state;

            /// <summary>
            /// Initializes a new instance of the <see cref="DeviceStatusChange"/> class.
            /// </summary>
            /// <param name="state">The state.</param>
            /// <param name="name">The name.</param>
            public DeviceStatusChange(DeviceStateMachineInt.DeviceStates state, string name) : base(SequenceCommand.DeviceStateChange)
            {
                _name = name;
                _state = state;
            }

            /// <summary>
            /// Gets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            public string StateName
            {
                get { return _name; }
            }

            /// <summary>
            /// Gets the state.
            /// </summary>
            /// <value>
            /// The state.
            /// </value>
            public DeviceStateMachineInt.DeviceStates State
            {
                get { return _state; }
            }

            /// <summary>
            /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
            /// </summary>
            /// <param name="obj">An object to compare with this instance.</param>
            /// <returns>
            /// A value that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This instance follows <paramref name="obj" /> in the sort order.
            /// </returns>
            public override int CompareTo(object obj)
            {
                DeviceStatusChange command = obj as DeviceStatusChange;
                if (command == null)
                {
                    return -1;
                }

                // State is part of the equality check, so a device change to Idle never matches a
                // change to another state.
                if (Command != command.Command || State != command.State)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Base class for states <see cref="IdleState" />, <see cref="WaitingState" /> and <see cref="WorkingState" />
        /// </summary>
        /// <seealso cref="StateBase{SequenceStates}" />
        private abstract class SequenceStatesBase : StateBase<SequenceStates>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="SequenceStatesBase" /> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            /// <param name="index">The index.</param>
            /// <param name="state">The state.</param>
            /// <param name="name">The name.</param>
            protected SequenceStatesBase(StateMachine<SequenceStates> stateMachine, int index, SequenceStates state, string name) : base(stateMachine, state, name)
            {
                Index = index;
            }

            /// <summary>
            /// Gets the running state.
            /// </summary>
            /// <value>
            /// The running state.
            /// </value>
            public abstract SequencerData.RunningState RunningState { get; }

            /// <summary>
            /// Processes the specified input message (may also be used for pre/post state entrance logic)
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                TimerEvent tevent = message as TimerEvent;

                // Only the elapsed timer is handled here. It is set to 250 ms when the run starts,
                // and each tick refreshes the elapsed display whatever the current state.
                if (tevent != null && (tevent.TimerId == ElapsedTimerId))
                {
                    ((StateMachine as SequencerStateMachine)?._sequencerData).RaiseTimerEvent();
                }

                return null;
            }

            /// <summary>
            /// Gets the index.
            /// </summary>
            /// <value>
            /// The index.
            /// </value>
            protected int Index { get; }
        }
        #endregion

        #region SequenceStates
        /// <summary>
        /// State for Idle
        /// </summary>
        /// <seealso cref="SequenceStatesBase" />
        private class IdleState : SequenceStatesBase
        {
            /// <summary>
            /// Reasons for the change to idle
            /// </summary>
            public enum IdleStateReasons
            {
                Initialize,
                ManualStop,
                ErrorStop,
                EndOfRun,
                SequencerError
            }


            private readonly IdleStateReasons _idleStateReason;
            /// <summary>
            /// Initializes a new instance of the <see cref="IdleState"/> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            /// <param name="idleStateReason">The idleState reason.</param>
            public IdleState(StateMachine<SequenceStates> stateMachine, IdleStateReasons idleStateReason) : base(stateMachine, -1, SequenceStates.Idle, "Idle")
            {
                _idleStateReason = idleStateReason;
                // Constructing Idle for any reason other than Initialize ends logging right away,
                // when the state is created and not when it is entered.
                if (idleStateReason != IdleStateReasons.Initialize)
                {
                    SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                    sm?.SequenceData.Logger.StopLogging(sm.SequenceData.CycleCompleteMessage());
                }
            }

            /// <summary>
            /// State pre entry implementation
            /// </summary>
            public override void PreState()
            {
                SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                if (sm != null)
                {
                    // The sequencer data is reset and pushed out once more before the elapsed
                    // timer stops, so that the last update shows the idle values.
                    sm._sequencerData.Initialize(false);
                    sm._sequencerData.RaiseTimerEvent();
                    sm.Timers.StopTimer(ElapsedTimerId);

                    // Restoring happens only when the run reaches its end. A manual stop, an error
                    // stop or a sequencer error leaves the devices with their current settings.
                    if (_idleStateReason == IdleStateReasons.EndOfRun && sm._sequencerDeviceDefinitions!=null)
                    {
                        foreach (DeviceReference key in sm._devices.Keys)
                        {
                            DeviceStateMachine devicesm = sm._devices.GetStateMachine(key);
                            if (devicesm != null)
                            {
                                DeviceDefinition deviceDef = sm._sequencerDeviceDefinitions[key];
                                if (deviceDef.RestoreParameters)
                                {
                                    // A null Device means a brick or rack registered through
                                    // CoreDevice. Each valid bay of 1 to 3 is restored separately.
                                    if (devicesm.Device != null)
                                    {

                                        if (devicesm.Device.CanRestorePreSequenceState() != PostSequenceRestoreTypes.None)
                                        {
                                            devicesm.Device.RestorePreSequenceState(deviceDef.FullRestore);
                                        }
                                    }
                                    else
                                    {
                                        IGenericRackDevice rackDevice = devicesm.CoreDevice as IGenericRackDevice;
                                        if (rackDevice!=null)
                                        {
                                            for (short bay = 1; bay <= 3;bay++)
                                            {
                                                if (rackDevice.IsBayValid(bay))
                                                {
                                                    IGenericDeviceCLI module = rackDevice[bay];
                                                    if (module.CanRestorePreSequenceState() != PostSequenceRestoreTypes.None)
                                                    {
                                                        module.RestorePreSequenceState(deviceDef.FullRestore);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Processes the specified input message (may also be used for pre/post state entrance logic)
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                ActionCommand action = message as ActionCommand;
                if (((action != null) && (action.Command == SequenceCommand.Start)))
                {
                    SequencerStateMachine stateMachine = StateMachine as SequencerStateMachine;
                    if (stateMachine != null)
                    {
                        // Logging starts before Initialize(true), so that the first step logged by
                        // the new state falls inside this log.
                        stateMachine.SequenceData.Logger.StartLogging(stateMachine.SequenceData.RunningDevices.Select(item => item.SerialNo).ToList());
                        stateMachine._sequencerData.Initialize(true);
                        stateMachine._sequencerData.RaiseTimerEvent();
                        // The elapsed timer fires at once and then every 250 ms until Idle stops
                        // it.
                        stateMachine.Timers.SetTimer(ElapsedTimerId, 0, 250);
                        // The state for the first sequence event is built from the current index,
                        // so a Start goes straight into that event's state.
                        return stateMachine.GetCurrentState();
                    }
                }

                //remain in the current state
                return null;
            }

            /// <summary>
            /// Gets the running state.
            /// </summary>
            /// <value>
            /// The running state.
            /// </value>
            public override SequencerData.RunningState RunningState
            {
                get { return SequencerData.RunningState.Idle; }
            }
        }

        /// <summary>
        /// Sequence Event running state
        /// </summary>
        /// <seealso cref="SequenceStatesBase" />
        private class WorkingState : SequenceStatesBase
        {
            private readonly SequenceEvent _sequenceEvent;

            /// <summary>
            /// Initializes a new instance of the <see cref="WorkingState"/> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            /// <param name="index">The index.</param>
            /// <param name="sequenceEvent">The event.</param>
            public WorkingState(StateMachine<SequenceStates> stateMachine, int index, SequenceEvent sequenceEvent)
                : base(stateMachine, index, SequenceStates.Working, "Running")
            {
                _sequenceEvent = sequenceEvent;
            }

            /// <summary>
            /// State pre entry implementation
            /// </summary>
            public override void PreState()
            {
                SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                if (sm != null)
                {
                    bool hasDevice = false;
                    // Only devices that have a state machine are started. Entries for devices that
                    // are absent are skipped silently.
                    foreach (KeyValuePair<DeviceReference, DeviceSequence> devsequence in _sequenceEvent.DeviceSequences)
                    {
                        DeviceStateMachine device = sm.Devices.GetStateMachine(devsequence.Key);
                        if (device != null)
                        {
                            device.Start(devsequence.Value.SequenceTree);
                            hasDevice = true;
                        }
                    }
                    // When no device could be started, no DeviceStateChange will ever arrive. The
                    // queued NoDeviceAction moves the run on to the next event instead of
                    // stalling.
                    if (!hasDevice)
                    {
                        sm.SequenceData.Logger.LogSequenceWarning("Empty sequence event", null);
                        AddMessage(new ActionCommand(SequenceCommand.NoDeviceAction));
                        return;
                    }
                    sm._sequencerData.SetRunState(SequencerData.RunningState.Working);
                    return;
                }
                // Without the sequencer owner, the state cannot run, so it stops immediately.
                AddMessage(new ActionCommand(SequenceCommand.Stop));
            }

            /// <summary>
            /// Processes the specified input message (may also be used for pre/post state entrance logic)
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                ActionCommand action = message as ActionCommand;
                if (action != null)
                {
                    SequencerStateMachine stateMachine = StateMachine as SequencerStateMachine;
                    switch (action.Command)
                    {
                        case SequenceCommand.Stop:
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ErrorStop);
                        case SequenceCommand.StopRequest:
                            return new StoppingState(StateMachine);
                        case SequenceCommand.NoDeviceAction:
                            if (stateMachine != null)
                                return stateMachine.GetNextState(true);
                            break;
                        case SequenceCommand.DeviceStateChange:
                            if (stateMachine != null)
                            {
                                // check all devices
                                DeviceStatusChange message1 = action as DeviceStatusChange;
                                // Moves on only when this change is to Idle and every registered
                                // device is Idle, not just the ones in this event.
                                if (message1 != null && (message1.State == DeviceStateMachineInt.DeviceStates.Idle) && stateMachine.DevicesIdle)
                                {
                                    return stateMachine.GetNextState(true);
                                }
                            }
                            break;
                        case SequenceCommand.Pause:
                        {
                            foreach (KeyValuePair<DeviceReference, DeviceSequence> devsequence in _sequenceEvent.DeviceSequences)
                            {
                                DeviceStateMachine device = stateMachine?.Devices.GetStateMachine(devsequence.Key);
                                device?.Pause();
                            }

                            // Working has no paused state of its own. The devices are paused and
                            // the paused flag is set, but the state machine stays in Working.
                            stateMachine?._sequencerData.SetPaused(true);
                            break;
                        }


                        case SequenceCommand.Resume:
                        {
                            // Resume returns whether the sequencer was fully paused. When no owner
                            // is present, it counts as not paused, so the state is never left from
                            // that path.
                            bool allPaused = stateMachine?._sequencerData.Resume() ?? false;
                            var devices = _sequenceEvent.DeviceSequences.Select(kvp => stateMachine?.Devices.GetStateMachine(kvp.Key)).Where(item => item!=null).ToList();
                            foreach (DeviceStateMachine device in devices)
                            {
                                device.Resume();
                            }

                            if (allPaused)
                            {
                                // If the devices had already finished while paused, no further
                                // Idle transition will arrive, so the run moves on here instead.
                                if (devices.All(item=>item.State==DeviceStateMachineInt.DeviceStates.Idle))
                                { 
                                    return stateMachine.GetNextState(true);
                                }
                            }
                            break;
                        }
                    }
                }

                //remain in the current state
                return null;
            }

            /// <summary>
            /// Gets the running state.
            /// </summary>
            /// <value>
            /// The running state.
            /// </value>
            public override SequencerData.RunningState RunningState
            {
                get { return SequencerData.RunningState.Working; }
            }

        }

        /// <summary>
        /// Waiting state
        /// </summary>
        /// <seealso cref="SequenceStatesBase" />
        private class WaitingState : SequenceStatesBase
        {
            /// <summary>
            /// This is 100 ticks, or 10 µs. It is the lower bound applied only when a remaining
            /// wait is rebuilt after a pause, so that a wait is never set with zero or a negative
            /// span.
            /// </summary>
            private static readonly TimeSpan _minTimeSpan = new TimeSpan(100);

            public TimeSpan Duration { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="WaitingState"/> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            /// <param name="index">The index.</param>
            /// <param name="sequenceEvent">The sequence event.</param>
            public WaitingState(StateMachine<SequenceStates> stateMachine, int index, SequenceWaitEvent sequenceEvent) : base(stateMachine, index, SequenceStates.Waiting, "Waiting")
            {
               // Duration stays at zero when the event is null or the owner is of another type.
               if (StateMachine is SequencerStateMachine && sequenceEvent != null)
                {
                    Duration = sequenceEvent.WaitTime;
                }
            }

            /// <summary>
            /// Used only for resuming a paused wait with the time left. The clamp above keeps the
            /// resumed wait positive.
            /// </summary>
            private WaitingState(StateMachine<SequenceStates> stateMachine, int index, TimeSpan duration) : base(stateMachine, index, SequenceStates.Waiting, "Waiting")
            {
                Duration = (duration >= _minTimeSpan) ? duration : _minTimeSpan;
            }

            /// <summary>
            /// State pre entry implementation
            /// </summary>
            public override void PreState()
            {
                SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                if (sm != null)
                {
                    sm._sequencerData.SetRunState(SequencerData.RunningState.Waiting,Duration);
                    // A period of -1 ms makes the completion timer fire once and not repeat.
                    sm.Timers.SetTimer(CompletionTimerId, Duration, new TimeSpan(0, 0, 0, 0, -1));
                }
                else
                {
                    AddMessage(new ActionCommand(SequenceCommand.Stop));
                }
            }

            /// <summary>
            /// Processes the specified input message (may also be used for pre/post state entrance logic)
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                ActionCommand action = message as ActionCommand;
                if (action != null)
                {
                    SequencerStateMachine stateMachine = StateMachine as SequencerStateMachine;
                    switch (action.Command)
                    {
                        case SequenceCommand.Stop:
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ErrorStop);
                        case SequenceCommand.StopRequest:
                            // Waiting has no device work to wait for, so a stop request goes
                            // straight to Idle with reason ManualStop instead of passing through
                            // Stopping.
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ManualStop);
                        case SequenceCommand.Pause:
                        {
                            if (stateMachine != null)
                            {
                                stateMachine._sequencerData.SetPaused(true);
                                // The timer is stopped before the remaining time is read, so the
                                // wait does not complete while paused. Resuming re-enters a new
                                // WaitingState that waits only for the remainder, clamped to the
                                // minimum.
                                stateMachine.Timers.StopTimer(CompletionTimerId);
                                TimeSpan remaining = stateMachine._sequencerData.WaitTimeRemaining;
                                return new PausedState(StateMachine, -1, new WaitingState(StateMachine, Index, remaining), null);
                            }
                            break;
                        }
                        case SequenceCommand.StepForward:
                        {
                            if (stateMachine != null)
                            {
                                stateMachine.Timers.StopTimer(CompletionTimerId);
                                // The timer is stopped first, so a completion that was already due
                                // cannot advance the index a second time.
                                return stateMachine.GetNextState(true);
                            }
                            break;
                        }
                        case SequenceCommand.StepBack:
                        {
                            if (stateMachine != null)
                            {
                                // Stepping back while waiting restarts the full wait for this same
                                // event; the index does not change.
                                stateMachine._sequencerData.SetRunState(SequencerData.RunningState.Waiting, Duration);
                                stateMachine.Timers.StopTimer(CompletionTimerId);
                                stateMachine.Timers.SetTimer(CompletionTimerId, Duration, new TimeSpan(0, 0, 0, 0, -1));
                            }
                            break;
                        }
                    }
                }
                else if (message is TimerEvent tevent)
                {
                    if (tevent.TimerId == CompletionTimerId)
                    {
                        SequencerStateMachine stateMachine = StateMachine as SequencerStateMachine;
                        if (stateMachine != null)
                        {
                            return stateMachine.GetNextState(true);
                        }
                        else
                        {
                            // A completion without the sequencer owner ends the run as
                            // SequencerError.
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.SequencerError);
                        }
                    }
                }

                //remain in the current state
                return null;
            }

            /// <summary>
            /// Gets the running state.
            /// </summary>
            /// <value>
            /// The running state.
            /// </value>
            public override SequencerData.RunningState RunningState
            {
                get { return SequencerData.RunningState.Waiting; }
            }
        }

        /// <summary>
        /// Paused State
        /// </summary>
        /// <seealso cref="SequenceStatesBase" />
        private class PausedState : SequenceStatesBase
        {
            private readonly SequencePauseEvent _pauseEvent;
            /// <summary>
            /// This field can be replaced by StepForward or StepBack, so Resume enters whichever
            /// event the operator last stepped to.
            /// </summary>
            private StateBase<SequenceStates> _resumeState;

            /// <summary>
            /// Initializes a new instance of the <see cref="PausedState"/> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            /// <param name="index">The index.</param>
            /// <param name="resumeState">State in which to resume</param>
            /// <param name="pauseEvent">The event.</param>
            public PausedState(StateMachine<SequenceStates> stateMachine, int index, StateBase<SequenceStates> resumeState, SequencePauseEvent pauseEvent)
                : base(stateMachine, index, SequenceStates.Paused, "Paused")
            {
                _pauseEvent = pauseEvent;
                _resumeState = resumeState;
            }

            /// <summary>
            /// Gets the message.
            /// </summary>
            /// <value>
            /// The message.
            /// </value>
            public string Message { get { return _pauseEvent.Message; } }

            /// <summary>
            /// Processes the specified input message.
            /// </summary>
            /// <param name="message">The input message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state.
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                ActionCommand action = message as ActionCommand;
                if (action != null)
                {
                    SequencerStateMachine stateMachine = StateMachine as SequencerStateMachine;
                    switch (action.Command)
                    {
                        case SequenceCommand.Stop:
                            stateMachine?._sequencerData.Logger.LogDeviceHeader(stateMachine._sequencerData.Logger.Parameters.SequenceID, "Sequence Stopped");
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ErrorStop);
                        case SequenceCommand.StopRequest:
                            stateMachine?._sequencerData.Logger.LogDeviceHeader(stateMachine._sequencerData.Logger.Parameters.SequenceID, "Stop Requested");
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ManualStop);
                        case SequenceCommand.Resume:
                        {
                            var restartableStates = _resumeState as SequenceStatesBase;

                            if (restartableStates != null)
                            {
                                var waitingState = _resumeState as WaitingState;
                                if (waitingState != null)
                                {
                                    // A waiting resume target carries its own Duration, so the
                                    // displayed countdown matches the remaining wait.
                                    stateMachine?._sequencerData.SetRunState(waitingState.RunningState, waitingState.Duration);
                                }
                                else
                                {
                                    stateMachine?._sequencerData.SetRunState(restartableStates.RunningState);
                                }
                            }

                            // This can be any state, including an Idle from stepping past either
                            // end of the sequence.
                            return _resumeState;
                        }

                        case SequenceCommand.StepForward:
                        {
                            if (stateMachine != null)
                                _resumeState = stateMachine.GetNextState(true);
                            break;
                        }
                        case SequenceCommand.StepBack:
                        {
                            if (stateMachine != null)
                                _resumeState = stateMachine.GetPrevState();
                            break;
                        }
                    }
                }

                //remain in the current state
                return null;
            }

            /// <summary>
            /// Gets the running state.
            /// </summary>
            /// <value>
            /// The running state.
            /// </value>
            public override SequencerData.RunningState RunningState
            {
                get { return SequencerData.RunningState.Paused; }
            }
        }

        /// <summary>
        /// Stopping State
        /// </summary>
        /// <seealso cref="Tools.Common.StateMachine.StateBase{SequenceStates}" />
        private class StoppingState : StateBase<SequenceStates>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="StoppingState"/> class.
            /// </summary>
            /// <param name="stateMachine">The state machine.</param>
            public StoppingState(StateMachine<SequenceStates> stateMachine) : base(stateMachine, SequenceStates.Stopping, "Stopping")
            {
            }

            /// <summary>
            /// State pre entry implementation
            /// </summary>
            public override void PreState()
            {
                SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                // When any device was running, the state waits for DeviceStateChange messages to
                // reach all-idle. When none was running, nothing will arrive, so a Stop is queued
                // to reach Idle.
                if (sm != null && sm.StopDevices())
                {
                    return;
                }

                AddMessage(new ActionCommand(SequenceCommand.Stop));
            }

            /// <summary>
            /// Processes the specified input message (may also be used for pre/post state entrance logic)
            /// </summary>
            /// <param name="message">The message.</param>
            /// <returns>
            /// New State or <c>null</c> to remain in the current state
            /// </returns>
            public override StateBase<SequenceStates> Process(MessageQueueItem message)
            {
                base.Process(message);
                ActionCommand action = message as ActionCommand;
                if (action != null)
                {
                    switch (action.Command)
                    {
                        case SequenceCommand.DeviceStateChange:
                        {
                            SequencerStateMachine sm = StateMachine as SequencerStateMachine;
                            // This is checked on every device change, not only on changes to Idle,
                            // and it succeeds once all registered devices report Idle.
                            if (sm != null && sm.DevicesIdle)
                            {
                                return new IdleState(sm, IdleState.IdleStateReasons.ManualStop);
                            }
                            break;
                        }
                        case SequenceCommand.Stop:
                        {
                            return new IdleState(StateMachine, IdleState.IdleStateReasons.ErrorStop);
                        }
                    }
                }

                return null;
            }
        }
        #endregion

        /// <summary>
        /// These ids must differ, because SequenceStatesBase tells the per-state completion timer
        /// and the shared elapsed timer apart by id.
        /// </summary>
        private const int CompletionTimerId = 1000;
        private const int ElapsedTimerId = 1001;

        private readonly DeviceCollection _devices = new DeviceCollection();
        private readonly SequencerData _sequencerData = new SequencerData();
        private ReadOnlyDictionary<DeviceReference,DeviceDefinition> _sequencerDeviceDefinitions = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SequencerStateMachine"/> class.
        /// </summary>
        protected SequencerStateMachine() : base("Sequence", "Sequencer")
        {
        }

        /// <summary>
        /// Initializes the state machine. Should be called immediately after constructing an instance
        /// </summary>
        protected void Initialize()
        {
            // Enters Idle with reason Initialize, so its constructor does not stop the logger;
            // every other Idle reason ends the current log with the cycle-complete message.
            Start(new IdleState(this,IdleState.IdleStateReasons.Initialize));
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <returns>Current State</returns>
        public StateBase<SequenceStates> GetCurrentState()
        {
            // Maps the event at the current index to a new state object: a SequenceEvent gives
            // Working, a SequencePauseEvent gives Paused, and a SequenceWaitEvent gives Waiting.
            // Any other event, including none at all, gives Idle with reason SequencerError.
            SequenceEventBase currentEvent = _sequencerData.CurrentEvent();

            if (currentEvent is SequenceEvent)
            {
                return new WorkingState(this, _sequencerData.CurrentIndex().Index, currentEvent as SequenceEvent);
            }
            
            if(currentEvent is SequencePauseEvent)
            {
                // The pause event's step is logged here because GetNextState skips logging while
                // the run state is Paused.
                _sequencerData.LogCurrentStep();
                _sequencerData.SetPaused(false, (currentEvent as SequencePauseEvent).PauseData);
                // GetNextState(false) moves the sequencer index forward past the pause event while
                // this Paused state is built. That index is used as the resume target and is not
                // logged, so the step is logged only when the run actually moves on.
                return new PausedState(this, _sequencerData.CurrentIndex().Index, GetNextState(false), currentEvent as SequencePauseEvent);
            }
            
            if (currentEvent is SequenceWaitEvent)
            {
                return new WaitingState(this, _sequencerData.CurrentIndex().Index, currentEvent as SequenceWaitEvent);
            }

            return new IdleState(this,IdleState.IdleStateReasons.SequencerError);
        }

        /// <summary>
        /// Gets the next state.
        /// </summary>
        /// <returns>Next State</returns>
        public StateBase<SequenceStates> GetNextState(bool logStep)
        {
            // When NextEvent returns false, the sequence is exhausted and the run ends in Idle
            // with EndOfRun. That reason is the only one that restores device parameters.
            if (_sequencerData.NextEvent())
            {
                StateBase<SequenceStates> newState = GetCurrentState();

                // A Pausing run state means a pause was requested. The state just built is wrapped
                // in a PausedState that resumes into it, so a step forward or back lands paused on
                // the new event instead of running it.
                if (_sequencerData.State == SequencerData.RunningState.Pausing)
                {//needed for stepping back
                    _sequencerData.SetRunState(SequencerData.RunningState.Paused);
                    return new PausedState(this, _sequencerData.CurrentIndex().Index, newState, null);
                }

                // No step is logged while paused; a PausedState's step handlers call this and log
                // their own step.
                if (logStep && (SequenceData.State != SequencerData.RunningState.Paused))
                {
                    _sequencerData.LogCurrentStep();
                }

                return newState;
            }
            return new IdleState(this, IdleState.IdleStateReasons.EndOfRun);
        }

        /// <summary>
        /// Gets the previous state.
        /// </summary>
        /// <returns>Prev State</returns>
        public StateBase<SequenceStates> GetPrevState()
        {
            if (_sequencerData.PrevEvent())
            {
                // When stepping back, earlier pause events are skipped so that the operator lands
                // on a runnable event. The loop stops at index 0, so a pause event at the very
                // start can still be the result.
                while (_sequencerData.CurrentEvent() is SequencePauseEvent && (_sequencerData.CurrentIndex().Index > 0))
                {
                    _sequencerData.PrevEvent();
                }

                _sequencerData.LogCurrentStep();
                return GetCurrentState();
            }
            // When PrevEvent returns false, stepping back past the first event ends the run as
            // EndOfRun. That reason also restores device parameters.
            return new IdleState(this,IdleState.IdleStateReasons.EndOfRun);
        }

        #region Event forwarding
        /// <summary>
        /// Occurs when the sequencer state changes
        /// </summary>
        event EventHandler<StateChangeEventArgs> ISequenceEventSource.ChangeState
        {
            add { ChangeState += value; }
            remove { ChangeState -= value; }
        }

        #endregion


        #region Properties

        /// <summary>
        /// Stops only the devices that are not already Idle. The return value tells StoppingState
        /// whether it must wait for DeviceStateChange messages; if nothing was running, it stops at
        /// once.
        /// </summary>
        private bool StopDevices()
        {
            bool wasRunning = false;
            foreach (DeviceStateMachine deviceStateMachine in _devices.Values)
            {
                DeviceStateMachineInt.DeviceStates state = deviceStateMachine.State;
                if (state != DeviceStateMachineInt.DeviceStates.Idle)
                {
                    wasRunning = true;
                    deviceStateMachine.Stop();
                }
            }

            return wasRunning;
        }

        /// <summary>
        /// Gets the sequence data.
        /// </summary>
        /// <value>
        /// The sequence data.
        /// </value>
        public ISequenceData SequenceData { get { return _sequencerData; } }

        private DeviceCollection Devices
        {
            get { return _devices; }
        }

        private Dictionary<DeviceReference, DeviceStateMachineInt.DeviceStates> DeviceStates
        {
            get { return _devices.DeviceStates; }
        }

        /// <summary>
        /// This is true when the collection is empty, so a state with no devices counts as idle.
        /// </summary>
        private bool DevicesIdle
        {
            get
            {
                return DeviceStates.Values.All(item => item == DeviceStateMachineInt.DeviceStates.Idle);
            }
        }

        /// <summary>
        /// Gets the sequencer state.
        /// </summary>
        /// <value>
        /// The sequencer state.
        /// </value>
        protected SequenceStates SequencerState
        {
            get { return State; }
        }

        #endregion

        /// <summary>
        /// Initializes the sequence.
        /// </summary>
        /// <param name="deviceCollection">The device collection.</param>
        /// <param name="sequence">The sequence.</param>
        /// <returns></returns>
        protected bool InitializeSequence(Dictionary<DeviceReference, GenericDeviceHolder.GenericDevice> deviceCollection, Sequence sequence)
        {

            // Remove redundant devices
            foreach (DeviceReference key in deviceCollection.Keys)
            {
                // A device that was closed and reopened is a new object. Its old state machine is
                // dropped here so that a fresh one is built below for the new device.
                DeviceStateMachine devicesm = _devices.GetStateMachine(key);
                if (devicesm != null)
                {// already have a device for this reference
                    if (devicesm.Device != deviceCollection[key].Device)
                    {// device has been closed and reopened (creating a new device object)
                        _devices.Remove(key);
                    }
                }
            }

            // These definitions are kept so that an EndOfRun Idle can look up each device's
            // RestoreParameters and FullRestore flags. Every key in _devices must be present,
            // because the indexer throws for a missing key.
            _sequencerDeviceDefinitions = sequence.Devices.Collection;
            List<DeviceReference> runningDevices = sequence.RunEnabledDefinitions().Select(item => item.Key.DeviceReference).ToList();
            foreach (DeviceReference key in runningDevices)
            {
                DeviceStateMachine devicesm = _devices.GetStateMachine(key);
                // A state machine is created only for run-enabled devices that are also present in
                // the supplied collection. Run-enabled references with no open device get no state
                // machine.
                if (devicesm==null && deviceCollection.Keys.Contains(key))
                { 
                    // Create state machines for any devices not already registered (and configured in the sequence & able to run)
                    DeviceStateMachine synchstate;
                    // Channel 0 marks a brick or rack, which is driven through CoreDevice. Any
                    // other channel is driven through the per-channel Device.
                    if (key.Channel == 0)
                    {//brick or rack
                        synchstate = new DeviceStateMachine(key.Fullname, key.ToString(), deviceCollection[key].CoreDevice);
                    }
                    else
                    {//module, lm or single channel device
                        synchstate = new DeviceStateMachine(key.Fullname, key.ToString(), deviceCollection[key].Device);
                    }

                    synchstate.Initialize(_sequencerData.Logger);
                    // Subscribing feeds device state changes into this machine's queue as
                    // DeviceStatusChange messages. The handler is removed again before the device
                    // is terminated.
                    synchstate.ChangeState += OnDeviceStateChange;
                    _devices.Add(key,synchstate);
                }
                
                if (!deviceCollection.ContainsKey(key))
                {
                    continue;
                }

                // Store current "pre-sequence" state
                if (key.Channel == 0)
                {//brick or rack
                    IGenericRackDevice rackDevice = deviceCollection[key].CoreDevice as IGenericRackDevice;
                    // Bays 1 to 3 are probed, and only the bays that IsBayValid reports are
                    // stored. This matches the restore loop in IdleState.
                    for (short bay = 1; bay <= 3; bay++) 
                    {
                        if ((rackDevice != null) && rackDevice.IsBayValid(bay))
                        {
                            rackDevice[bay].StorePreSequenceState();
                        }
                    }
                }
                else
                {//module, lm or single channel device
                    // A run-enabled device missing from deviceCollection is skipped above, so
                    // this index always finds its key.
                    deviceCollection[key].Device.StorePreSequenceState();
                }
            }

            // Remove obsolete devices
            foreach (DeviceReference key in _devices.Keys.Where(key => !runningDevices.Contains(key)).ToList())
            {
                DeviceStateMachine devicesm = _devices.Remove(key);
                devicesm.ChangeState -= OnDeviceStateChange;
                devicesm.Terminate();
            }

            _sequencerData.SetSequence(sequence, runningDevices);
            // Returns false when no run-enabled device has a state machine, so the caller can
            // refuse to start.
            return _devices.Keys.Count > 0;
        }

        private void OnDeviceStateChange(Object sender, StateMachine<DeviceStateMachineInt.DeviceStates>.StateChangeEventArgs args)
        {
            DeviceStateMachine dev = sender as DeviceStateMachine;
            if (dev != null)
            {
                // A default KeyValuePair means the sender is no longer registered. In that case
                // the status update is skipped, but the message below is still queued.
                KeyValuePair<DeviceReference, DeviceStateMachine> device = _devices.Find(dev);
                if (!device.Equals(default(KeyValuePair<DeviceReference, DeviceStateMachine>)))
                    _sequencerData.UpdateDeviceStatus(device.Key, device.Value.DeviceQueue.CurrentItem, dev.PausedFlag);
            }

            // Every device transition is queued as a message. Working and Stopping check
            // DevicesIdle on these messages to decide when to move on.
            AddMessage(new DeviceStatusChange(args.NewState, args.StateName));
        }

        /// <summary>
        /// For inheritance. Performs any required clean up shutdown.
        /// </summary>
        public override void Terminate()
        {
            // Devices are stopped before they are unhooked and terminated, so running hardware is
            // asked to stop first.
            StopDevices();
            foreach (DeviceReference reference in _devices.Keys)
            {
                DeviceStateMachine sm = _devices.Remove(reference);
                if (sm != null)
                {
                    sm.ChangeState -= OnDeviceStateChange;
                    sm.Terminate();
                }
            }

            base.Terminate();
        }
    }

}
