/*
 * Holds a fixed block of ten 32-bit integers as one packed unmanaged record.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1, Size = 0)]
    public struct TLI_DEVPARAMS
    {
        /// <summary>
        /// Marshals inline as 10 × 4 = 40 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public int[] Data;
    }
}
