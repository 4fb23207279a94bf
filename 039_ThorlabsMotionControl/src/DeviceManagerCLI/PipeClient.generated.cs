/*
 * Holds the native pipe-client handle, declares the exported close call, and releases the handle
 * through the standard dispose pattern.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public unsafe partial class PipeClient : IDisposable
    {
        private SharedPtr _nativePtr;

        private void DeleteThis()
        {
            _nativePtr?.Dispose();
        }

        [DllImport("DeviceManagerCLI.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool MarshalPipeClient_ClosePipe(void* thisPtr);

        /// <summary>
        /// The native handle is released only when disposing is true; the false path leaves it
        /// untouched.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DeleteThis();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
