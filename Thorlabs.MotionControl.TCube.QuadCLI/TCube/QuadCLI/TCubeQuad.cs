/*
 * Wraps one quad detector behind the generic device base. The static members register a factory
 * for prefix 89 so the device manager can create instances. Connect opens a native
 * position-aligner controller whose memory holds the handle that later calls use, and
 * DisconnectTidyUp releases it. Settings pass between the stored ThorlabsQuadSettings and the
 * device through SetSettings and GetSettings, each section through its own parameter getter and
 * setter. Each method that talks to the device checks the connection with VerifyDevice first, and
 * commands that change the device then call RequestStatus so StatusUpdate handlers see the new
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.TCube.QuadCLI
{
    /// <summary>
    /// The T-Cube quad detector: it reads the beam's position on the detector and, in closed loop,
    /// steers the beam to the demanded position.
    /// </summary>
    public unsafe class TCubeQuad : GenericDeviceCLI
    {
        public const int DevicePrefix = 89;

        /// <summary>
        /// Set by GetQuadConfiguration; IsSettingsKnown is false while it is null.
        /// </summary>
        private QuadConfiguration _configuration;
        /// <summary>
        /// Holds the settings last taken by SetSettings or read at startup; it is null until then.
        /// </summary>
        private ThorlabsQuadSettings _quadDeviceSettings;

        public event EventHandler<QuadStatusEventArgs> StatusUpdate;

        /// <summary>
        /// Raised by StartPolling with the new interval in ms.
        /// </summary>
        public event EventHandler<PollingRateChangedEventArgs> PollingRateEvent;

        protected TCubeQuad(string serialNo)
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
            // The list holds only prefix 89, so one factory entry is registered, and the same list
            // is returned to the caller.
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
            return CreateTCubeQuad(serialNo);
        }

        public static TCubeQuad CreateTCubeQuad(string serialNo)
        {
            return new TCubeQuad(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public QuadConfiguration GetQuadConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // A new configuration is made on every call, and its constructor also registers the
            // position-aligner settings factory for prefix 89.
            _configuration = new QuadConfiguration(serialNo);
            ThorlabsQuadSettings settings = ThorlabsQuadSettings.GetSettings(_configuration);
            // Missing or invalid settings leave the device untouched, and the configuration is
            // still returned.
            if (settings != null && settings.IsSettingsValid)
            {
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _quadDeviceSettings = settings;
                    // GetSettings fills this same settings object from the device, so
                    // _quadDeviceSettings ends up holding the device's values.
                    GetSettings(settings);
                }
                else
                {
                    // Any other startup mode pushes the stored settings to the device without
                    // persisting them; SetSettings also keeps them in _quadDeviceSettings.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsQuadSettings QuadDeviceSettings
        {
            get { return _quadDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes quad settings; the loop gains, the notch filter and the demand range go to the
        /// device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsQuadSettings settings = deviceSettings as ThorlabsQuadSettings;
            // Settings of another type, or invalid ones, are ignored silently, and the previous
            // _quadDeviceSettings is kept.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            _quadDeviceSettings = settings;
            // When this is false the settings are only kept. Each setter below checks the
            // connection, so updating a disconnected device throws DeviceNotReadyException after
            // _quadDeviceSettings has already been replaced.
            if (updateDevice)
            {
                FeedbackLoopSettings loop = settings.FeedbackLoop;
                SetLoopPIDparams(new QuadLoopParameters { ProportionalGain = loop.ProportionalGain, IntegralGain = loop.IntegralGain, DerivativeGain = loop.DerivativeGain });
                SetNotchFilterparams(new QuadNotchFilterParameters { NotchFilterCenterFrequency = loop.NotchFilterCenterFrequency });
                PositionDemandingSettings demand = settings.PositionDemanding;
                // The four stored limits pair up into minimum and maximum positions: X from the X
                // limits, Y from the Y limits.
                SetPosDemandParams(new QuadPosDemandParameters { MinDemand = new QuadPosition(demand.MinXDemand, demand.MinYDemand), MaxDemand = new QuadPosition(demand.MaxXDemand, demand.MaxYDemand) });
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the quad settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsQuadSettings settings = deviceSettings as ThorlabsQuadSettings;
            // IsSettingsInitialized comes from the base; until it is true, the settings object is
            // left unchanged.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            QuadLoopParameters loop = GetLoopPIDparams();
            // Each FeedbackLoop or PositionDemanding access builds a new wrapper, but the wrapper
            // setters write through to the native section, so the values land in the settings
            // object.
            settings.FeedbackLoop.ProportionalGain = loop.ProportionalGain;
            settings.FeedbackLoop.IntegralGain = loop.IntegralGain;
            settings.FeedbackLoop.DerivativeGain = loop.DerivativeGain;
            settings.FeedbackLoop.NotchFilterCenterFrequency = GetNotchFilterparams().NotchFilterCenterFrequency;
            QuadPosDemandParameters demand = GetPosDemandParams();
            settings.PositionDemanding.MinXDemand = demand.MinDemand.X;
            settings.PositionDemanding.MinYDemand = demand.MinDemand.Y;
            settings.PositionDemanding.MaxXDemand = demand.MaxDemand.X;
            settings.PositionDemanding.MaxYDemand = demand.MaxDemand.Y;
        }

        #endregion

        #region Detector

        public void SetOperatingMode(QuadStatus.OperatingModes mode)
        {
            VerifyDevice(1);
            // The enum values 1 to 3 are sent as the native mode number.
            NativePositionAligner.SetMode(Handle, (short)mode);
            RequestStatus();
        }

        /// <summary>
        /// Drives the position; a position outside the demand range is refused.
        /// </summary>
        public void SetPosition(QuadPosition position)
        {
            // This call also verifies the connection before the handle is used below.
            QuadPosDemandParameters range = GetPosDemandParams();
            // The bounds are inclusive. With the default range of -10 to 10, (10, -10) is accepted
            // and (10.5, 0) throws. The exception carries the X coordinate as its value.
            if (position.X < range.MinDemand.X || position.X > range.MaxDemand.X || position.Y < range.MinDemand.Y || position.Y > range.MaxDemand.Y)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetPosition", "position", position.X);
            }
            NativePositionAligner.SetDemand(Handle, position.X, position.Y);
            RequestStatus();
        }

        public QuadPosition GetDemandedPosition()
        {
            VerifyDevice(1);
            // DemandX and DemandY both come from one detector snapshot read through the handle.
            NativePositionAligner.Detector detector = NativePositionAligner.Get(Handle);
            return new QuadPosition(detector.DemandX, detector.DemandY);
        }

        public QuadLoopParameters GetLoopPIDparams()
        {
            VerifyDevice(1);
            // Each parameter block is addressed by a string key that it shares with its setter;
            // here the key is LoopPID.
            return NativePositionAligner.Parameter(Handle, "LoopPID", new QuadLoopParameters());
        }

        public void SetLoopPIDparams(QuadLoopParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "LoopPID", parameters);
        }

        /// <summary>
        /// The demand range; until one is set it is the +/-10 V of the detector outputs.
        /// </summary>
        public QuadPosDemandParameters GetPosDemandParams()
        {
            VerifyDevice(1);
            return NativePositionAligner.Parameter(Handle, "PosDemand", new QuadPosDemandParameters { MinDemand = new QuadPosition(-10, -10), MaxDemand = new QuadPosition(10, 10) });
        }

        public void SetPosDemandParams(QuadPosDemandParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "PosDemand", parameters);
        }

        public QuadNotchFilterParameters GetNotchFilterparams()
        {
            VerifyDevice(1);
            return NativePositionAligner.Parameter(Handle, "NotchFilter", new QuadNotchFilterParameters());
        }

        public void SetNotchFilterparams(QuadNotchFilterParameters parameters)
        {
            VerifyDevice(1);
            NativePositionAligner.SetParameter(Handle, "NotchFilter", parameters);
        }

        #endregion

        #region Status

        public QuadStatus Status
        {
            get
            {
                VerifyDevice(1);
                NativePositionAligner.Detector detector = NativePositionAligner.Get(Handle);
                // The status bits, the detector snapshot and the sum are read by three separate
                // native calls.
                return new QuadStatus(GetStatusBits(), new QuadPosition(detector.DiffX, detector.DiffY), new QuadPosition(detector.DemandX, detector.DemandY), NativePositionAligner.Sum(Handle));
            }
        }

        public override uint GetStatusBits()
        {
            VerifyDevice(1);
            // Returns the raw bit word, which QuadStatus decodes with the NativePositionAligner
            // masks.
            return NativePositionAligner.StatusBits(Handle);
        }

        public override void RequestStatus()
        {
            VerifyDevice(1);
            // _listenToStatus is base state. While it is false, commands still run but no
            // StatusUpdate is raised.
            if (_listenToStatus)
            {
                // Status is read afresh here, so each event carries a new QuadStatus snapshot.
                StatusUpdate?.Invoke(this, new QuadStatusEventArgs(Status));
            }
        }

        public override void StartPolling(int ms)
        {
            // The base call comes first, so handlers hear the new rate only after polling has been
            // started.
            base.StartPolling(ms);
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
            // Always returns OK, whatever the state of the link.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // Any previous controller is released before the pointer is overwritten, so it is not
            // lost.
            NativeModule.Release((void*)_pController);
            _pController = NativePositionAligner.Open(serialNo);
        }

        private long Handle
        {
            // The handle is the 64-bit value stored at the start of the controller memory. The
            // methods here call VerifyDevice, which rejects a zero pointer, before reading it.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base gets one more level of depth because its frame lies one level deeper in the
            // stack.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                // StackFrame counts from this method, so a depth of 1 is the caller of
                // VerifyDevice, and the exception names the public method that was called.
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Zeroing the pointer after release makes any later call throw DeviceNotReadyException
            // in VerifyDevice.
            StopPolling();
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

        public void UpdateActors(DeviceSettings deviceSettings)
        {
            // Passes null as the second argument of the base overload.
            UpdateActors(deviceSettings, null);
        }

        #endregion
    }
}
