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
    public class AuxIOPortConfigParameters
    {
        private UInt16 _swState;
        private IOConfig.AuxPortModeTypes _portMode = IOConfig.AuxPortModeTypes.BitReadHi;
        /// <summary>
        /// Port numbers start at 1, so the default selects the first port.
        /// </summary>
        private byte _portNo = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuxIOPortConfigParameters"/> class.
        /// </summary>
        /// <param name="auxIOPortConfigParams">A AuxIOPortConfigParameters instance.</param>
        public AuxIOPortConfigParameters(AuxIOPortConfigParameters auxIOPortConfigParams)
        {
            // Copy constructor. A null argument throws NullReferenceException.
            _portMode = auxIOPortConfigParams._portMode;
            _portNo = auxIOPortConfigParams._portNo;
            _swState = auxIOPortConfigParams._swState;
        }

        public AuxIOPortConfigParameters()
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
        /// Gets or sets the state . only has meaning in digital output mode.
        /// </summary>
        /// <value>The state.</value>
        public UInt16 SWState
        {
            get { return _swState; }
            set { _swState = value; }
        }

        /// <summary>
        /// Gets or sets the port no.. 1 thru 8
        /// </summary>
        /// <value>The port no.</value>
        public byte PortNo
        {
            get { return _portNo; }
            // Any byte is accepted here. The 1 to 8 range is not enforced by this class.
            set { _portNo = value; }
        }
    }
}
