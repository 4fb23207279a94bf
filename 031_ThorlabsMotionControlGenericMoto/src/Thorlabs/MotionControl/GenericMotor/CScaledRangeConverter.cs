/*
 * Value type whose layout is fixed at 16 bytes by StructLayout Size, though its one long field
 * covers only 8 of them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotor
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    [CLSCompliant(false)]
    public struct CScaledRangeConverter
    {
        private long nativeData;
    }
}
