/*
 * Rack device that extends the core device contract and exposes its channels as generic devices,
 * indexed by a short.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Runtime.InteropServices;

    public interface IGenericRackDevice : IGenericCoreDeviceCLI
    {
        IGenericDeviceCLI this[Int16 index]
        {
            get;
        }

        short ChannelCount { get; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBayValid(Int16 bay);
    }
}
