/*
 * Keeps a managed callback delegate together with a GCHandle. Releasing clears the delegate and
 * frees the handle in one step, and Dispose does this once so that no finalizer runs afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceSupport;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public class ManagedStateUpdateRelay : IDisposable
    {
        private GCHandle _GCH;
        private CallbackDelegateManaged _Callback;

        public ManagedStateUpdateRelay()
        {
        }

        private void Destroy()
        {
            ReleaseCallback();
        }

        private void ReleaseCallback()
        {
            // The null check makes a repeated release a no-op. Clearing the delegate first means a
            // second call never reaches Free on a handle that is already freed.
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseCallback();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The managed form receives a DeviceException object, while the native form below receives
        /// a raw CDeviceException pointer.
        /// </summary>
        public unsafe delegate void CallbackDelegateManaged(void* context, int state, DeviceException exception);
        public unsafe delegate void CallbackDelegateNative(void* context, int state, CDeviceException* exception);
    }
}
