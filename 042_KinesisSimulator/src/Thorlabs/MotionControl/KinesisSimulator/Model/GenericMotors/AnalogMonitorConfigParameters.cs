/*
 * Packs one analog monitor's configuration, with no gap after the two 16-bit fields because Pack =
 * 1.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct AnalogMonitorConfigParameters
    {
        public UInt16 MonitorNo;
        public UInt16 MotorChannelNo;
        public MonitorVariable MonitorVar;
        /// <summary>
        /// Scale and Offset are unsigned, so they cannot hold negative values.
        /// </summary>
        public UInt32 Scale;
        public UInt32 Offset;
    }
}
