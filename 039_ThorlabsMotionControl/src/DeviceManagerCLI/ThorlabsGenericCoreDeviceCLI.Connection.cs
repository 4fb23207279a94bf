using System;
using Thorlabs.MotionControl.TestClient;

namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    public abstract partial class ThorlabsConnectionManager
    {
        private string _serialNo;

        /// <summary>The serial number of the device this instance connects to.</summary>
        public string SerialNo
        {
            get { return _serialNo; }
            protected set { _serialNo = value; }
        }
    }

    public abstract partial class ThorlabsGenericCoreDeviceCLI
    {
        /// <summary>The device is identified by its serial number.</summary>
        [TestClientFunctions(Operations.Get)]
        public virtual string DeviceID => SerialNo;

        /// <summary>
        /// Opens the native device with this serial number, creating the core device for it first
        /// when there is none, or one for another serial number. A native failure is raised as a
        /// DeviceException.
        /// </summary>
        public virtual unsafe void ConnectDevice(string serialNo)
        {
            if (!IsCoreValid || SerialNo != serialNo)
            {
                ReleaseCoreDevicePtr();
                InitializeCoreDevice(NativeModule.CreateCoreDevice(serialNo));
            }
            SerialNo = serialNo;
            IntPtr exception = NativeModule.Connect(*(long*)_pCoreDevice.Ptr(), "ConnectDevice");
            if (exception != IntPtr.Zero)
            {
                RaiseDeviceException(exception);
            }
        }

        /// <summary>Closes the native device; shutting down also tidies up for a later connect.</summary>
        public virtual unsafe void Disconnect(bool shutDown)
        {
            if (IsCoreValid)
            {
                NativeModule.Disconnect(*(long*)_pCoreDevice.Ptr());
            }
            if (shutDown)
            {
                DisconnectTidyUp();
            }
        }

        public virtual void ResetConnection(string serialNo)
        {
            Disconnect(false);
            ConnectDevice(serialNo);
        }

        /// <summary>A rack reports RackDeviceInfo, any other device SingleDeviceInfo.</summary>
        public virtual unsafe DeviceInfo GetDeviceInfo()
        {
            VerifyDevice(1);
            NativeHardwareInfo info = NativeModule.GetHardwareInfo(*(long*)_pCoreDevice.Ptr());
            return this is IGenericRackDevice ? (DeviceInfo)new RackDeviceInfo(info) : new SingleDeviceInfo(info);
        }

        protected virtual string GetDeviceName()
        {
            if (SerialNo == null)
            {
                return null;
            }
            using (StaticDeviceInfo info = DeviceFactory.GetDeviceInfo(SerialNo))
            {
                return info.GetStdDeviceName();
            }
        }
    }
}
