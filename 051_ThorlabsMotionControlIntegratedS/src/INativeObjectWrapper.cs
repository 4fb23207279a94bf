/*
 * Exposes an object's native pointer and reports whether it is valid.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.IntegratedStepperMotorsCLI
{
    public interface INativeObjectWrapper
    {
        IntPtr GetIntPtr();

        /// <summary>
        /// The result is marshalled as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValid();
	}
}
