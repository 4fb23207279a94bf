/*
 * Holds position-loop settings as a packed record; its mixed 16- and 32-bit fields sit unpadded,
 * totalling 26 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct BrushlessPositionLoopParameters
    {

        public Int16 proportionalGain;

        public Int16 integralGain;

        /// <summary>
        /// 32-bit, unlike the 16-bit gains around it, which shifts every later offset by 4.
        /// </summary>
        public Int32 integralLimit;

        public Int16 derivativeGain;

        public Int16 derivativeRecalculationTime;

        public Int16 factorForOutput;

        public Int16 velocityFeedForward;

        public Int16 accelerationFeedForward;

        public Int32 positionErrorLimit;

        public Int16 notUsed;

        public Int16 lastNotUsed;
    }
}
