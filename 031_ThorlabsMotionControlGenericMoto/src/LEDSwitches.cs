/*
 * Flags combine by bitwise OR, and each composite member is a union of the single bits 1, 2 and 8.
 */
using System;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    [Flags]
    public enum LEDSwitches
    {
        None = 0,
        FlashLEDIdent = 1,
        IlluminateLEDLimitSwitch = 2,
        IlluminateLEDIdentOrLimitSwitch = 3,
        IlluminateLEDMove = 8,
        IlluminateLEDIdentOrMove = 9,
        IlluminateLEDLimitSwitchOrMove = 10,
        /// <summary>
        /// 11 is 1 | 2 | 8, so all three bits are set.
        /// </summary>
        IlluminateLEDAny = 11,
    }
}
