/*
 * Drives a K-Cube laser source through a native controller, passing every setting and reading by
 * string key on channel 1. RegisterDevice ties device prefix 56 to CreateDevice in DeviceFactory.
 * Connect must then open the controller, because VerifyDevice, called at the top of most methods,
 * throws DeviceNotReadyException while the controller pointer is zero or the device is not
 * connected. GetLaserSourceConfiguration loads the stored settings and either fills them from the
 * device or sends them to it. Power and jog methods keep the set power within 0 to 7 mW, and
 * RequestStatus raises StatusUpdate with a status rebuilt from the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.KCube.LaserSourceCLI
{
    public static class KCubeLaserSourceCLI
    {
        public const int Cube_DevicePrefix = 56;
    }

    /// <summary>
    /// The K-Cube laser source. Its power is set in mW; the laser reads the power set while it is
    /// on.
    /// </summary>
    public unsafe class KCubeLaserSource : GenericDeviceCLI, ILockableDeviceCLI
    {
        /// <summary>The highest power in mW.</summary>
        private const decimal MaxPower = 7M;

        /// <summary>The wavelength in nm.</summary>
        private const decimal Wavelength = 635M;

        /// <summary>
        /// Every native call in this class uses this channel.
        /// </summary>
        private const short Channel = 1;

        /// <summary>
        /// Null until GetLaserSourceConfiguration runs; IsSettingsKnown is false while it is.
        /// </summary>
        private LaserSourceConfiguration _configuration;
        private ThorlabsLaserSourceSettings _laserSourceDeviceSettings;

        public event EventHandler<LaserSourceStatusEventArgs> StatusUpdate;

        protected KCubeLaserSource(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { KCubeLaserSourceCLI.Cube_DevicePrefix };
        }

        public static List<int> RegisterDevice()
        {
            // Each prefix from SupportedDevices, here only 56, is mapped to CreateDevice. The same
            // list is returned so the caller knows what was registered.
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

        /// <summary>
        /// The prefix is not used; every call builds a KCubeLaserSource.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateKCubeLaserSource(serialNo);
        }

        public static KCubeLaserSource CreateKCubeLaserSource(string serialNo)
        {
            return new KCubeLaserSource(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public LaserSourceConfiguration GetLaserSourceConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _configuration = new LaserSourceConfiguration(serialNo);
            ThorlabsLaserSourceSettings settings = ThorlabsLaserSourceSettings.GetSettings(_configuration);
            if (settings != null && settings.IsSettingsValid)
            {
                // With UseDeviceSettings, the stored object is kept and filled from the device;
                // GetSettings returns without reading if the settings are not yet initialized. Any
                // other option pushes the stored values to the device without persisting them,
                // which needs a connected device. Null or invalid settings leave the device and
                // the held settings as they were.
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _laserSourceDeviceSettings = settings;
                    GetSettings(settings);
                }
                else
                {
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsLaserSourceSettings LaserSourceDeviceSettings
        {
            get { return _laserSourceDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            // False until a configuration exists; after that, the shared settings manager decides
            // by the configuration's settings name.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes laser source settings; the input source, display, operating mode and trigger
        /// ports go to the device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsLaserSourceSettings settings = deviceSettings as ThorlabsLaserSourceSettings;
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            // Stored before the device is checked, so the settings are kept even if VerifyDevice
            // throws because the device is not connected.
            _laserSourceDeviceSettings = settings;
            if (updateDevice)
            {
                VerifyDevice(1);
                NativeController.Set(Handle, "InputSource", Channel, (int)settings.InputSource.InputSource);
                NativeController.Set(Handle, "DisplayIntensity", Channel, settings.MMI.DisplayIntensity);
                NativeController.Set(Handle, "OpMode", Channel, (int)settings.OpMode.OperatingMode);
                TriggerIOSettings trigger = settings.TriggerIO;
                // The trigger ports go as one array of four: port 1 mode, port 1 polarity, port 2
                // mode, port 2 polarity. GetSettings reads them back by the same indices.
                NativeController.Set(Handle, "TriggerIO", Channel, new[] { (int)trigger.TriggerMode1, (int)trigger.TriggerPolarity1, (int)trigger.TriggerMode2, (int)trigger.TriggerPolarity2 });
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the laser source settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsLaserSourceSettings settings = deviceSettings as ThorlabsLaserSourceSettings;
            // Returns without touching the settings when they are null, invalid or not
            // initialized; this method does not call VerifyDevice.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            // Each read passes the setting's current value as the last argument, and the result is
            // cast back to the settings enum.
            settings.InputSource.InputSource = (InputSourceSettings.LaserSourceInputSourceFlags)NativeController.Get(Handle, "InputSource", Channel, (int)settings.InputSource.InputSource);
            settings.MMI.DisplayIntensity = NativeController.Get(Handle, "DisplayIntensity", Channel, settings.MMI.DisplayIntensity);
            settings.OpMode.OperatingMode = (LaserSourceOPMode.OpModes)NativeController.Get(Handle, "OpMode", Channel, (int)settings.OpMode.OperatingMode);
            int[] trigger = NativeController.Get<int[]>(Handle, "TriggerIO", Channel, null);
            // A null array leaves both trigger ports as they were; an array shorter than four
            // throws IndexOutOfRangeException.
            if (trigger != null)
            {
                settings.TriggerIO.TriggerMode1 = (LaserSourceTriggerIO.TriggerIOModes)trigger[0];
                settings.TriggerIO.TriggerPolarity1 = (LaserSourceTriggerIO.TriggerPolarities)trigger[1];
                settings.TriggerIO.TriggerMode2 = (LaserSourceTriggerIO.TriggerIOModes)trigger[2];
                settings.TriggerIO.TriggerPolarity2 = (LaserSourceTriggerIO.TriggerPolarities)trigger[3];
            }
        }

        #endregion

        #region Laser

        public void SetOn()
        {
            VerifyDevice(1);
            // Each switch is followed by RequestStatus so that listeners see the new enabled
            // state.
            NativeController.Enable(Handle, Channel, true);
            RequestStatus();
        }

        public void SetOff()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, Channel, false);
            RequestStatus();
        }

        public override void EnableDevice()
        {
            SetOn();
        }

        public override void DisableDevice()
        {
            SetOff();
        }

        /// <summary>
        /// A power outside 0 to the highest power is refused.
        /// </summary>
        public void SetPower(decimal power)
        {
            VerifyDevice(1);
            // Bounds are inclusive: 0 and 7 are accepted, while 7.01 or -0.01 throws
            // DeviceParameterRangeException and nothing is sent.
            if (power < 0M || power > GetLimits().MaxPower)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetPower", "power", (double)power);
            }
            NativeController.Set(Handle, "Power", Channel, power);
            RequestStatus();
        }

        public decimal GetSetPower()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "Power", Channel, 0M);
        }

        public LaserSourceLimits GetLimits()
        {
            VerifyDevice(1);
            // The limit is the constant 7 mW, not read from the device.
            return new LaserSourceLimits(MaxPower);
        }

        public decimal GetWavelength()
        {
            VerifyDevice(1);
            return Wavelength;
        }

        public decimal GetJogStepSize()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "JogStep", Channel, 0.1M);
        }

        public void SetJogStepSize(decimal stepSize)
        {
            VerifyDevice(1);
            // A step must be above 0 and at most 7 mW; 0 itself is refused.
            if (stepSize <= 0M || stepSize > MaxPower)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetJogStepSize", "stepSize", (double)stepSize);
            }
            NativeController.Set(Handle, "JogStep", Channel, stepSize);
        }

        /// <summary>
        /// Moves the power by the jog step, within 0 and the highest power.
        /// </summary>
        public void Jog(LaserSourceJogBySettings.LaserSourceJogDirection direction)
        {
            // Any direction other than JogPlus steps down. The sum is clamped before SetPower, so
            // a jog never trips its range check: at 6.95 mW with a 0.1 step it goes to 7, and at
            // 0.05 mW a reverse jog goes to 0.
            decimal step = direction == LaserSourceJogBySettings.LaserSourceJogDirection.JogPlus ? GetJogStepSize() : -GetJogStepSize();
            SetPower(Math.Max(0M, Math.Min(MaxPower, GetSetPower() + step)));
        }

        #endregion

        #region Status

        /// <summary>
        /// The status read from the device; while the laser is on it reads the power set.
        /// </summary>
        public LaserSourceStatus Status
        {
            get
            {
                VerifyDevice(1);
                // The set power is read once and used both as the set point and, while the laser
                // is enabled, as the power reading; when the laser is disabled, the power reading
                // is 0. Each read of this property queries the device again.
                decimal power = GetSetPower();
                return new LaserSourceStatus(GetStatusBits(), 0M, NativeController.IsEnabled(Handle, Channel) ? power : 0M, power);
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            // The key and interlock bits are set on every call, not read from the device. The
            // enabled bit follows the controller, and ClosedLoopBit is set when the operating mode
            // read back equals ConstantPower.
            uint bits = LaserSourceStatus.KeyEnabledBit | LaserSourceStatus.SafetyInterlockBit;
            bits |= NativeController.IsEnabled(Handle, Channel) ? LaserSourceStatus.LaserEnabledBit : 0u;
            bits |= NativeController.Get(Handle, "OpMode", Channel, (int)LaserSourceOPMode.OpModes.ConstantPower) == (int)LaserSourceOPMode.OpModes.ConstantPower ? LaserSourceStatus.ClosedLoopBit : 0u;
            return bits;
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // With _listenToStatus false, nothing is read or raised. Otherwise the Status property
            // queries the device and the result goes to each StatusUpdate handler.
            if (_listenToStatus)
            {
                StatusUpdate?.Invoke(this, new LaserSourceStatusEventArgs(Status));
            }
        }

        #endregion

        #region Front panel lock

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, "FrontPanelLocked", Channel, false);
        }

        public void RequestFrontPanelLocked()
        {
            // Only checks that the device is ready; the locked state itself comes from
            // GetFrontPanelLocked.
            VerifyDevice(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "FrontPanelLocked", Channel, locked);
        }

        #endregion

        #region Device

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Fixed values: communication is reported as OK and the device as a single device,
            // whatever the connection state.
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
            // The old controller is released before the pointer is overwritten, so a second
            // Connect does not leave one open; then the controller for this serial number is
            // opened.
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            // Reads a 64-bit handle from the memory _pController points to. This needs a non-zero
            // pointer, which VerifyDevice checks in the methods that call it first.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base check gets depth + 1 for the extra frame this override adds. Every call in
            // this class passes 1, so StackFrame(1) names the method that called VerifyDevice,
            // such as SetPower, in the exception.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Polling stops before the controller is released. Zeroing the pointer makes later
            // VerifyDevice calls throw DeviceNotReadyException.
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            // The tidy-up runs only on an explicit Dispose; the base class is disposed either way.
            if (disposing)
            {
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
