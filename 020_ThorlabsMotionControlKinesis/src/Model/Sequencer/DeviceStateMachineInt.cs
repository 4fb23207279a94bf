/*
 * Runs a DeviceSequenceTree of function actions on one device as a message-driven state machine.
 * Idle waits for a StartCommand that carries a tree, primes DeviceQueue with it and enters
 * Working. Each WorkingState runs one action in PreState and posts NextCommand, WaitOnCommand or a
 * WaitCommand back to the queue; Process then uses that message to pick the next state, and a null
 * result posts Stop, which leads back to Idle. Device completion and stop callbacks are matched
 * against CurrentActor and become CommandComplete or Stop messages. Pause is two-step: Pause sets
 * PauseRequested, which is honoured only at the next step boundary, where PausedState marks the
 * machine Paused.
 */
using System;

using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Common.StateMachine;
using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class DeviceStateMachineInt : StateMachine<DeviceStateMachineInt.DeviceStates>
    {
        /// <summary>
        /// Builds a machine with no device: only PausedFlag and Device are given values here.
        /// </summary>
        public DeviceStateMachineInt(string serialNo, string machineName) : base(serialNo, machineName)
        {
            PausedFlag = PauseStates.Running;
            Device = null; 
        }

        /// <summary>
        /// CoreDevice is the same object when the device also implements the core interface, and
        /// null otherwise. PausedFlag is not assigned, so it starts as Running, the enum's first
        /// member with value 0.
        /// </summary>
        protected DeviceStateMachineInt(string serialNo, string machineName, IGenericDeviceCLI device) : base(serialNo, machineName)
        {
            Device = device;
            CoreDevice = device as IGenericCoreDeviceCLI;
            CurrentActor = null;
            CurrentFunctionParameters = null;
            DeviceQueue = new DeviceQueue(device.GetFunctionCollection());
        }

        /// <summary>
        /// The device must also implement IGetFunctionCollection, because the cast result is
        /// dereferenced without a check; Device is null when the object is not an
        /// IGenericDeviceCLI.
        /// </summary>
        protected DeviceStateMachineInt(string serialNo, string machineName, IGenericCoreDeviceCLI device) : base(serialNo, machineName)
        {
            var functionCollection = device as IGetFunctionCollection;
            Device = device as IGenericDeviceCLI;
            CoreDevice = device;
            CurrentActor = null;
            CurrentFunctionParameters = null;
            DeviceQueue = new DeviceQueue(functionCollection.GetFunctionCollection());
        }

        /// <summary>
        /// The logger is stored before the first state starts, because WorkingState and the wait
        /// states pass sm.Logger to every actor call.
        /// </summary>
        protected void Initialize(SequenceLogger sequenceLogger)
        {
            Logger = sequenceLogger;
            Start(new IdleState(this));
        }

        /// <summary>
        /// Each value's StringValue text becomes part of a queue item's name through
        /// ActionCommand's constructor.
        /// </summary>
        protected enum DeviceCommand
        {
            [StringValue("Start action")]
            Start,

            [StringValue("Next action")]
            NextCommand,

            [StringValue("Pause")]
            Pause,

            [StringValue("Resume")]
            Resume,

            [StringValue("Wait for command")]
            WaitOnCommand,

            [StringValue("Wait for time")]
            WaitOnTime,

            [StringValue("Wait For time completed")]
            WaitOnTimeComplete,

            [StringValue("Command complete")]
            CommandComplete,

            [StringValue("Stop request")]
            StopRequest,

            [StringValue("Stop")]
            Stop
        }

        /// <summary>
        /// A queue message carrying one DeviceCommand; its name is "Action: " plus the command
        /// text, for example "Action: Pause".
        /// </summary>
        protected class ActionCommand : MessageQueueItem
        {
            public ActionCommand(DeviceCommand command) : base("Action: " + command.GetStringValue())
            {
                Command = command;
            }

            public DeviceCommand Command { get; private set; }

            /// <summary>
            /// Returns 0 only for another ActionCommand, or a subclass of it, with the same
            /// Command. Every other case, including null or another type, returns -1; it never
            /// returns a positive value.
            /// </summary>
            public override int CompareTo(object obj)
            {
                var item = obj as ActionCommand;
                if (item != null)
                {
                    if (Command == item.Command)
                        return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Carries the tree that Idle loads; the default null tree is accepted here, but IdleState
        /// ignores a start without a tree.
        /// </summary>
        protected class StartCommand : ActionCommand
        {
            public DeviceSequenceTree Tree { get; private set; }
            public StartCommand(DeviceSequenceTree tree = null) : base(DeviceCommand.Start)
            {
                Tree = tree;
            }

            /// <summary>
            /// Any two StartCommands compare equal, because this instance's Command is always
            /// Start; the trees are not compared.
            /// </summary>
            public override int CompareTo(object obj)
            {
                if (obj is StartCommand)
                {
                    if (Command == DeviceCommand.Start)
                        return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Carries a wait action's delay in milliseconds, tagged with WaitOnTime so
        /// WorkingState.Process can route it.
        /// </summary>
        protected class WaitCommand : ActionCommand
        {
            public int TimeMS { get; private set; }
            public WaitCommand(int timeMS) : base(DeviceCommand.WaitOnTime)
            {
                TimeMS = timeMS;
            }

            /// <summary>
            /// Any two WaitCommands compare equal whatever their TimeMS values.
            /// </summary>
            public override int CompareTo(object obj)
            {
                if (obj is WaitCommand)
                {
                    if (Command == DeviceCommand.WaitOnTime)
                        return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// One value per nested state class, passed to StateBase by each constructor.
        /// </summary>
        public enum DeviceStates
        {
            Idle,
            Working,
            WaitingOnDevice,
            WaitingOnTime,
            Stopping,
            Paused
        }

        /// <summary>
        /// PausedFlag moves from Running to PauseRequested on Pause, to Paused when a PausedState
        /// is built, and back to Running on Resume or when a stop leaves PausedState.
        /// </summary>
        public enum PauseStates
        {
            [StringValue("Running")]
            Running,

            [StringValue("Paused")]
            Paused,

            [StringValue("Pausing...")]
            PauseRequested
        }
        /// <summary>
        /// Built from the device's function collection; it hands out the run's actions one at a
        /// time and resolves each action's actor by function name.
        /// </summary>
        public DeviceQueue DeviceQueue { get; private set; }

        /// <summary>
        /// The actor of the step now in progress. The callbacks compare their id against it, so
        /// once it is cleared, ids from earlier steps no longer match.
        /// </summary>
        private FunctionActor CurrentActor { get; set; }

        private SequenceLogger Logger { get; set; }

        public IGenericDeviceCLI Device { get; private set; }
        public IGenericCoreDeviceCLI CoreDevice { get; private set; }



        private void SetPausedFlag(PauseStates state)
        {
            PausedFlag = state;
        }

        public PauseStates PausedFlag { get; private set; }


        /// <summary>
        /// Kept alongside CurrentActor so that PostStepInvoke, run after completion, receives the
        /// same parameters the step was invoked with.
        /// </summary>
        private FunctionParameters CurrentFunctionParameters { get; set; }

        /// <summary>
        /// Passed to waitable actors on Invoke. It posts CommandComplete only when the current
        /// actor is waitable and its CommandID equals the reported id, so completions for any other
        /// command are dropped.
        /// </summary>
        private void FunctionActionCallback(ulong id)
        {
            var waitable = CurrentActor as WaitableFunctionActor;
            if (waitable != null && waitable.CommandID == id)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(MachineName, "Task Completed: " + waitable.Description, null);
                AddMessage(new ActionCommand(DeviceCommand.CommandComplete));
            }
        }

        /// <summary>
        /// Same matching as the completion callback, but against StopID; a match posts Stop, which
        /// moves any state that handles it to Idle.
        /// </summary>
        private void StopActionCallback(ulong id)
        {
            var stoppable = CurrentActor as StoppableFunctionActor;
            if (stoppable != null && stoppable.StopID == id)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(MachineName, "Task Stopped: " + stoppable.Description, null);
                AddMessage(new ActionCommand(DeviceCommand.Stop));
            }
        }

        #region State Machine states
        /// <summary>
        /// Leaves Idle only for a StartCommand with a non-null tree; every other message, including
        /// Stop, Pause and Resume, is ignored.
        /// </summary>
        private class IdleState : StateBase<DeviceStates>
        {
            public IdleState(StateMachine<DeviceStates> stateMachine) : base(stateMachine, DeviceStates.Idle, "Idle")
            {
            }
            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var startCommand = message as StartCommand;
                if (startCommand?.Tree == null)
                    return null;

                var deviceStateMachine = StateMachine as DeviceStateMachineInt;
                if (deviceStateMachine != null && startCommand.Tree != null)
                {
                    // InitializeRun prepares the queue before the new WorkingState's PreState
                    // pulls the first action.
                    deviceStateMachine.DeviceQueue.InitializeRun(startCommand.Tree);
                    return new WorkingState(StateMachine);
                }
                return null;
            }
            
        }

        /// <summary>
        /// A new instance is created for each step. PreState runs one action and posts the message
        /// that this same instance's Process then turns into the next state.
        /// </summary>
        private class WorkingState : StateBase<DeviceStates>
        {
            /// <summary>
            /// Records what PreState posted, so Process can tell whether a device command is
            /// outstanding when CommandComplete or StopRequest arrives.
            /// </summary>
            private enum WorkState
            {
                None,
                Immediate,
                WaitingOnCommand,
                WaitingOnTime
            }

            private WorkState _workState;

            public WorkingState(StateMachine<DeviceStates> stateMachine) : base(stateMachine, DeviceStates.Working,
                "Running")
            {
                if (stateMachine == null)
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1), "DeviceStateMachine error", "Invalid statemachine");
            }

            /// <summary>
            /// Returns NextCommand, WaitOnCommand or a WaitCommand. It returns null when the
            /// machine is the wrong type, no action is left, the actor name is unknown, or an
            /// exception is caught. The current step is cleared first, so callbacks from the
            /// previous step cannot match.
            /// </summary>
            private ActionCommand DoWork()
            {
                try
                {
                    var sm = StateMachine as DeviceStateMachineInt;
                    if (sm != null)
                    {
                        sm.CurrentActor = null;
                        sm.CurrentFunctionParameters = null;
                        var action = sm.DeviceQueue.GetNextAction();
                        if (action != null)
                        {
                            var functionActor = sm.DeviceQueue.FunctionActors.GetFunctionActor(action.FunctionName);
                            if (functionActor != null)
                            {
                                // CurrentActor and its parameters are set before Invoke, so a
                                // completion callback that arrives during or just after Invoke
                                // still finds a match. A return value above 1 is treated as an
                                // outstanding device command; any other value clears the step and
                                // continues at once.
                                var waitableActor = functionActor as WaitableFunctionActor;
                                if (waitableActor != null)
                                {
                                    sm.CurrentActor = functionActor;
                                    sm.CurrentFunctionParameters = action.FunctionParameters;
                                    if (waitableActor.Invoke(action.FunctionParameters, sm.Logger, sm.FunctionActionCallback) > 1)
                                    {
                                        return new ActionCommand(DeviceCommand.WaitOnCommand);
                                    }
                                    sm.CurrentActor = null;
                                    sm.CurrentFunctionParameters = null;
                                    return new ActionCommand(DeviceCommand.NextCommand);
                                }

                                if (functionActor is WaitActor)
                                {
                                    // The wait actor is invoked, then the delay itself is posted
                                    // as a WaitCommand. When the parameters are not
                                    // WaitFunctionParameters, the delay falls back to 10 ms.
                                    var waitActor = action.FunctionParameters as WaitFunctionParameters;
                                    functionActor.Invoke(waitActor, sm.Logger);
                                    return new WaitCommand(waitActor?.TimeMS ?? 10);
                                }

                                if (functionActor is NameTagActor)
                                {   // No action required. Result will be written in log if active.
                                    return new ActionCommand(DeviceCommand.NextCommand);
                                }

                                if (functionActor is RepeatActor)
                                {   // No action required. Profile repeating managed in DeviceSequenceTree
                                    return new ActionCommand(DeviceCommand.NextCommand);
                                }

                                // Any other actor runs synchronously, and the next step follows
                                // immediately.
                                functionActor.Invoke(action.FunctionParameters, sm.Logger);
                                return new ActionCommand(DeviceCommand.NextCommand);

                            }
                        }
                    }
                    else
                    {
                        EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1030), "DoWork", "Invalid StateMachine");
                    }
                }
                catch (DeviceException device)
                {
                    // The error is logged under the failing device's id; the method then falls
                    // through to return null, which ends the run.
                    EventLogManager.DefaultLogger.RecordError(device.DeviceID, "Sequence Error", "Stopping Sequence");
                }
                catch (Exception ex)
                {
                    EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(1030), "DoWork", ex.Message);
                }
                return null;
            }

            public override void PreState()
            {
                // A null result, for example when the queue has no more actions, posts Stop so
                // Process returns to Idle.
                var command = DoWork();
                if (command == null)
                {
                    _workState = WorkState.None;
                    AddMessage(new ActionCommand(DeviceCommand.Stop));
                    return;
                }

                // The posted command comes back through the queue to Process, which makes the
                // transition; _workState is set first so Process can read it.
                switch (command.Command)
                {
                    case DeviceCommand.NextCommand:
                        _workState = WorkState.Immediate;
                        AddMessage(command);
                        break;
                    case DeviceCommand.WaitOnCommand:
                        _workState = WorkState.WaitingOnCommand;
                        AddMessage(command);
                        break;

                    case DeviceCommand.WaitOnTime:
                        _workState = WorkState.WaitingOnTime;
                        AddMessage(command);
                        break;
                }
            }

            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var actionCommand = message as ActionCommand;

                if (actionCommand != null)
                {
                    var stateMachine = StateMachine as DeviceStateMachineInt;

                    if (stateMachine == null)
                        return null;
                    switch (actionCommand.Command)
                    {
                        case DeviceCommand.Stop:
                            return new IdleState(StateMachine);
                        case DeviceCommand.NextCommand:
                            // A requested pause is honoured here, between steps; otherwise a fresh
                            // WorkingState runs the next action.
                            if (stateMachine.PausedFlag == PauseStates.PauseRequested)
                            {
                                return new PausedState(StateMachine);
                            }
                            return new WorkingState(StateMachine);
                        case DeviceCommand.WaitOnCommand:
                            return new WaitingOnDeviceState(StateMachine);
                        case DeviceCommand.CommandComplete:
                            // A completion that arrives before WaitOnCommand is posted again so
                            // that WaitingOnDeviceState receives it.
                            if (_workState == WorkState.WaitingOnCommand)
                            {
                                AddMessage(actionCommand);
                            }
                            break;
                        case DeviceCommand.WaitOnTime:
                            var waitCommand = actionCommand as WaitCommand;
                            if (waitCommand != null)
                            {
                                // When paused before a timed wait starts, PausedState keeps the
                                // full delay. For example, a 2000 ms wait resumes as a full 2000
                                // ms WaitingOnTimeState.
                                if (stateMachine.PausedFlag == PauseStates.PauseRequested)
                                {
                                    return new PausedState(StateMachine, waitCommand.TimeMS);
                                }
                                return new WaitingOnTimeState(StateMachine, waitCommand.TimeMS);
                            }
                            break;
                        case DeviceCommand.StopRequest:
                            // With a device command outstanding, StoppingState asks the actor to
                            // stop before returning to Idle; otherwise the run goes straight to
                            // Idle.
                            if (_workState == WorkState.WaitingOnCommand)
                            {
                                return new StoppingState(StateMachine);
                            }
                            return new IdleState(StateMachine);

                        // Pause and Resume only change the flag and keep this state; the pause
                        // takes effect at the next NextCommand or WaitOnTime.
                        case DeviceCommand.Pause:
                            stateMachine.SetPausedFlag(PauseStates.PauseRequested);
                            break;
                        case DeviceCommand.Resume:
                            stateMachine.SetPausedFlag(PauseStates.Running);
                            break;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Holds the run while a waitable actor's device command executes, and leaves it on
        /// completion, skip, stop or stop request.
        /// </summary>
        private class WaitingOnDeviceState : StateBase<DeviceStates>
        {
            public WaitingOnDeviceState(StateMachine<DeviceStates> stateMachine) : base(stateMachine, DeviceStates.WaitingOnDevice, "WaitingOnDevice")
            {
            }

            /// <summary>
            /// Runs the actor's PostStepInvoke with the stored parameters. When a stop is requested
            /// and the actor reports CanStop, it asks a stoppable actor to stop. Finally it clears
            /// the step, so later callbacks for it do not match.
            /// </summary>
            private void PostStepAction(bool stopRequested)
            {
                var sm = StateMachine as DeviceStateMachineInt;
                if (sm != null)
                {
                    var waitableActor = sm.CurrentActor as WaitableFunctionActor;
                    if (waitableActor != null)
                    {
                        waitableActor.PostStepInvoke(sm.CurrentFunctionParameters, sm.Logger);
                        if (stopRequested && waitableActor.CanStop())
                        {
                            (sm.CurrentActor as StoppableFunctionActor)?.Stop(sm.Logger, sm.StopActionCallback);
                        }
                    }
                    sm.CurrentActor = null;
                    sm.CurrentFunctionParameters = null;
                }
            }

            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var actionCommand = message as ActionCommand;
                if (actionCommand != null)
                {
                    switch (actionCommand.Command)
                    {
                        case DeviceCommand.NextCommand:
                        case DeviceCommand.CommandComplete:
                            // NextCommand acts as a skip: it passes true so a stoppable command is
                            // stopped before moving on, while CommandComplete finishes the step
                            // normally.
                            PostStepAction(actionCommand.Command == DeviceCommand.NextCommand);
                            var stateMachine = (StateMachine as DeviceStateMachineInt);
                            if (stateMachine != null && stateMachine.PausedFlag == PauseStates.PauseRequested)
                            {
                                return new PausedState(StateMachine);
                            }
                            return new WorkingState(StateMachine);

                        case DeviceCommand.StopRequest:
                            // StopRequest passes through StoppingState, which posts Stop to reach
                            // Idle; a Stop message goes to Idle directly.
                            PostStepAction(true);
                            return new StoppingState(StateMachine);

                        case DeviceCommand.Stop:
                            PostStepAction(true);
                            return new IdleState(StateMachine);
                        // Only flagged here; the pause takes effect after the device command
                        // completes or is skipped.
                        case DeviceCommand.Pause:
                            (StateMachine as DeviceStateMachineInt)?.SetPausedFlag(PauseStates.PauseRequested);
                            break;
                        case DeviceCommand.Resume:
                            (StateMachine as DeviceStateMachineInt)?.SetPausedFlag(PauseStates.Running);
                            break;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Waits out a timed step using a one-shot timer that posts WaitOnTimeComplete. _endTime
        /// records the deadline so that a pause can compute the remaining time.
        /// </summary>
        private class WaitingOnTimeState : StateBase<DeviceStates>, IDisposable
        {
            private readonly DateTime _endTime;
            private readonly int _timeMS;
            private System.Threading.Timer _timer;

            public WaitingOnTimeState(StateMachine<DeviceStates> stateMachine, int timeMS) : base(stateMachine, DeviceStates.WaitingOnTime, "WaitingOnTime")
            {
                // A TimeSpan tick is 100 ns, so 10000 ticks make one millisecond; 250 ms gives
                // 2,500,000 ticks.
                _endTime = DateTime.Now + new TimeSpan(10000L*timeMS);
                _timeMS = timeMS;
            }

            #region IDisposable Support
            private bool disposed = false;
            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    _timer?.Dispose();

                    disposed = true;
                    // Sets the flag to show that the object has already been disposed
                    if (disposing)
                    {
                        // This object will be cleaned up by the Dispose method.
                        // Therefore, you should call GC.SupressFinalize to
                        // take this object off the finalization queue
                        // and prevent finalization code for this object
                        // from executing a second time.
                        GC.SuppressFinalize(this);
                    }

                }
            }

            public void Dispose()
            {
                if (!disposed)
                {
                    Dispose(true);
                }
            }
            #endregion

            ~WaitingOnTimeState()
            {
                Dispose(false);
            }

            public override void PreState()
            {
                // A period of -1 makes the timer fire once, after _timeMS milliseconds, on a
                // thread-pool thread; a value of 0 fires almost at once.
                _timer = new System.Threading.Timer(state => { AddMessage(new ActionCommand(DeviceCommand.WaitOnTimeComplete)); }, null, _timeMS, -1);
            }

            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var actionCommand = message as ActionCommand;
                if (actionCommand != null)
                {
                    switch (actionCommand.Command)
                    {
                        // NextCommand skips the rest of the wait. Every exit disposes the timer
                        // before returning the next state, so the pending wait does not post its
                        // completion into that state.
                        case DeviceCommand.NextCommand:
                        case DeviceCommand.WaitOnTimeComplete:
                            _timer.Dispose();
                            return new WorkingState(StateMachine);

                        case DeviceCommand.StopRequest:
                        case DeviceCommand.Stop:
                            _timer.Dispose();
                            return new IdleState(StateMachine);

                        case DeviceCommand.Pause:
                            _timer.Dispose();
                            // Carries the unexpired part of the wait into PausedState. For
                            // example, 5000 ms paused 2000 ms in leaves 3000. If the end time has
                            // already passed, zero is carried.
                            return new PausedState(StateMachine, Math.Max(0, (int)(_endTime - DateTime.Now).TotalMilliseconds));
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Created when a pause request is honoured. _remainingTime is non-null only when the pause
        /// interrupted or preceded a timed wait, and Resume then restarts the wait with that time.
        /// Otherwise Resume continues with a new WorkingState, and further Pause messages are
        /// ignored.
        /// </summary>
        private class PausedState : StateBase<DeviceStates>, IDisposable
        {
            private readonly int? _remainingTime;
            /// <summary>
            /// Building the state is what sets PausedFlag to Paused, so the flag changes as soon as
            /// the transition is chosen.
            /// </summary>
            public PausedState(StateMachine<DeviceStates> stateMachine, int? remainingTime = null) : base(stateMachine, DeviceStates.Paused, "Paused")
            {
                _remainingTime = remainingTime;
                (stateMachine as DeviceStateMachineInt)?.SetPausedFlag(PauseStates.Paused);
            }

            #region IDisposable Support
            private bool disposed = false;
            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    disposed = true;
                    // Sets the flag to show that the object has already been disposed
                    if (disposing)
                    {
                        // This object will be cleaned up by the Dispose method.
                        // Therefore, you should call GC.SupressFinalize to
                        // take this object off the finalization queue
                        // and prevent finalization code for this object
                        // from executing a second time.
                        GC.SuppressFinalize(this);
                    }

                }
            }

            public void Dispose()
            {
                if (!disposed)
                {
                    Dispose(true);
                }
            }
            #endregion

            ~PausedState()
            {
                Dispose(false);
            }

            /// <summary>
            /// Does nothing on entry; the state only reacts to Resume or stop messages.
            /// </summary>
            public override void PreState()
            {
                
            }

            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var actionCommand = message as ActionCommand;
                if (actionCommand != null)
                {
                    switch (actionCommand.Command)
                    {
                        case DeviceCommand.Resume:
                            (StateMachine as DeviceStateMachineInt)?.SetPausedFlag(PauseStates.Running);
                            if (_remainingTime != null)
                            {
                                return new WaitingOnTimeState(StateMachine, _remainingTime.Value);
                            }
                            return new WorkingState(StateMachine);

                        case DeviceCommand.Stop:
                        case DeviceCommand.StopRequest:
                            (StateMachine as DeviceStateMachineInt)?.SetPausedFlag(PauseStates.Running);
                            return new IdleState(StateMachine);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Ends a run that had a device command outstanding. PreState asks a stoppable current
        /// actor to stop, clears the step and posts Stop, so the state leaves by itself; a
        /// CommandComplete or NextCommand that arrives first also leads to Idle.
        /// </summary>
        private class StoppingState : StateBase<DeviceStates>
        {
            public StoppingState(StateMachine<DeviceStates> stateMachine) : base(stateMachine, DeviceStates.Stopping, "Stopping")
            {
            }

            public override void PreState()
            {
                var sm = StateMachine as DeviceStateMachineInt;
                if (sm != null)
                {
                    // CanStop is checked on any actor, but only a StoppableFunctionActor is
                    // actually stopped, with StopActionCallback as its completion hook.
                    if (sm.CurrentActor != null && sm.CurrentActor.CanStop())
                    {
                        (sm.CurrentActor as StoppableFunctionActor)?.Stop(sm.Logger, sm.StopActionCallback);
                    }
                    sm.CurrentActor = null;
                    sm.CurrentFunctionParameters = null;
                }
                AddMessage(new ActionCommand(DeviceCommand.Stop));
            }

            public override StateBase<DeviceStates> Process(MessageQueueItem message)
            {
                var actionCommand = message as ActionCommand;
                if (actionCommand != null)
                {
                    switch (actionCommand.Command)
                    {
                        case DeviceCommand.NextCommand:
                        case DeviceCommand.CommandComplete:
                        case DeviceCommand.Stop:
                            return new IdleState(StateMachine);
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
