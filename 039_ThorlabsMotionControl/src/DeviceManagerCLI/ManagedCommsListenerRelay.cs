/*
 * Holds a managed comms-listener callback and the GCHandle paired with it, and releases both on
 * Dispose(true). The managed delegate receives the message as a string, while the native delegate
 * receives a std.NativeCommsMessage pointer.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Runtime.InteropServices;

    public class ManagedCommsListenerRelay : IDisposable
    {
        private CallbackDelegateManaged _Callback;
        private GCHandle _GCH;

        public ManagedCommsListenerRelay()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseCallback();
            }
        }

        private void ReleaseCallback()
        {
            // Clearing _Callback before Free makes a repeated call a no-op.
            if (this._Callback != null)
            {
                this._Callback = null;
                this._GCH.Free();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public unsafe delegate void CallbackDelegateManaged(void* owner, int mode, string data);

        public unsafe delegate void CallbackDelegateNative(void* owner, int mode, std.NativeCommsMessage* data);
    }
}
