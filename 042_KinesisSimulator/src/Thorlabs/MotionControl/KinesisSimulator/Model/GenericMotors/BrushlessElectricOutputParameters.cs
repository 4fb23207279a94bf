using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Six Int16 fields make 12 bytes, in this order. The noted ranges are the non-negative half of
    /// Int16, and nothing in the struct rejects negative values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct BrushlessElectricOutputParameters
    {
        public Int16 continuousCurrentLimit;    /* Current limit in the range 0 to 32767 */

        public Int16 excessEnergyLimit;         /* Peak current limit (Excessive Energy Limit) in the range 0 to 32767 */

        public Int16 motorSignalLimit;          /* Output voltage limit in the range 0 to 32767 */

        public Int16 motorSignalBias;           /* Output motor voltage bias in the range 0 to 32767 */

        public Int16 notUsed;                   /* Brushless DC motor driver Field Programmable Gate Array (FPGA) configuration not used . */

        public Int16 lastNotUsed;               /* FPGA configuration that is not used and always zero . */

    }

}
