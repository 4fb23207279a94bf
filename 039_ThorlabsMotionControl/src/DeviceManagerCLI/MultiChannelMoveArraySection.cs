/*
 * Holds one section of a multi-channel move array. By default ArrayID, NumberOfPoints and
 * StartIndex are 1, Channels is 0 and TimePositions is null.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;

    public class MultiChannelMoveArraySection : IDisposable
    {
        public ushort ArrayID;
        public ushort Channels;
        public ushort NumberOfPoints;
        public ushort StartIndex;
        public uint[] TimePositions;

        public MultiChannelMoveArraySection()
        {
            this.ArrayID = 1;
            this.Channels = 0;
            this.NumberOfPoints = 1;
            this.StartIndex = 1;
            // Callers must assign an array before anything reads the time positions.
            this.TimePositions = null;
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
