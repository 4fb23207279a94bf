using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// 18 bytes with Pack = 1. The Unused fields keep the offsets of the fields after them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct BVCScanParamsParameters
    {
        public Int16 Enabled;
        public UInt16 ScanFrequency;    // frequency in mHz (min 100, max 5000)
        public UInt16 Unused1;
        public Int32 ScanCenterPosition;   // center position in device units
        public UInt32 ScanAmplitude;    // amplitude in device units
        public UInt32 Unused2;          // reserved
    }
}
