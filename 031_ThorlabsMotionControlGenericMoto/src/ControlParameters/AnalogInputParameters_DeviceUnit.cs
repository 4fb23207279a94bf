/*
 * Holds an external analog input mode together with a raw Int16 reading, the device-unit form of
 * AnalogInputParameters. The copy constructor duplicates both fields, and the default leaves both
 * at 0.
 */
using System;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class AnalogInputParameters_DeviceUnit
    {
        private AnalogInputMode _externalInputMode;
        private Int16 _externalInputReading;

        public AnalogInputParameters_DeviceUnit(AnalogInputParameters_DeviceUnit @params)
        {
            this._externalInputMode = @params._externalInputMode;
            this._externalInputReading = @params._externalInputReading;
        }

        public AnalogInputParameters_DeviceUnit()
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
        /// The Int16 reading is limited to -32768 through 32767.
        /// </summary>
        public Int16 ExternalInputReading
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
