using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.KCube.LiquidCrystalCLI
{
    /// <summary>
    /// The K-Cube liquid crystal controller.
    /// </summary>
    public unsafe class KCubeLiquidCrystal : GenericDeviceCLI
    {
        public const int DevicePrefix = 39;


        protected KCubeLiquidCrystal(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        public static List<int> UnregisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.UnregisterDevice(devicePrefix);
            }
            return list;
        }

        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateKCubeLiquidCrystal(serialNo);
        }

        public static KCubeLiquidCrystal CreateKCubeLiquidCrystal(string serialNo)
        {
            return new KCubeLiquidCrystal(serialNo);
        }

        private DeviceSettings _deviceSettings;

        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            _deviceSettings = deviceSettings;
            if (persist)
            {
                PersistSettings();
            }
        }

        public override void GetSettings(DeviceSettings deviceSettings)
        {
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            return NativeController.IsEnabled(Handle, 1) ? 0x80000000u : 0u;
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
        }

        public override void EnableDevice()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, 1, true);
        }

        public override void DisableDevice()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, 1, false);
        }

        #region Device

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        /// <summary>
        /// Connects the device and opens its controller.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
