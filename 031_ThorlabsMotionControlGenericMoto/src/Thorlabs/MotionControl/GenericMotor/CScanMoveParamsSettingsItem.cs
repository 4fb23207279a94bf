/*
 * Internal value type fixed at 88 bytes by StructLayout Size, with a 40-byte nested struct; each
 * holds one long, and Size sets the rest of its storage.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotor
{
    [StructLayout(LayoutKind.Sequential, Size = 88)]
    [NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    internal struct CScanMoveParamsSettingsItem
    {
        private long nativeData;

        /// <summary>
        /// Declared public, but it can only be reached inside the assembly because the struct that
        /// encloses it is internal.
        /// </summary>
        [NativeCppClass]
        [StructLayout(LayoutKind.Sequential, Size = 40)]
        [CLSCompliant(false)]
        [System.Runtime.CompilerServices.UnsafeValueType]
        public struct CScanMoveSettings_PhysicalUnit
        {
            private long nativeData;
        }
    }
}
