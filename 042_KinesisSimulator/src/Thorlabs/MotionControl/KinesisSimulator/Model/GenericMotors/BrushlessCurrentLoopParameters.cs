using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Eight Int16 fields marshal to 16 bytes in this order, e.g. feedForward at offset 10. Int16
    /// does not enforce the ranges noted per field, so phase can still hold a negative value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct BrushlessCurrentLoopParameters
    {
        public Int16 phase;                    /* Current loop sampling phase in the range 0 to 32767 */
        public Int16 proportionalGain;        /* Current loop PID controller's proportional gain in the range -32768 to 32767 */
        public Int16 integralGain;            /* Current loop PID controller's integral gain in the range -32768 to 32767 */
        public Int16 integralLimit;           /* Current loop PID controller's integral value limit in the range -32768 to 32767 */
        public Int16 deadErrorBand;           /* Current loop's dead band error (i.e. ignore phase minimum to phase maximum current error) in the range -32768 to 32767 */
        public Int16 feedForward;             /* Current loop feed forward gain in the range -32768 to 32767 */
        public Int16 notUsed;                 /* Brushless DC motor driver Field Programmable Gate Array (FPGA) configuration not used . */
        public Int16 lastNotUsed;             /* FPGA configuration that is not used and always zero . */
    }
}
