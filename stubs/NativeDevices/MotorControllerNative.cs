// Stands in for the native entry points of the benchtop stepper, benchtop brushless and modular
// rack motor libraries: their device type prefixes, the connection state of a channel and the
// release of the handles they hand out (NativeModule blocks).
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    public static unsafe class NativeMethods
    {
        public static readonly int* BenchtopStepperPrefix40 = NativeConstant.Of(40);
        public static readonly int* BenchtopStepperPrefix70 = NativeConstant.Of(70);

        public static bool IsStateMachineConnected(long handle)
        {
            return NativeMotor.IsConnected(handle);
        }
    }
}

namespace Thorlabs.MotionControl.Benchtop.BrushlessMotorCLI
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeObjectHandle
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeDeviceHandle
    {
    }

    public static unsafe class NativeModule
    {
        public delegate void ReleaseFunction(void* block);

        public static readonly int* DevicePrefixValue = NativeConstant.Of(73);
        public static readonly int* DevicePrefix103Value = NativeConstant.Of(103);
        public static readonly ReleaseFunction DeviceReleaseFunction = global::NativeModule.Release;
        public static readonly ReleaseFunction ObjectReleaseFunction = global::NativeModule.Release;
    }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeStateMachineRef
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeCoreDeviceRef
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeControlBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeDeviceHandle
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeStateMachine
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeChannelHandle
    {
    }
}

/// <summary>
/// A constant the native libraries export by address.
/// </summary>
internal static unsafe class NativeConstant
{
    internal static int* Of(int value)
    {
        int* constant = (int*)Marshal.AllocHGlobal(sizeof(int));
        *constant = value;
        return constant;
    }
}
