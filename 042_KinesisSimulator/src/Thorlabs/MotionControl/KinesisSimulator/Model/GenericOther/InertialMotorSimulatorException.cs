/*
 * Exception for inertial motor simulator errors. Every message gets a fixed prefix so that its
 * source can be told apart in logs.
 */
using System;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    [Serializable]
    public class InertialMotorSimulatorException : Exception
    {
        public InertialMotorSimulatorException(string message)
            : base("Inertial Motor Exception: " + message)
        { }

    }
}
