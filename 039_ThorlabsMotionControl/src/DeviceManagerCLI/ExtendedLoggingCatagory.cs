/*
 * Lists the extended logging categories, each with a StringValue display text and its own flag
 * value, so that several categories fit together in one integer mask.
 */
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// enumeration of the possible available extended logging catagories
    /// </summary>
    public enum ExtendedLoggingCatagory
    {
        /// <summary>
        /// Comms sits on bit 8 (0x100), and the four Rx/Tx entries take bits 12 to 15, so no two
        /// categories share a bit.
        /// </summary>
        [StringValue("Comms")]
        Comms = 0x100,
        [StringValue("Comms Rx")]
        CommsRx1 = 0x1000,
        [StringValue("Comms Rx Status")]
        CommsRx2 = 0x2000,
        [StringValue("Comms Tx")]
        CommsTx1 = 0x4000,
        [StringValue("Comms Tx Status")]
        CommsTx2 = 0x8000,
    }
}
