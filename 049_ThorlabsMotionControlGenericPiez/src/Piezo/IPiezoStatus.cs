/*
 * Read-only snapshot of a piezo channel's output voltage, position and travel percentage. It also
 * carries the raw status bits and flags for actuator, zeroing, feedback, loop mode and enable
 * state.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    using System.Runtime.InteropServices;

    public interface IPiezoStatus
    {
        decimal Voltage { get; }

        decimal Position { get; }

        decimal TravelPC { get; }

        uint Status { get; }

        /// <summary>
        /// MarshalAs U1 marshals each bool as a single byte, not the default four-byte Win32 BOOL.
        /// </summary>
        bool IsActuatorFitted { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsZeroed { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsZeroing { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsFeedbackConnected { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsClosedLoop { [return: MarshalAs(UnmanagedType.U1)] get; }

        bool IsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }
    }
}
