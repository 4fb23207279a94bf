/*
 * Function parameter carrying a single Reset flag, marshalled as a one-byte boolean on both get
 * and set.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public interface IResetParamsFunction : IFunctionParameters
    {
        bool Reset { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
    }
}
