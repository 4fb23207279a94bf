using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Five Int16 fields make 10 bytes. The trailing notUsed fields count toward that size, so
    /// removing them shortens the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct BrushlessTrackSettleParameters
    {
        public Int16 time;                /*Track settle delays after entering target range before motor stops driving */
        public Int16 settledError;        /* Error tolerance in the position control loop in the range */
        public Int16 maxTrackingError;    /* Absolute max. error tolerance in the position control loop in the range */
        public Int16 notUsed;             /* Brushless DC motor driver Field Programmable Gate Array (FPGA) configuration not used . */
        public Int16 lastNotUsed;         /* FPGA configuration that is not used and always zero . */
        
    }
}
