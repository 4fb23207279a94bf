using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.Benchtop.StepperMotorCLI
{
    /// <summary>
    /// A stop-gap to store the unmanaged pointers while the key architecture changes are outstanding.
    /// The intention is to replace with safe handles.
    /// </summary>
    /// <remarks>This is a belt-and-braces solution to avoid a reoccurance of the possible memory access violations
    /// that have occurred in the past. A full solution would rely on the managed interface only holding a safe handle</remarks> 
    public abstract partial class NativeObjectWrapperBase : IDisposable, INativeObjectWrapper
    {
        /// <remarks>
        /// The data value of the safe handle is the seat of all our problems. Holding a temporary copy isn't clever but serves as a substitute 
        /// for the safe handle at the moment and allows this to be fixed in a subsequent change.
        /// 
        /// Because we don't have safe handles, we do this in an old style dispose pattern. the m_NativePtr is assigned to null once disposed
        /// </remarks>
        unsafe private std.NativeStateMachineRef* m_NativePtr;

        /// <summary>
        /// Releases the native state before clearing the pointer, so ReleaseUnmanaged still sees
        /// the pointer it must free.
        /// </summary>
        unsafe private void ReleasePtrAndSetNullPtr()
        {
            ReleaseUnmanaged();
            m_NativePtr = null;
        }

        /// <summary>
        /// Returns IsValid if the native pointer is not null
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsValid()
        {
            // Valid needs both a non-null wrapper pointer and a non-zero first 64-bit word behind
            // it; a released or empty native reference reads as zero and counts as invalid.
            return m_NativePtr != null && *(long*)m_NativePtr != 0L;
        }

        /// <summary>
        /// Returns the nativePointer as an IntPtr
        /// </summary>
        public virtual unsafe IntPtr GetIntPtr()
        {
            // A disposed wrapper yields IntPtr.Zero here, because the pointer is set to null on an
            // explicit dispose.
            return new IntPtr(m_NativePtr);
        }

        /// <summary>
        /// Returns the native pointer
        /// </summary>
        unsafe public std.NativeStateMachineRef* Ptr()
        {
            return m_NativePtr;
        }

        /// <summary>
        /// Releases the resources of the <see cref="NativeObjectWrapperBase"/> class.
        /// </summary>
        /// <remarks>
        /// To reduce the risk of processes working with a half-deleted managed object (during this dispose) we explicitly release
        /// the unmanaged memory and reset the pointer to nullptr.
        /// </remarks>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            // Only the explicit dispose path clears the pointer; the finalizer path releases
            // native state but leaves the field as it is.
            if (disposing)
            {
                // If this is called as part of the finalize call, don't finalize again.
                ReleaseUnmanaged();
                m_NativePtr = null;
            }
            else
            {
                // Release all unmanaged objects i.e. m_NativePtr.
                ReleaseUnmanaged();
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="NativeObjectWrapperBase"/>.
        /// </summary>
        public void Dispose()
        {
            // Have an explicit call to this method in order that we can clean up all resources that we have
            // created BUT that are also being worked with (at least in pointer form) by the native code.
            Dispose(true);

            // Now we can let the Garbage collector know that in fact we have done the tidy up not the GC
            // and avoid finalize being invoked when the object is garbage collected.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// A stop-gap to store the unmanaged core device pointers while the key architecture changes are outstanding.
    /// The intention is to replace with safe handles.
    /// </summary>
    /// <remarks>This is a belt-and-braces solution to avoid a reoccurance of the possible memory access violations
    /// that have occurred in the past. A full solution would rely on the managed interface only holding a safe handle</remarks> 
    public abstract partial class NativeHandleWrapperBase : IDisposable, INativeObjectWrapper
    {
        /// <summary>
        /// Same pattern as the state machine wrapper, but holding a core device reference instead.
        /// </summary>
        unsafe private std.NativeCoreDeviceRef* m_NativePtr;

        /// <summary>
        /// Order matters: release first, then null the field, so the release still has the live
        /// pointer.
        /// </summary>
        unsafe private void ReleasePtrAndSetNullPtr()
        {
            ReleaseUnmanaged();
            m_NativePtr = null;
        }

        /// <summary>
        /// Returns IsValid if the native pointer is not null
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsValid()
        {
            // A null field or a zero first word both mean the core device is not usable.
            return m_NativePtr != null && *(long*)m_NativePtr != 0L;
        }

        /// <summary>
        /// Returns the nativePointer as an IntPtr
        /// </summary>
        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }

        /// <summary>
        /// Releases the resources of the <see cref="NativeHandleWrapperBase"/> class.
        /// </summary>
        /// <remarks>
        /// To reduce the risk of processes working with a half-deleted managed object (during this dispose) we explicitly release
        /// the unmanaged memory and reset the pointer to nullptr.
        /// </remarks>
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                // If this is called as part of the finalize call, don't finalize again.
                ReleaseUnmanaged();
                // Clearing the pointer after release makes later IsValid calls return false
                // instead of reading freed memory.
                m_NativePtr = null;
            }
            else
            {
                // Release all unmanaged objects i.e. m_NativePtr.
                ReleaseUnmanaged();
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="NativeHandleWrapperBase"/>.
        /// </summary>
        public void Dispose()
        {
            // Have an explicit call to this method in order that we can clean up all resources that we have
            // created BUT that are also being worked with (at least in pointer form) by the native code.
            Dispose(true);

            // Now we can let the Garbage collector know that in fact we have done the tidy up not the GC
            // and avoid finalize being invoked when the object is garbage collected.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the native pointer
        /// </summary>
        unsafe public std.NativeCoreDeviceRef* Ptr()
        {
            return m_NativePtr;
        }
    }
}
