/*
 * Opaque value type marked as a native C++ class, giving managed code a 104-byte block that
 * matches the unmanaged object without exposing any of its fields.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CDeviceConfiguration wrapper for unmanaged CDeviceConfiguration
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 104)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CDeviceConfiguration
    {
        /// <summary>
        /// This is the only declared field, and StructLayout Size pads the struct out to 104 bytes
        /// beyond these 8.
        /// </summary>
        private long _data;
    }
}
