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
    public class AnalogMonitorConfigParameters
    {
        /// <summary>
        /// No field has an initializer, so the monitored variable starts at the enum's zero value
        /// and scale and offset start at 0m.
        /// </summary>
        private UInt16 _motorChannelNo;
        private Byte _monitorNo;
        private IOConfig.AnalogMonitorVariableTypes _monitorVariable;
        private decimal _scale;
        private decimal _offset;


        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogMonitorConfigParameters"/> class.
        /// </summary>
        /// <param name="ioMonitorConfigParams">The io monitor configuration parameters.</param>
        public AnalogMonitorConfigParameters(AnalogMonitorConfigParameters ioMonitorConfigParams)
        {

            // Copy constructor. All five fields are value types, so later changes to either object
            // do not affect the other. A null argument throws NullReferenceException.
            _monitorVariable = ioMonitorConfigParams._monitorVariable;
            _monitorNo = ioMonitorConfigParams._monitorNo;
            _scale = ioMonitorConfigParams._scale;
            _offset = ioMonitorConfigParams._offset;
            _motorChannelNo = ioMonitorConfigParams._motorChannelNo;
        }

        /// <summary>
        /// Every field keeps its default value.
        /// </summary>
        public AnalogMonitorConfigParameters()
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
        public decimal Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public decimal Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
    }
}
