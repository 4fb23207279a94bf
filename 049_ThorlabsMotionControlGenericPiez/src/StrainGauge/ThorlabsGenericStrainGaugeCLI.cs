/*
 * Wraps a native strain gauge reader. Connect opens the device, then opens the gauge on channel 1
 * and the gauge's settings block. Every NativePiezo call passes the id read from the gauge handle,
 * so VerifyDevice guards each public call and throws while that handle is zero. Readings combine
 * status bits, the display mode stored in the settings block, and the scaled raw position. A timer
 * raises StatusChanged on pool threads. Settings move between native blocks by id.
 * DisconnectTidyUp and Dispose stop polling before they release the handles.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.StrainGauge
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Threading;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
    using Thorlabs.MotionControl.GenericPiezo;
    using Thorlabs.MotionControl.GenericPiezoCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericPiezoCLI.Settings;

    public partial class KCubeStrainGaugeStatus
    {
        /// <summary>
        /// Holds one snapshot taken together by the Status property.
        /// </summary>
        internal KCubeStrainGaugeStatus(uint status, DisplayModeSettings.TSGDisplayModes readingMode, decimal reading)
        {
            _status = status;
            _readingMode = readingMode;
            _reading = reading;
        }
    }

    /// <summary>
    /// The generic strain gauge channel: it reads the sensor of the actuator on its channel, in counts
    /// of 32767 to full scale, shown as a position against the maximum travel or as the 0 to 10 V
    /// analogue output.
    /// </summary>
    public unsafe class ThorlabsGenericStrainGaugeCLI : ThorlabsGenericCoreDeviceCLI, IGenericStrainGauge
    {
        private const decimal FullScale = NativePiezo.FullScale;
        /// <summary>
        /// Scale of the reading in every display mode other than Position.
        /// </summary>
        private const decimal OutputVolts = 10M;

        /// <summary>
        /// May be null; the function lookups below then return null, or an empty list for the
        /// names.
        /// </summary>
        protected FunctionActorCollection _functionActorCollection;

        /// <summary>
        /// The first eight bytes of the native gauge object hold the id passed to every NativePiezo
        /// call; zero means not open.
        /// </summary>
        private IntPtr _pGauge;
        /// <summary>
        /// The device's own settings block, opened from the gauge id; SetSettings and GetSettings
        /// copy into and out of it.
        /// </summary>
        private IntPtr _pSettings;
        private Timer _pollingTimer;
        /// <summary>
        /// Reads 0 whenever no timer runs.
        /// </summary>
        private int _pollingDuration;
        /// <summary>
        /// When false, RequestStatus only checks readiness and raises nothing.
        /// </summary>
        private bool _listenToStatus = true;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;
        private DevParameters _devParams = new DevParameters();
        private IOSettings _ioSettings = new IOSettings();
        private ushort _leds;

        public virtual event DeviceErrorUpdateDelegate DeviceErrorUpdate;

        public virtual event StrainGaugeStatusChangedDelegate StatusChanged;

        public virtual event DisplayModeChangedDelegate DisplayModeUpdate;

        public virtual event MaxTravelChangedDelegate MaxTravelChanged;

        public ThorlabsGenericStrainGaugeCLI()
        {
        }

        #region Connection

        /// <summary>
        /// Connects the device and opens its first channel with a 20 micron sensor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // GetMaxTravel divides the stored value by 10, so 200 reads back as 20.
            OpenStrainGauge(1, 200);
        }

        /// <summary>
        /// Opens the sensor of a channel of the connected device; maxTravel is in tenths of a micron.
        /// </summary>
        protected void OpenStrainGauge(short channel, ushort maxTravel)
        {
            // Drops handles from any earlier open before they are replaced.
            ReleaseStrainGauge();
            _pGauge = NativePiezo.Open(SerialNo, channel, 0, maxTravel);
            // This needs the gauge id, so it must follow Open.
            _pSettings = NativePiezo.OpenStrainGaugeSettings(Id);
            // This is raised only once both handles exist, because GetMaxTravel verifies the
            // device and reads by id.
            MaxTravelChanged?.Invoke(this, new MaxTravelEventArgs(GetMaxTravel()));
        }

        private long Id
        {
            // This dereferences the gauge handle, so callers run VerifyDevice first.
            get { return *(long*)_pGauge; }
        }

        private void ReleaseStrainGauge()
        {
            // The settings block, opened from the gauge id, is released before the gauge.
            NativeModule.Release((void*)_pSettings);
            NativeModule.Release((void*)_pGauge);
            // Zeroing makes VerifyDevice and IsStrainGaugeSettingsValid report the device as not
            // ready.
            _pSettings = IntPtr.Zero;
            _pGauge = IntPtr.Zero;
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base sits one frame deeper, so it gets depth plus one to name the same public
            // caller.
            base.VerifyDevice(functionDepth + 1);
            if (_pGauge == IntPtr.Zero)
            {
                // Frame 0 is VerifyDevice, and frame 1 is the method that called VerifyDevice(1),
                // so the exception names, for example, EnableDevice.
                throw new DeviceNotReadyException(SerialNo, new System.Diagnostics.StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        public override void DisconnectTidyUp()
        {
            // Polling stops first so that no new tick starts reading through handles about to be
            // released.
            StopPolling();
            ReleaseStrainGauge();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsDeviceAvailable()
        {
            return IsConnected;
        }

        public virtual void IdentifyDevice()
        {
            VerifyDevice(1);
            // Identify goes through the core device handle, not the gauge id.
            NativeModule.Identify(*(long*)_pCoreDevice.Ptr());
        }

        public virtual void EnableDevice()
        {
            VerifyDevice(1);
            NativePiezo.Enable(Id, true);
        }

        public virtual void DisableDevice()
        {
            VerifyDevice(1);
            NativePiezo.Enable(Id, false);
        }

        public virtual DevParameters GetDevParams()
        {
            // Copies are returned and stored, so callers cannot change the held instance
            // afterwards.
            return new DevParameters(_devParams);
        }

        public virtual void SetDevParams(DevParameters devParams)
        {
            _devParams = new DevParameters(devParams);
        }

        public virtual void SetMasks(LoggingCatagoryCLI loggingMask, LoggingCatagoryCLI outputDebugStringMask)
        {
            // The masks are kept so that GetMasks can return them without a native query.
            _loggingMask = loggingMask;
            _outputDebugStringMask = outputDebugStringMask;
            Module1.dob((uint)loggingMask, (uint)outputDebugStringMask);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetMasks(ref LoggingCatagoryCLI loggingMask, ref LoggingCatagoryCLI outputDebugStringMask)
        {
            loggingMask = _loggingMask;
            outputDebugStringMask = _outputDebugStringMask;
            return true;
        }

        public virtual void EnableCommsListener([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            VerifyDevice(1);
        }

        public virtual void SetListenToStatus([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            _listenToStatus = enable;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetListenToStatus()
        {
            return _listenToStatus;
        }

        public virtual void TestClientWrite(byte[] buffer)
        {
            VerifyDevice(1);
        }

        #endregion

        #region Status

        public virtual void RequestStatus()
        {
            VerifyDevice(1);
            // A status object is built only when someone listens.
            if (_listenToStatus)
            {
                StatusChanged?.Invoke(this, new StrainGaugeStatusEventArgs(Status));
            }
        }

        public virtual void RequestStatusBits()
        {
            VerifyDevice(1);
        }

        public virtual uint GetStatusBits()
        {
            VerifyDevice(1);
            return NativePiezo.GetStatusBits(Id);
        }

        public virtual IStrainGaugeStatus Status
        {
            // Three separate native reads, each verified, are combined into one snapshot.
            get { return new KCubeStrainGaugeStatus(GetStatusBits(), GetDisplayMode(), GetReading()); }
        }

        public virtual void StartPolling(int ms)
        {
            // The earlier timer is disposed so that only one runs.
            StopPolling();
            _pollingDuration = ms;
            // The due time is 0, so the first request runs at once on a pool thread. A period of 0
            // makes the timer fire only once.
            _pollingTimer = new Timer(state =>
            {
                try
                {
                    // A DeviceException from a tick is dropped, so polling carries on with the
                    // next tick.
                    RequestStatus();
                }
                catch (DeviceException)
                {
                }
            }, null, 0, ms);
        }

        public virtual void StopPolling()
        {
            if (_pollingTimer != null)
            {
                _pollingTimer.Dispose();
                _pollingTimer = null;
            }
            _pollingDuration = 0;
        }

        public virtual int PollingDuration()
        {
            return _pollingDuration;
        }

        #endregion

        #region Reading

        private CStrainGaugeSettings* Settings
        {
            // No readiness check is made here; every caller verifies the device first.
            get { return NativePiezo.StrainGaugeSettings(*(long*)_pSettings); }
        }

        public virtual DisplayModeSettings.TSGDisplayModes GetDisplayMode()
        {
            VerifyDevice(1);
            // The display mode lives in the settings block, not in managed state.
            return new DisplayModeSettings(&Settings->DisplayMode).DisplayMode;
        }

        public virtual void SetDisplayMode(DisplayModeSettings.TSGDisplayModes displayMode)
        {
            VerifyDevice(1);
            new DisplayModeSettings(&Settings->DisplayMode).DisplayMode = displayMode;
            // Listeners receive the mode just written.
            DisplayModeUpdate?.Invoke(this, new DisplayModeEventArgs(displayMode));
        }

        public virtual void RequestDisplayMode()
        {
            VerifyDevice(1);
        }

        public virtual IOSettings GetIOsettings()
        {
            return _ioSettings;
        }

        public virtual void SetIOsettings(IOSettings IOsettings)
        {
            VerifyDevice(1);
            _ioSettings = IOsettings;
        }

        public virtual void RequestIOsetting()
        {
            VerifyDevice(1);
        }

        public virtual ushort GetLEDsetting()
        {
            return _leds;
        }

        public virtual void SetLEDs(ushort wSetting)
        {
            VerifyDevice(1);
            _leds = wSetting;
        }

        public virtual void RequestLEDsetting()
        {
            VerifyDevice(1);
        }

        public virtual void SetZero()
        {
            VerifyDevice(1);
            NativePiezo.SetZero(Id);
        }

        public virtual decimal GetMaxTravel()
        {
            VerifyDevice(1);
            // The native value is in tenths of a micron: 200 becomes 20.
            return NativePiezo.GetMaxTravel(Id) / 10M;
        }

        public virtual void RequestMaxTravel()
        {
            VerifyDevice(1);
        }

        /// <summary>
        /// The reading in the display mode: microns of travel in position mode, else volts.
        /// </summary>
        public virtual decimal GetReading()
        {
            VerifyDevice(1);
            // In Position mode the scale is the maximum travel, and in every other mode it is 10
            // V.
            decimal scale = GetDisplayMode() == DisplayModeSettings.TSGDisplayModes.Position ? GetMaxTravel() : OutputVolts;
            // A raw value of half FullScale, with 20 of travel, gives 10 in position mode and 5 V
            // otherwise.
            return NativePiezo.GetPosition(Id) * scale / FullScale;
        }

        public virtual void RequestReading()
        {
            VerifyDevice(1);
        }

        #endregion

        #region Settings

        /// <summary>
        /// Lets this class build settings wrappers over blocks it opens. It adds no members of its
        /// own.
        /// </summary>
        private class GenericStrainGaugeSettings : StrainGaugeDeviceSettings
        {
            public GenericStrainGaugeSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
            {
            }
        }

        /// <summary>
        /// The device's own settings: changes made through them reach the device at once.
        /// </summary>
        public virtual StrainGaugeDeviceSettings StrainGaugeDeviceSettings
        {
            get
            {
                VerifyDevice(1);
                // The ANSI name buffer lives only until the wrapper is constructed, and finally
                // frees it.
                IntPtr name = Marshal.StringToHGlobalAnsi(DeviceName);
                try
                {
                    // Each get opens a new block from the gauge id and returns a new wrapper.
                    return new GenericStrainGaugeSettings(NativePiezo.OpenStrainGaugeSettings(Id), (sbyte*)name);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
        }

        public virtual bool IsStrainGaugeSettingsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsCoreValid && _pSettings != IntPtr.Zero; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSettingsInitialized()
        {
            return IsStrainGaugeSettingsValid;
        }

        public virtual void WaitForSettingsInitialized(int timeout)
        {
            // The state is checked once, when the call is made. If the settings block is not open,
            // DeviceNotReadyException is thrown.
            if (!IsSettingsInitialized())
            {
                throw new DeviceNotReadyException(SerialNo, "WaitForSettingsInitialized");
            }
        }

        private static long SettingsId(DeviceSettings deviceSettings)
        {
            StrainGaugeDeviceSettings settings = deviceSettings as StrainGaugeDeviceSettings;
            // Null, or settings of another type, give 0, which callers treat as nothing to copy.
            return settings == null ? 0 : *(long*)settings.NativePtr();
        }

        /// <summary>
        /// Takes the given strain gauge settings as the device's; the display mode shown follows them.
        /// </summary>
        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            VerifyDevice(1);
            long settingsId = SettingsId(deviceSettings);
            if (settingsId != 0)
            {
                // The first argument is the source: the given settings are copied into the device
                // block.
                NativePiezo.CopyStrainGaugeSettings(settingsId, *(long*)_pSettings);
                if (updateDevice)
                {
                    // Listeners learn the display mode now held in the device block, and only when
                    // updateDevice is set.
                    DisplayModeUpdate?.Invoke(this, new DisplayModeEventArgs(GetDisplayMode()));
                }
            }
            // Persisting and updating actors happen even when nothing was copied.
            if (persist)
            {
                PersistSettings();
            }
            UpdateActors(deviceSettings, null);
        }

        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // Device listeners are always notified through this overload.
            SetSettings(deviceSettings, true, persist);
        }

        public virtual void GetSettings(DeviceSettings deviceSettings)
        {
            VerifyDevice(1);
            long settingsId = SettingsId(deviceSettings);
            if (settingsId != 0)
            {
                // The direction is reversed here: the device block is copied into the given
                // settings.
                NativePiezo.CopyStrainGaugeSettings(*(long*)_pSettings, settingsId);
            }
        }

        public virtual void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID)
        {
            // The whole block is copied, whichever section is asked for.
            GetSettings(deviceSettings);
        }

        public virtual void PersistSettings()
        {
            VerifyDevice(1);
        }

        public virtual void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            if (_functionActorCollection != null)
            {
                foreach (string name in _functionActorCollection.GetFunctionNames())
                {
                    // Each registered actor receives the settings with the section id passed in.
                    _functionActorCollection.GetFunctionActor(name).UpdateSettings(deviceSettings, settingsID);
                }
            }
        }

        public virtual StrainGaugeConfiguration StrainGaugeConfiguration
        {
            get { return GetStrainGaugeConfiguration(SerialNo); }
        }

        public virtual StrainGaugeConfiguration GetStrainGaugeConfiguration(string serialNo)
        {
            StrainGaugeConfiguration configuration = new StrainGaugeConfiguration();
            // A new wrapper is built on each call over the configuration the shared manager holds
            // for this serial number.
            configuration.Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
            return configuration;
        }

        /// <summary>
        /// Looks up the configuration. With device settings the device keeps its own; otherwise the
        /// stored settings of the configuration are sent to the device.
        /// </summary>
        public virtual StrainGaugeConfiguration GetStrainGaugeConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            StrainGaugeConfiguration configuration = GetStrainGaugeConfiguration(serialNo);
            // Any option other than UseDeviceSettings loads a fresh id-0 block under the
            // configured settings name. It then copies that block into the device, with
            // updateDevice set and nothing persisted. SetSettings verifies the device, so it must
            // be connected first.
            if (startupSettingsMode != DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
            {
                IntPtr name = Marshal.StringToHGlobalAnsi(configuration.DeviceSettingsName);
                try
                {
                    SetSettings(new GenericStrainGaugeSettings(NativePiezo.OpenStrainGaugeSettings(0), (sbyte*)name), true, false);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
            return configuration;
        }

        #endregion

        #region Sequences

        public virtual PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            // No pre-sequence state is kept, which matches the empty Store and Restore methods.
            return PostSequenceRestoreTypes.None;
        }

        public virtual PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.None;
        }

        public virtual void StorePreSequenceState()
        {
        }

        public virtual void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full)
        {
        }

        public virtual FunctionActorCollection GetFunctionCollection()
        {
            return _functionActorCollection;
        }

        public virtual List<string> GetFunctionNames()
        {
            return _functionActorCollection == null ? new List<string>() : _functionActorCollection.GetFunctionNames();
        }

        public virtual FunctionActor GetFunctionActor(string functionName)
        {
            return _functionActorCollection?.GetFunctionActor(functionName);
        }

        public virtual FunctionParameters GetFunctionParameters(string functionName)
        {
            return _functionActorCollection?.GetFunctionParameters(functionName);
        }

        public virtual List<FunctionParameterDefinition> GetFunctionParametersDefinitions(string functionName)
        {
            return _functionActorCollection?.GetFunctionParametersDefinitions(functionName);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The timer is a managed object, so it is disposed only on the disposing path.
                if (disposing)
                {
                    StopPolling();
                }
                // Native handles are released on both paths.
                ReleaseStrainGauge();
            }
            finally
            {
                // Runs in finally, so the base is disposed even if releasing throws.
                base.Dispose(disposing);
            }
        }
    }
}
