/*
 * Opaque value type marked as a native C++ class, reserving 40 bytes in sequential layout so that
 * it matches the unmanaged object.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CDeviceSettingsState wrapper for unmanaged CDeviceSettingsState
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 40)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CDeviceSettingsState
    {
        /// <summary>
        /// This 8-byte field fills the start of the block, and the declared Size pads the rest out
        /// to 40 bytes.
        /// </summary>
        private long _data;
    }
}
