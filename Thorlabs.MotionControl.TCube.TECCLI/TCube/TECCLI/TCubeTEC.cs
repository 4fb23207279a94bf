/*
 * Drives a single-channel TEC controller, prefix 87, through NativeController calls that name each
 * parameter by a string and address channel 1. After factory creation, Connect connects the device
 * and opens a native controller pointer, whose first 8 bytes are read as the handle passed to
 * every native call. Each public call first runs VerifyDevice, which throws unless that pointer is
 * set and the device is connected. GetTECConfiguration then either reads the device into the
 * stored settings or writes the stored settings to it. Temperatures go out multiplied by 100 as
 * shorts and come back divided by 100, and changes that alter the status raise StatusUpdate
 * through RequestStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.TCube.TECCLI
{
    /// <summary>
    /// The T-Cube TEC controller. Temperatures travel to and from the device in hundredths of the
    /// sensor's unit.
    /// </summary>
    public unsafe class TCubeTEC : GenericDeviceCLI
    {
        public const int DevicePrefix = 87;

        /// <summary>
        /// All native calls in this class address this one channel.
        /// </summary>
        private const short Channel = 1;

        /// <summary>
        /// Set by GetTECConfiguration; IsSettingsKnown reports false while it is null.
        /// </summary>
        private TECConfiguration _configuration;
        /// <summary>
        /// The settings last accepted by SetSettings or read in GetTECConfiguration; null until one
        /// of them succeeds.
        /// </summary>
        private ThorlabsTECSettings _tecDeviceSettings;

        /// <summary>
        /// Raised by RequestStatus, and only while status listening is on.
        /// </summary>
        public event EventHandler<TECStatusEventArgs> StatusUpdate;

        protected TCubeTEC(string serialNo)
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
            return CreateTCubeTEC(serialNo);
        }

        public static TCubeTEC CreateTCubeTEC(string serialNo)
        {
            return new TCubeTEC(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public TECConfiguration GetTECConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Each call replaces the stored configuration. If no valid settings are found, nothing
            // is read or written, and the new configuration is still returned.
            _configuration = new TECConfiguration(serialNo);
            ThorlabsTECSettings settings = ThorlabsTECSettings.GetSettings(_configuration);
            if (settings != null && settings.IsSettingsValid)
            {
                // With UseDeviceSettings the device is the source and its values are read into the
                // settings; any other mode pushes the stored values to the device without
                // persisting them.
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _tecDeviceSettings = settings;
                    // GetSettings returns early when the device's settings are not initialized, so
                    // the values may stay as loaded.
                    GetSettings(settings);
                }
                else
                {
                    // SetSettings stores these settings as well, so TECDeviceSettings is set on
                    // both branches.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsTECSettings TECDeviceSettings
        {
            get { return _tecDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            // Marshals the bool as a single byte for callers across the interop boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes TEC settings; the sensor, jog step, current limit, display and loop gains go to
        /// the device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsTECSettings settings = deviceSettings as ThorlabsTECSettings;
            // Settings that are null, of another type or invalid are dropped without error, and
            // the stored settings stay as they were.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            _tecDeviceSettings = settings;
            if (updateDevice)
            {
                // The device is checked only when it is written, so settings can be stored while
                // disconnected.
                VerifyDevice(1);
                NativeController.Set(Handle, "SensorType", Channel, (short)settings.SensorType.SensorType);
                NativeController.Set(Handle, "JogStep", Channel, settings.Control.JogStep);
                NativeController.Set(Handle, "CurrentLimit", Channel, (short)settings.CurrentLimit.CurrentLimit);
                NativeController.Set(Handle, "DisplayIntensity", Channel, (short)settings.DisplayIntensity.DisplayIntensity);
                NativeController.Set(Handle, "DisplayMode", Channel, (short)settings.DisplayMode.DisplayMode);
                FeedbackLoopSettings loop = settings.FeedbackLoop;
                // The three gains go as one array in proportional, integral, derivative order;
                // GetSettings reads them back by the same positions.
                NativeController.Set(Handle, "LoopGains", Channel, new[] { (short)loop.ProportionalGain, (short)loop.IntegralGain, (short)loop.DerivativeGain });
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the TEC settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsTECSettings settings = deviceSettings as ThorlabsTECSettings;
            // Also returns without change when the device's settings are not yet initialized, so
            // reading is skipped rather than failing.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            settings.SensorType.SensorType = GetSensorType();
            settings.Control.JogStep = GetJogStepSize();
            settings.CurrentLimit.CurrentLimit = NativeController.Get(Handle, "CurrentLimit", Channel, (short)settings.CurrentLimit.CurrentLimit);
            settings.DisplayIntensity.DisplayIntensity = NativeController.Get(Handle, "DisplayIntensity", Channel, (short)settings.DisplayIntensity.DisplayIntensity);
            settings.DisplayMode.DisplayMode = GetDisplayMode();
            // The gains are copied only when an array comes back, and are read at indexes 0 to 2.
            short[] gains = NativeController.Get<short[]>(Handle, "LoopGains", Channel, null);
            if (gains != null)
            {
                settings.FeedbackLoop.ProportionalGain = gains[0];
                settings.FeedbackLoop.IntegralGain = gains[1];
                settings.FeedbackLoop.DerivativeGain = gains[2];
            }
        }

        #endregion

        #region Temperature

        public TECLimits.SensorTypes GetSensorType()
        {
            VerifyDevice(1);
            // The returned short is cast to SensorTypes: 0 is the transducer, 1 and 2 the
            // thermistors.
            return (TECLimits.SensorTypes)NativeController.Get(Handle, "SensorType", Channel, (short)TECLimits.SensorTypes.Transducer);
        }

        /// <summary>
        /// A set point outside the sensor's range is refused.
        /// </summary>
        public void SetTemperature(decimal temperature)
        {
            VerifyDevice(1);
            TECLimits.SensorTypes sensorType = GetSensorType();
            // The range follows the sensor read from the device now: −45 to 145 for the transducer
            // and the 20 kOhm thermistor, 0 to 200 for the 200 kOhm thermistor.
            if (temperature < TECLimits.MinValue(sensorType) || temperature > TECLimits.MaxValue(sensorType))
            {
                throw new DeviceParameterRangeException(SerialNo, "SetTemperature", "temperature", (double)temperature);
            }
            // Sent in hundredths and rounded half to even, as decimal Math.Round does by default:
            // 25.125 becomes 2512.5, then 2512. The largest set point, 200, becomes 20000, which
            // fits a short.
            NativeController.Set(Handle, "Temperature", Channel, (short)Math.Round(temperature * 100M));
            // Pushes a status event so listeners see the new set point.
            RequestStatus();
        }

        public decimal GetTemperatureSet()
        {
            VerifyDevice(1);
            // The device value is in hundredths and is divided back, so 2500 reads as 25.00.
            return NativeController.Get(Handle, "Temperature", Channel, (short)2000) / 100M;
        }

        public decimal GetJogStepSize()
        {
            VerifyDevice(1);
            // Read as a decimal with no scaling by 100, unlike the temperatures.
            return NativeController.Get(Handle, "JogStep", Channel, 0.1M);
        }

        /// <summary>
        /// A step outside the sensor's step range is refused.
        /// </summary>
        public void SetJogStepSize(decimal stepSize)
        {
            VerifyDevice(1);
            TECLimits.SensorTypes sensorType = GetSensorType();
            // The allowed step is 0.01 to 10 for every sensor type.
            if (stepSize < TECLimits.MinStepValue(sensorType) || stepSize > TECLimits.MaxStepValue(sensorType))
            {
                throw new DeviceParameterRangeException(SerialNo, "SetJogStepSize", "stepSize", (double)stepSize);
            }
            NativeController.Set(Handle, "JogStep", Channel, stepSize);
        }

        /// <summary>
        /// Moves the set point by the jog step, within the sensor's range.
        /// </summary>
        public void Jog(TECLimits.TECJogDirection direction)
        {
            // No VerifyDevice call is needed here, since each method called runs it. The new set
            // point is clamped to the sensor range, so a forward jog of 0.5 from 144.8 on the
            // transducer sets 145, not 145.3, and SetTemperature's range check does not throw.
            TECLimits.SensorTypes sensorType = GetSensorType();
            decimal step = direction == TECLimits.TECJogDirection.Forward ? GetJogStepSize() : -GetJogStepSize();
            SetTemperature(Math.Max(TECLimits.MinValue(sensorType), Math.Min(TECLimits.MaxValue(sensorType), GetTemperatureSet() + step)));
        }

        public DisplayModeSettings.ControlDisplayModes GetDisplayMode()
        {
            VerifyDevice(1);
            // The returned short is cast to ControlDisplayModes by number.
            return (DisplayModeSettings.ControlDisplayModes)NativeController.Get(Handle, "DisplayMode", Channel, (short)0);
        }

        public void SetDisplayMode(DisplayModeSettings.ControlDisplayModes mode)
        {
            VerifyDevice(1);
            // Pushes a status event so listeners see the new mode.
            NativeController.Set(Handle, "DisplayMode", Channel, (short)mode);
            RequestStatus();
        }

        #endregion

        #region Status

        /// <summary>
        /// The status read from the device; the actual temperature is what the device reads.
        /// </summary>
        public TECStatus Status
        {
            get
            {
                VerifyDevice(1);
                // The actual reading uses the same hundredths scaling as the set point.
                decimal actual = NativeController.Get(Handle, "TemperatureActual", Channel, (short)2000) / 100M;
                // Each field comes from its own native read, one after another, and each of those
                // reads runs VerifyDevice again.
                return new TECStatus(GetStatusBits(), GetSensorType(), GetDisplayMode(), GetTemperatureSet(), actual, NativeController.Get(Handle, "Current", Channel, (short)0));
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            // Only EnabledBit is set, from the native enabled state; all other bits read as zero.
            return NativeController.IsEnabled(Handle, Channel) ? TECStatus.EnabledBit : 0u;
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // When listening is off, no status is read from the device at all.
            if (_listenToStatus)
            {
                // Building the event arguments reads Status, which makes several device reads.
                StatusUpdate?.Invoke(this, new TECStatusEventArgs(Status));
            }
        }

        public override void EnableDevice()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, Channel, true);
            RequestStatus();
        }

        public override void DisableDevice()
        {
            VerifyDevice(1);
            NativeController.Enable(Handle, Channel, false);
            RequestStatus();
        }

        #endregion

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
            // Any controller pointer from an earlier Connect is released before the new one is
            // opened.
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            // Reads the first 8 bytes at the controller pointer as the native handle, so it is
            // only meaningful while _pController is set, which VerifyDevice checks.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The depth is raised by one for the base check. Callers pass 1, so the StackFrame
            // names the public method that called VerifyDevice, for example SetTemperature, in the
            // exception.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Polling stops before the pointer is released and cleared; afterwards VerifyDevice
            // throws on the zero pointer.
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            // The native release runs only on an explicit dispose, not on the finalizer path.
            if (disposing)
            {
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
