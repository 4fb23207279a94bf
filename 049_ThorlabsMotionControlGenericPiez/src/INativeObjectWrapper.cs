using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Thorlabs.MotionControl.GenericPiezoCLI
{
    /// <summary>
    /// Native Wrapper interface.
    /// </summary>
    
    public interface INativeObjectWrapper
    {
        /// <summary>
        /// Gets the native object IntPtr.
        /// </summary>
        /// <returns>IntPtr to native object</returns>
        IntPtr GetIntPtr();

        /// <summary>
        /// Gets the native object validity.
        /// </summary>
        /// <value>True if native object is not NULL.</value>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        bool IsValid();
    }
}
