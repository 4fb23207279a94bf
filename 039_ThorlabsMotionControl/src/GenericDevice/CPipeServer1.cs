/*
 * Opaque 208-byte value type marked as a native C++ class, laid out sequentially to occupy the
 * same space as the unmanaged object.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CPipeServer wrapper for unmanaged CPipeServer
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 208)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CPipeServer1
    {
        /// <summary>
        /// One long plus the Size setting, which pads the struct to 208 bytes in total.
        /// </summary>
        private long _data;
    }
}
