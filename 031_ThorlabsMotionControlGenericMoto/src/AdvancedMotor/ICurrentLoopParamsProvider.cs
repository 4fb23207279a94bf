/*
 * Requests, reads and writes current-loop parameters.
 */
using System;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public interface ICurrentLoopParamsProvider
    {
        
        void RequestCurrentLoopParams(Byte index);

        
        /// <summary>
        /// Both the request and the read pick their target by a Byte index, but the setter takes
        /// only a CurrentLoopParameters value and no index.
        /// </summary>
        CurrentLoopParameters GetCurrentLoopParams(Byte index);

        
        void SetCurrentLoopParams(CurrentLoopParameters currentLoopParameters);
    }
}
