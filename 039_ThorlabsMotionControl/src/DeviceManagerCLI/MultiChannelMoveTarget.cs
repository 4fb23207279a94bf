/*
 * Pairs a channel number with a target position, both zero by default; Dispose does no work.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;

    public class MultiChannelMoveTarget : IDisposable
    {
        public int ChannelNumber;
        public int TargetPosition;

        public MultiChannelMoveTarget()
        {
            this.ChannelNumber = 0;
            this.TargetPosition = 0;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
