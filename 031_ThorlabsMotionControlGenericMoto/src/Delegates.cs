/*
 * Two disposable holders, each pairing a managed callback delegate with a GCHandle: the message
 * variant carries a code and a value, and the IO variant carries only a value. Both release
 * through releaseCallback, which frees the handle only while _Callback is non-null and clears
 * _Callback first.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    internal class CallbackConverterMessage:IDisposable
    {
        /// <summary>
        /// The native and managed delegate types have identical signatures.
        /// </summary>
        unsafe public delegate void CallbackDelegateNative(void* data, ushort code, short value);
        unsafe public delegate void CallbackDelegateManaged(void* data, ushort code, short value);

        private CallbackDelegateManaged _Callback;
        private GCHandle _GCH;
        public CallbackConverterMessage()
            : base()
        {
        }

        /// <summary>
        /// Clearing _Callback before calling Free makes any later call skip the block. Because of
        /// this, a repeated Dispose never frees the same GCHandle twice.
        /// </summary>
        private void releaseCallback()
        {
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.releaseCallback();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class CallbackConverterIO : IDisposable
    {
        /// <summary>
        /// Same pattern as the message converter, except the delegates have no code argument.
        /// </summary>
        unsafe public delegate void CallbackDelegateNative(void* data, short value);
        unsafe public delegate void CallbackDelegateManaged(void* data, short value);
        private CallbackDelegateManaged _Callback;
        private GCHandle _GCH;

        public CallbackConverterIO()
            : base()
        {
        }

        private void releaseCallback()
        {
            if (_Callback != null)
            {
                _Callback = null;
                _GCH.Free();
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.releaseCallback();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
