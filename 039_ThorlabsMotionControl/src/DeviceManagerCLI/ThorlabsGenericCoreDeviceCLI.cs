/*
 * Base class for managed device wrappers built around a native core device pointer. A derived
 * class calls InitializeCoreDevice to store that pointer in _pCoreDevice. Status properties then
 * read the pointer's first 64-bit word and pass it to Module1 functions, and most of them return
 * false or zero when the wrapper is invalid. The native settings and comms callbacks are turned
 * into SettingsUpdate and CommsListener events, and forwarded exceptions are raised as
 * DeviceErrorUpdate. VerifyDevice and VerifyDeviceConnected throw DeviceNotReadyException with the
 * caller's method name, which they take from the stack. Dispose releases the core pointer.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Thorlabs.MotionControl.DeviceManagerCLI.Transport;
    using Thorlabs.MotionControl.TestClient;

    public abstract partial class ThorlabsGenericCoreDeviceCLI : ThorlabsConnectionManager, IGenericCoreDeviceCLI
    {
        /// <summary>
        /// Backing delegates for the three events; each add or remove replaces them with a combined
        /// copy.
        /// </summary>
        private DeviceErrorUpdateDelegate _DeviceErrorUpdateDelegate;
        private SettingsUpdateDelegate _SettingsUpdateDelegate;
        private CommsListenerDelegate _CommsListenerDelegate;
        private SettingsUpdateRelay _managedSettingsUpdateEventRelay;
        private ManagedCommsListenerRelay _managedCommsListenerEventRelay;
        /// <summary>
        /// When non-null this value takes precedence over GetDeviceName().
        /// </summary>
        private string _deviceName = null;
        /// <summary>
        /// Null until InitializeCoreDevice runs, and set back to null by ReleaseCoreDevicePtr.
        /// </summary>
        protected NativeCoreDevicePtr _pCoreDevice = null;

        protected ThorlabsGenericCoreDeviceCLI()
        {
            this._deviceName = null;
            this._pCoreDevice = null;

        }

        public abstract void Connect(string serialNumber);

        private void ReleaseCoreDevicePtr()
        {
            // Setting the field to null after Dispose makes a repeated call do nothing.
            if (_pCoreDevice != null)
            {
                _pCoreDevice.Dispose();
                _pCoreDevice = null;
            }
        }

        [TestClientFunctions(Operations.Get)]
        public override unsafe bool IsConnected
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                // The && stops the native word from being read when IsValid() is false.
                return this._pCoreDevice.IsValid() && Module1.dph(*((long*) this._pCoreDevice.Ptr()));
            }
        }

        [TestClientFunctions(Operations.Get)]
        public virtual bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                // The base class reports false; derived devices override it.
                return false;
            }
        }

        public virtual event DeviceErrorUpdateDelegate DeviceErrorUpdate
        {
            // Synchronized locks the instance, so concurrent add and remove calls do not lose each
            // other's changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._DeviceErrorUpdateDelegate = (DeviceErrorUpdateDelegate) Delegate.Combine(this._DeviceErrorUpdateDelegate, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._DeviceErrorUpdateDelegate = (DeviceErrorUpdateDelegate) Delegate.Remove(this._DeviceErrorUpdateDelegate, value);
            }
        }

        [SpecialName]
        protected virtual void raise_DeviceErrorUpdate(object sender, ErrorUpdateBaseEventArgs e)
        {
            // ?.Invoke reads the field once, so a handler removed between the check and the call
            // cannot make it null.
            this._DeviceErrorUpdateDelegate?.Invoke(sender, e);
        }

        public virtual event SettingsUpdateDelegate SettingsUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._SettingsUpdateDelegate = (SettingsUpdateDelegate) Delegate.Combine(this._SettingsUpdateDelegate, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._SettingsUpdateDelegate = (SettingsUpdateDelegate) Delegate.Remove(this._SettingsUpdateDelegate, value);
            }
        }

        [SpecialName]
        protected virtual void raise_SettingsUpdate(object sender, SettingsUpdateEventArgs e)
        {
            // The local copy gives the same protection: a concurrent remove cannot null the
            // delegate after the check.
            SettingsUpdateDelegate settingsUpdate = this._SettingsUpdateDelegate;
            if (settingsUpdate != null)
            {
                settingsUpdate(sender, e);
            }
        }

        public virtual event CommsListenerDelegate CommsListener
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this._CommsListenerDelegate = (CommsListenerDelegate) Delegate.Combine(this._CommsListenerDelegate, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this._CommsListenerDelegate = (CommsListenerDelegate) Delegate.Remove(this._CommsListenerDelegate, value);
            }
        }

        [SpecialName]
        protected virtual void raise_CommsListener(object sender, CommsListenerEventArgs e)
        {
            CommsListenerDelegate commsListener = this._CommsListenerDelegate;
            if (commsListener != null)
            {
                commsListener(sender, e);
            }
        }

        public virtual void ForwardException(object sender, ExceptionUpdateEventArgs exceptionArgs)
        {
            // An ExceptionUpdateEventArgs reaches subscribers through the DeviceErrorUpdate event.
            this.raise_DeviceErrorUpdate(sender, exceptionArgs);
        }

        public virtual void DisconnectTidyUp()
        {
        }

        public virtual void ShutDown()
        {
            // ShutDown and the obsolete Disconnect() both call Disconnect(true).
            this.Disconnect(true);
        }

        [TestClientFunctions(Operations.Get)]
        public virtual unsafe bool IsSimulation
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                // Reported true only when the wrapper is valid and Module1.dpo returns true for
                // its first word.
                return (this._pCoreDevice.IsValid() && Module1.dpo(*((long*) this._pCoreDevice.Ptr())));
            }
        }

        [Obsolete("Disconnect() is deprecated, please use Disconnect(bool shutDown) instead.")]
        public virtual void Disconnect()
        {
            this.Disconnect(true);
        }

        [TestClientFunctions(Operations.Get)]
        public virtual string DeviceName
        {
            get
            {
                if (this._deviceName != null)
                {
                    return this._deviceName;
                }
                // With no stored name, the value is taken from GetDeviceName() on every read.
                return this.GetDeviceName();
            }
        }

        [TestClientFunctions(Operations.Get)]
        public virtual unsafe short DeviceTypeNo
        {
            get
            {
                // Returns 0 when the wrapper is invalid; otherwise the Module1.dpf result is
                // narrowed to short.
                return (this._pCoreDevice.IsValid() ? ((short) Module1.dpf(*((long*) this._pCoreDevice.Ptr()))) : ((short) 0));
            }
        }

        [TestClientFunctions(Operations.Get)]
        public virtual bool UsesActuators
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return false;
            }
        }

        [TestClientFunctions(Operations.Get)]
        public virtual bool IsActuator
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return false;
            }
        }

        [TestClientFunctions(Operations.Get)]
        public Version FirmwareVersion
        {
            get
            {
                // GetDeviceInfo() is called again on every read, and the same holds for
                // HardwareVersion.
                return this.GetDeviceInfo().FirmwareVersion;
            }
        }

        [TestClientFunctions(Operations.Get)]
        public int HardwareVersion
        {
            get
            {
                return this.GetDeviceInfo().HardwareVersion;
            }
        }

        [TestClientFunctions(Operations.Get)]
        public unsafe Version SoftwareVersion
        {
            get
            {
                // An invalid wrapper yields a Version built from 0 rather than an exception.
                return new Version(this._pCoreDevice.IsValid() ? NativeModule.GetHardwareInfo(*((long*) this._pCoreDevice.Ptr())).SoftwareVersion : 0);
            }
        }

        [TestClientMessage(Operations.Request, "MOT_REQ_DEVPARAMS", 0x15, "MOT_XXX_DEVPARAMS")]
        public virtual unsafe void RequestDevParams()
        {
            // Depth 1 makes a failure name RequestDevParams; because VerifyDevice is virtual, the
            // IsCoreValid test still guards the native read if an override does not throw.
            this.VerifyDevice(1);
            if (this.IsCoreValid)
            {
                Module1.dpm(*((long*) this._pCoreDevice.Ptr()));
            }
        }

        [TestClientFunctions(Operations.Get)]
        public bool IsCoreValid
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                NativeCoreDevicePtr pCoreDevice = this._pCoreDevice;
                // True only when the wrapper exists and its pointer and first native word are
                // nonzero.
                return ((pCoreDevice != null) && pCoreDevice.IsValid());
            }
        }

        [TestClientFunctions(Operations.Get)]
        [return: MarshalAs(UnmanagedType.I1)]
        public virtual unsafe bool IsBayValid(short bay)
        {
            // The native bay check runs only when the core is valid; otherwise the result is
            // false.
            return (this.IsCoreValid && Module1.dpp(*((long*) this._pCoreDevice.Ptr()), bay));
        }

        [TestClientFunctions(Operations.Get)]
        public virtual bool IsDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return false;
            }
        }

        protected unsafe void InitializeCoreDevice(IntPtr ptr)
        {
            // The raw IntPtr is wrapped so that later properties can read it through Ptr() and
            // IsValid().
            this._pCoreDevice = new NativeCoreDevicePtr((std.NativeCoreDevice*) ptr.ToPointer());
        }

        protected unsafe void SettingsUpdateFnCallback(void* owner, ushort settingsID, short channel)
        {
            // The owner pointer is ignored; the numeric id is cast to DeviceSettingsSectionIDs and
            // this object is the sender.
            this.raise_SettingsUpdate(this, new SettingsUpdateEventArgs((DeviceSettingsSectionIDs) settingsID, channel));
        }

        protected unsafe void CommsListenerFnCallback(void* owner, int mode, string data)
        {
            // The int mode is narrowed to short, so values outside the short range wrap around.
            this.raise_CommsListener(this, new CommsListenerEventArgs((short) mode, data));
        }

        protected unsafe void RaiseDeviceException(Thorlabs.MotionControl.DeviceSupport.CDeviceException* exception)
        {
            // The factory is tried first for a specific exception type; if it returns null, the
            // generic DeviceException.GetDeviceException builds one, so this method never returns
            // normally.
            DeviceException deviceException = DeviceExceptionFactory.GetDeviceException(exception);
            if (deviceException != null)
            {
                throw deviceException;
            }
            throw DeviceException.GetDeviceException(exception);
        }

        protected unsafe void RaiseDeviceException(IntPtr exception)
        {
            RaiseDeviceException((Thorlabs.MotionControl.DeviceSupport.CDeviceException*) exception.ToPointer());
        }

        protected virtual void VerifyDevice(int functionDepth)
        {
            if (!this.IsCoreValid)
            {
                // Frame 0 is VerifyDevice itself, so depth 1 names its direct caller.
                throw new DeviceNotReadyException(base.SerialNo, (new StackFrame(functionDepth, true)).GetMethod().Name);
            }
        }

        protected void VerifyDeviceConnected(int functionDepth)
        {
            // Passing depth plus one makes VerifyDevice skip this method's frame as well; with
            // depth 1, both checks name the same outside caller.
            this.VerifyDevice(functionDepth + 1);
            if (!this.IsConnected)
            {
                throw new DeviceNotReadyException(base.SerialNo, (new StackFrame(functionDepth, true)).GetMethod().Name);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an explicit dispose releases the core pointer; with disposing false nothing
                // is freed.
                this.ReleaseCoreDevicePtr();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds only a constructor that hands the pointer to NativeObjectWrapper.
        /// </summary>
        protected class NativeCoreDevicePtr : NativeObjectWrapper
        {
            public unsafe NativeCoreDevicePtr(std.NativeCoreDevice* ptr) : base(ptr)
            {
            }
        }
    }
}
