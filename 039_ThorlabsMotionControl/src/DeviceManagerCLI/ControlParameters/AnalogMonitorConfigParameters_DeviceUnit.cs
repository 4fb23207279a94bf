using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI.ControlParameters
{
    /// <summary>
    /// Describes the analog monitor output configuration parameters.
    /// 
    /// Set the values in this class and pass it as an argument to the SetAnalogMonitorOutputConfig() function to apply per channel settings.
    /// 
    /// See also ASTMotorControl.chm.
    /// 
    /// IOConfigParameters is the reference implementation for this class.
    /// </summary>
    public class AnalogMonitorConfigParameters_DeviceUnit
    {
        /// <summary>
        /// Device-unit variant: scale and offset are raw UInt32 values, unlike the decimal pair in
        /// AnalogMonitorConfigParameters.
        /// </summary>
        private UInt16 _motorChannelNo;
        private Byte _monitorNo;
        /// <summary>
        /// The monitored variable defaults to PositionError. The channel, monitor number, scale and
        /// offset start at zero.
        /// </summary>
        private IOConfig.AnalogMonitorVariableTypes _monitorVariable = IOConfig.AnalogMonitorVariableTypes.PositionError;
        private UInt32 _scale;
        private UInt32 _offset;


        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogMonitorConfigParameters_DeviceUnit"/> class.
        /// </summary>
        /// <param name="ioMonitorConfigParams">The io monitor configuration parameters.</param>
        public AnalogMonitorConfigParameters_DeviceUnit(AnalogMonitorConfigParameters_DeviceUnit ioMonitorConfigParams)
        {

            // Copy constructor. Every field is a value type, so the copy shares nothing with its
            // source. A null argument throws NullReferenceException.
            _monitorVariable = ioMonitorConfigParams._monitorVariable;
            _monitorNo = ioMonitorConfigParams._monitorNo;
            _scale = ioMonitorConfigParams._scale;
            _offset = ioMonitorConfigParams._offset;
            _motorChannelNo = ioMonitorConfigParams._motorChannelNo;
        }

        /// <summary>
        /// Leaves the defaults set by the field initializers above.
        /// </summary>
        public AnalogMonitorConfigParameters_DeviceUnit()
        {

        }


        /// <summary>
        /// Gets or sets the monitor number which output the selected variable.
        /// </summary>
        /// <value>The monitor number.</value>
        public Byte MonitorNo
        {
            get { return _monitorNo; }
            set { _monitorNo = value; }
        }

        /// <summary>
        /// Gets or sets the Motor Channel number for this configuration
        /// </summary>
        /// <value>The motor channel number.</value>
        public UInt16 MotorChannelNo
        {
            get { return _motorChannelNo; }
            set { _motorChannelNo = value; }
        }

        /// <summary>
        /// Gets or sets the variable output by the monitor.
        /// </summary>
        /// <value>The monitor variable.</value>
        public IOConfig.AnalogMonitorVariableTypes MonitorVariable
        {
            get { return _monitorVariable; }
            set { _monitorVariable = value; }
        }


        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>The scale factor.</value>
        public UInt32 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public UInt32 Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

    }
}
