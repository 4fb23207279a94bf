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
    public unsafe class KCubeLiquidCrystal : ThorlabsGenericCoreDeviceCLI, IGenericDeviceCLI
    {
        public const int DevicePrefix = 39;

        private IntPtr _pController;
        private readonly FunctionActorCollection _functionActorCollection = new FunctionActorCollection();
        private Timer _pollingTimer;
        private int _pollingDuration;
        private bool _listenToStatus = true;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;
        private DevParameters _devParams = new DevParameters();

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

        public void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            _deviceSettings = deviceSettings;
            if (persist)
            {
                PersistSettings();
            }
        }

        public void GetSettings(DeviceSettings deviceSettings)
        {
        }

        public uint GetStatusBits()
        {
            VerifyDevice(1);
            return NativeController.IsEnabled(Handle, 1) ? 0x80000000u : 0u;
        }

        public void RequestStatus()
        {
            VerifyDevice(1);
        }

        public void EnableDevice()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, 1, true);
        }

        public void DisableDevice()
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

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSettingsInitialized()
        {
            return _pController != IntPtr.Zero && IsConnected;
        }

        public void WaitForSettingsInitialized(int timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!IsSettingsInitialized() && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(10);
            }
        }

        public void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            SetSettings(deviceSettings, true, persist);
        }

        public void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID)
        {
            GetSettings(deviceSettings);
        }

        public void PersistSettings()
        {
            VerifyDevice(1);
        }

        public void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
        }

        public void RequestStatusBits()
        {
            RequestStatus();
        }

        public void StartPolling(int ms)
        {
            StopPolling();
            _pollingDuration = ms;
            _pollingTimer = new Timer(delegate
            {
                try
                {
                    RequestStatus();
                }
                catch (DeviceException)
                {
                }
            }, null, 0, ms);
        }

        public void StopPolling()
        {
            _pollingTimer?.Dispose();
            _pollingTimer = null;
            _pollingDuration = 0;
        }

        public int PollingDuration()
        {
            return _pollingDuration;
        }

        public void SetListenToStatus([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            _listenToStatus = enable;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetListenToStatus()
        {
            return _listenToStatus;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDeviceAvailable()
        {
            return IsConnected;
        }

        public void IdentifyDevice()
        {
            VerifyDevice(1);
        }

        public DevParameters GetDevParams()
        {
            return new DevParameters(_devParams);
        }

        public void SetDevParams(DevParameters devParams)
        {
            _devParams = new DevParameters(devParams);
        }

        public void SetMasks(LoggingCatagoryCLI loggingMask, LoggingCatagoryCLI outputDebugStringMask)
        {
            _loggingMask = loggingMask;
            _outputDebugStringMask = outputDebugStringMask;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMasks(ref LoggingCatagoryCLI loggingMask, ref LoggingCatagoryCLI outputDebugStringMask)
        {
            loggingMask = _loggingMask;
            outputDebugStringMask = _outputDebugStringMask;
            return true;
        }

        public void EnableCommsListener([MarshalAs(UnmanagedType.U1)] bool enable)
        {
        }

        public void TestClientWrite(byte[] buffer)
        {
            VerifyDevice(1);
        }

        public PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.None;
        }

        public PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.None;
        }

        public void StorePreSequenceState()
        {
        }

        public void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full)
        {
        }

        public FunctionActorCollection GetFunctionCollection()
        {
            return _functionActorCollection;
        }

        public List<string> GetFunctionNames()
        {
            return _functionActorCollection.GetFunctionNames();
        }

        public FunctionActor GetFunctionActor(string functionName)
        {
            return _functionActorCollection.GetFunctionActor(functionName);
        }

        public FunctionParameters GetFunctionParameters(string functionName)
        {
            return _functionActorCollection.GetFunctionParameters(functionName);
        }

        public List<FunctionParameterDefinition> GetFunctionParametersDefinitions(string functionName)
        {
            return _functionActorCollection.GetFunctionParametersDefinitions(functionName);
        }

        #endregion
    }
}
