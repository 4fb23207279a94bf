/*
 * Lets callers get a native pointer and check whether it is valid; the validity result is
 * marshalled as one byte.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    public interface INativeObjectWrapper
    {
        IntPtr GetIntPtr();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValid();
	}
}
