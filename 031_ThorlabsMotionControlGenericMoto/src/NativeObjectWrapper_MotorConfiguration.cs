/*
 * Wraps a raw pointer to a native MotorConfiguration object and releases it through the dispose
 * pattern, with IsValid guarding use of the pointer that GetIntPtr exposes.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public abstract unsafe partial class NativeObjectWrapper_MotorConfiguration : IDisposable, INativeObjectWrapper
    {
        private GenericMotorCLI.MotorConfiguration* m_NativePtr;

        private unsafe void DisposeNative()
        {
            DisposeNativePointer();
            // Clearing the field makes IsValid report false afterwards.
            this.m_NativePtr = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsValid()
        {
            GenericMotorCLI.MotorConfiguration* motorConfiguration = this.m_NativePtr;
            // A null pointer fails at once; otherwise the first 8 bytes at the pointer must be
            // non-zero.
            return motorConfiguration != null && ((*(long*)motorConfiguration != 0L) ? 1 : 0) != 0;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(this.m_NativePtr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeNative();
            }
            else
            {
                // This branch releases without nulling m_NativePtr.
                DisposeNativePointer();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
