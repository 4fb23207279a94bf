/*
 * Runs a message-driven state machine. AddMessage and the timers queue messages, skipping
 * duplicates, and thread-pool passes drain the queue. Only one pass drains at a time, handing each
 * message to the current state and switching state whenever Process returns a new one. Start must
 * be called before any message is handled, and Terminate stops both intake and timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;

namespace Thorlabs.MotionControl.Tools.Common.StateMachine
{
    /// <summary>
    /// Runs its states on a worker thread: messages are handled one at a time, in the order they
    /// were added, by the current state. A state left behind is disposed if it is IDisposable.
    /// </summary>
    public class StateMachine<TState> : IDisposable
    {
        public class StateChangeEventArgs : EventArgs
        {
            public StateChangeEventArgs(TState newState, string stateName)
            {
                NewState = newState;
                StateName = stateName;
            }

            public TState NewState { get; }

            public string StateName { get; }
        }

        private readonly List<MessageQueueItem> _messages = new List<MessageQueueItem>();
        private readonly object _processLock = new object();
        private StateBase<TState> _currentState;
        private bool _processing;
        private bool _terminated;

        protected StateMachine(string id, string machineName)
        {
            MachineName = machineName;
            // Timer messages arrive through AddMessage, so they follow the same duplicate and
            // termination rules as any other message.
            Timers = new MessageTimers(AddMessage);
        }

        public event EventHandler<StateChangeEventArgs> ChangeState;

        public string MachineName { get; }

        public MessageTimers Timers { get; }

        /// <summary>
        /// Before Start sets a state, this returns default(TState).
        /// </summary>
        public TState State => _currentState == null ? default(TState) : _currentState.State;

        protected void Start(StateBase<TState> initialState)
        {
            lock (_processLock)
            {
                EnterState(initialState);
            }
            // This pass handles messages queued before Start, which earlier passes skipped because
            // _currentState was still null.
            ThreadPool.QueueUserWorkItem(ProcessMessages);
        }

        public void AddMessage(MessageQueueItem message)
        {
            lock (_messages)
            {
                // A message is dropped when any queued item compares equal to it, so the same
                // request is never queued twice.
                if (_terminated || _messages.Any(item => item.CompareTo(message) == 0))
                {
                    return;
                }
                _messages.Add(message);
            }
            // Each add queues a pass, but a pass exits at once while another is draining.
            ThreadPool.QueueUserWorkItem(ProcessMessages);
        }

        public virtual void Terminate()
        {
            lock (_messages)
            {
                _terminated = true;
                // A message already taken by a running pass is still processed; that pass ends
                // when it finds the queue empty.
                _messages.Clear();
            }
            Timers.StopAll();
        }

        public void Dispose()
        {
            Terminate();
        }

        private void ProcessMessages(object state)
        {
            lock (_messages)
            {
                if (_processing || _currentState == null)
                {
                    return;
                }
                _processing = true;
            }
            while (true)
            {
                MessageQueueItem message;
                // The queue lock is released before Process runs, so adding messages from a state
                // or timer does not wait on it.
                lock (_messages)
                {
                    if (_messages.Count == 0)
                    {
                        _processing = false;
                        return;
                    }
                    message = _messages[0];
                    _messages.RemoveAt(0);
                }
                lock (_processLock)
                {
                    // A null result keeps the current state.
                    StateBase<TState> nextState = _currentState.Process(message);
                    if (nextState != null)
                    {
                        EnterState(nextState);
                    }
                }
            }
        }

        private void EnterState(StateBase<TState> state)
        {
            (_currentState as IDisposable)?.Dispose();
            _currentState = state;
            // Listeners see the new state before its PreState runs.
            ChangeState?.Invoke(this, new StateChangeEventArgs(state.State, state.Name));
            state.PreState();
        }
    }
}
