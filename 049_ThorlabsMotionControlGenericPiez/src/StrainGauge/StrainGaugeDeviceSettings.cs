/*
 * Builds strain gauge device settings over a native std.ci pointer wrapped in SharedPtr. It
 * exposes the pointer and flattens its values into string dictionaries. The constructor wraps the
 * pointer passed to the base. Disposal releases the wrapper before the base.
 * StrainGaugeSettingsFactory passes both lookup forms through to the static GetSettings overloads
 * on StrainGaugeDeviceSettings.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

using System;
using System.Collections.Generic;
using System.Runtime;
using Thorlabs.MotionControl.DeviceManagerCLI;


namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    public unsafe partial class StrainGaugeDeviceSettings : DeviceSettings, IStrainGaugeDeviceSettings
    {
        /// <summary>
        /// Protected so derived settings can use it; NativePtr dereferences it without a null
        /// check.
        /// </summary>
        protected SharedPtr _nativePtr;

        protected StrainGaugeDeviceSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
        {
            // The flag stays false if creating SharedPtr throws, so the finally disposes the base
            // before the exception leaves the constructor.
            bool flag = false;
            try
            {
                // Wraps the same address that was handed to the base constructor.
                this._nativePtr = new SharedPtr((std.ci*)ptr.ToPointer());
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        private void ReleaseNativePtr()
        {
            IDisposable disposable = this._nativePtr;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        public SharedPtr Ptr()
        {
            return this._nativePtr;
        }

        public std.ci* NativePtr()
        {
            return this._nativePtr.Ptr();
        }

        /// <summary>
        /// Hides the base version and returns only "Name"; invalid settings give an empty
        /// dictionary, not null.
        /// </summary>
        public new Dictionary<string, string> PropertyList()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (base.IsSettingsValid)
            {
                dictionary.Add("Name", this.Name);
            }
            return dictionary;
        }

        public new Dictionary<string, Dictionary<string, string>> FullPropertyList()
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            if (base.IsSettingsValid)
            {
                dictionary.Add("General", this.PropertyList());
                // The two fixed keys mean Add cannot hit a duplicate; nested lists come from
                // this.PropertyList and Display.PropertyList.
                dictionary.Add("Display Settings", this.Display.PropertyList());
            }
            return dictionary;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally guarantees base.Dispose(true) even if the wrapper's Dispose throws.
                // The return prevents the later base.Dispose(false) from also running.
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

        public new class SharedPtr : NativeSettingsPtr
        {
            public SharedPtr(std.ci* ptr) : base(ptr)
            {
            }
        }
    }

    /// <summary>
    /// Adds no logic; each override forwards its arguments unchanged to the matching static
    /// GetSettings.
    /// </summary>
    public class StrainGaugeSettingsFactory : DeviceSettingsFactory
    {
        public override DeviceSettings GetSettings(DeviceConfiguration deviceConfiguration)
        {
            return StrainGaugeDeviceSettings.GetSettings(deviceConfiguration);
        }

        public override DeviceSettings GetSettings(string deviceName, string serialNo, uint deviceTypeID)
        {
            return StrainGaugeDeviceSettings.GetSettings(deviceName, serialNo, deviceTypeID);
        }
    }
}
