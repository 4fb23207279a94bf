using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Values skip 2: ReverseLimitSwitch is 4, so a range check capped at 2 would reject it.
    /// </summary>
    public enum HomeLimitSwitchDirection : short
    {
        LimitSwitchDirectionUndefined = 0x0000,
        ForwardLimitSwitch = 0x0001,
        ReverseLimitSwitch = 0x0004
    }

    /// <summary>
    /// HomeVelocity and HomeOffset are unsigned, so neither can be negative.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct HomeParameters
    {
        public TravelDirection HomeDirection;     /* direction for move to home */
        public HomeLimitSwitchDirection LimitSwitch; /* limit switch associated with home pos. */
        public UInt32 HomeVelocity;       /* move to home velocity */
        public UInt32 HomeOffset;         /* distance of home from home limit switch */
    }
}
