/*
 * Holds a managed settings-update callback and its GCHandle, and releases them on Dispose(true).
 * Both delegate types carry an owner pointer, a settings id and a channel number.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Runtime.InteropServices;

    internal class SettingsUpdateRelay : IDisposable
    {
        private CallbackDelegateManaged _Callback;
        private GCHandle _GCH;

        public SettingsUpdateRelay()
        {
        }

        private void ReleaseCallback()
        {
            // Clearing _Callback before Free keeps a second call from freeing the handle again.
            if (this._Callback != null)
            {
                this._Callback = null;
                this._GCH.Free();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseCallback();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public unsafe delegate void CallbackDelegateManaged(void* owner, ushort settingsID, short channel);

        public unsafe delegate void CallbackDelegateNative(void* owner, ushort settingsID, short channel);
    }
}
