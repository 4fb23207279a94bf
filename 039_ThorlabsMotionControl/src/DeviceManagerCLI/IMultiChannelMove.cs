using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Provides multichannel move methods
    /// </summary>
    public interface IMultiChannelMove
    {
        /// <summary>
        /// Execute moves on specified channels.
        /// This command moves specified channels to the specified position at max velocity and acceleration using the trapezoidal velocity mode.
        /// No synchronisation between channels.
        /// </summary>
        UInt64 MoveTo_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, Action<UInt64> callback);

        /// <summary>
        /// Execute moves on specified channels.
        /// This command moves specified channels to the specified position at max velocity and acceleration using the trapezoidal velocity mode.
        /// No synchronisation between channels.
        /// </summary>
        void MoveTo_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, Int32 waitTimeout);

        /// <summary>
        /// Execute moves on specified channels.
        /// This command moves specified channels to the specified position at the specified acceleration and maximum velocity using the trapezoidal velocity mode.
        /// No synchronisation between channels.
        /// </summary>
        UInt64 MoveToAt_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, Decimal acceleration, Decimal maxVelocity, Action<UInt64> callback);

        /// <summary>
        /// Execute moves on specified channels.
        /// This command moves specified channels to the specified position at the specified acceleration and maximum velocity using the trapezoidal velocity mode.
        /// No synchronisation between channels.
        /// </summary>
        void MoveToAt_DeviceUnits(IEnumerable<MultiChannelMoveTarget> channelTargets, Decimal acceleration, Decimal maxVelocity, Int32 waitTimeout);

        /// <summary>
        /// Starts a smoothly stopping motion on the specified channels.
        /// </summary>
        /// <param name="channelsMask">Mask of channels (bits 0-31). Bit n refers to channel n.</param>
        void Stop(UInt32 channelsMask);

        /// <summary>
        /// Stops motion on the specified channels immediately
        /// </summary>
        /// <param name="channelsMask">Mask of channels (bits 0-31). Bit n refers to channel n.</param>
        void StopImmediate(UInt32 channelsMask);

    }
}
