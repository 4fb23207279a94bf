/*
 * Holds the same analog I/O configuration as AnalogIOConfigParameters, but as integers. Voltages,
 * the filter frequency and the software output value are Int16. Positions are Int32. Modes use the
 * same AnalogInputMode and MonitorOutputMode enums. Values are stored as set, with no range or
 * ordering checks, and can be copied field by field through the copy constructor.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI.ControlParameters
{
    public class AnalogIOConfigParameters_DeviceUnit
    {
        private AnalogInputMode _externalInputMode;
        /// <summary>
        /// The voltages are Int16, so each must fit between -32768 and 32767.
        /// </summary>
        private Int16 _externalInputMinPositionVoltage;
        private Int16 _externalInputMaxPositionVoltage;
        /// <summary>
        /// The positions are Int32, which gives a much wider range than the voltage fields.
        /// </summary>
        private Int32 _externalInputMinPosition;
        private Int32 _externalInputMaxPosition;
        /// <summary>
        /// This is an Int16 here, while the real-unit class uses an Int32, so values above 32767
        /// cannot be held.
        /// </summary>
        private Int16 _externalInputFilterFrequency;
        private MonitorOutputMode _monitorOutputMode;
        /// <summary>
        /// Stored independently of the output mode.
        /// </summary>
        private Int16 _monitorOutputSoftwareValue;
        private Int16 _monitorOutputMinPositionVoltage;
        private Int16 _monitorOutputMaxPositionVoltage;
        private Int32 _monitorOutputMinPosition;
        private Int32 _monitorOutputMaxPosition;

        public AnalogIOConfigParameters_DeviceUnit(AnalogIOConfigParameters_DeviceUnit @params)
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
        /// Every integer starts at 0 and both modes start at their enum value 0.
        /// </summary>
        public AnalogIOConfigParameters_DeviceUnit()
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
        /// Pairs with ExternalInputMaxPositionVoltage. Nothing checks that min is at most max.
        /// </summary>
        public Int16 ExternalInputMinPositionVoltage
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

        public Int16 ExternalInputMaxPositionVoltage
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
        /// Pairs with ExternalInputMaxPosition, with no ordering check.
        /// </summary>
        public Int32 ExternalInputMinPosition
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

        public Int32 ExternalInputMaxPosition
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
        /// Any Int16 is accepted, including 0 or a negative value.
        /// </summary>
        public Int16 ExternalInputFilterFrequency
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

        public Int16 MonitorOutputSoftwareValue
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
        /// Pairs with MonitorOutputMaxPositionVoltage. Both are Int16.
        /// </summary>
        public Int16 MonitorOutputMinPositionVoltage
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

        public Int16 MonitorOutputMaxPositionVoltage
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
        /// Pairs with MonitorOutputMaxPosition, both Int32, with no ordering enforced.
        /// </summary>
        public Int32 MonitorOutputMinPosition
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

        public Int32 MonitorOutputMaxPosition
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
