/*
 * Drives a K-Cube position aligner through a native controller. Connect opens the controller by
 * serial number, and device calls read its handle through _pController once VerifyDevice has
 * checked that it is open and connected. Settings flow both ways: GetPositionAlignerConfiguration
 * loads the stored settings and either fills them from the device or sends them to it, with
 * SetSettings and GetSettings moving the loop gains, notch filter and demand range. Mode, position
 * and enable changes end with RequestStatus, which raises StatusUpdate with a fresh Status
 * snapshot while status listening is on. DisconnectTidyUp, which Dispose also runs, stops polling
 * and releases the controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.KCube.PositionAlignerCLI
{
    /// <summary>
    /// The K-Cube position aligner: it reads the beam's position on the detector and, in closed loop,
    /// steers the beam to the demanded position.
    /// </summary>
    public unsafe class KCubePositionAligner : GenericDeviceCLI, IPositionAligner, ILockableDeviceCLI
    {
        /// <summary>
        /// The serial number prefix under which the device factory creates this class.
        /// </summary>
        public const int DevicePrefixKPA101 = 69;

        /// <summary>
        /// Set by GetPositionAlignerConfiguration. While it is null, IsSettingsKnown reports false.
        /// </summary>
        private PositionAlignerConfiguration _configuration;
        /// <summary>
        /// The settings most recently accepted by SetSettings, or taken in device-settings mode.
        /// They stay null until one of those runs with valid settings.
        /// </summary>
        private ThorlabsPositionAlignerSettings _positionAlignerDeviceSettings;

        public event EventHandler<PositionAlignerStatusEventArgs> StatusUpdate;

        public event EventHandler<PollingRateChangedEventArgs> PollingRateEvent;

        protected KCubePositionAligner(string serialNo)
        {
            SerialNo = serialNo;
        }

        public static List<int> SupportedDevices()
        {
            return new List<int> { DevicePrefixKPA101 };
        }

        /// <summary>
        /// Registers CreateDevice for each supported prefix (only 69) and returns the prefixes, so
        /// a caller can unregister the same list.
        /// </summary>
        public static List<int> RegisterDevice()
        {
            List<int> list = SupportedDevices();
            foreach (int devicePrefix in list)
            {
                DeviceFactory.RegisterDevice(devicePrefix, CreateDevice);
            }
            return list;
        }

        /// <summary>
        /// Mirrors RegisterDevice, removing the same prefixes from the factory.
        /// </summary>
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
        /// The prefix argument is not used, since every supported prefix maps to this one class.
        /// </summary>
        public static IGenericCoreDeviceCLI CreateDevice(int devicePrefix, string serialNo)
        {
            return CreateKCubePositionAligner(serialNo);
        }

        public static KCubePositionAligner CreateKCubePositionAligner(string serialNo)
        {
            return new KCubePositionAligner(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public PositionAlignerConfiguration GetPositionAlignerConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // The configuration is stored before the settings are read, so IsSettingsKnown and
            // later calls see it even when the settings turn out null or invalid.
            _configuration = new PositionAlignerConfiguration(serialNo);
            ThorlabsPositionAlignerSettings settings = ThorlabsPositionAlignerSettings.GetSettings(_configuration);
            // With null or invalid settings, nothing is read or sent, and the configuration is
            // still returned.
            if (settings != null && settings.IsSettingsValid)
            {
                // Device-settings mode keeps the settings object and overwrites its loop, notch
                // and demand values with what the device holds.
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _positionAlignerDeviceSettings = settings;
                    GetSettings(settings);
                }
                else
                {
                    // Any other mode pushes the stored values to the device without persisting
                    // them. SetSettings also keeps them as the current settings.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsPositionAlignerSettings PositionAlignerDeviceSettings
        {
            get { return _positionAlignerDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            // Known only once a configuration exists and the settings manager recognises its
            // settings name.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes position aligner settings; the loop gains, the notch filter and the demand range go to the
        /// device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // Settings of another type or invalid settings are ignored silently: neither the
            // stored settings nor the device change.
            ThorlabsPositionAlignerSettings settings = deviceSettings as ThorlabsPositionAlignerSettings;
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            _positionAlignerDeviceSettings = settings;
            // Only three groups reach the device: PID gains, notch filter and demand range. The
            // low-pass filter, triggers, outputs and display sections are not sent here.
            if (updateDevice)
            {
                FeedbackLoopSettings loop = settings.FeedbackLoop;
                SetLoopPIDparams(new PositionAlignerLoopParameters { ProportionalGain = loop.ProportionalGain, IntegralGain = loop.IntegralGain, DerivativeGain = loop.DerivativeGain });
                SetNotchFilterparams(new PositionAlignerNotchFilterParameters { NotchFilterCenterFrequency = loop.NotchFilterCenterFrequency, NotchFilterQ = loop.NotchFilterQ, NotchFilterEnabled = loop.NotchFilterEnable });
                PositionDemandingSettings demand = settings.PositionDemanding;
                // The X and Y limits are paired into XYPosition corners. This is the range that
                // SetPosition later checks demands against.
                SetPosDemandParams(new PositionAlignerPosDemandParameters { MinDemand = new XYPosition(demand.MinXDemand, demand.MinYDemand), MaxDemand = new XYPosition(demand.MaxXDemand, demand.MaxYDemand) });
            }
            // Persisting is independent of updateDevice, so settings can be persisted without
            // being sent to the device.
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the position aligner settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsPositionAlignerSettings settings = deviceSettings as ThorlabsPositionAlignerSettings;
            // Returns without change when the settings are the wrong type or invalid, or when the
            // device's settings are not initialised yet.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            // The object passed in is filled in place, and each group is read with its own call.
            // The device is checked once per getter, so a disconnect partway through throws and
            // leaves the settings partly updated.
            PositionAlignerLoopParameters loop = GetLoopPIDparams();
            settings.FeedbackLoop.ProportionalGain = loop.ProportionalGain;
            settings.FeedbackLoop.IntegralGain = loop.IntegralGain;
            settings.FeedbackLoop.DerivativeGain = loop.DerivativeGain;
            PositionAlignerNotchFilterParameters notch = GetNotchFilterparams();
            settings.FeedbackLoop.NotchFilterCenterFrequency = notch.NotchFilterCenterFrequency;
            settings.FeedbackLoop.NotchFilterQ = notch.NotchFilterQ;
            settings.FeedbackLoop.NotchFilterEnable = notch.NotchFilterEnabled;
            PositionAlignerPosDemandParameters demand = GetPosDemandParams();
            settings.PositionDemanding.MinXDemand = demand.MinDemand.X;
            settings.PositionDemanding.MinYDemand = demand.MinDemand.Y;
            settings.PositionDemanding.MaxXDemand = demand.MaxDemand.X;
            settings.PositionDemanding.MaxYDemand = demand.MaxDemand.Y;
        }

        #endregion

        #region Detector

        /// <summary>
        /// Sets the mode; autoOnOff lets the loop open and close by itself with the signal.
        /// </summary>
        public void SetOperatingMode(PositionAlignerStatus.OperatingModes mode, bool autoOnOff)
        {
            VerifyDevice(1);
            // The auto open/close flag is written before the mode, so the new mode starts with the
            // chosen flag already in force.
            NativePositionAligner.SetParameter(Handle, "AutoOpenCloseLoop", autoOnOff);
            NativePositionAligner.SetMode(Handle, (short)mode);
            // Raises StatusUpdate so listeners see the mode change without waiting for a poll.
            RequestStatus();
        }

        /// <summary>
        /// Drives the position; a position outside the demand range is refused.
        /// </summary>
        public void SetPosition(XYPosition position)
        {
            // The range is read from the device on every call. That read also performs the device
            // check, so a disconnected device throws from GetPosDemandParams.
            PositionAlignerPosDemandParameters range = GetPosDemandParams();
            // Bounds are inclusive on both axes. With a range of -10 to 10, (10, -10) is accepted,
            // while (10.5, 0) or (0, -10.2) throws before anything is sent.
            if (position.X < range.MinDemand.X || position.X > range.MaxDemand.X || position.Y < range.MinDemand.Y || position.Y > range.MaxDemand.Y)
            {
                // The exception carries the X value even when only Y is out of range.
                throw new DeviceParameterRangeException(SerialNo, "SetPosition", "position", position.X);
            }
            NativePositionAligner.SetDemand(Handle, position.X, position.Y);
            RequestStatus();
        }

        /// <summary>
        /// Demands a position for the closed loop; one outside the demand range is refused.
        /// </summary>
        public void SetClosedLoopPosition(XYPosition position)
        {
            // Goes through the same range check and demand call as SetPosition.
            SetPosition(position);
        }

        public XYPosition GetDemandedPosition()
        {
            VerifyDevice(1);
            // Reads the detector snapshot and returns only its demand pair.
            NativePositionAligner.Detector detector = NativePositionAligner.Get(Handle);
            return new XYPosition(detector.DemandX, detector.DemandY);
        }

        public PositionAlignerLoopParameters GetLoopPIDparams()
        {
            VerifyDevice(1);
            // The parameter is read by name, with a new, empty parameters object passed as the
            // third argument.
            return NativePositionAligner.Parameter(Handle, "LoopPID", new PositionAlignerLoopParameters());
        }

        public void SetLoopPIDparams(PositionAlignerLoopParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "LoopPID", parameters);
        }

        /// <summary>
        /// The demand range; until one is set it is the +/-10 V of the detector outputs.
        /// </summary>
        public PositionAlignerPosDemandParameters GetPosDemandParams()
        {
            VerifyDevice(1);
            // Passes a range of -10 to 10 on both axes as the third argument. With no range set,
            // SetPosition therefore accepts demands within ±10.
            return NativePositionAligner.Parameter(Handle, "PosDemand", new PositionAlignerPosDemandParameters { MinDemand = new XYPosition(-10, -10), MaxDemand = new XYPosition(10, 10) });
        }

        public void SetPosDemandParams(PositionAlignerPosDemandParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "PosDemand", parameters);
        }

        public PositionAlignerNotchFilterParameters GetNotchFilterparams()
        {
            VerifyDevice(1);
            return NativePositionAligner.Parameter(Handle, "NotchFilter", new PositionAlignerNotchFilterParameters());
        }

        public void SetNotchFilterparams(PositionAlignerNotchFilterParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "NotchFilter", parameters);
        }

        #endregion

        #region Status

        public PositionAlignerStatus Status
        {
            get
            {
                VerifyDevice(1);
                NativePositionAligner.Detector detector = NativePositionAligner.Get(Handle);
                // The difference and demand come from one detector snapshot, while the status bits
                // and the sum are separate native reads, so they may come from slightly different
                // moments.
                return new PositionAlignerStatus(GetStatusBits(), new XYPosition(detector.DiffX, detector.DiffY), new XYPosition(detector.DemandX, detector.DemandY), NativePositionAligner.Sum(Handle));
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            return NativePositionAligner.StatusBits(Handle);
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // The device is checked even when nobody listens, so RequestStatus throws on a
            // disconnected device. The event fires only while the base class's _listenToStatus
            // flag is set.
            if (_listenToStatus)
            {
                StatusUpdate?.Invoke(this, new PositionAlignerStatusEventArgs(Status));
            }
        }

        public override void StartPolling(int ms)
        {
            base.StartPolling(ms);
            // Raised after base polling starts, carrying the interval in milliseconds as given.
            PollingRateEvent?.Invoke(this, new PollingRateChangedEventArgs(ms));
        }

        public override void EnableDevice()
        {
            VerifyDevice(1);
            NativePositionAligner.Enable(Handle, true);
            RequestStatus();
        }

        public override void DisableDevice()
        {
            VerifyDevice(1);
            NativePositionAligner.Enable(Handle, false);
            RequestStatus();
        }

        #endregion

        #region Device

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Always reports OK; the connection state is not queried.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Any controller left from an earlier connection is released before the new one is
            // opened. Its pointer is then replaced.
            NativeModule.Release((void*)_pController);
            _pController = NativePositionAligner.Open(serialNo);
        }

        private long Handle
        {
            // The handle is the long stored at the controller pointer, so it must only be read
            // after VerifyDevice has confirmed the pointer is non-zero.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base check is one frame deeper, so it gets the depth plus one to name the same
            // caller.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                // With VerifyDevice(1), frame 0 is this method and frame 1 is its caller. A
                // failure in SetLoopPIDparams therefore reports "SetLoopPIDparams".
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Polling is stopped before the controller is released, and the pointer is zeroed
            // afterwards so later device calls fail in VerifyDevice rather than read freed memory.
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            // Native clean-up runs only on an explicit Dispose; finalizer calls go straight to the
            // base.
            if (disposing)
            {
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        public void UpdateActors(DeviceSettings deviceSettings)
        {
            // Passes null as the second argument of the base overload.
            UpdateActors(deviceSettings, null);
        }

        #endregion

        #region Front panel lock

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanDeviceLockFrontPanel()
        {
            // Always true, so the lock methods below are offered for every K-Cube position
            // aligner.
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetFrontPanelLocked()
        {
            VerifyDevice(1);
            // The lock state is read as a named parameter, with false as the third argument.
            return NativePositionAligner.Parameter(Handle, "FrontPanelLocked", false);
        }

        public void RequestFrontPanelLocked()
        {
            VerifyDevice(1);
        }

        public void SetFrontPanelLock([MarshalAs(UnmanagedType.U1)] bool locked)
        {
            VerifyDevice(1);
            // Written as the same named parameter that GetFrontPanelLocked reads.
            NativePositionAligner.SetParameter(Handle, "FrontPanelLocked", locked);
        }

        #endregion
    }
}
