using System;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Provides MultiChannelMoveArray methods
    /// </summary>
    public interface IMultiChannelMoveArray
    {
        /// <summary>
        /// Sets and replaces the parameters for a multi channel move array.
        /// Typically this would be done once during the intialisation.
        /// </summary>
        /// <param name="newSection">The new multi channel move array section add.</param>
        void SetMultiChannelMoveArraySection(MultiChannelMoveArraySection newSection);

        /// <summary>
        /// Sets and replaces the parameters for a multi channel move array.
        /// Typically this would be done once during the intialisation.
        /// </summary>
        /// <param name="newParams">The new multi channel move array params.</param>
        void SetMultiChannelMoveArrayParams(MultiChannelMoveArrayParams newParams);

        /// <summary>
        /// Initiates a MultiChannelMoveArray move. 
        /// The Array must have previously been defined using a call to SetMultiChannelMoveArray().
        /// </summary>
        /// <param name="channelsMask">Mask of channels (bits 0-31). Bit n refers to channel n.</param> 
        void StartMultiChannelMoveArray(Int32 arrayID, UInt32 channelsMask);
    }
}
