/*
 * Opaque value type marked as a native C++ class, reserving 280 bytes so that it matches the
 * unmanaged object without exposing its fields.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericMotor
{
    /// <summary>
    /// CAdvancedMotorLimits wrapper for unmanaged CAdvancedMotorLimits
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 280)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CAdvancedMotorLimits
    {
        /// <summary>
        /// The struct spans 280 bytes through the declared Size, even though only this 8-byte field
        /// is named.
        /// </summary>
        private long _data;
    }
}
