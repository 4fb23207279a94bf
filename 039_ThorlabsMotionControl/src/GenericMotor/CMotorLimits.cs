/*
 * Opaque 96-byte value type marked as a native C++ class, which lacks the UnsafeValueType
 * attribute found on most of the other wrappers.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericMotor
{
    /// <summary>
    /// CMotorLimits wrapper for unmanaged CMotorLimits
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 96)]
    [System.Runtime.CompilerServices.NativeCppClass]
    public struct CMotorLimits
    {
        /// <summary>
        /// This is the lone 8-byte field, and the StructLayout Size pads the struct out to 96
        /// bytes.
        /// </summary>
        private long _data;
    }
}
