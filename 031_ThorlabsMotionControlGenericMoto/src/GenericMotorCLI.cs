/*
 * Base motor class built on a native motor handle. It reads status bits and parameter blocks
 * through NativeMotor, derives State from those bits, and raises StatusChanged and
 * MotorStateUpdate whenever RequestStatus runs: directly, from the polling timer, after enable or
 * disable, or after a command completes. Asynchronous commands take an id from NewCommandID and
 * finish through CompleteCommand, which refreshes status on a pool thread and then calls the
 * callback. InitializeWaitHandler and Wait turn such a callback into a blocking call that rethrows
 * any error kept by RecordError. InitializeCoreStateMachine must run before any member that reads
 * MotorHandle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;

namespace Thorlabs.MotionControl.GenericMotorCLI
{
    /// <summary>
    /// The base of every motor: it holds the native motor (the core state machine), its status,
    /// polling, the motor events and the sequencer function actors.
    /// </summary>
    public abstract partial class GenericMotorCLI : ThorlabsGenericCoreDeviceCLI, IGenericMotor
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct MotorConfiguration
        {
            private long _data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct HardwareInformation
        {
            private long _data;
        }

        /// <summary>
        /// Concrete subclass of the abstract NativeClassPtr, so the motor can own its native block
        /// and release it on Dispose.
        /// </summary>
        protected class NativeMotorPtr : NativeClassPtr
        {
            public unsafe NativeMotorPtr(void* ptr) : base(ptr) { }
        }

        /// <summary>
        /// This is static, so ids come from one counter shared by every motor instance; starting
        /// from 0, the first id issued is 1.
        /// </summary>
        private static long _lastCommandID;

        /// <summary>
        /// Owned native block: InitializeCoreStateMachine replaces and disposes it, and Dispose
        /// disposes it and sets it to null.
        /// </summary>
        private NativeMotorPtr _pCoreStateMachine;
        protected FunctionActorCollection _functionActorCollection;
        private DeviceException _lastDeviceException;
        /// <summary>
        /// The event is created signaled, so a Wait with no prior InitializeWaitHandler returns at
        /// once.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(true);
        private Timer _pollTimer;
        private int _pollingDuration;
        private bool _listenToStatus = true;
        private bool _commsListener;
        private bool _terminated;
        /// <summary>
        /// Holds the bits seen by the previous RequestStatus; because it starts at 0, the first
        /// nonzero read counts as a change.
        /// </summary>
        private uint _lastStatusBits;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;

        public event MotorStateUpdateDelegate MotorStateUpdate;
        public event MotorPositionLimitChangedDelegate MotorPositionLimitChanged;
        public event StatusChangedDelegate StatusChanged;
        public event SettingsUpdateDelegate MotorSettingsUpdate;
        public event MonitorBlocksAvailableDelegate MonitorBlocksAvailable;

        protected GenericMotorCLI()
        {
        }

        /// <summary>
        /// Takes over a native motor handle from the stand-in.
        /// </summary>
        protected unsafe void InitializeCoreStateMachine(IntPtr ptr)
        {
            // Disposing the previous holder first releases its native block when initialization
            // runs again.
            _pCoreStateMachine?.Dispose();
            _pCoreStateMachine = new NativeMotorPtr(ptr.ToPointer());
        }

        protected unsafe long MotorHandle
        {
            // Reads the first 64 bits of the native block. It throws NullReferenceException when
            // no block is held, so callers run VerifyCoreStateMachine first.
            get { return *(long*)_pCoreStateMachine.Ptr(); }
        }

        protected bool IsCoreStateMachineValid
        {
            get { return _pCoreStateMachine != null && _pCoreStateMachine.IsValid(); }
        }

        protected void VerifyCoreStateMachine(int functionDepth)
        {
            if (!IsCoreStateMachineValid)
            {
                // functionDepth picks the stack frame whose method name goes into the exception:
                // GetLEDSwitches passes 1, so the message names GetLEDSwitches rather than
                // VerifyCoreStateMachine.
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        protected static ulong NewCommandID()
        {
            // Interlocked.Increment gives concurrent callers distinct values without a lock.
            return (ulong)Interlocked.Increment(ref _lastCommandID);
        }

        /// <summary>
        /// Reports a finished command to its callback after the caller has the command id.
        /// </summary>
        protected void CompleteCommand(ulong commandID, Action<ulong> callback)
        {
            // The work is queued on the thread pool, so CompleteCommand returns to the caller at
            // once and the callback runs only later.
            ThreadPool.QueueUserWorkItem(delegate
            {
                // As from a device, the completion comes a moment later, once the caller has stored the id.
                Thread.Sleep(20);
                // Status is refreshed before the callback, so StatusChanged and MotorStateUpdate
                // listeners see the state read at completion before the callback runs.
                RequestStatus();
                callback?.Invoke(commandID);
            });
        }

        protected void RecordError(DeviceException exception)
        {
            // Only the latest error is kept; a second one overwrites the first.
            _lastDeviceException = exception;
        }

        public void ClearDeviceExceptions()
        {
            _lastDeviceException = null;
        }

        public void ThrowLastDeviceException()
        {
            DeviceException exception = _lastDeviceException;
            // The error is cleared before throwing, so each recorded error is thrown at most once.
            _lastDeviceException = null;
            if (exception != null)
            {
                throw exception;
            }
        }

        protected void raise_StatusChanged(object sender, StatusEventArgs e)
        {
            StatusChanged?.Invoke(sender, e);
        }

        protected void raise_MotorPositionLimitChanged(object sender, MotorLimitChangedEventArgs e)
        {
            MotorPositionLimitChanged?.Invoke(sender, e);
        }

        protected void BroadcastStateChange()
        {
            MotorStateUpdate?.Invoke(this, new StateChangedEventArgs((int)State));
        }

        public bool Initializing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return false; }
        }

        public bool Terminated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _terminated; }
        }

        public MotorStates State
        {
            get
            {
                // Checks run in the order Terminated, Homing, Moving, Idle. A homing motor whose
                // motion bits are also set reports Homing, and an invalid handle reads as status 0
                // and reports Idle.
                if (_terminated)
                {
                    return MotorStates.Terminated;
                }
                uint status = IsCoreStateMachineValid ? NativeMotor.GetStatusBits(MotorHandle) : 0;
                if ((status & NativeMotor.Homing) != 0)
                {
                    return MotorStates.Homing;
                }
                return (status & 0xF0u) != 0 ? MotorStates.Moving : MotorStates.Idle;
            }
        }

        /// <summary>
        /// Terminated is not Idle, so the extra _terminated test keeps a disposed motor from
        /// reporting busy.
        /// </summary>
        public override bool IsDeviceBusy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return State != MotorStates.Idle && !_terminated; }
        }

        public abstract LimitsData MotorPositionLimits { get; }

        public abstract void Home(int waitTimeout);

        public abstract ulong Home(Action<ulong> callback);

        public abstract void RequestPosition();

        public LEDSwitches GetLEDSwitches()
        {
            VerifyCoreStateMachine(1);
            int value = 0;
            // The block is read into an int and cast to the LEDSwitches enum.
            NativeMotor.GetBlock(MotorHandle, MotorBlocks.LEDSwitches, ref value);
            return (LEDSwitches)value;
        }

        public void SetLEDSwitches(LEDSwitches LEDstate)
        {
            VerifyCoreStateMachine(1);
            NativeMotor.SetBlock(MotorHandle, MotorBlocks.LEDSwitches, (int)LEDstate);
        }

        /// <summary>
        /// Returns a callback which releases the next Wait.
        /// </summary>
        public Action<ulong> InitializeWaitHandler()
        {
            _waitEvent.Reset();
            return delegate { _waitEvent.Set(); };
        }

        public void Wait(int waitTimeout)
        {
            // WaitOne takes milliseconds, and Timeout.Infinite (-1) waits without limit; on expiry
            // the exception names the method that called Wait.
            if (!_waitEvent.WaitOne(waitTimeout))
            {
                throw new MoveTimeoutException(DeviceID, new StackFrame(1, true).GetMethod().Name);
            }
            // Once the event is signaled, an error recorded while the command ran is thrown here.
            ThrowLastDeviceException();
        }

        #region IGenericDeviceCLI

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

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsSettingsInitialized();

        public void WaitForSettingsInitialized(int timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 10 ms until settings are initialized or timeout ms pass. On timeout it
            // returns without an exception, and a timeout of 0 checks only once.
            while (!IsSettingsInitialized() && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(10);
            }
        }

        public virtual void UpdateActors(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            if (_functionActorCollection == null)
            {
                return;
            }
            foreach (string name in _functionActorCollection.GetFunctionNames())
            {
                FunctionActor actor = _functionActorCollection.GetFunctionActor(name);
                // Only actors that report using this section id get the settings; a null
                // settingsID is passed on to each actor as is.
                if (actor != null && actor.UsesSettingsID(settingsID))
                {
                    actor.UpdateSettings(deviceSettings, settingsID);
                }
            }
        }

        public abstract void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist);

        public void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // This overload always writes the settings to the device.
            SetSettings(deviceSettings, true, persist);
        }

        public abstract void GetSettings(DeviceSettings deviceSettings);

        public void GetSettingsByID(DeviceSettings deviceSettings, DeviceSettingsSectionIDs settingsID)
        {
            GetSettings(deviceSettings);
        }

        public void PersistSettings()
        {
            VerifyDeviceConnected(1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDeviceAvailable()
        {
            return IsConnected;
        }

        public unsafe void IdentifyDevice()
        {
            VerifyDeviceConnected(1);
            // Uses the core device handle _pCoreDevice, not the motor handle, so it needs a
            // connection rather than a valid state machine.
            NativeModule.Identify(*(long*)_pCoreDevice.Ptr());
        }

        public DevParameters GetDevParams()
        {
            VerifyCoreStateMachine(1);
            DevParameters devParams = new DevParameters();
            for (int i = 0; i < devParams.DevParams.Length; i++)
            {
                // Index i maps to block MotorBlocks.DevParams + i, so element 0 is block 30 and
                // element 3 is block 33.
                NativeMotor.GetBlock(MotorHandle, MotorBlocks.DevParams + i, ref devParams.DevParams[i]);
            }
            return devParams;
        }

        public void SetDevParams(DevParameters devParams)
        {
            VerifyCoreStateMachine(1);
            for (int i = 0; i < devParams.DevParams.Length; i++)
            {
                NativeMotor.SetBlock(MotorHandle, MotorBlocks.DevParams + i, devParams.DevParams[i]);
            }
        }

        public void EnableDevice()
        {
            VerifyCoreStateMachine(1);
            NativeMotor.Enable(MotorHandle, true);
            // Status is refreshed at once, so listeners see the change without waiting for
            // polling.
            RequestStatus();
        }

        public void DisableDevice()
        {
            VerifyCoreStateMachine(1);
            NativeMotor.Enable(MotorHandle, false);
            RequestStatus();
        }

        /// <summary>
        /// Requests the status every ms milliseconds; status changes are raised as StatusChanged.
        /// </summary>
        public void StartPolling(int ms)
        {
            // Stopping first replaces an existing timer instead of running two.
            StopPolling();
            _pollingDuration = ms;
            // A due time of 0 makes the first request immediate. Callbacks run on pool threads and
            // skip the request while no valid handle is held.
            _pollTimer = new Timer(delegate { if (IsCoreStateMachineValid) { RequestStatus(); } }, null, 0, ms);
        }

        public void StopPolling()
        {
            _pollTimer?.Dispose();
            _pollTimer = null;
            _pollingDuration = 0;
        }

        public int PollingDuration()
        {
            return _pollingDuration;
        }

        /// <summary>
        /// Reads the status; a change is reported to StatusChanged and MotorStateUpdate.
        /// </summary>
        public void RequestStatus()
        {
            // Does nothing without a valid handle or a connection, so timer ticks after a
            // disconnect read nothing.
            if (!IsCoreStateMachineValid || !IsConnected)
            {
                return;
            }
            uint status = NativeMotor.GetStatusBits(MotorHandle);
            // _lastStatusBits is updated even when status listening is off, so turning it back on
            // does not report an old change.
            bool changed = status != _lastStatusBits;
            _lastStatusBits = status;
            // StatusChanged fires on every call while listening, changed or not. MotorStateUpdate
            // fires only when the bits differ from the previous call: 0 then 0x10 raises both, and
            // 0x10 again raises StatusChanged alone.
            if (_listenToStatus)
            {
                StatusBase current = CurrentStatus();
                // A null status from the subclass raises no event.
                if (current != null)
                {
                    raise_StatusChanged(this, new StatusEventArgs(current));
                }
            }
            if (changed)
            {
                BroadcastStateChange();
            }
        }

        /// <summary>
        /// The status read from the device, as the motor's status type.
        /// </summary>
        protected abstract StatusBase CurrentStatus();

        public void RequestStatusBits()
        {
            RequestStatus();
        }

        public uint GetStatusBits()
        {
            VerifyCoreStateMachine(1);
            // Reads the bits directly without updating _lastStatusBits or raising events.
            return NativeMotor.GetStatusBits(MotorHandle);
        }

        public void EnableCommsListener([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            _commsListener = enable;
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

        public void TestClientWrite(byte[] buffer)
        {
            VerifyDeviceConnected(1);
            if (_commsListener)
            {
                // BitConverter.ToString writes the bytes as hyphen-separated hex pairs, so {0x01,
                // 0xAB} becomes 01-AB.
                raise_CommsListener(this, new CommsListenerEventArgs(0, BitConverter.ToString(buffer)));
            }
        }

        /// <summary>
        /// These defaults report no restore support; subclasses override them together with
        /// StorePreSequenceState and RestorePreSequenceState.
        /// </summary>
        public virtual PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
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

        public FunctionActorCollection GetFunctionCollection()
        {
            return _functionActorCollection;
        }

        public List<string> GetFunctionNames()
        {
            // Returns an empty list when there is no collection, while the other lookups below
            // return null.
            return _functionActorCollection?.GetFunctionNames() ?? new List<string>();
        }

        public FunctionActor GetFunctionActor(string functionName)
        {
            return _functionActorCollection?.GetFunctionActor(functionName);
        }

        public FunctionParameters GetFunctionParameters(string functionName)
        {
            return _functionActorCollection?.GetFunctionParameters(functionName);
        }

        public List<FunctionParameterDefinition> GetFunctionParametersDefinitions(string functionName)
        {
            return _functionActorCollection?.GetFunctionParametersDefinitions(functionName);
        }

        #endregion

        public override void DisconnectTidyUp()
        {
            // Stops the timer so status requests end with the connection.
            StopPolling();
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Polling stops before the handle is released, and _terminated is set so State
                // reports Terminated. The finally block runs base disposal even if releasing the
                // native block throws.
                try
                {
                    StopPolling();
                    _terminated = true;
                    _pCoreStateMachine?.Dispose();
                    _pCoreStateMachine = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }

    /// <summary>
    /// Ids of the parameter blocks a motor keeps beside velocity, jog, home and limit switch; the ten
    /// device parameters and the potentiometer's threshold and velocity pairs each take a block.
    /// </summary>
    public static class MotorBlocks
    {
        public const int LEDSwitches = 10;
        public const int Backlash = 11;
        public const int MoveAbsolutePosition = 12;
        public const int MoveRelativeDistance = 13;
        public const int DigitalOutputs = 14;
        public const int FrontPanelLocked = 15;
        /// <summary>
        /// Base id: GetDevParams and SetDevParams address parameter i at block 30 + i.
        /// </summary>
        public const int DevParams = 30;
        public const int Potentiometer = 40;
    }
}
