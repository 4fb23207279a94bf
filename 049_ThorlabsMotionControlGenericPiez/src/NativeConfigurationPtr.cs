/*
 * Wraps a raw std.NativeCellN pointer for managed callers. IsValid checks it, GetIntPtr and Ptr
 * hand it out, and the Dispose pair calls wn. Only the disposing path also clears the field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System;
using System.Runtime;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericPiezoCLI {
    public abstract unsafe partial class NativeConfigurationPtr: INativeObjectWrapper, IDisposable
    {
        /// <summary>
        /// Read directly by IsValid, GetIntPtr and Ptr, so after ReleaseNative the last two return
        /// null or IntPtr.Zero.
        /// </summary>
        private std.NativeCellN* m_NativePtr;

       private void ReleaseNative() {
         wn();
         // Clearing the field after wn makes later IsValid calls return false instead of reading
         // through the old address.
         m_NativePtr = null;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsValid() {
          // A non-null pointer counts as valid only if the first 8 bytes it points at, read as a
          // long, are nonzero; a pointer whose first long is 0 gives false.
          return (m_NativePtr == null ? false : *(long*)this.m_NativePtr != 0 == true);
         }

        public virtual System.IntPtr GetIntPtr() {
			return (IntPtr)m_NativePtr;
        }

        
        public std.NativeCellN* Ptr() {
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
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // With disposing true the pointer is also nulled via ReleaseNative; with false, wn
            // runs but the field keeps its value.
            if (disposing) {
                ReleaseNative();
            } else {
                wn();
            }
        }

        public void Dispose() {
            Dispose(true);
            // Runs after Dispose(true) so the runtime skips finalizing an object that has already
            // been cleaned up.
            GC.SuppressFinalize(this);
        }
    }
}
