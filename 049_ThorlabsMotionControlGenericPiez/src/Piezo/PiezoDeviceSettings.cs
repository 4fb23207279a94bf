/*
 * Piezo device settings base that wraps the native settings handle in a SharedPtr and exposes Name
 * and its setting sections as string dictionaries. Explicit Dispose releases the SharedPtr first
 * and then the DeviceSettings base. The finalizer path only disposes the base.
 */
using System;
using System.Collections.Generic;

namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
{
    public abstract partial class PiezoDeviceSettings : DeviceManagerCLI.DeviceSettings, Thorlabs.MotionControl.GenericPiezoCLI.Piezo.IPiezoDeviceSettings
    {
        protected SharedPtr _nativePtr;

        protected unsafe PiezoDeviceSettings(nint ptr, sbyte* name) : base(ptr, name)
        {
            var success = false;
            try
            {
                // The same nint passed to the base constructor is cast here, so the base and the
                // SharedPtr refer to one native address.
                _nativePtr = new Thorlabs.MotionControl.GenericPiezoCLI.Piezo.PiezoDeviceSettings.SharedPtr((std.NativeSettingsHandle*)ptr);

                success = true;
            }
            finally
            {
                // If creating the wrapper throws, success stays false. base.Dispose(true) then
                // runs before the exception leaves the constructor, since the caller never
                // receives an object it could dispose.
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        public SharedPtr Ptr()
        {
            return _nativePtr;
        }

        private void CleanUp()
        {
            ((IDisposable)_nativePtr)?.Dispose();
        }

        /// <summary>
        /// Declared with new, so this hides the base member: a caller holding a DeviceSettings
        /// reference gets the base version. Returns an empty dictionary when IsSettingsValid is
        /// false.
        /// </summary>
        public new Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();

            if (IsSettingsValid)
            {
                d.Add("Name", Name);
            }
            return d;
        }

        public new Dictionary<string, Dictionary<string, string>> FullPropertyList()
        {
            Dictionary<string, Dictionary<string, string>> d = new Dictionary<string, Dictionary<string, string>>();

            // When the settings are invalid, the result is an empty dictionary rather than a
            // partial one.
            if (IsSettingsValid)
            {
                d.Add("General", PropertyList());
                d.Add("Control Settings", Control.PropertyList());
                d.Add("Display Settings", Display.PropertyList());
                d.Add("Feedback Loop Settings", FeedbackLoop.PropertyList());
                d.Add("Physical Settings", InputSource.PropertyList());
                d.Add("Misc. Settings", OutputVoltageRange.PropertyList());
            }
            return d;

        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The null-conditional call in CleanUp skips a null wrapper. The finally block
                    // still disposes the base if the wrapper's Dispose throws.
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

        public class SharedPtr : NativeHandleBase
        {
            public unsafe SharedPtr(std.NativeSettingsHandle* ptr) : base(ptr) { }
        }
    }
}
