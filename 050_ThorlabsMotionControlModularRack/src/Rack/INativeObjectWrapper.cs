/*
 * Two small contracts: one for wrappers that hand out a native pointer and report whether it is
 * valid, and one for rack modules that report their module type.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    public interface INativeObjectWrapper
    {
        IntPtr GetIntPtr();

        /// <summary>
        /// U1 marshals the result as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValid();
    }

    /// <summary>
    /// A module in a rack bay.
    /// </summary>
    public interface IModularRackDevice
    {
        ChannelDefinitions.ModularRackDevices ModularRackDeviceType { get; }
    }
}
