/*
 * Holds an analog I/O configuration in real units. On the input side it holds the external input
 * mode, voltage range, position range and filter frequency. On the output side it holds the
 * monitor output mode, a software output value, and voltage and position ranges. The values are
 * stored as given, with no range or ordering checks. They can be copied field by field through the
 * copy constructor. AnalogIOConfigParameters_DeviceUnit holds the same set of fields as Int16 and
 * Int32 values.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class AnalogIOConfigParameters
    {
        private AnalogInputMode _externalInputMode;
        /// <summary>
        /// Min and max values are stored independently, so nothing here keeps a minimum below its
        /// maximum.
        /// </summary>
        private Decimal _externalInputMinPositionVoltage;
        private Decimal _externalInputMaxPositionVoltage;
        private Decimal _externalInputMinPosition;
        private Decimal _externalInputMaxPosition;
        /// <summary>
        /// This is an Int32 here but an Int16 in the device-unit counterpart.
        /// </summary>
        private Int32 _externalInputFilterFrequency;
        private MonitorOutputMode _monitorOutputMode;
        /// <summary>
        /// Stored whatever the output mode is. This class does not link the value to the mode.
        /// </summary>
        private Decimal _monitorOutputSoftwareValue;
        private Decimal _monitorOutputMinPositionVoltage;
        private Decimal _monitorOutputMaxPositionVoltage;
        private Decimal _monitorOutputMinPosition;
        private Decimal _monitorOutputMaxPosition;

        public AnalogIOConfigParameters(AnalogIOConfigParameters @params)
        {
            this._externalInputMode = @params._externalInputMode;
            this._externalInputMinPositionVoltage = @params._externalInputMinPositionVoltage;
            this._externalInputMaxPositionVoltage = @params._externalInputMaxPositionVoltage;
            this._externalInputMinPosition = @params._externalInputMinPosition;
            this._externalInputMaxPosition = @params._externalInputMaxPosition;
            this._externalInputFilterFrequency = @params._externalInputFilterFrequency;
            this._monitorOutputMode = @params._monitorOutputMode;
            this._monitorOutputSoftwareValue = @params._monitorOutputSoftwareValue;
            this._monitorOutputMinPositionVoltage = @params._monitorOutputMinPositionVoltage;
            this._monitorOutputMaxPositionVoltage = @params._monitorOutputMaxPositionVoltage;
            this._monitorOutputMinPosition = @params._monitorOutputMinPosition;
            this._monitorOutputMaxPosition = @params._monitorOutputMaxPosition;
        }

        /// <summary>
        /// Leaves every decimal at 0 and both modes at their enum value 0.
        /// </summary>
        public AnalogIOConfigParameters()
        {
        }

        /// <summary>
        /// The public name InputMode maps to _externalInputMode.
        /// </summary>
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
        /// Pairs with ExternalInputMaxPositionVoltage. The setter accepts any value, including one
        /// above the max.
        /// </summary>
        public Decimal ExternalInputMinPositionVoltage
        {
            get
            {
                return this._externalInputMinPositionVoltage;
            }
            set
            {
                this._externalInputMinPositionVoltage = value;
            }
        }

        public Decimal ExternalInputMaxPositionVoltage
        {
            get
            {
                return this._externalInputMaxPositionVoltage;
            }
            set
            {
                this._externalInputMaxPositionVoltage = value;
            }
        }

        /// <summary>
        /// The input position range is stored separately from the voltage range above.
        /// </summary>
        public Decimal ExternalInputMinPosition
        {
            get
            {
                return this._externalInputMinPosition;
            }
            set
            {
                this._externalInputMinPosition = value;
            }
        }

        public Decimal ExternalInputMaxPosition
        {
            get
            {
                return this._externalInputMaxPosition;
            }
            set
            {
                this._externalInputMaxPosition = value;
            }
        }

        /// <summary>
        /// Any Int32 is accepted, including zero or a negative value.
        /// </summary>
        public Int32 ExternalInputFilterFrequency
        {
            get
            {
                return this._externalInputFilterFrequency;
            }
            set
            {
                this._externalInputFilterFrequency = value;
            }
        }

        /// <summary>
        /// The public name OutputMode maps to _monitorOutputMode.
        /// </summary>
        public MonitorOutputMode OutputMode
        {
            get
            {
                return this._monitorOutputMode;
            }
            set
            {
                this._monitorOutputMode = value;
            }
        }

        /// <summary>
        /// Kept even when OutputMode is not a software mode.
        /// </summary>
        public Decimal MonitorOutputSoftwareValue
        {
            get
            {
                return this._monitorOutputSoftwareValue;
            }
            set
            {
                this._monitorOutputSoftwareValue = value;
            }
        }

        /// <summary>
        /// Pairs with MonitorOutputMaxPositionVoltage, with no ordering enforced between them.
        /// </summary>
        public Decimal MonitorOutputMinPositionVoltage
        {
            get
            {
                return this._monitorOutputMinPositionVoltage;
            }
            set
            {
                this._monitorOutputMinPositionVoltage = value;
            }
        }

        public Decimal MonitorOutputMaxPositionVoltage
        {
            get
            {
                return this._monitorOutputMaxPositionVoltage;
            }
            set
            {
                this._monitorOutputMaxPositionVoltage = value;
            }
        }

        /// <summary>
        /// The monitor position range is separate from the external input position range.
        /// </summary>
        public Decimal MonitorOutputMinPosition
        {
            get
            {
                return this._monitorOutputMinPosition;
            }
            set
            {
                this._monitorOutputMinPosition = value;
            }
        }

        public Decimal MonitorOutputMaxPosition
        {
            get
            {
                return this._monitorOutputMaxPosition;
            }
            set
            {
                this._monitorOutputMaxPosition = value;
            }
        }
    }
}
