using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Arguments for StateChanged events that represent the change from one State to the next.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        private int _state;

        /// <summary>
        /// The value is stored unchanged, with no range check.
        /// </summary>
        public StateChangedEventArgs(int newState)
        {
            _state = newState;
        }

        /// <summary>
        /// The value of the newState.
        /// </summary>
        public int State
        {
            get { return _state; }
        }
    }
}
