/*
 * Forms the shared managed base for a device. Derived classes supply the settings, status and
 * enable calls, and this class adds status polling, the function actor collection, logging masks,
 * stored dev parameters and the calls that store and restore device state around a sequence.
 * Polling runs RequestStatus on a timer thread under _pollingLock, and Disconnect takes the same
 * lock, so a disconnect and a poll never overlap. The calls here that reach NativeModule first
 * call VerifyDevice(1), then dereference a native pointer to get the handle they pass on.
 */
namespace Thorlabs.MotionControl.DeviceManagerCLI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

    public abstract unsafe class GenericDeviceCLI : ThorlabsGenericCoreDeviceCLI, IGenericDeviceCLI
    {
        /// <summary>
        /// This is the native controller handle. IsSettingsInitialized treats IntPtr.Zero as not
        /// ready, and the sequence store and restore read their handle through it.
        /// </summary>
        protected IntPtr _pController;
        private readonly FunctionActorCollection _functionActorCollection = new FunctionActorCollection();
        private Timer _pollingTimer;
        /// <summary>
        /// Held by each poll and by Disconnect, so a poll never runs while the device is being
        /// closed.
        /// </summary>
        private readonly object _pollingLock = new object();
        /// <summary>
        /// Period of the running poll timer in ms; it is 0 once StopPolling runs.
        /// </summary>
        private int _pollingDuration;
        protected bool _listenToStatus = true;
        /// <summary>
        /// When false, TestClientWrite raises no CommsListener event.
        /// </summary>
        private bool _commsListener;
        private LoggingCatagoryCLI _loggingMask;
        private LoggingCatagoryCLI _outputDebugStringMask;
        private DevParameters _devParams = new DevParameters();

        public abstract void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist);

        public abstract void GetSettings(DeviceSettings deviceSettings);

        public abstract uint GetStatusBits();

        public abstract void RequestStatus();

        public abstract void EnableDevice();

        public abstract void DisableDevice();

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSettingsInitialized()
        {
            // Needs both a native controller handle and a live connection; either one alone
            // reports false.
            return _pController != IntPtr.Zero && IsConnected;
        }

        public void WaitForSettingsInitialized(int timeout)
        {
            // Polls every 10 ms until settings are ready or timeout ms have passed, and returns
            // either way without saying which. A timeout of 0 or less returns at once.
            Stopwatch watch = Stopwatch.StartNew();
            while (!IsSettingsInitialized() && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(10);
            }
        }

        public void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // Forwards with updateDevice set to true.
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
            // Only actors that report using this settings section are updated; names without an
            // actor are skipped.
            foreach (string name in _functionActorCollection.GetFunctionNames())
            {
                FunctionActor actor = _functionActorCollection.GetFunctionActor(name);
                if (actor != null && actor.UsesSettingsID(settingsID))
                {
                    actor.UpdateSettings(deviceSettings, settingsID);
                }
            }
        }

        public void RequestStatusBits()
        {
            RequestStatus();
        }

        public virtual void StartPolling(int ms)
        {
            // Stops any earlier timer first, so repeated calls replace the poll rather than run
            // two.
            StopPolling();
            _pollingDuration = ms;
            // A due time of 0 makes the first status request run at once, then every ms
            // milliseconds on a thread-pool thread.
            _pollingTimer = new Timer(delegate
            {
                lock (_pollingLock)
                {
                    try
                    {
                        // Only a DeviceException from a poll is absorbed; the next tick tries
                        // again.
                        RequestStatus();
                    }
                    catch (DeviceException)
                    {
                    }
                }
            }, null, 0, ms);
        }

        /// <summary>A disconnect waits for a status poll under way, so no poll reports a device closed under it.</summary>
        public override void Disconnect(bool shutDown)
        {
            lock (_pollingLock)
            {
                base.Disconnect(shutDown);
            }
        }

        public void StopPolling()
        {
            _pollingTimer?.Dispose();
            _pollingTimer = null;
            // Reset so PollingDuration reports 0 when no timer runs.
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
            NativeModule.Identify(*(long*)_pCoreDevice.Ptr());
        }

        public DevParameters GetDevParams()
        {
            // Hands out a new DevParameters built from the held one, and SetDevParams stores a new
            // one built from its argument, so the caller's instance and the held one are separate
            // objects.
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
            // Always reports success.
            return true;
        }

        public void EnableCommsListener([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            _commsListener = enable;
        }

        public void TestClientWrite(byte[] buffer)
        {
            VerifyDevice(1);
            if (_commsListener)
            {
                // The bytes are shown as hex pairs joined by dashes, so {0x01, 0xAB} becomes
                // "01-AB".
                raise_CommsListener(this, new CommsListenerEventArgs(0, BitConverter.ToString(buffer)));
            }
        }

        /// <summary>
        /// What the device holds before a sequence can be put back after it.
        /// </summary>
        public PostSequenceRestoreTypes CanRestorePreSequenceState()
        {
            return PostSequenceRestoreTypes.All;
        }

        public PostSequenceRestoreTypes DefaultRestorePreSequenceState()
        {
            // Although everything can be restored, the default is to restore nothing.
            return PostSequenceRestoreTypes.None;
        }

        public void StorePreSequenceState()
        {
            VerifyDevice(1);
            NativeModule.StoreState(*(long*)_pController);
        }

        public void RestorePreSequenceState([MarshalAs(UnmanagedType.U1)] bool full)
        {
            VerifyDevice(1);
            NativeModule.RestoreState(*(long*)_pController);
            RequestStatus();
        }

        public FunctionActorCollection GetFunctionCollection()
        {
            // Returns the collection itself, so changes made through it affect this device's
            // actors.
            return _functionActorCollection;
        }

        /// <summary>
        /// This and the three lookups below hand the call to the function actor collection.
        /// </summary>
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
    }
}
