namespace Thorlabs.MotionControl.DeviceManagerCLI.ControlParameters
{
    /// <summary>
    /// Describes a digital IO port configuration parameters.
    /// 
    /// Set the values in this class and pass it as an argument to the SetPortConfig() function to apply settings.
    /// 
    /// See also ASTMotorControl.chm.
    /// 
    /// IOConfigParameters is the reference implementation for this class.
    /// </summary>
    public class IOPortConfigParameters
    {
        /// <summary>
        /// Source has no initializer, so it starts at the enum's zero value. The port number starts
        /// at 0.
        /// </summary>
        private IOConfig.OutputSourceTypes _source;
        private IOConfig.PortModeTypes _portMode = IOConfig.PortModeTypes.Off;
        private byte _portNo;


        /// <summary>
        /// Initializes a new instance of the <see cref="IOPortConfigParameters"/> class.
        /// </summary>
        /// <param name="ioPortConfigParams">The io port configuration parameters.</param>
        public IOPortConfigParameters(IOPortConfigParameters ioPortConfigParams)
        {

            // Copy constructor. A null argument throws NullReferenceException.
            _portMode = ioPortConfigParams._portMode;
            _portNo = ioPortConfigParams._portNo;
            _source = ioPortConfigParams._source;
        }

        public IOPortConfigParameters()
        {
        }
        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public IOConfig.PortModeTypes Mode
        {
            get { return _portMode; }
            set { _portMode = value; }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public IOConfig.OutputSourceTypes Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Gets or sets the port no.
        /// </summary>
        /// <value>The port no.</value>
        public byte PortNo
        {
            get { return _portNo; }
            // Stored without a range check.
            set { _portNo = value; }
        }
    }
}
