/*
 * Packs position, velocity and status flags into a 12-byte record.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct DCStatus
    {
        public Int32 Position;
        public Int16 Velocity;
        /// <summary>
        /// Keeps Status at byte offset 8.
        /// </summary>
        public Int16 Unused;
        public UInt32 Status;
    }
}
