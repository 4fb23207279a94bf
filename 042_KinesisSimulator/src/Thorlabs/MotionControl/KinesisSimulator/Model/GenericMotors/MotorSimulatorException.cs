/*
 * Exception raised by the motor simulator, whose message always starts with "Motor Exception: "
 * followed by the caller's text.
 */
using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [Serializable]
    public class MotorSimulatorException : Exception
    {
        public MotorSimulatorException(string message) : base("Motor Exception: " + message) { }
    }
}
