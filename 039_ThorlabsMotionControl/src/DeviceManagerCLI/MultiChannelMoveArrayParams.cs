/*
 * Holds the settings for a multi-channel move array as public fields. The constructor sets ArrayID
 * to 1, Deceleration to 9766 and the index and repeat fields to zero. Dispose does no work.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;

    public class MultiChannelMoveArrayParams : IDisposable
    {
        public ushort ArrayID;
        public ushort CycleStartIndex;
        public ushort CycleEndIndex;
        public ushort RepeatCount;
        public ushort EndIndex;
        public uint Deceleration;

        public MultiChannelMoveArrayParams()
        {
            this.ArrayID = 1;
            this.CycleStartIndex = 0;
            this.CycleEndIndex = (ushort) 0;
            this.RepeatCount = (ushort) 0;
            this.EndIndex = (ushort) 0;
            // This default is stored as given and is never changed in this class.
            this.Deceleration = 9766;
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
