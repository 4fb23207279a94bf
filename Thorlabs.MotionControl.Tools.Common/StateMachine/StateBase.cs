using Thorlabs.MotionControl.Tools.Common.StateMachine.MessageQueue;

namespace Thorlabs.MotionControl.Tools.Common.StateMachine
{
    /// <summary>
    /// One state of a StateMachine. PreState runs on entry; Process handles a message and returns
    /// the next state, or null to stay.
    /// </summary>
    public abstract class StateBase<TState>
    {
        protected StateBase(StateMachine<TState> stateMachine, TState state, string name)
        {
            StateMachine = stateMachine;
            State = state;
            Name = name;
        }

        public StateMachine<TState> StateMachine { get; }

        public TState State { get; }

        public string Name { get; }

        public virtual void PreState()
        {
        }

        public virtual StateBase<TState> Process(MessageQueueItem message)
        {
            return null;
        }

        protected void AddMessage(MessageQueueItem message)
        {
            StateMachine?.AddMessage(message);
        }
    }
}
