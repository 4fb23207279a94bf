/*
 * Read-only stepper status: software-limit, connection, interlock and error flags, each passed as
 * a one-byte boolean, plus a signed 32-bit Encoder value.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public interface IStepperStatus
    {

        bool IsAtForwardSWLimit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsAtBackwardSWLimit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// This flag is declared apart from the forward and backward flags; the interface does not
        /// tie their values together.
        /// </summary>
        bool IsAtSWLimit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsMotorConnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsInterlocked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        Int32 Encoder
        {
            get;
        }
    }
}
