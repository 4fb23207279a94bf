/*
 * Opaque 208-byte value type marked as a native C++ class, with the same size and attributes as
 * CPipeServer1.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CPipeServer wrapper for unmanaged CPipeServer2
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 208)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CPipeServer2
    {
        /// <summary>
        /// This 8-byte field is the only member, and StructLayout Size extends the struct to 208
        /// bytes.
        /// </summary>
        private long _data;
    }
}
