/*
 * Holds the native pipe-server handle, the subscriber list and a relay host, and declares the
 * three native exports. Disposal tears these down in CleanUp. raise_OnServerMessage is the single
 * point that delivers a message to managed subscribers.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public unsafe partial class PipeServer : IDisposable
    {
        public delegate void OnServerMessageDelegate(object sender, string str);

        private SharedPtr _nativePtr;
        /// <summary>
        /// Holds the combined multicast delegate, or null when there are no subscribers. It is
        /// changed only through the synchronized event accessors.
        /// </summary>
        private OnServerMessageDelegate _OnServerMessageDelegate;
        private FunctionRelayHost _managedUpdateEventRelay;

        /// <summary>
        /// Order matters: the native callback is cleared before the relay it calls is released,
        /// and the native pointer must still be live while the callback is cleared, so it is
        /// released last.
        /// </summary>
        private void CleanUp()
        {
            MarshalPipeServer_RegisterMessageCallback(*(void**)_nativePtr.Ptr(), null);
            _managedUpdateEventRelay?.Dispose();
            _nativePtr?.Dispose();
        }

        [DllImport("DeviceManagerCLI.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MarshalPipeServer_InitPipeServer(void* thisPtr);

        [DllImport("DeviceManagerCLI.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MarshalPipeServer_RegisterMessageCallback(void* thisPtr, void* data);

        [DllImport("DeviceManagerCLI.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MarshalPipeServer_TerminatePipeServer(void* thisPtr);

        protected void raise_OnServerMessage(object @sender, string @str)
        {
            // The field is read once by ?., so a subscriber removed concurrently cannot turn it
            // null between the check and the call. With no subscribers, the message is dropped.
            _OnServerMessageDelegate?.Invoke(@sender, @str);
        }

        /// <summary>
        /// Cleanup runs only on the explicit Dispose path; when disposing is false, nothing is
        /// released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
