/*
 * Opaque value type marked as a native C++ class, sized at 88 bytes so that managed code can hold
 * that block without reading its contents.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CEditableDeviceConfiguration wrapper for unmanaged CEditableDeviceConfiguration
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 88)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CEditableDeviceConfiguration
    {
        /// <summary>
        /// This is the only field, and the remaining 80 of the 88 bytes come from the StructLayout
        /// Size padding.
        /// </summary>
        private long _data;
    }
}
