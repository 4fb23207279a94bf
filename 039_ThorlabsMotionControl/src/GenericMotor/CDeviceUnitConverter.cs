using System;
using System.Runtime.InteropServices;
using Microsoft.VisualC;


// ReSharper disable once CheckNamespace

namespace Thorlabs.MotionControl.GenericMotor
{
    /// <summary>
    /// CDeviceUnitConverter wrapper for unmanaged CDeviceUnitConverter
    /// </summary>
    [CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size = 104)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct CDeviceUnitConverter
    {
        /// <summary>
        /// The only field; StructLayout Size makes the struct 104 bytes, the same size as
        /// CDeviceConfiguration.
        /// </summary>
        private long _data;
    }
}
