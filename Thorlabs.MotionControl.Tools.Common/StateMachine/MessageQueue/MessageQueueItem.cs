using System;

namespace Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue
{
    /// <summary>
    /// A message for a state machine. CompareTo is an equality test: a message equal to one still
    /// waiting in the queue is not queued again.
    /// </summary>
    public abstract class MessageQueueItem : IComparable
    {
        protected MessageQueueItem(string description)
        {
            Description = description;
        }

        public string Description { get; }

        public virtual int CompareTo(object obj)
        {
            return ReferenceEquals(this, obj) ? 0 : -1;
        }
    }

    /// <summary>
    /// Posted when a timer of the machine's Timers fires.
    /// </summary>
    public class TimerEvent : MessageQueueItem
    {
        public TimerEvent(int timerId) : base("Timer " + timerId)
        {
            TimerId = timerId;
        }

        public int TimerId { get; }

        public override int CompareTo(object obj)
        {
            return (obj as TimerEvent)?.TimerId == TimerId ? 0 : -1;
        }
    }
}
