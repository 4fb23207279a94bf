/*
 * Holds an external analog input mode together with a reading in real units, as a decimal. The
 * copy constructor duplicates both fields, and the default constructor leaves mode 0 and reading
 * 0.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class AnalogInputParameters
    {
        private AnalogInputMode _externalInputMode;
        private Decimal _externalInputReading;

        public AnalogInputParameters(AnalogInputParameters @params)
        {
            this._externalInputMode = @params._externalInputMode;
            this._externalInputReading = @params._externalInputReading;
        }

        public AnalogInputParameters()
        {
        }

        public AnalogInputMode InputMode
        {
            get
            {
                return this._externalInputMode;
            }
            set
            {
                this._externalInputMode = value;
            }
        }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public Decimal ExternalInputReading
        {
            get
            {
                return this._externalInputReading;
            }
            set
            {
                this._externalInputReading = value;
            }
        }
    }
}
