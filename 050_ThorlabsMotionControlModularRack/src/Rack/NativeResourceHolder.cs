using System;
using System.Linq;



namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    /// <summary>
    /// This class is the base class for StateMachine object.
    /// The StateMachine object wraps around the C++ handle and provides management for it.
    /// </summary>
    public abstract partial class NativeResourceHolder : System.IDisposable, INativeObjectWrapper
    {
        #region Members

        /// <summary>
        /// Null means no channel handle is held, or it has been destroyed.
        /// </summary>
        private unsafe std.NativeChannelHandle* m_NativePtr;

        #endregion

        #region Destructors

        /// <summary>
        /// Runs only the native cleanup when the object is collected without being disposed.
        /// </summary>
        ~NativeResourceHolder()
        {
            Dispose(false);              
        }

        #endregion

        #region Methods

        // Call this function explicitly to kill the internal native object
        private unsafe void NativeDestroy()
        {
            // The order matters: native cleanup first, then the pointer is cleared.
            NativeCleanup();
            m_NativePtr = null;
        }

        public virtual bool IsValid()
        {
            unsafe
            {
                std.NativeChannelHandle* ptr = m_NativePtr;
                if (ptr == null)
                {                   
                    return false;
                }
                // A handle counts as valid only when its first 8 bytes are non-zero.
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
                // On the finalizer path the stored pointer is not cleared.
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
