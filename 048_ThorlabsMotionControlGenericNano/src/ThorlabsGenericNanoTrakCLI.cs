/*
 * Wraps one NanoTrak channel of a native device behind the IGenericNanoTrak interface. Connect
 * opens the core device, then a channel handle and a settings handle; the first long of each
 * handle is the id passed to the native calls. Most getters and setters go through Values, which
 * runs the device checks and then reads or writes the channel's native values block, locking that
 * block where several fields must change together. Apart from RequestStatus, the Request methods
 * only check readiness, and status updates are raised from RequestStatus, either called directly
 * or from a polling timer. Settings move by copying between native settings blocks, and the
 * handles are released on disconnect and on dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericNanoTrak;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public partial class NanoTrakStatus
    {
        /// <summary>
        /// A status as the device reports it; it counts as valid.
        /// </summary>
        internal NanoTrakStatus(uint status, TIAReading reading, HVPosition circlePosition, double circleDiameter)
        {
            _status = status;
            _reading = reading;
            _circlePosition = circlePosition;
            _circleDiameter = circleDiameter;
            _valid = true;
        }
    }

    /// <summary>
    /// The generic NanoTrak channel: it moves its circle and tracks the signal at the TIA input.
    /// Positions are in NanoTrak units (0 to 10 on each axis), the signal in amps.
    /// </summary>
    public unsafe partial class ThorlabsGenericNanoTrakCLI : ThorlabsGenericCoreDeviceCLI, IGenericNanoTrak
    {
        /// <summary>
        /// Full-scale current of each TIA range in amps, indexed by the range value minus
        /// Range3nA's value 3: Range3nA (3) gives index 0 and 3e-9, and Range10mA (16) gives index
        /// 13 and 10e-3. Its 14 entries must stay in step with the 14 TIARange values.
        /// </summary>
        private static readonly double[] _rangeFullScale = { 3e-9, 10e-9, 30e-9, 100e-9, 300e-9, 1e-6, 3e-6, 10e-6, 30e-6, 100e-6, 300e-6, 1e-3, 3e-3, 10e-3 };

        protected FunctionActorCollection _functionActorCollection;

        /// <summary>
        /// Native handle of the open channel; its first long is the id passed to the NativeNanoTrak
        /// calls. IntPtr.Zero means no channel is open, which VerifyDevice reports as not ready.
        /// </summary>
        private IntPtr _pNanoTrak;
        /// <summary>
        /// Native handle of the channel's settings, opened after the channel handle and released
        /// before it.
        /// </summary>
        private IntPtr _pSettings;
        private Timer _pollingTimer;
        private int _pollingDuration;
        /// <summary>
        /// Starts true, so RequestStatus raises StatusUpdate until SetListenToStatus(false) is
        /// called.
        /// </summary>
        private bool _listenToStatus = true;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;
        private DevParameters _devParams = new DevParameters();
        /// <summary>
        /// Operating mode saved by StorePreSequenceState and put back by RestorePreSequenceState.
        /// </summary>
        private NanoTrakStatus.OperatingModes _storedMode;

        public virtual event NanoTrakStatusUpdateDelegate StatusUpdate;

        public ThorlabsGenericNanoTrakCLI()
        {
        }

        #region Connection

        public override void Connect(string serialNo)
        {
            // The core device is connected before the channel is opened, because OpenNanoTrak
            // opens the channel by SerialNo. Channel 1 is the only channel this method opens.
            ConnectDevice(serialNo);
            OpenNanoTrak(1);
        }

        protected void OpenNanoTrak(short channel)
        {
            // Releasing first means that reopening, or connecting again, leaves no earlier handles
            // held.
            ReleaseNanoTrak();
            _pNanoTrak = NativeNanoTrak.Open(SerialNo, channel);
            // The settings handle is opened from the id at the start of the channel handle, so the
            // channel has to be opened first.
            _pSettings = NativeNanoTrak.OpenSettings(*(long*)_pNanoTrak);
        }

        private void ReleaseNanoTrak()
        {
            // The handles are released in the reverse order of opening, and both fields are zeroed
            // afterwards, so later calls fail in VerifyDevice instead of using a released handle.
            NativeModule.Release((void*)_pSettings);
            NativeModule.Release((void*)_pNanoTrak);
            _pSettings = IntPtr.Zero;
            _pNanoTrak = IntPtr.Zero;
        }

        /// <summary>
        /// The values the device keeps; checks the device is ready first.
        /// </summary>
        protected NativeNanoTrak.Values Values(int functionDepth)
        {
            // functionDepth + 1 accounts for this method's own frame, so the
            // DeviceNotReadyException names the public caller. For example, GetGain calls
            // Values(1), which calls VerifyDevice(2), and frame 2 counted from VerifyDevice is
            // GetGain.
            VerifyDevice(functionDepth + 1);
            return NativeNanoTrak.Get(*(long*)_pNanoTrak);
        }

        protected override void VerifyDevice(int functionDepth)
        {
            base.VerifyDevice(functionDepth + 1);
            if (_pNanoTrak == IntPtr.Zero)
            {
                // functionDepth counts stack frames back from this method to the public caller
                // whose name goes into the exception.
                throw new DeviceNotReadyException(SerialNo, new System.Diagnostics.StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus
        {
            // Fixed at OK; the connection isn't inspected.
            get { return ThorlabsConnectionManager.CommsStatusType.OK; }
        }

        public override ThorlabsConnectionManager.DeviceTypes DeviceType
        {
            get { return ThorlabsConnectionManager.DeviceTypes.SingleDevice; }
        }

        public override void DisconnectTidyUp()
        {
            StopPolling();
            ReleaseNanoTrak();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsDeviceAvailable()
        {
            // Reports the connection state only; the channel handle isn't checked.
            return IsConnected;
        }

        public virtual void IdentifyDevice()
        {
            VerifyDevice(1);
            // Identify takes the core device's id, not the channel's, but VerifyDevice still
            // requires the channel handle to be open.
            NativeModule.Identify(*(long*)_pCoreDevice.Ptr());
        }

        public virtual void EnableDevice()
        {
            NativeNanoTrak.Values values = Values(1);
            // The lock keeps this read-modify-write of Status from interleaving with other locked
            // access to the values; bits other than ChannelsEnabled are left unchanged.
            lock (values)
            {
                values.Status |= NativeNanoTrak.ChannelsEnabled;
            }
        }

        public virtual void DisableDevice()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                values.Status &= ~NativeNanoTrak.ChannelsEnabled;
            }
        }

        public virtual DevParameters GetDevParams()
        {
            // Copies are made on both get and set, so a caller's object never shares state with
            // the stored parameters.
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
            // The masks are cached for GetMasks and are also passed on as uint values to
            // Module1.dob.
            Module1.dob((uint)loggingMask, (uint)outputDebugStringMask);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetMasks(ref LoggingCatagoryCLI loggingMask, ref LoggingCatagoryCLI outputDebugStringMask)
        {
            loggingMask = _loggingMask;
            outputDebugStringMask = _outputDebugStringMask;
            // Returns the cached masks, which hold their default values until SetMasks is called;
            // the result is true in every case.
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
        /// Status replies arrive at once; each is passed to StatusUpdate while status is listened to.
        /// </summary>
        public virtual void RequestStatus()
        {
            VerifyDevice(1);
            // When status isn't listened to, the call still checks readiness and may throw, but it
            // raises no event.
            if (_listenToStatus)
            {
                // Handlers run synchronously on the calling thread, which under polling is a
                // thread-pool timer thread.
                StatusUpdate?.Invoke(this, new NanoTrakStatusEventArgs(Status));
                OnStatusUpdate();
            }
        }

        public virtual void RequestStatusBits()
        {
            VerifyDevice(1);
        }

        public virtual uint GetStatusBits()
        {
            return Values(1).Status;
        }

        public virtual NanoTrakStatus Status
        {
            // Each part comes from its own Values call, so the four parts are read one after
            // another and not under a single lock.
            get { return new NanoTrakStatus(GetStatusBits(), GetReading(), GetCirclePosition(), GetCircleDiameter()); }
        }

        public virtual void StartPolling(int ms)
        {
            // Stopping first keeps a single timer alive, so a second StartPolling replaces the
            // first.
            StopPolling();
            _pollingDuration = ms;
            // A due time of 0 makes the first RequestStatus run at once; it then repeats every ms
            // milliseconds on a thread-pool thread.
            _pollingTimer = new Timer(state =>
            {
                try
                {
                    // A DeviceException thrown during a poll is dropped so the timer keeps firing;
                    // any other exception isn't caught here.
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
                // Disposing the timer stops further callbacks, though one that is already running
                // may still finish.
                _pollingTimer.Dispose();
                _pollingTimer = null;
            }
            // Zero tells PollingDuration callers that no polling is running.
            _pollingDuration = 0;
        }

        public virtual int PollingDuration()
        {
            return _pollingDuration;
        }

        #endregion

        #region Tracking

        public virtual void RequestMode()
        {
            VerifyDevice(1);
        }

        public virtual NanoTrakStatus.OperatingModes GetMode()
        {
            return (NanoTrakStatus.OperatingModes)Values(1).Mode;
        }

        public virtual void SetMode(NanoTrakStatus.OperatingModes mode)
        {
            VerifyDevice(1);
            // The mode goes to the native call as its short value.
            NativeNanoTrak.SetMode(*(long*)_pNanoTrak, (short)mode);
        }

        public virtual void RequestSignalState()
        {
            VerifyDevice(1);
        }

        /// <summary>
        /// The signal is good while the reading is above the tracking threshold.
        /// </summary>
        public virtual NanoTrakStatus.SignalState GetSignalState()
        {
            // The comparison is strict: with a threshold of 1e-6 A, a reading of exactly 1e-6 A
            // gives BadSignal and a reading of 1.1e-6 A gives GoodSignal.
            return GetReading().AbsoluteReading > GetTrackingThresholdSignal() ? NanoTrakStatus.SignalState.GoodSignal : NanoTrakStatus.SignalState.BadSignal;
        }

        public virtual void RequestTrackingThresholdSignal()
        {
            VerifyDevice(1);
        }

        public virtual double GetTrackingThresholdSignal()
        {
            return Values(1).Threshold;
        }

        public virtual void SetTrackingThresholdSignal(double threshold)
        {
            Values(1).Threshold = threshold;
        }

        public virtual void RequestReading()
        {
            VerifyDevice(1);
        }

        /// <summary>
        /// The signal in amps and as a percentage of the full scale of the TIA range it is read in.
        /// </summary>
        public virtual TIAReading GetReading()
        {
            NativeNanoTrak.Values values = Values(1);
            TIAReading reading = new TIAReading();
            // The reading and the range are taken under one lock, so the reading is scaled by the
            // range it was taken in.
            lock (values)
            {
                reading.AbsoluteReading = values.Reading;
                reading.SelectedRange = (TIARangeParameters.TIARange)values.Range;
            }
            // Example: 5e-9 A in Range10nA (value 4) uses index 4 - 3 = 1, whose full scale is
            // 10e-9, so the relative reading is 50 percent. The stored range must be one of the 14
            // TIARange values for the index to fall inside the table.
            reading.RelativeReading = reading.AbsoluteReading * 100.0 / _rangeFullScale[(int)reading.SelectedRange - (int)TIARangeParameters.TIARange.Range3nA];
            return reading;
        }

        public virtual void RequestFeedbackSource()
        {
            VerifyDevice(1);
        }

        public virtual IOSettingsSettings.FeedbackSources GetFeedbackSource()
        {
            return (IOSettingsSettings.FeedbackSources)Values(1).FeedbackSource;
        }

        public virtual void SetFeedbackSource(IOSettingsSettings.FeedbackSources input)
        {
            Values(1).FeedbackSource = (ushort)input;
        }

        public virtual void RequestGain()
        {
            VerifyDevice(1);
        }

        public virtual short GetGain()
        {
            return Values(1).Gain;
        }

        public virtual void SetGain(short gain)
        {
            Values(1).Gain = gain;
        }

        public virtual void RequestPhaseCompensationParams()
        {
            VerifyDevice(1);
        }

        public virtual HVCompensationParams GetPhaseCompensationParams()
        {
            // When nothing of type HVCompensationParams is stored, a new default object is
            // returned and nothing is stored.
            return Values(1).PhaseCompensation as HVCompensationParams ?? new HVCompensationParams();
        }

        public virtual void SetPhaseCompensationParams(HVCompensationParams @params)
        {
            // The object is stored as given; it isn't copied the way SetCircleDiameterLUT copies
            // its table.
            Values(1).PhaseCompensation = @params;
        }

        public virtual int GetLEDsetting()
        {
            return Values(1).LEDs;
        }

        public virtual void SetLEDs(int setting)
        {
            Values(1).LEDs = setting;
        }

        public virtual void RequestLEDsetting()
        {
            VerifyDevice(1);
        }

        #endregion

        #region Circle

        private static void VerifyPosition(string deviceID, string functionName, HVPosition pos)
        {
            // Both bounds are inclusive, so 0.0 and 10.0 pass and 10.01 throws. H is checked
            // first, so when both are out of range only HPosition is reported.
            if (pos.HPosition < 0.0 || pos.HPosition > 10.0)
            {
                throw new DeviceParameterRangeException(deviceID, functionName, "HPosition", pos.HPosition);
            }
            if (pos.VPosition < 0.0 || pos.VPosition > 10.0)
            {
                throw new DeviceParameterRangeException(deviceID, functionName, "VPosition", pos.VPosition);
            }
        }

        public virtual void RequestCircleHomePosition()
        {
            VerifyDevice(1);
        }

        public virtual HVPosition GetCircleHomePosition()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                return new HVPosition(values.HomeH, values.HomeV);
            }
        }

        /// <summary>
        /// A home position off the 0 to 10 square is refused.
        /// </summary>
        public virtual void SetCircleHomePosition(HVPosition pos)
        {
            NativeNanoTrak.Values values = Values(1);
            // The position is checked before the lock is taken, so a refused position leaves the
            // stored home unchanged.
            VerifyPosition(SerialNo, "SetCircleHomePosition", pos);
            lock (values)
            {
                // Both coordinates are written under one lock, so a locked reader never sees a new
                // H with an old V.
                values.HomeH = pos.HPosition;
                values.HomeV = pos.VPosition;
            }
        }

        public virtual void HomeCircle()
        {
            VerifyDevice(1);
            NativeNanoTrak.HomeCircle(*(long*)_pNanoTrak);
        }

        public virtual void RequestCirclePosition()
        {
            VerifyDevice(1);
        }

        public virtual HVPosition GetCirclePosition()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                // H and V are read under the lock, so they come from the same moment.
                return new HVPosition(values.PositionH, values.PositionV);
            }
        }

        /// <summary>
        /// The travel of the horizontal and vertical outputs, in microns.
        /// </summary>
        public virtual Tools.Common.Pair<double, double> GetMaxTravel()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                return new Tools.Common.Pair<double, double>(values.MaxTravelH, values.MaxTravelV);
            }
        }

        public virtual void RequestCircleParams()
        {
            VerifyDevice(1);
        }

        public virtual CircleParameters GetCircleParams()
        {
            NativeNanoTrak.Values values = Values(1);
            // Only the mode is taken from the stored parameters; the diameter comes from
            // CircleDiameter, which SetCircleParams changes only in UserDefined mode. With nothing
            // stored, the mode is whatever a new CircleParameters holds.
            CircleParameters stored = values.CircleParams as CircleParameters;
            CircleParameters circleParameters = new CircleParameters();
            if (stored != null)
            {
                circleParameters.Mode = stored.Mode;
            }
            circleParameters.Diameter = values.CircleDiameter;
            return circleParameters;
        }

        /// <summary>
        /// In the user defined mode the circle takes the diameter given; a negative one is refused.
        /// </summary>
        public virtual void SetCircleParams(CircleParameters @params)
        {
            NativeNanoTrak.Values values = Values(1);
            // A diameter of 0 is accepted; a negative one throws before anything is changed.
            if (@params.Diameter < 0.0)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetCircleParams", "Diameter", @params.Diameter);
            }
            lock (values)
            {
                // A copy is stored, so later changes to the caller's object don't reach the stored
                // parameters. In any mode other than UserDefined, CircleDiameter keeps its value:
                // after setting another mode with diameter 2, GetCircleDiameter still gives the
                // earlier diameter.
                values.CircleParams = new CircleParameters { Mode = @params.Mode, Diameter = @params.Diameter };
                if (@params.Mode == CircleParameters.CircleDiameterModes.UserDefined)
                {
                    values.CircleDiameter = @params.Diameter;
                }
            }
        }

        public virtual double GetCircleDiameter()
        {
            return Values(1).CircleDiameter;
        }

        public virtual void SetCircleDiameter(double diameter)
        {
            // Reads the parameters, edits them and writes them back, forcing UserDefined so that
            // the new diameter takes effect; SetCircleParams refuses a negative diameter.
            CircleParameters circleParameters = GetCircleParams();
            circleParameters.Diameter = diameter;
            circleParameters.Mode = CircleParameters.CircleDiameterModes.UserDefined;
            SetCircleParams(circleParameters);
        }

        public virtual void RequestCircleDiameterLUT()
        {
            VerifyDevice(1);
        }

        public virtual CircleDiameterLUT GetCircleDiameterLUT()
        {
            CircleDiameterLUT lut = Values(1).CircleDiameterLUT as CircleDiameterLUT;
            // The stored table is copied out, so editing the result changes nothing until
            // SetCircleDiameterLUT is called. With no table stored, a new one built for Range3nA
            // is returned and nothing is stored.
            return lut == null ? new CircleDiameterLUT(TIARangeParameters.TIARange.Range3nA) : new CircleDiameterLUT(lut);
        }

        public virtual void SetCircleDiameterLUT(CircleDiameterLUT LUT)
        {
            // A copy is stored, so the caller may keep changing its own table.
            Values(1).CircleDiameterLUT = new CircleDiameterLUT(LUT);
        }

        #endregion

        #region TIA range

        public virtual void RequestTIArangeParams()
        {
            VerifyDevice(1);
        }

        public virtual TIARangeParameters GetTIArangeParams()
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                // The mode and the odd/even choice are read under one lock, so they match.
                return new TIARangeParameters { Mode = (TIARangeParameters.TIARangeModes)values.RangeMode, ChangeToOddOrEven = (TIARangeParameters.OddOrEven)values.OddOrEven };
            }
        }

        public virtual void SetTIArangeParams(TIARangeParameters @params)
        {
            // Both fields are passed, so this method always replaces the odd/even choice, unlike a
            // SetTIARangeMode call with null.
            SetTIARangeMode(@params.Mode, @params.ChangeToOddOrEven);
        }

        public virtual TIARangeParameters.TIARangeModes GetTIArangeMode()
        {
            return (TIARangeParameters.TIARangeModes)Values(1).RangeMode;
        }

        /// <summary>
        /// Auto ranging shows in the status bits; without oddOrEven the odd or even choice is kept.
        /// </summary>
        public virtual void SetTIARangeMode(TIARangeParameters.TIARangeModes mode, TIARangeParameters.OddOrEven? oddOrEven)
        {
            NativeNanoTrak.Values values = Values(1);
            lock (values)
            {
                values.RangeMode = (short)mode;
                if (oddOrEven.HasValue)
                {
                    values.OddOrEven = (short)oddOrEven.Value;
                }
                // autoRange has the same value as Auto, so either one sets the AutoRanging bit;
                // Manual and fixedRange clear it. The mode, the choice and the bit change under
                // one lock.
                values.Status = mode == TIARangeParameters.TIARangeModes.Auto ? values.Status | NativeNanoTrak.AutoRanging : values.Status & ~NativeNanoTrak.AutoRanging;
            }
        }

        public virtual TIARangeParameters.TIARange GetTIArange()
        {
            return (TIARangeParameters.TIARange)Values(1).Range;
        }

        public virtual void SetTIARange(TIARangeParameters.TIARange range)
        {
            NativeNanoTrak.Values values = Values(1);
            // Only values 3 (Range3nA) to 16 (Range10mA) are accepted, so 2 or 17 throws; this
            // keeps GetReading's index inside its table.
            if (range < TIARangeParameters.TIARange.Range3nA || range > TIARangeParameters.TIARange.Range10mA)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetTIARange", "range", (int)range);
            }
            values.Range = (short)range;
        }

        public virtual LowPassFilters GetTIALPFilterParams()
        {
            // When nothing of type LowPassFilters is stored, a new default object is returned and
            // nothing is stored.
            return Values(1).LowPassFilters as LowPassFilters ?? new LowPassFilters();
        }

        public virtual void RequestTIALPFilterParams()
        {
            VerifyDevice(1);
        }

        public virtual void SetTIALPFilterParams(LowPassFilters @params)
        {
            // The object is stored as given, without a copy.
            Values(1).LowPassFilters = @params;
        }

        #endregion

        #region Settings

        private class GenericNanoTrakSettings : NanoTrakDeviceSettings
        {
            public GenericNanoTrakSettings(IntPtr ptr, sbyte* name) : base(ptr, name)
            {
            }
        }

        /// <summary>
        /// Wraps a settings block of the device; a device with more sections gives its own settings class.
        /// </summary>
        protected virtual NanoTrakDeviceSettings CreateNanoTrakDeviceSettings(IntPtr ptr, sbyte* name)
        {
            // A subclass overrides this to wrap the block in a fuller settings class.
            return new GenericNanoTrakSettings(ptr, name);
        }

        private long SettingsId
        {
            // First long of the settings handle: the id that NativeNanoTrak.CopySettings works
            // with.
            get { return *(long*)_pSettings; }
        }

        private static long SettingsIdOf(DeviceSettings deviceSettings)
        {
            NanoTrakDeviceSettings settings = deviceSettings as NanoTrakDeviceSettings;
            // Null, or settings that aren't NanoTrakDeviceSettings, give 0, which SetSettings and
            // GetSettings take to mean there is nothing to copy.
            return settings == null ? 0 : *(long*)settings.NativePtr();
        }

        /// <summary>
        /// The device's own settings: changes made through them reach the device at once.
        /// </summary>
        public virtual NanoTrakDeviceSettings NanoTrakDeviceSettings
        {
            get
            {
                VerifyDevice(1);
                // The name is held in unmanaged ANSI memory only for the constructor call and is
                // freed once the wrapper is built, so the wrapper must not keep the pointer.
                IntPtr name = Marshal.StringToHGlobalAnsi(DeviceName);
                try
                {
                    // Each get opens a new settings handle from the channel id, separate from
                    // _pSettings.
                    return CreateNanoTrakDeviceSettings(NativeNanoTrak.OpenSettings(*(long*)_pNanoTrak), (sbyte*)name);
                }
                finally
                {
                    Marshal.FreeHGlobal(name);
                }
            }
        }

        /// <summary>
        /// False once ReleaseNanoTrak has zeroed the settings handle, or while the core device
        /// isn't valid.
        /// </summary>
        public virtual bool IsNanoTrakSettingsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsCoreValid && _pSettings != IntPtr.Zero; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsSettingsInitialized()
        {
            return IsNanoTrakSettingsValid;
        }

        public virtual void WaitForSettingsInitialized(int timeout)
        {
            // Checks once without waiting, and throws DeviceNotReadyException naming this method
            // when settings aren't open.
            if (!IsSettingsInitialized())
            {
                throw new DeviceNotReadyException(SerialNo, "WaitForSettingsInitialized");
            }
        }

        public virtual void RequestSettings()
        {
            VerifyDevice(1);
        }

        /// <summary>
        /// Takes the given NanoTrak settings as the device's.
        /// </summary>
        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            VerifyDevice(1);
            long settingsId = SettingsIdOf(deviceSettings);
            // Copies from the given block into the device's block; a block with the same id isn't
            // copied onto itself.
            if (settingsId != 0 && settingsId != SettingsId)
            {
                NativeNanoTrak.CopySettings(settingsId, SettingsId);
            }
            if (persist)
            {
                PersistSettings();
            }
            // The null section id passes the settings to the actors for all sections.
            UpdateActors(deviceSettings, null);
        }

        public virtual void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            SetSettings(deviceSettings, true, persist);
        }

        public virtual void GetSettings(DeviceSettings deviceSettings)
        {
            VerifyDevice(1);
            long settingsId = SettingsIdOf(deviceSettings);
            if (settingsId != 0 && settingsId != SettingsId)
            {
                // Copies in the opposite direction from SetSettings: the device's block goes into
                // the given one.
                NativeNanoTrak.CopySettings(SettingsId, settingsId);
            }
        }

        public virtual void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID)
        {
            GetSettings(deviceSettings);
        }

        public virtual void PersistSettings()
        {
            VerifyDevice(1);
        }

        public virtual NanoTrakConfiguration DeviceConfiguration
        {
            get { return GetNanoTrakConfiguration(SerialNo); }
        }

        public virtual NanoTrakConfiguration GetNanoTrakConfiguration(string serialNo)
        {
            NanoTrakConfiguration configuration = new NanoTrakConfiguration();
            // The configuration is looked up by the serial number given, which need not be this
            // device's.
            configuration.Internal = PrivateInternal.Settings.DeviceConfigurationManager.Instance.GetDeviceConfiguration(serialNo);
            return configuration;
        }

        #endregion

        #region Sequences

        public virtual PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            // Restoring everything is offered, while the default below restores nothing.
            return PostSequenceRestoreTypes.All;
        }

        public virtual PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.None;
        }

        public virtual void StorePreSequenceState()
        {
            // Only the operating mode is saved.
            _storedMode = GetMode();
        }

        public virtual void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full)
        {
            // The mode is set back whether full is true or false; before any StorePreSequenceState
            // call, _storedMode holds the enum's default value of 0.
            SetMode(_storedMode);
        }

        public virtual void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            // With no collection set, no actor is updated; otherwise each actor gets the same
            // settings and section id.
            if (_functionActorCollection != null)
            {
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
            // Gives an empty list rather than null when there is no collection, while the three
            // lookups below give null.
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
                // The timer is managed, so it is stopped only when disposing; the native handles
                // are released in both cases.
                if (disposing)
                {
                    StopPolling();
                }
                ReleaseNanoTrak();
            }
            finally
            {
                // Base disposal runs even if releasing the handles throws.
                base.Dispose(disposing);
            }
        }
    }
}
