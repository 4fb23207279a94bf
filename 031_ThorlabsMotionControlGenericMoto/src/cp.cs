using System;
using System.Runtime.ExceptionServices;
using std;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// Base class for all classes that wrap a StdSharedPtr.
    /// </summary>
    public abstract partial class cp : IDisposable, INativeObjectWrapper
    {
        private unsafe cu* m_NativePtr;

        unsafe private void ReleaseNativePointer()
        {
            // The native release must happen before the pointer is cleared, otherwise the object
            // can no longer be reached.
            ahw();
            m_NativePtr = null;
        }

        /// <summary>
        /// Indicates whether the wrapper object contains a valid native object instance.
        /// </summary>
        /// <returns>bool - Is this a valid wrapper instance.</returns>
        public virtual unsafe bool IsValid()
        {
            cu* SPtr = m_NativePtr;
            if (SPtr == null)
                return false;
            // A wrapper whose first 8 bytes are zero counts as invalid, even when the wrapper
            // pointer itself is not null.
            if (*(long*)SPtr == (long)0)
                return false;
            return true;
        }

        /// <summary>
        /// Gets the native pointer as an IntPtr.
        /// </summary>
        /// <returns>IntPtr - Raw native pointer.</returns>
        public virtual unsafe IntPtr GetIntPtr()
        {
            // This returns a zero IntPtr after disposal, because the pointer is cleared then.
            return new IntPtr(m_NativePtr);
        }

        /// <summary>
        /// Gets the native pointer as a StdSharePtr.
        /// </summary>
        /// <returns>StdSharePtr - Raw native pointer.</returns>
        public unsafe cu* Ptr()
        {
            return m_NativePtr;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The pointer is cleared only when disposing. The other path releases the native
                // object but leaves the field set.
                ahw();
                m_NativePtr = null;
                return;
            }
            ahw();
        }

        public void Dispose()
        {
            Dispose(true);
            // The native object is already released, so no finalizer needs to run.
            GC.SuppressFinalize(this);
        }
    }
}
