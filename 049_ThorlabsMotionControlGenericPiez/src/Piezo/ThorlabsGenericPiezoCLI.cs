/*
 * Drives one piezo channel through NativePiezo calls. Connect opens the device and a channel; this
 * yields a native channel object, whose first eight bytes are the Id every call passes, and a
 * native settings block. Each operation that reaches the device starts with VerifyDevice, which
 * throws while no channel is open. Values are converted between device units (counts against full
 * scale, tenths of volts and microns) and volts, microns or percent. Jogging picks its quantity
 * from the control mode and clamps at the limits. Settings are copied between native blocks, a
 * timer can poll the status, and the output and mode can be stored before a sequence and restored
 * after it.
 */
namespace Thorlabs.MotionControl.GenericPiezoCLI.Piezo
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

    /// <summary>
    /// The generic piezo channel. Output and position travel to and from the device in counts of
    /// 32767 to full scale: the output against the maximum output voltage, the position against the
    /// maximum travel.
    /// </summary>
    public unsafe class ThorlabsGenericPiezoCLI : ThorlabsGenericCoreDeviceCLI, IGenericPiezo
    {
        private const decimal FullScale = NativePiezo.FullScale;

        protected FunctionActorCollection _functionActorCollection;

        /// <summary>
        /// The native channel object; zero means no channel is open, which is what VerifyDevice
        /// checks.
        /// </summary>
        private IntPtr _pPiezo;
        /// <summary>
        /// The native settings block opened with the channel; jog steps and SetSettings/GetSettings
        /// work on it.
        /// </summary>
        private IntPtr _pSettings;
        private Timer _pollingTimer;
        /// <summary>
        /// The period last passed to StartPolling, or 0 when not polling.
        /// </summary>
        private int _pollingDuration;
        /// <summary>
        /// Gates StatusChanged in RequestStatus; polling keeps running while this is false.
        /// </summary>
        private bool _listenToStatus = true;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;
        private DevParameters _devParams = new DevParameters();
        /// <summary>
        /// The raw output count and the mode captured by StorePreSequenceState; before the first
        /// store they hold 0 and the enum's zero value.
        /// </summary>
        private short _storedOutput;
        private PiezoControlModeTypes _storedMode;

        public virtual event PiezoStatusChangedDelegate StatusChanged;

        public virtual event ControlModeChangedDelegate ControlModeUpdate;

        public virtual event MaxTravelChangedDelegate MaxTravelChanged;

        public ThorlabsGenericPiezoCLI()
        {
        }

        #region Connection

        /// <summary>
        /// Connects the device and opens its first channel with a 75 V output and no position sensor.
        /// </summary>
        public override void Connect(string serialNo)
        {
            // ConnectDevice must succeed first, since OpenPiezo uses its SerialNo and the core
            // device.
            ConnectDevice(serialNo);
            OpenPiezo(1, 750, 0);
        }

        /// <summary>
        /// Opens a channel of the connected device; maxVoltage is in tenths of a volt and maxTravel in
        /// tenths of a micron (0 without a position sensor).
        /// </summary>
        protected void OpenPiezo(short channel, short maxVoltage, ushort maxTravel)
        {
            // Releasing first lets a channel be reopened, for example with another range, without
            // keeping the old native objects.
            ReleasePiezo();
            _pPiezo = NativePiezo.Open(SerialNo, channel, maxVoltage, maxTravel);
            // The settings block is keyed by the new channel's Id, so it has to follow Open.
            _pSettings = NativePiezo.OpenSettings(Id);
            // GetMaxTravel reads the travel back from the new native channel, in microns, so
            // listeners learn it at once.
            MaxTravelChanged?.Invoke(this, new MaxTravelEventArgs(GetMaxTravel()));
        }

        protected long Id
        {
            // Reads the first eight bytes of the native object as its handle. This is valid only
            // while _pPiezo is nonzero, so callers verify first.
            get { return *(long*)_pPiezo; }
        }

        private void ReleasePiezo()
        {
            // The settings are released before the channel they were opened from. Zeroing both
            // makes VerifyDevice fail until a channel is opened again.
            NativeModule.Release((void*)_pSettings);
            NativeModule.Release((void*)_pPiezo);
            _pSettings = IntPtr.Zero;
            _pPiezo = IntPtr.Zero;
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The base check sits one frame deeper, so its depth is raised by one to name the same
            // caller.
            base.VerifyDevice(functionDepth + 1);
            if (_pPiezo == IntPtr.Zero)
            {
                // With depth 1 the frame is the public method that called VerifyDevice, such as
                // GetPosition, and the exception names that method.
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
            StopPolling();
            ReleasePiezo();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsDeviceAvailable()
        {
            return IsConnected;
        }

        public virtual void IdentifyDevice()
        {
            VerifyDevice(1);
            // Identify goes through the core device handle, not the channel's Id.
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
            return new DevParameters(_devParams);
        }

        public virtual void SetDevParams(DevParameters devParams)
        {
            _devParams = new DevParameters(devParams);
        }

        public virtual void SetMasks(LoggingCatagoryCLI loggingMask, LoggingCatagoryCLI outputDebugStringMask)
        {
            _loggingMask = loggingMask;
            _outputDebugStringMask = outputDebugStringMask;
            // The masks are also kept in these fields, so GetMasks answers without asking the
            // native side.
            Module1.dob((uint)loggingMask, (uint)outputDebugStringMask);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetMasks(ref LoggingCatagoryCLI loggingMask, ref LoggingCatagoryCLI outputDebugStringMask)
        {
            // Before any SetMasks these hold the enum's zero values; the call returns true in
            // every case.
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

        /// <summary>
        /// Status replies arrive at once; each is passed to StatusChanged while status is listened to.
        /// </summary>
        public virtual void RequestStatus()
        {
            // VerifyDevice runs even when status is not listened to, so a closed channel throws
            // here either way.
            VerifyDevice(1);
            if (_listenToStatus)
            {
                // The event fires on the calling thread, which during polling is a thread-pool
                // timer thread.
                StatusChanged?.Invoke(this, new PiezoStatusEventArgs(Status));
            }
        }

        public virtual void RequestStatusBits()
        {
            VerifyDevice(1);
        }

        public virtual void RequestVoltage()
        {
            VerifyDevice(1);
        }

        public virtual uint GetStatusBits()
        {
            VerifyDevice(1);
            return NativePiezo.GetStatusBits(Id);
        }

        public virtual IPiezoStatus Status
        {
            // Each access builds a new snapshot from separate native reads of bits, voltage,
            // position and percentage, so the values come from slightly different moments.
            get { return new PiezoStatus(GetStatusBits(), GetOutputVoltage(), GetPosition(), GetPercentageTravel()); }
        }

        public virtual void StartPolling(int ms)
        {
            // Stopping first replaces any earlier timer instead of adding a second one.
            StopPolling();
            _pollingDuration = ms;
            // A due time of 0 fires the first request at once, then every ms milliseconds. An ms
            // of 0 fires once only, and a negative value other than -1 makes the Timer constructor
            // throw.
            _pollingTimer = new Timer(state =>
            {
                try
                {
                    // A DeviceException is dropped so the timer keeps ticking; any other exception
                    // escapes the thread-pool callback.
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
                // A tick already queued on the thread pool can still run after Dispose returns.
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

        #region Output

        public virtual decimal GetMinOutputVoltage()
        {
            return 0M;
        }

        public virtual decimal GetMaxOutputVoltage()
        {
            VerifyDevice(1);
            // The device reports tenths of a volt, so 750 reads as 75.0 V.
            return NativePiezo.GetMaxOutputVoltage(Id) / 10M;
        }

        /// <summary>
        /// Devices drive up to 150 V; a maximum outside 0 to 150 V is refused.
        /// </summary>
        public virtual void SetMaxOutputVoltage(decimal maxVolts)
        {
            VerifyDevice(1);
            // Zero is refused as well, since the voltage conversions divide by this maximum.
            if (maxVolts <= 0M || maxVolts > 150M)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetMaxOutputVoltage", "maxVolts", (double)maxVolts);
            }
            // Converted to tenths and rounded to even: 100.25 V gives 1002.5, which is stored as
            // 1002.
            NativePiezo.SetMaxOutputVoltage(Id, (short)Math.Round(maxVolts * 10M));
        }

        public virtual decimal GetOutputVoltage()
        {
            VerifyDevice(1);
            // Counts scale linearly against the maximum, which is read from the device on each
            // call. With 75 V and 32767 full scale, 16384 counts read as about 37.50 V.
            return NativePiezo.GetOutputVoltage(Id) * GetMaxOutputVoltage() / FullScale;
        }

        /// <summary>
        /// A voltage outside the minimum and maximum output voltage is refused.
        /// </summary>
        public virtual void SetOutputVoltage(decimal volts)
        {
            VerifyDevice(1);
            decimal maxVolts = GetMaxOutputVoltage();
            if (volts < GetMinOutputVoltage() || volts > maxVolts)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetOutputVoltage", "volts", (double)volts);
            }
            // For example, 37.5 V against 75 V gives 37.5 × 32767 / 75 = 16383.5, rounded to even
            // as 16384 counts.
            NativePiezo.SetOutputVoltage(Id, (short)Math.Round(volts * FullScale / maxVolts));
        }

        public virtual void SetZeroOutput()
        {
            VerifyDevice(1);
            // Writes a count of 0 directly, without the range check, and leaves the position
            // sensor's zero as it is.
            NativePiezo.SetOutputVoltage(Id, 0);
        }

        public virtual decimal GetMaxTravel()
        {
            VerifyDevice(1);
            // Tenths of a micron, as for voltage: 200 reads as 20.0 µm, and 0 means no position
            // sensor.
            return NativePiezo.GetMaxTravel(Id) / 10M;
        }

        public virtual decimal GetPosition()
        {
            VerifyDevice(1);
            // Without a sensor the maximum travel is 0, so this reads 0 whatever the count.
            return NativePiezo.GetPosition(Id) * GetMaxTravel() / FullScale;
        }

        /// <summary>
        /// A position needs a position sensor; one outside 0 to the maximum travel is refused.
        /// </summary>
        public virtual void SetPosition(decimal position)
        {
            VerifyDevice(1);
            decimal maxTravel = GetMaxTravel();
            // The maxTravel test also keeps the conversion below from dividing by zero.
            if (maxTravel <= 0M || position < 0M || position > maxTravel)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetPosition", "position", (double)position);
            }
            NativePiezo.SetPosition(Id, (short)Math.Round(position * FullScale / maxTravel));
        }

        /// <summary>
        /// The percentage of the position in closed loop, of the output otherwise.
        /// </summary>
        public virtual decimal GetPercentageTravel()
        {
            VerifyDevice(1);
            // The mode is read first, then the counts, in separate native calls. For example,
            // 16384 counts give 16384 × 100 / 32767 ≈ 50.0015 %.
            short counts = IsClosedLoop ? NativePiezo.GetPosition(Id) : NativePiezo.GetOutputVoltage(Id);
            return counts * 100M / FullScale;
        }

        public virtual void SetPercentageTravel(decimal travel)
        {
            VerifyDevice(1);
            if (travel < 0M || travel > 100M)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetPercentageTravel", "travel", (double)travel);
            }
            // 50 % gives 16383.5, rounded to even as 16384. The same count goes to the position or
            // the output, since both are full-scale counts.
            short counts = (short)Math.Round(travel * FullScale / 100M);
            if (IsClosedLoop)
            {
                NativePiezo.SetPosition(Id, counts);
            }
            else
            {
                NativePiezo.SetOutputVoltage(Id, counts);
            }
        }

        public virtual void SetZero()
        {
            VerifyDevice(1);
            NativePiezo.SetZero(Id);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSetOutputVoltageActive()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSetPositionActive()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSetPositionControlModeActive()
        {
            return false;
        }

        #endregion

        #region Control mode

        private bool IsClosedLoop
        {
            get
            {
                // Only the two closed-loop modes count; any other value, including one the enum
                // does not name, is treated as open loop.
                PiezoControlModeTypes mode = GetPositionControlMode();
                return mode == PiezoControlModeTypes.CloseLoop || mode == PiezoControlModeTypes.CloseLoopSmooth;
            }
        }

        public virtual PiezoControlModeTypes GetPositionControlMode()
        {
            VerifyDevice(1);
            return (PiezoControlModeTypes)NativePiezo.GetPositionControlMode(Id);
        }

        public virtual void SetPositionControlMode(PiezoControlModeTypes mode)
        {
            VerifyDevice(1);
            // The event below reports the mode that was asked for, not one read back from the
            // device, and it runs on the caller's thread.
            NativePiezo.SetPositionControlMode(Id, (short)mode);
            ControlModeUpdate?.Invoke(this, new ControlModeEventArgs(mode));
        }

        public virtual DeviceUnits.ControlDisplayModes GetAvailableModes()
        {
            // Voltage and percentage are always offered, position only with a sensor: 20 µm of
            // travel gives all three flags (7). GetMaxTravel does the device check here.
            DeviceUnits.ControlDisplayModes modes = DeviceUnits.ControlDisplayModes.Voltage | DeviceUnits.ControlDisplayModes.Percentage;
            return GetMaxTravel() > 0M ? modes | DeviceUnits.ControlDisplayModes.Position : modes;
        }

        public virtual InputSourceSettings.PiezoInputSourceFlags GetVoltageSource()
        {
            VerifyDevice(1);
            return (InputSourceSettings.PiezoInputSourceFlags)NativePiezo.GetVoltageSource(Id);
        }

        public virtual void SetVoltageSource(InputSourceSettings.PiezoInputSourceFlags voltageSource)
        {
            VerifyDevice(1);
            NativePiezo.SetVoltageSource(Id, (short)voltageSource);
        }

        public virtual FeedbackLoopConstants GetFeedbackLoopPIconsts()
        {
            VerifyDevice(1);
            short proportional;
            short integral;
            // Returns a new object on each call; editing it changes nothing on the device until it
            // is passed to SetFeedbackLoopPIconsts.
            NativePiezo.GetFeedbackLoopPIconsts(Id, out proportional, out integral);
            return new FeedbackLoopConstants { ProportionalTerm = proportional, IntegralTerm = integral };
        }

        public virtual void SetFeedbackLoopPIconsts(FeedbackLoopConstants feedbackLoopConstants)
        {
            VerifyDevice(1);
            // A null argument fails with NullReferenceException after VerifyDevice, and nothing is
            // sent.
            NativePiezo.SetFeedbackLoopPIconsts(Id, feedbackLoopConstants.ProportionalTerm, feedbackLoopConstants.IntegralTerm);
        }

        #endregion

        #region Jog

        /// <summary>
        /// The step and present value of the quantity jogs move: the position in closed loop with a
        /// position sensor, the percentage in closed loop without one, the voltage in open loop.
        /// </summary>
        public virtual CurrentMode GetJogParams(ref decimal stepSize, ref decimal currentPosition)
        {
            ControlSettings.JogStepStruct steps = GetJogSteps();
            // Open loop is tested first, so a channel with a sensor still jogs volts while in open
            // loop. Each branch reads both its step and its present value.
            if (!IsClosedLoop)
            {
                stepSize = steps.VoltageStepSize;
                currentPosition = GetOutputVoltage();
                return CurrentMode.Voltage;
            }
            // Closed loop without a sensor falls through to percentage, which SetPercentageTravel
            // then writes as a position count.
            if (GetMaxTravel() > 0M)
            {
                stepSize = steps.PositionStepSize;
                currentPosition = GetPosition();
                return CurrentMode.Position;
            }
            stepSize = steps.PercentageStepSize;
            currentPosition = GetPercentageTravel();
            return CurrentMode.Percentage;
        }

        public virtual ControlSettings.JogStepStruct GetJogSteps()
        {
            VerifyDevice(1);
            // Reads the Control section of the block opened with the channel, not the device, and
            // returns a new struct on each call.
            ControlSettings control = new ControlSettings(&NativePiezo.Settings(*(long*)_pSettings)->Control);
            return new ControlSettings.JogStepStruct
            {
                VoltageStepSize = control.VoltageStepSize,
                PercentageStepSize = control.PercentageStepSize,
                PositionStepSize = control.PositionStepSize
            };
        }

        public virtual void SetJogSteps(ControlSettings.JogStepStruct jogSteps)
        {
            VerifyDevice(1);
            // Writes straight into that block, so the next jog uses the new steps.
            ControlSettings control = new ControlSettings(&NativePiezo.Settings(*(long*)_pSettings)->Control);
            control.VoltageStepSize = jogSteps.VoltageStepSize;
            control.PercentageStepSize = jogSteps.PercentageStepSize;
            control.PositionStepSize = jogSteps.PositionStepSize;
        }

        public virtual void Jog(ControlSettings.PiezoJogDirection direction)
        {
            decimal stepSize = 0M;
            decimal current = 0M;
            // Only the step for the present mode is kept; the overload below reads the present
            // value again.
            GetJogParams(ref stepSize, ref current);
            Jog(stepSize, direction);
        }

        /// <summary>
        /// Steps the jogged quantity by stepSize, stopping at its limits.
        /// </summary>
        public virtual void Jog(decimal stepSize, ControlSettings.PiezoJogDirection direction)
        {
            decimal step = 0M;
            decimal current = 0M;
            // Only the mode and the present value are used here; the returned step is not. A
            // negative stepSize moves the opposite way.
            CurrentMode mode = GetJogParams(ref step, ref current);
            decimal target = direction == ControlSettings.PiezoJogDirection.Backward ? current - stepSize : current + stepSize;
            switch (mode)
            {
                case CurrentMode.Voltage:
                    // Clamping keeps the Set calls from throwing at the limits. At 70 V with a 75
                    // V maximum, a forward step of 10 targets 80 and sets 75; backward from 3 V by
                    // 5 sets 0.
                    SetOutputVoltage(Math.Min(Math.Max(target, GetMinOutputVoltage()), GetMaxOutputVoltage()));
                    break;
                case CurrentMode.Position:
                    // Position mode is chosen only when the maximum travel is above 0, so
                    // SetPosition's sensor check passes.
                    SetPosition(Math.Min(Math.Max(target, 0M), GetMaxTravel()));
                    break;
                default:
                    SetPercentageTravel(Math.Min(Math.Max(target, 0M), 100M));
                    break;
            }
        }

        #endregion

        #region Waveform

        public virtual void SetLUTwaveParams(LUTWaveParameters LUTwaveParams)
        {
            VerifyDevice(1);
            // The whole parameter block goes to the device at once, while SetLUTwaveSample writes
            // the samples one index at a time.
            NativePiezo.SetLUTwaveParams(Id, LUTwaveParams);
        }

        public virtual void SetLUTwaveSample(short index, ushort wValue)
        {
            VerifyDevice(1);
            NativePiezo.SetLUTwaveSample(Id, index, wValue);
        }

        public virtual void StartLUTwave()
        {
            VerifyDevice(1);
        }

        public virtual void StopLUTwave()
        {
            VerifyDevice(1);
        }

        #endregion

        #region Settings

        /// <summary>
        /// A concrete subclass, so the abstract PiezoDeviceSettings can be created over a native
        /// block opened here.
        /// </summary>
        private class GenericPiezoSettings : PiezoDeviceSettings
        {
            public GenericPiezoSettings(nint ptr, sbyte* name) : base(ptr, name)
            {
            }
        }

        private static long SettingsId(DeviceSettings deviceSettings)
        {
            PiezoDeviceSettings settings = deviceSettings as PiezoDeviceSettings;
            // The first eight bytes of the native object behind the settings serve as its handle.
            // The value 0, also returned for null or non-piezo settings, tells callers there is
            // nothing to copy.
            return settings == null ? 0 : *(long*)settings.Ptr().Ptr();
        }

        /// <summary>
        /// The device's own settings: changes made through them reach the device at once.
        /// </summary>
        public virtual PiezoDeviceSettings PiezoDeviceSettings
        {
            get
            {
                VerifyDevice(1);
                // The name is marshalled to an ANSI buffer, which is freed in finally once the
                // constructor has returned, whether or not it threw.
                IntPtr name = Marshal.StringToHGlobalAnsi(DeviceName);
                try
                {
                    // Each access opens a new native block for the channel's Id and wraps it in a
                    // new object.
                    return new GenericPiezoSettings(NativePiezo.OpenSettings(Id), (sbyte*)name);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
        }

        /// <summary>
        /// Needs both the core device and the settings block opened by OpenPiezo.
        /// </summary>
        public virtual bool IsPiezoSettingsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsCoreValid && _pSettings != IntPtr.Zero; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSettingsInitialized()
        {
            return IsPiezoSettingsValid;
        }

        public virtual void WaitForSettingsInitialized(int timeout)
        {
            if (!IsSettingsInitialized())
            {
                throw new DeviceNotReadyException(SerialNo, "WaitForSettingsInitialized");
            }
        }

        /// <summary>
        /// Takes the given piezo settings as the device's; with updateDevice the maximum output
        /// voltage and voltage source are applied to the output as well.
        /// </summary>
        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            VerifyDevice(1);
            long settingsId = SettingsId(deviceSettings);
            if (settingsId != 0)
            {
                // The given block is the source and the device's block the target; GetSettings
                // copies the other way.
                NativePiezo.CopySettings(settingsId, *(long*)_pSettings);
                if (updateDevice)
                {
                    CPiezoSettings* settings = NativePiezo.Settings(*(long*)_pSettings);
                    // The copy is already done when this runs. A stored maximum that
                    // SetMaxOutputVoltage refuses therefore throws after the device's block has
                    // changed, and the voltage source is not set.
                    SetMaxOutputVoltage(settings->OutputVoltageRangeData.maxOutputVoltage);
                    SetVoltageSource((InputSourceSettings.PiezoInputSourceFlags)settings->InputSourceData.source);
                }
            }
            // Persisting and UpdateActors run even when the settings were not piezo settings and
            // nothing was copied.
            if (persist)
            {
                PersistSettings();
            }
            // Every actor is handed the settings with no section ID.
            UpdateActors(deviceSettings, null);
        }

        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // The short form always applies the maximum voltage and the voltage source to the
            // device.
            SetSettings(deviceSettings, true, persist);
        }

        public virtual void GetSettings(DeviceSettings deviceSettings)
        {
            VerifyDevice(1);
            long settingsId = SettingsId(deviceSettings);
            if (settingsId != 0)
            {
                NativePiezo.CopySettings(*(long*)_pSettings, settingsId);
            }
        }

        public virtual void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID)
        {
            // Copies the whole block whatever section is asked for.
            GetSettings(deviceSettings);
        }

        public virtual void PersistSettings()
        {
            VerifyDevice(1);
        }

        public virtual PiezoConfiguration PiezoConfiguration
        {
            get { return GetPiezoConfiguration(SerialNo); }
        }

        public virtual PiezoConfiguration GetPiezoConfiguration(string serialNo)
        {
            // Builds a new wrapper on each call, around the configuration the manager holds for
            // serialNo.
            PiezoConfiguration configuration = new PiezoConfiguration();
            configuration.Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
            return configuration;
        }

        /// <summary>
        /// Looks up the configuration. With device settings the device keeps its own; otherwise the
        /// stored settings of the configuration are sent to the device.
        /// </summary>
        public virtual PiezoConfiguration GetPiezoConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            PiezoConfiguration configuration = GetPiezoConfiguration(serialNo);
            // Any mode other than UseDeviceSettings sends a block named after the configuration
            // through SetSettings, which updates the device but does not persist.
            if (startupSettingsMode != DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
            {
                IntPtr name = Marshal.StringToHGlobalAnsi(configuration.DeviceSettingsName);
                try
                {
                    SetSettings(new GenericPiezoSettings(NativePiezo.OpenSettings(0), (sbyte*)name), true, false);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
            return configuration;
        }

        public virtual PiezoSettingsOptions SettingsOptions()
        {
            // The int cast truncates, so 74.9 V gives 74. PiezoType and VariableMaxVoltage keep
            // their defaults (Piezo and false).
            return new PiezoSettingsOptions { MaxVoltage = (int)GetMaxOutputVoltage(), MaxTravel = GetMaxTravel(), FirmwareVersion = FirmwareVersion };
        }

        #endregion

        #region Sequences

        public virtual PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.All;
        }

        public virtual PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            // By default nothing is restored after a sequence, though all state can be.
            return PostSequenceRestoreTypes.None;
        }

        public virtual void StorePreSequenceState()
        {
            VerifyDevice(1);
            // The raw count is stored, not volts, so a restore writes the same fraction of
            // whatever maximum is set at that time. For example, 16384 counts stored at 75 V give
            // about 75 V after the maximum is changed to 150 V.
            _storedOutput = NativePiezo.GetOutputVoltage(Id);
            _storedMode = GetPositionControlMode();
        }

        /// <summary>
        /// Puts the output back as stored; a full restore also puts back the control mode.
        /// </summary>
        public virtual void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full)
        {
            VerifyDevice(1);
            if (full)
            {
                // The mode goes back before the output count is written, and it raises
                // ControlModeUpdate like any other mode change.
                SetPositionControlMode(_storedMode);
            }
            // A partial restore writes only the output count and leaves the present mode as it is.
            NativePiezo.SetOutputVoltage(Id, _storedOutput);
        }

        public virtual void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            if (_functionActorCollection != null)
            {
                // Without a collection nothing happens; otherwise each actor is fetched by name
                // and handed the settings and section.
                foreach (string name in _functionActorCollection.GetFunctionNames())
                {
                    _functionActorCollection.GetFunctionActor(name).UpdateSettings(deviceSettings, settingsID);
                }
            }
        }

        public virtual FunctionActorCollection GetFunctionCollection()
        {
            return _functionActorCollection;
        }

        public virtual List<string> GetFunctionNames()
        {
            // Returns an empty list, not null, when there is no collection; the three lookups
            // below return null in that case.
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
                // The timer is stopped only when disposing, while the native channel and settings
                // are released on both paths.
                if (disposing)
                {
                    StopPolling();
                }
                ReleasePiezo();
            }
            finally
            {
                // Placed in finally, so the base cleanup runs even if releasing throws.
                base.Dispose(disposing);
            }
        }
    }
}
