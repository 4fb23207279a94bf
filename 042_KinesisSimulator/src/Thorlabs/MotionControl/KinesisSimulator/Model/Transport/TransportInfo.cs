/*
 * Describes how a device connects: a comms mode and, where needed, an endpoint.
 */
using static Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules.SimulationServer;


namespace Thorlabs.MotionControl.KinesisSimulator.Model.Transport
{
    public class TransportInfo
    {
        #region Constructors

        /// <summary>
        /// Rejects Ethernet with ArgumentException because this overload leaves EndPoint null.
        /// Other modes are accepted without an endpoint.
        /// </summary>
        internal TransportInfo(CommsModeType commsMode)
        {
            if(commsMode == CommsModeType.Ethernet)
            {
                throw new System.ArgumentException("Please use constructor overload with comspec for Ethernet comms");
            }
            CommsMode = commsMode;
        }

        /// <summary>
        /// Accepts any mode, including non-Ethernet ones, and stores the given spec as the
        /// endpoint.
        /// </summary>
        internal TransportInfo( CommsModeType commsMode, ComSpec comSpec)
        {
            EndPoint = comSpec;
            CommsMode = commsMode;
            
        }
        #endregion Constructors

        #region Properties

        internal CommsModeType CommsMode { get; }

        internal ComSpec EndPoint { get; }

        #endregion Properties
    }
}
