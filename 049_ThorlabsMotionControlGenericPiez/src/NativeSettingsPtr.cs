/*
 * Holds a raw std.ci pointer for managed callers and mirrors the configuration pointer wrapper.
 * IsValid tests the pointer, and GetIntPtr and Ptr expose it. Dispose(bool) calls wk on both
 * paths. Only the disposing path, through ReleaseNative, sets the field to null.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System;
using System.Runtime;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericPiezoCLI
{
    public abstract unsafe partial class NativeSettingsPtr : INativeObjectWrapper, IDisposable
    {
        /// <summary>
        /// IsValid, GetIntPtr and Ptr all read this field unchanged, so after ReleaseNative the
        /// accessors return null or IntPtr.Zero.
        /// </summary>
        private std.ci* m_NativePtr;

       private void ReleaseNative()
       {
         wk();
         // Nulling after wk makes IsValid report false afterwards rather than dereference a stale
         // address.
         m_NativePtr = null;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsValid()
        {
          // Null gives false. Otherwise the first 8 bytes at the pointer are read as a long, and
          // any nonzero value gives true.
          return (m_NativePtr == null ? false : *(long*)this.m_NativePtr != 0 == true);
         }

        public virtual System.IntPtr GetIntPtr()
        {
			return (IntPtr)m_NativePtr;
        }

        
        public std.ci* Ptr()
        {
            return m_NativePtr;
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        ///     resources.
        /// </param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing path also nulls the field; the non-disposing path calls wk and leaves
            // the pointer in place.
            if (disposing)
            {
                ReleaseNative();
            }
            else
            {
                wk();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after Dispose(true) so the runtime does not finalize an object already
            // cleaned up.
            GC.SuppressFinalize(this);
        }
    }
}
