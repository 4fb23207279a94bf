/*
 * Function parameter carrying three decimal positions, each declared beside its own UseChannel
 * flag, so every channel has a flag and position pair; all three flags are marshalled as one-byte
 * booleans on both get and set.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface ISetPositionVectorFunction : IFunctionParameters
    {
        bool UseChannel1 { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        decimal Position1 { get; set; }

        bool UseChannel2 { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        decimal Position2 { get; set; }

        bool UseChannel3 { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        decimal Position3 { get; set; }
    }
}
