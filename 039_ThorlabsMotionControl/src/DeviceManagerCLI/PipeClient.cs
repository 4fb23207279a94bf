/*
 * Wraps a native pipe client so that managed code can close its pipe.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public unsafe partial class PipeClient : IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ClosePipe()
        {
            // The address returned by Ptr() is dereferenced once, so the export receives the
            // native object itself.
            return MarshalPipeClient_ClosePipe(*(void**)_nativePtr.Ptr());
        }

        protected class SharedPtr : SharedObject<std.PipeClientImpl>
        {
            public SharedPtr(std.PipeClientImpl* ptr) : base(ptr)
            {
            }
        }
    }
}
