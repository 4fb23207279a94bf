/*
 * Drives a single-channel T-Cube solenoid controller through native calls on channel 1, keyed by
 * names such as "Cycle", "OperatingMode" and "OperatingState". It registers a factory for prefix
 * 85. Connect opens the native controller whose memory holds the handle the calls use, and
 * DisconnectTidyUp releases it. The stored ThorlabsTCubeSolenoidSettings carry the cycle between
 * the settings store and the device through SetSettings and GetSettings. Commands verify the
 * connection and, after changing the device, call RequestStatus so StatusUpdate handlers get a
 * fresh SolenoidStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.TCube.SolenoidCLI
{
    /// <summary>
    /// The T-Cube solenoid controller. In manual mode an active state opens the solenoid; in the
    /// cycling modes it runs the cycle.
    /// </summary>
    public unsafe class TCubeSolenoid : GenericDeviceCLI
    {
        public const int DevicePrefix = 85;

        /// <summary>
        /// Every native call in this class addresses this one channel.
        /// </summary>
        private const short Channel = 1;

        /// <summary>
        /// Set by GetSolenoidConfiguration; IsSettingsKnown is false while it is null.
        /// </summary>
        private SolenoidConfiguration _configuration;
        private ThorlabsTCubeSolenoidSettings _solenoidDeviceSettings;

        public event EventHandler<SolenoidStatusEventArgs> StatusUpdate;

        protected TCubeSolenoid(string serialNo)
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
            // Only prefix 85 is in the list, so a single factory entry is registered, and the list
            // is returned.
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
            return CreateTCubeSolenoid(serialNo);
        }

        public static TCubeSolenoid CreateTCubeSolenoid(string serialNo)
        {
            return new TCubeSolenoid(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public SolenoidConfiguration GetSolenoidConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // A new configuration is made on each call, and its constructor registers the solenoid
            // settings factory for prefix 85.
            _configuration = new SolenoidConfiguration(serialNo);
            ThorlabsTCubeSolenoidSettings settings = ThorlabsTCubeSolenoidSettings.GetSettings(_configuration);
            // Missing or invalid settings leave the device untouched, and the configuration is
            // still returned.
            if (settings != null && settings.IsSettingsValid)
            {
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _solenoidDeviceSettings = settings;
                    GetSettings(settings);
                }
                else
                {
                    // Pushes the stored cycle to the device without persisting it.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsTCubeSolenoidSettings SolenoidDeviceSettings
        {
            get { return _solenoidDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes solenoid settings; the cycle goes to the device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsTCubeSolenoidSettings settings = deviceSettings as ThorlabsTCubeSolenoidSettings;
            // Other types and invalid settings are ignored, and the previous
            // _solenoidDeviceSettings is kept.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            _solenoidDeviceSettings = settings;
            if (updateDevice)
            {
                // This check runs after the settings are stored, so a disconnected device throws
                // with _solenoidDeviceSettings already replaced.
                VerifyDevice(1);
                CycleSettings cycle = settings.Cycle;
                // The cycle is sent as one array in the order open time, closed time, cycle count,
                // and GetSettings reads it back by the same indices.
                NativeController.Set(Handle, "Cycle", Channel, new[] { cycle.OpenTime, cycle.ClosedTime, cycle.NumberOfCycles });
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads the cycle the device holds into the solenoid settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsTCubeSolenoidSettings settings = deviceSettings as ThorlabsTCubeSolenoidSettings;
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            // When this read yields null, the settings keep their previous cycle values.
            int[] cycle = NativeController.Get<int[]>(Handle, "Cycle", Channel, null);
            if (cycle != null)
            {
                // Each settings.Cycle access makes a new wrapper, and each write goes through to
                // the native cycle section.
                settings.Cycle.OpenTime = cycle[0];
                settings.Cycle.ClosedTime = cycle[1];
                settings.Cycle.NumberOfCycles = cycle[2];
            }
        }

        #endregion

        #region Operation

        public SolenoidStatus.OperatingModes GetOperatingMode()
        {
            VerifyDevice(1);
            // The stored number is cast straight to the enum, so the values 1 to 4 map to Manual,
            // Single, Auto and Trigger.
            return (SolenoidStatus.OperatingModes)NativeController.Get(Handle, "OperatingMode", Channel, (int)SolenoidStatus.OperatingModes.Manual);
        }

        /// <summary>
        /// Changing the mode stops what the solenoid was doing.
        /// </summary>
        public void SetOperatingMode(SolenoidStatus.OperatingModes mode)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "OperatingMode", Channel, (int)mode);
            // The state is reset after the mode is written, so a caller must set Active again to
            // open or run in the new mode.
            NativeController.Set(Handle, "OperatingState", Channel, (int)SolenoidStatus.OperatingStates.Inactive);
            RequestStatus();
        }

        /// <summary>
        /// Active opens the solenoid in manual mode and runs the cycle in the other modes;
        /// inactive closes or stops it.
        /// </summary>
        public void SetOperatingState(SolenoidStatus.OperatingStates state)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "OperatingState", Channel, (int)state);
            RequestStatus();
        }

        public SolenoidStatus Status
        {
            get
            {
                VerifyDevice(1);
                // Mode, state, key switch and toggle count come from four separate reads. The
                // constructor then turns Active into Running for the cycle modes and sets Open or
                // Closed.
                return new SolenoidStatus(GetOperatingMode(), (SolenoidStatus.OperatingStates)NativeController.Get(Handle, "OperatingState", Channel, (int)SolenoidStatus.OperatingStates.Inactive),
                                          NativeController.IsKeyEnabled(Handle, Channel), NativeController.Get(Handle, "ToggleCount", Channel, 0u));
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            // Only bit 0 is used: it is 1 when the channel is enabled and 0 otherwise.
            return NativeController.IsEnabled(Handle, Channel) ? 1u : 0u;
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // _listenToStatus is base state. While it is false, commands still run but no
            // StatusUpdate is raised.
            if (_listenToStatus)
            {
                StatusUpdate?.Invoke(this, new SolenoidStatusEventArgs(Status));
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
            // Always returns OK, whatever the state of the link.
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
            // Any previous controller is released before the pointer is replaced, so it is not
            // lost.
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            // Reads the 64-bit handle stored at the start of the controller memory.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base gets one more level of depth because its frame lies one level deeper in the
            // stack.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                // With a depth of 1 the stack frame is the caller of VerifyDevice, so the
                // exception names the public method that was called.
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            StopPolling();
            // Zeroing the pointer after release makes later calls throw DeviceNotReadyException in
            // VerifyDevice.
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // When disposing is false, the controller is not released here and only the base
                // runs.
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
