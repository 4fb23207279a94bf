using System;

namespace Thorlabs.MotionControl.ModularRackCLI.Rack
{
    /// <summary>
    /// This class is the base class for Device object.
    /// The Device object wraps around the C++ handle and provides management for it.
    /// </summary>
    public abstract partial class NativeBufferHolder : System.IDisposable, INativeObjectWrapper
    {
        #region Members

        /// <summary>
        /// Null means nothing is held or the object has already been destroyed.
        /// </summary>
        private unsafe std.NativeDeviceHandle* m_NativePtr;

        #endregion

        #region Destructors

        /// <summary>
        /// Safety net for holders that are never disposed; it runs only the native cleanup.
        /// </summary>
        ~NativeBufferHolder()
        {
            Dispose(false);              
        }

        #endregion

        #region Methods

        // Call this function explicitly to kill the internal native object
        private unsafe void NativeDestroy()
        {
            // Cleanup runs first, while the pointer is still set; clearing it afterwards makes
            // IsValid return false.
            NativeCleanup();
            m_NativePtr = null;
        }

        public virtual bool IsValid()
        {
            unsafe
            {
                std.NativeDeviceHandle* ptr = m_NativePtr;
                if (ptr == null)
                {
                   
                    return false;
                }
                // Reads the first 8 bytes at the handle; when they are all zero, the handle counts
                // as invalid.
                return *(long*)ptr != 0;
            }
        }

        public virtual IntPtr GetIntPtr()
        {
            unsafe
            {
                // Gives IntPtr.Zero once the holder has been destroyed.
                return new IntPtr(m_NativePtr);
            }
        }

        public unsafe std.NativeDeviceHandle* Ptr()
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
                // On the finalizer path m_NativePtr keeps its value.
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
