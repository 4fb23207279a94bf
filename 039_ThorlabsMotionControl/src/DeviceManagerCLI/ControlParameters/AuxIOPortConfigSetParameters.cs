using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI.ControlParameters
{
    /// <summary>
    /// Describes the auxillary digital IO port (assuming there is one) configuration parameters.
    /// 
    /// Set the values in this class and pass it as an argument to the SetAuxillaryIOConfig() function to apply settings.
    /// 
    /// See also ASTMotorControl.chm.
    /// 
    /// AuxillaryIOConfigParameters is the reference implementation for this class.
    /// </summary>
    public class AuxIOPortConfigSetParameters
    {
        /// <summary>
        /// Starts at 0, so no bits are written until SWState is set.
        /// </summary>
        private UInt16 _swState;
        private IOConfig.AuxPortModeTypes _portMode = IOConfig.AuxPortModeTypes.BitReadHi;
        /// <summary>
        /// 16 is binary 0001 0000, so only bit 4 is set.
        /// </summary>
        private byte _portNosBitmask = 16; //Sensible default selects Port 1

        /// <summary>
        /// Initializes a new instance of the <see cref="AuxIOPortConfigSetParameters"/> class.
        /// </summary>
        /// <param name="auxIOPortConfigParams">A AuxIOPortConfigSetParameters instance.</param>
        public AuxIOPortConfigSetParameters(AuxIOPortConfigSetParameters auxIOPortConfigParams)
        {
            // Copy constructor. All three fields are value types. A null argument throws
            // NullReferenceException.
            _portMode = auxIOPortConfigParams._portMode;
            _portNosBitmask = auxIOPortConfigParams._portNosBitmask;
            _swState = auxIOPortConfigParams._swState;
        }

        public AuxIOPortConfigSetParameters()
        {
        }
        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public IOConfig.AuxPortModeTypes Mode
        {
            get { return _portMode; }
            set { _portMode = value; }
        }

        /// <summary>
        /// Gets or sets the State. uses a bit mask so multiple bits can be written simultaneously. 
        /// Bit 8-15 aux1 to aux8.  The bit state is what is written to these bits. Also see PortNoBitmask.
        /// </summary>
        /// <value>The state.</value>
        public UInt16 SWState
        {
            get { return _swState; }
            // Stored as given. SWState and PortNosBitmask are applied together, so set both before
            // passing this object on.
            set { _swState = value; }
        }

        /// <summary>
        /// Gets or sets the PortNoBitmask. used to select the ports to be set . i.e. select multiple bits
        /// Bit 8-15 aux1 to aux8.
        /// </summary>
        /// <value>The port no.</value>
        public byte PortNosBitmask
        {
            get { return _portNosBitmask; }
            set { _portNosBitmask = value; }
        }
    }
}
