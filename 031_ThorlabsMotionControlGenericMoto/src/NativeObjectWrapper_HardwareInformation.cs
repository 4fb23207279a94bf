/*
 * Wraps a raw pointer to a native HardwareInformation object and releases it through the dispose
 * pattern. Callers check IsValid before reading the pointer from GetIntPtr or Ptr, and Dispose
 * releases it through DisposeNativePointer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    public abstract unsafe partial class NativeObjectWrapper_HardwareInformation : IDisposable, INativeObjectWrapper
    {
        private unsafe void DisposeNative()
        {
            DisposeNativePointer();
            // Nulling the field after release makes later IsValid calls return false.
            this.m_NativePtr = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool IsValid()
        {
            GenericMotorCLI.HardwareInformation* hardwareInformation = this.m_NativePtr;
            // True only when the pointer is non-null and its first 8 bytes are non-zero; a null
            // pointer returns false before any read.
            return hardwareInformation != null && ((*(long*)hardwareInformation != 0L) ? 1 : 0) != 0;
        }

        public virtual unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(this.m_NativePtr);
        }

        public unsafe GenericMotorCLI.HardwareInformation* Ptr()
        {
            return this.m_NativePtr;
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
                // With disposing false, the pointer is released but the field keeps its old value.
                DisposeNativePointer();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe GenericMotorCLI.HardwareInformation* m_NativePtr;
    }
}
