using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Thorlabs.MotionControl.GenericDevice
{
    /// <summary>
    /// CDeviceSettingsManager wrapper for unmanaged CDeviceSettingsManager
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 200)]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    internal struct CDeviceSettingsManager
    {
        /// <summary>
        /// The StructLayout Size of 200 pads the struct past this single 8-byte field.
        /// </summary>
        private long _data;
    }
}
