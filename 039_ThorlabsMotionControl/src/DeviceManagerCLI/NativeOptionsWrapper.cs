/*
 * Base for wrappers around a native options pointer: subclasses pass the pointer to the base
 * constructor, the accessors expose it, and the standard dispose pattern runs emk from Dispose or
 * the finalizer.
 */
using System;
using System.Runtime.ExceptionServices;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Owns a pointer to native options data and releases it on dispose or finalization.
    /// </summary>
    public abstract partial class NativeOptionsWrapper : INativeObjectWrapper, IDisposable
    {
        private unsafe NativeOptionsData* m_NativePtr;

        private unsafe void ReleaseNative()
        {
            emk();
            m_NativePtr = null;
        }

        public virtual unsafe bool IsValid()
        {
            if (m_NativePtr == null)
            {
                return false;
            }
            // Valid only when the pointer is set and the first 64-bit word it points at is
            // nonzero.
            return *(long*)m_NativePtr != 0L;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        public unsafe NativeOptionsData* Ptr()
        {
            return m_NativePtr;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Only the explicit Dispose path clears the pointer; the finalizer path calls emk and
            // leaves the field as it is.
            if (disposing)
            {
                emk();
                m_NativePtr = null;
            }
            else
            {
                emk();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running emk again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        ~NativeOptionsWrapper()
        {
            Dispose(false);
        }
    }
}
