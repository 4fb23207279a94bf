/*
 * Keeps one System.Threading.Timer per integer ID and turns each firing into a new TimerEvent with
 * that ID, passed to the callback given at construction. Setting an ID again disposes its old
 * timer first, so each ID has at most one live timer. SetTimer, StopTimer and StopAll all lock the
 * dictionary, so they can interleave from different threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;

namespace Thorlabs.MotionControl.Tools.Common.StateMachine
{
    /// <summary>
    /// Timers of a state machine, by ID: each time one fires, a TimerEvent with its ID is added to
    /// the machine's messages. A period of -1 ms fires once.
    /// </summary>
    public class MessageTimers
    {
        private readonly Dictionary<int, Timer> _timers = new Dictionary<int, Timer>();
        private readonly Action<MessageQueueItem> _addMessage;

        internal MessageTimers(Action<MessageQueueItem> addMessage)
        {
            _addMessage = addMessage;
        }

        /// <summary>
        /// TimeSpan.FromMilliseconds(-1) is the Timer's infinite value, so a due time of -1 never
        /// starts the timer and a period of -1 fires it once.
        /// </summary>
        public void SetTimer(int timerId, int dueTimeMS, int periodMS)
        {
            SetTimer(timerId, TimeSpan.FromMilliseconds(dueTimeMS), TimeSpan.FromMilliseconds(periodMS));
        }

        public void SetTimer(int timerId, TimeSpan dueTime, TimeSpan period)
        {
            lock (_timers)
            {
                // The old timer with this ID is disposed first so it stops posting beside the new
                // one; the nested lock is re-entrant on the same thread.
                StopTimer(timerId);
                // The callback runs on a thread-pool thread and captures timerId, so every firing
                // posts a fresh TimerEvent for this ID.
                _timers[timerId] = new Timer(state => _addMessage(new TimerEvent(timerId)), null, dueTime, period);
            }
        }

        public void StopTimer(int timerId)
        {
            lock (_timers)
            {
                if (_timers.TryGetValue(timerId, out Timer timer))
                {
                    timer.Dispose();
                    _timers.Remove(timerId);
                }
            }
        }

        internal void StopAll()
        {
            lock (_timers)
            {
                foreach (Timer timer in _timers.Values)
                {
                    timer.Dispose();
                }
                // After clearing, StopTimer for an old ID finds nothing and does nothing.
                _timers.Clear();
            }
        }
    }
}
