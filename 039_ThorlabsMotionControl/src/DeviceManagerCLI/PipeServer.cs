/*
 * Drives a native pipe server's lifetime through Initialize and Terminate, and exposes its
 * messages as a managed event whose subscriptions are serialized.
 */
using System;
using System.Runtime.CompilerServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public unsafe partial class PipeServer : IDisposable
    {
        public void Initialize()
        {
            // Passes the native object found by dereferencing the Ptr() address.
            MarshalPipeServer_InitPipeServer(*(void**)_nativePtr.Ptr());
        }

        public void Terminate()
        {
            MarshalPipeServer_TerminatePipeServer(*(void**)_nativePtr.Ptr());
        }

        public event OnServerMessageDelegate OnServerMessage
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _OnServerMessageDelegate += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _OnServerMessageDelegate -= value;
            }
        }

        protected class SharedPtr : SharedObject<std.PipeServerImpl>
        {
            public SharedPtr(std.PipeServerImpl* ptr) : base(ptr)
            {
            }
        }
    }
}
