/*
 * Configuration object that owns a nested PiezoConfigurationPtr wrapper around a native
 * std.NativeCellM pointer, and NativePtr forwards to that wrapper's Ptr. Explicit disposal
 * releases the wrapper before the DeviceConfiguration base. A finally block makes sure the base is
 * still disposed if the wrapper throws. The finalizer path skips the wrapper and only disposes the
 * base.
 */
using System;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    public class PiezoConfiguration : DeviceManagerCLI.DeviceConfiguration
    {
        protected class PiezoConfigurationPtr : GenericPiezoCLI.NativeConfigHandleBase
        {
            public unsafe PiezoConfigurationPtr(std.NativeCellM* ptr) : base(ptr) { }
        }

        private PiezoConfigurationPtr _nativePtr;
       
        public unsafe std.NativeCellM* NativePtr()
        {
            return _nativePtr.Ptr();
        }

        private void CleanUp()
        {
            ((IDisposable)_nativePtr)?.Dispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    CleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
