using System;
using System.Linq;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    /// <summary>
    /// This class is the base class for StateMachine object.
    /// The StateMachine object wraps around the C++ handle and provides management for it.
    /// </summary>
    public abstract partial class NativePointerHolder : System.IDisposable, INativeObjectWrapper
    {
        #region Members

        /// <summary>
        /// Null means nothing is held or the object has already been destroyed.
        /// </summary>
        private unsafe std.NativeStateMachine* m_NativePtr;

        #endregion

        #region Destructors

        /// <summary>
        /// A finalizer acts as a safety net when Dispose is never called; it passes false so no
        /// other managed objects are touched.
        /// </summary>
        ~NativePointerHolder()
        {
            Dispose(false);              
        }

        #endregion

        #region Methods

        // Call this function explicitly to kill the internal native object
        private unsafe void NativeDestroy()
        {
            // Cleanup runs before the pointer is cleared, so cleanup can still reach the native
            // object.
            NativeCleanup();
            m_NativePtr = null;
        }

        public virtual bool IsValid()
        {
            unsafe
            {
                std.NativeStateMachine* ptr = m_NativePtr;
                if (ptr == null)
                {                   
                    return false;
                }
                // A non-null holder is treated as valid only when its first 8 bytes are non-zero.
                return *(long*)ptr != 0;
            }
        }

        public virtual IntPtr GetIntPtr()
        {
            unsafe
            {
                // Returns IntPtr.Zero when no pointer is held.
                return new IntPtr(m_NativePtr);
            }
        }

        public unsafe std.NativeStateMachine* Ptr()
        {
            return m_NativePtr;
        }

        #endregion

        #region IDisposable Implementation

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // CLean up depending on what we are
            if (disposing)
            {
                // Release unmanaged resources
                NativeDestroy();
            }
            else
            {
                // On the finalizer path the pointer is left as it is; only the native cleanup
                // runs.
                NativeCleanup();
            }
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // If this object is dipsosed by explicitly called Dispose, we shouldn't do Finialization
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
