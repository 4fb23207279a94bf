/*
 * Base class that stores a raw std.NativeCoreDevice pointer. IsValid treats the pointer as live
 * only when it is non-null and its first 64-bit word is nonzero. Dispose calls deleteCPtr
 * whichever way it is reached, and only an explicit Dispose also sets the stored pointer to null.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Thorlabs.MotionControl.DeviceManagerCLI {
    #region NativeObjectWrapper

    public abstract partial class NativeObjectWrapper : INativeObjectWrapper, IDisposable
    {
        unsafe private std.NativeCoreDevice* m_NativePtr;

        public unsafe NativeObjectWrapper(std.NativeCoreDevice* ptr)
        {
            m_NativePtr = ptr;
        }

        public virtual unsafe bool IsValid()
        {
            std.NativeCoreDevice* native = m_NativePtr;
            if (native == null)
            {
                return false;
            }
            // A non-null pointer whose first word is zero still counts as invalid.
            return *((long*) native) != 0L;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr((void*) m_NativePtr);
        }

        public unsafe std.NativeCoreDevice* Ptr()
        {
            return m_NativePtr;
        }

        // Destructors
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // deleteCPtr runs in both branches, and the pointer is cleared only on the explicit
            // path.
            if (disposing)
            {
                deleteCPtr();
                m_NativePtr = null;
            }
            else
            {
                deleteCPtr();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion NativeObjectWrapper
}
