/*
 * Publishes one ChangeState event that carries the state changes of the sequencer state machine's
 * sequence states.
 */
namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    using System;
    using Thorlabs.MotionControl.Tools.Common.StateMachine;

    public interface ISequenceEventSource
    {
        event EventHandler<StateMachine<SequencerStateMachine.SequenceStates>.StateChangeEventArgs> ChangeState;
    }
}
