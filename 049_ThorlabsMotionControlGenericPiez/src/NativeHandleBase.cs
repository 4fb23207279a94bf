/*
 * Holds a raw pointer to a native std.NativeSettingsHandle and ties its release to the IDisposable
 * pattern. Public Dispose runs Dispose(true), which calls Delete_Native and nulls the pointer,
 * then suppresses finalization. IsValid, GetIntPtr and Ptr all read this one field.
 */
using System;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericPiezoCLI
{
    public unsafe abstract partial class NativeHandleBase : IDisposable, INativeObjectWrapper
    {
        private std.NativeSettingsHandle* m_NativePtr;

        private void Kill()
        {
            Delete_Native();
            m_NativePtr = null;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual bool IsValid()
        {
            if (m_NativePtr == null)
            {
                return false;
            }
            // Null is rejected first, so this read never dereferences null. The handle counts as
            // valid when its first 8 bytes, read as a long, are nonzero.
            if(*(long*)m_NativePtr != 0)
            {
                return true;
            }
            return false;
        }

        public virtual nint GetIntPtr()
        {
            return new IntPtr(m_NativePtr);
        }
        
        public std.NativeSettingsHandle* Ptr()
        {
            return m_NativePtr;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Delete_Native();
                m_NativePtr = null;

            }
            else
            {
                Delete_Native();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
