/*
 * Opaque 8-byte value type marked as a native C++ class, without the UnsafeValueType attribute
 * that the neighbouring wrappers carry.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CPipeClient wrapper for unmanaged CPipeClient
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    public struct CPipeClient
    {
        /// <summary>
        /// The declared Size of 8 equals this one long, so the layout adds no padding.
        /// </summary>
        private long _data;
    }
}
