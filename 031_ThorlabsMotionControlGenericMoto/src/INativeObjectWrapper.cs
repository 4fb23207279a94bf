using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Exposes the native handle held by a wrapper.
    /// </summary>
    public interface INativeObjectWrapper
    {
        
        /// <summary>
        /// Check IsValid before using this handle.
        /// </summary>
        nint GetIntPtr();

        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool IsValid();
    }
}
