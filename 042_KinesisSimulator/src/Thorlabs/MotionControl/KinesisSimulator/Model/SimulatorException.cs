/*
 * Exception for simulator errors. Both constructors prefix the message with "Simulator Exception:
 * ", and the second also keeps an inner exception.
 */
using System;

namespace Thorlabs.MotionControl.KinesisSimulator.Model
{
    [Serializable]
    public class SimulatorException : Exception
    {
        public SimulatorException(string message) : base("Simulator Exception: " +message)
        {
        }

        public SimulatorException(string message, Exception ex) : base("Simulator Exception: " + message, ex)
        {
        }
    }
}
