/*
 * Read-only status flags plus a signed 16-bit Velocity; every bool getter carries MarshalAs U1, so
 * interop passes it as a one-byte boolean, not the four-byte default.
 */
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public interface IDCStatus
    {

        bool IsPositionError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsCurrentLimitError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// The interface does not define how IsError relates to IsPositionError or
        /// IsCurrentLimitError.
        /// </summary>
        bool IsError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsTracking
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        bool IsSettled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        short Velocity
        {
            get;
        }
    }
}
