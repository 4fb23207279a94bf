/*
 * Carries PID terms as four 32-bit values and a 16-bit filter setting, 18 bytes packed.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct DCPIDParameters
    {
        public Int32 Proportional;      /* Proportional  */
        public Int32 Integral;          /* Integral */
        public Int32 Derivative;        /* Derivative */
        public Int32 IntegralLimit;     /* IntegralLimit */
        /// <summary>
        /// With Pack = 1, no padding follows this last 16-bit field.
        /// </summary>
        public Int16 FilterControl;     /* Filter Control (Potentiometer) */
    }
}
