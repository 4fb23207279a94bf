/*
 * Base for wrappers around a native handle pointer: subclasses pass the pointer to the base
 * constructor, the accessors expose it, and the standard dispose pattern runs ekm from Dispose or
 * the finalizer.
 */
using System;
using System.Runtime.ExceptionServices;
using std;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    /// <summary>
    /// Owns a pointer to native handle data and releases it on dispose or finalization.
    /// </summary>
    public abstract partial class NativeHandleWrapper : INativeObjectWrapper, IDisposable
    {
        private unsafe NativeHandleData* m_NativePtr;

        private unsafe void ReleaseNative()
        {
            ekm();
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

        public unsafe NativeHandleData* Ptr()
        {
            return m_NativePtr;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Only the explicit Dispose path clears the pointer; the finalizer path calls ekm and
            // leaves the field as it is.
            if (disposing)
            {
                ekm();
                m_NativePtr = null;
            }
            else
            {
                ekm();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running ekm again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        ~NativeHandleWrapper()
        {
            Dispose(false);
        }
    }
}
