using System;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{  
    /// <summary>
    /// This class is the base class for StateMachine object.
    /// The StateMachine object wraps around the C++ handle and provides management for it.
    /// </summary>
    public abstract partial class NativeHandleHolder : System.IDisposable, INativeObjectWrapper
    {
        #region Members

        /// <summary>
        /// Null means no control block is held, or it has been destroyed.
        /// </summary>
        private unsafe std.NativeControlBlock* m_NativePtr;

        #endregion

        #region Destructors

        /// <summary>
        /// A fallback for undisposed holders; it runs only NativeCleanup.
        /// </summary>
        ~NativeHandleHolder()
        {
            Dispose(false);              
        }

        #endregion

        #region Methods

        // Call this function explicitly to kill the internal native object
        private unsafe void NativeDestroy()
        {
            // Cleanup runs before the pointer is cleared.
            NativeCleanup();
            m_NativePtr = null;
        }

        public virtual bool IsValid()
        {
            unsafe
            {
                std.NativeControlBlock* ptr = m_NativePtr;
                if (ptr == null)
                {                   
                    return false;
                }
                // Treats the block as valid only when its first 8 bytes are non-zero.
                return *(long*)ptr != 0;
            }
        }

        public virtual IntPtr GetIntPtr()
        {
            unsafe
            {
                return new IntPtr(m_NativePtr);
            }
        }

        public unsafe std.NativeControlBlock* Ptr()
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
                // The finalizer path leaves the pointer field as it is.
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
