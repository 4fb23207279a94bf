/*
 * Ties a device configuration to a native std.NativeCellN pointer held in the nested
 * StrainGaugeConfigurationPtr wrapper. NativePtr reads the raw pointer through that wrapper.
 * Disposal releases the wrapper first, then lets the base configuration dispose itself.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System;
using System.Runtime;
using Thorlabs.MotionControl.DeviceManagerCLI;

namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    public unsafe class StrainGaugeConfiguration : DeviceConfiguration
    {
        /// <summary>
        /// NativePtr dereferences this without a check, so it throws NullReferenceException while
        /// the field is null.
        /// </summary>
        private StrainGaugeConfigurationPtr _nativePtr;

        public std.NativeCellN* NativePtr()
        {
            return this._nativePtr.Ptr();
        }

      
        private void ReleaseNativePtr()
        {
            // The null check lets Dispose run even when no wrapper was ever assigned.
            IDisposable disposable = this._nativePtr;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally runs base.Dispose(true) even if releasing the wrapper throws. The
                // return skips base.Dispose(false), so the base is disposed only once.
                try
                {
                    this.ReleaseNativePtr();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        protected class StrainGaugeConfigurationPtr : NativeConfigurationPtr
        {
            public StrainGaugeConfigurationPtr(std.NativeCellN* ptr) : base(ptr)
            {
            }
        }
    }
}
