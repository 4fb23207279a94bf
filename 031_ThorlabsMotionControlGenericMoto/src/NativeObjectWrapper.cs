using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
	/// <summary>
    /// This type encapsulates unmanaged native objects (C++ objects) and manages their lifetime.
    /// It is serves as a base class for generated classes.
	/// </summary>
	public abstract partial class NativeObjectWrapper : IDisposable, INativeObjectWrapper
	{
        /// <summary>
        /// unmanaged pointer native to a C++ object
        /// </summary>
	    unsafe std.dz* m_NativePtr;

        /// <summary>
        /// Deletes the curent native object.
        /// </summary>
        unsafe void Clear()
        {
            DeleteNativeObject();
            m_NativePtr = null;
        }

        /// <summary>
        /// Checks whether the object currently holds a native pointer.
        /// </summary>
        /// <returns>true, if the object contains a native pointer.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsValid()
        {
            // Valid only when both the wrapper pointer and the inner pointer it holds are set.
            // Either one being null counts as invalid.
            return (m_NativePtr != null) && ((*m_NativePtr)._ != null);
        }

	    /// <summary>
	    /// Returns the native pointer.
	    /// </summary>
	    /// <returns>the native pointer.</returns>
	    public virtual unsafe IntPtr GetIntPtr()
	    {
	        return (IntPtr) m_NativePtr;
	    }

	    /// <summary>
	    /// Returns the native pointer.
	    /// </summary>
	    /// <returns>the native pointer.</returns>
        public unsafe std.dz* Ptr()
        {
            return m_NativePtr;
        }

        /// <summary>
        /// Handles a Dispose call.
        /// </summary>
        /// <remarks>Gets called, when Dispose() is called by client or in context of garbage collection (finalizer).</remarks>
        /// <param name="disposing">If true, Clear() is called. If false, only the native object is deleted.</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Both paths delete the native object. Only an explicit Dispose also nulls the
            // pointer, so IsValid reports false afterwards.
            if (disposing)
            {
                Clear();
            }
            else
            {
                DeleteNativeObject();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Calls Clear() and disables finalization of the object by its Garbage Collector.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native object is already deleted, so finalization is suppressed to keep
            // Dispose(false) from deleting it again.
            GC.SuppressFinalize(this);
        }
        #endregion
	}
}
