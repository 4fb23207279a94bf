/*
 * Lets a simulator act on an absolute-move command passed as a Commands value plus raw payload
 * bytes.
 */
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public interface IMoveAbsolute
    {
        bool MoveAbsolute(DeviceConstants.Commands cmd, Byte[] data);
    }
}
