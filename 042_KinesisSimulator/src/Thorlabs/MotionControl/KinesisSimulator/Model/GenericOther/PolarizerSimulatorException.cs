/*
 * Defines the exception the polarizer simulation raises, whose message always starts with a fixed
 * "Polarizer Exception: " prefix before the caller's text.
 */
using System;
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    [Serializable]
    public class PolarizerSimulatorException : Exception
    {
        #region Constructors

        public PolarizerSimulatorException(string message) : base("Polarizer Exception: " + message)
        {
        }

        #endregion Constructors
    }


}
