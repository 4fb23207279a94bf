using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericDevice.ControlParameters
{
    /// <summary>
    /// A native block of monitored values: the channel, the interval of its first value, the index
    /// where the setpoint changed and Length values at Data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CMonitorBlock
    {
        public short Channel;
        public int StartInterval;
        public short SetpointChangeIndex;
        public int Length;
        public int* Data;
    }
}
