// Stand-in for the native object types that the CLI libraries hold pointers to: each is a block
// whose first 64 bits hold an id into NativeModule's table.
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeCoreDevice
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeHandleData
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeStructData
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeOptionsData
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct NativeCommsMessage
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct PipeClientImpl
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct PipeServerImpl
    {
    }
}
