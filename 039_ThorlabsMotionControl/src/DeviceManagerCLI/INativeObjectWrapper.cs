using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Used to access classes with native pieces inside which are shared with the parent class.
    /// </summary>
    public interface INativeObjectWrapper
    {
        /// <summary>
        /// Gets the int PTR.
        /// </summary>
        IntPtr GetIntPtr();

        /// <summary>
        /// Determines whether the instance is still valid and we can use event/methods.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValid();
    }
}
