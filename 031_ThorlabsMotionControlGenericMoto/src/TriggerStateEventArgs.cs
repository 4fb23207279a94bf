/*
 * Event data carrying one TriggerState, which is fixed at construction and exposed read-only
 * through State.
 */
using System;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public class TriggerStateEventArgs : EventArgs
    {
        private ControlParameters.TriggerState _state;

        public TriggerStateEventArgs(TriggerState triggerState)
        {
            _state = triggerState;
        }

        public ControlParameters.TriggerState State
        {
            get
            {
                return _state;
            }
        }
    }

}
