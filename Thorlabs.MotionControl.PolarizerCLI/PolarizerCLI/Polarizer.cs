/*
 * Drives a three-paddle polarization controller, converting between degrees and native steps.
 * Connect opens a main motor handle on channel 1 and one native handle per paddle, kept in
 * _paddles. Every paddle command, status and position read looks up its handle through Paddle, so
 * Connect must come first. Degree values are multiplied or divided by NativeMotor.Resolution, and
 * the jog and velocity parameters travel through one native block read and written with the main
 * handle. Commands return an ID from Complete; the timeout overloads pass a wait handler as the
 * callback and then block in Wait.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;

namespace Thorlabs.MotionControl.PolarizerCLI
{
    /// <summary>
    /// The motorised polarization controller: up to three paddles, each a motor on its own channel
    /// (paddle n on channel 1 &lt;&lt; (n - 1)), positions in degrees.
    /// </summary>
    public class Polarizer : GenericMotorCLI.GenericMotorCLI
    {
        public const int DevicePrefix = 38;

        /// <summary>
        /// Upper bound in degrees for MoveTo; MoveJog clamps to it and GetMaxTravel returns it.
        /// </summary>
        private const decimal MaxTravel = 180m;

        /// <summary>
        /// Block number used by both GetPolParams and SetPolParams, so reads and writes address the
        /// same block.
        /// </summary>
        private const int ParamsBlock = 20;

        /// <summary>
        /// Sequential layout keeps the declared field order for the native block copy: a ushort
        /// velocity, then three int jog sizes in steps.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PolParams
        {
            public ushort Velocity;
            public int JogSize1, JogSize2, JogSize3;
        }

        /// <summary>
        /// Maps each paddle to its handle; filled in Connect, and Home and Stop iterate its keys.
        /// </summary>
        private readonly Dictionary<PolarizerPaddles, long> _paddles = new Dictionary<PolarizerPaddles, long>();

        /// <summary>
        /// All three paddles start enabled; the value is only stored here and copied into settings
        /// by GetSettings.
        /// </summary>
        private PolarizerPaddleFlags _enabledPaddles = PolarizerPaddleFlags.PositionA | PolarizerPaddleFlags.PositionB | PolarizerPaddleFlags.PositionC;

        /// <summary>
        /// This and _settings stay null until GetDeviceConfiguration runs, and IsSettingsKnown
        /// reads false until then.
        /// </summary>
        private PolarizerConfiguration _configuration;

        private ThorlabsPolarizerSettings _settings;

        protected Polarizer(string serialNo)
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
            return CreatePolarizer(serialNo);
        }

        public static Polarizer CreatePolarizer(string serialNo)
        {
            return new Polarizer(serialNo);
        }

        /// <summary>
        /// Connects the controller and opens the motor of each paddle.
        /// </summary>
        public override unsafe void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            // Cleared first because Dictionary.Add throws ArgumentException on a duplicate key,
            // which a second Connect would otherwise hit.
            _paddles.Clear();
            for (PolarizerPaddles paddle = PolarizerPaddles.Paddle1; paddle <= PolarizerPaddles.Paddle3; paddle++)
            {
                // Paddle n opens channel 1 << (n - 1): paddle 1 on channel 1, paddle 2 on channel
                // 2, paddle 3 on channel 4.
                _paddles.Add(paddle, *(long*)NativeMotor.Open(serialNo, (short)(1 << ((int)paddle - 1))));
            }
            _functionActorCollection = new FunctionActorCollection();
            // Only the Wait actor is registered for this device.
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
        }

        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.SingleDevice;

        /// <summary>
        /// A new default LimitsData on every read.
        /// </summary>
        public override LimitsData MotorPositionLimits => new LimitsData();

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsSettingsInitialized()
        {
            return IsCoreStateMachineValid && IsConnected;
        }

        public int GetPaddleCount()
        {
            return 3;
        }

        public decimal GetMaxTravel()
        {
            return MaxTravel;
        }

        public decimal GetStepsPerDegree()
        {
            // Steps per degree; every degree-to-step conversion in this class goes through here.
            return (decimal)NativeMotor.Resolution;
        }

        private long Paddle(PolarizerPaddles paddle)
        {
            // The connection check runs before the lookup; a paddle value that is not in the
            // dictionary then throws KeyNotFoundException.
            VerifyDeviceConnected(2);
            return _paddles[paddle];
        }

        public void SetEnabledPaddles(PolarizerPaddleFlags paddles)
        {
            _enabledPaddles = paddles;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPaddleEnabled(PolarizerPaddles paddle)
        {
            // Paddle 3 gives 1 << 2 = 4, which is PositionC; HasFlag is true only if that bit is
            // set.
            return _enabledPaddles.HasFlag((PolarizerPaddleFlags)(1 << ((int)paddle - 1)));
        }

        public decimal Position(PolarizerPaddles paddle)
        {
            // Native step count divided by steps per degree: with 1000 steps per degree, 45000
            // steps read as 45 degrees.
            return NativeMotor.GetPosition(Paddle(paddle)) / GetStepsPerDegree();
        }

        public override void RequestPosition()
        {
            // Only the state machine check runs; Position reads the native position on each call
            // instead.
            VerifyCoreStateMachine(1);
        }

        protected override StatusBase CurrentStatus()
        {
            // Paddle1's status stands for the device; null before Connect or while the state
            // machine is invalid.
            return IsCoreStateMachineValid && _paddles.Count > 0 ? Status(PolarizerPaddles.Paddle1) : null;
        }

        public unsafe PolarizerStatus Status(PolarizerPaddles paddle)
        {
            MotorStatusStruct status = new MotorStatusStruct();
            NativeMotor.GetStatus(Paddle(paddle), &status);
            return new PolarizerStatus(&status, paddle);
        }

        /// <summary>
        /// Allocates a command ID, ties the callback to it through CompleteCommand and returns the
        /// ID; the callback is null for the overloads that take none.
        /// </summary>
        private ulong Complete(Action<ulong> callback)
        {
            ulong commandID = NewCommandID();
            CompleteCommand(commandID, callback);
            return commandID;
        }

        /// <summary>
        /// Homes every paddle.
        /// </summary>
        public override ulong Home(Action<ulong> callback)
        {
            // Each opened paddle is homed in turn, and one command ID covers the whole set.
            foreach (PolarizerPaddles paddle in _paddles.Keys)
            {
                NativeMotor.Home(Paddle(paddle));
            }
            return Complete(callback);
        }

        public override void Home(int waitTimeout)
        {
            // The wait handler serves as the command's callback; Wait then blocks for up to
            // waitTimeout.
            Home(InitializeWaitHandler());
            Wait(waitTimeout);
        }

        public ulong Home(PolarizerPaddles paddle)
        {
            return Home(paddle, null);
        }

        private ulong Home(PolarizerPaddles paddle, Action<ulong> callback)
        {
            NativeMotor.Home(Paddle(paddle));
            return Complete(callback);
        }

        public void Home(PolarizerPaddles paddle, int waitTimeout)
        {
            Home(paddle, InitializeWaitHandler());
            Wait(waitTimeout);
        }

        /// <summary>
        /// Moves a paddle to a position in degrees, from 0 to the maximum travel.
        /// </summary>
        private ulong MoveTo(decimal position, PolarizerPaddles paddle, Action<ulong> callback)
        {
            // The range is inclusive: 180 passes, while 180.01 or -0.5 throws before any native
            // call.
            if (position < 0 || position > MaxTravel)
            {
                throw new MoveToInvalidPositionException(DeviceID, "MoveTo", position);
            }
            // The cast truncates toward zero: 12.3456 degrees at 1000 steps per degree is 12345.6,
            // sent as 12345.
            NativeMotor.MoveTo(Paddle(paddle), (int)(position * GetStepsPerDegree()));
            return Complete(callback);
        }

        public ulong MoveTo(decimal position, PolarizerPaddles paddle)
        {
            return MoveTo(position, paddle, null);
        }

        public void MoveTo(decimal position, PolarizerPaddles paddle, int waitTimeout)
        {
            MoveTo(position, paddle, InitializeWaitHandler());
            Wait(waitTimeout);
        }

        /// <summary>
        /// Moves a paddle by its jog step, within the travel.
        /// </summary>
        public void MoveJog(MotorDirection direction, PolarizerPaddles paddle)
        {
            PolarizerParams parameters = GetPolParams();
            // Paddle1 and Paddle2 use their own step sizes; any other value takes JogSize3.
            decimal step = paddle == PolarizerPaddles.Paddle1 ? parameters.JogSize1 : (paddle == PolarizerPaddles.Paddle2 ? parameters.JogSize2 : parameters.JogSize3);
            decimal target = Position(paddle) + (direction == MotorDirection.Backward ? -step : step);
            // An out-of-range target is clamped into 0 to MaxTravel, not rejected. From 175 with a
            // forward step of 10, the target 185 becomes 180; from 3 backward, -7 becomes 0. The
            // move is issued without a callback or wait.
            MoveTo(Math.Min(Math.Max(target, 0m), MaxTravel), paddle);
        }

        public void Stop()
        {
            // Stops each opened paddle; no command ID is returned.
            foreach (PolarizerPaddles paddle in _paddles.Keys)
            {
                NativeMotor.Stop(Paddle(paddle));
            }
        }

        public PolarizerParams GetPolParams()
        {
            VerifyDeviceConnected(1);
            PolParams p = new PolParams();
            // The block is read with the main handle, not a paddle handle.
            NativeMotor.GetBlock(MotorHandle, ParamsBlock, ref p);
            decimal steps = GetStepsPerDegree();
            // Jog sizes are divided by steps per degree back into degrees; velocity passes through
            // as stored.
            return new PolarizerParams { Velocity = p.Velocity, JogSize1 = p.JogSize1 / steps, JogSize2 = p.JogSize2 / steps, JogSize3 = p.JogSize3 / steps };
        }

        public void SetPolParams(PolarizerParams parameters)
        {
            VerifyDeviceConnected(1);
            decimal steps = GetStepsPerDegree();
            // Jog sizes are multiplied into steps and truncated by the int cast, so 2.0004 degrees
            // at 1000 steps per degree is stored as 2000 and reads back as 2.
            NativeMotor.SetBlock(MotorHandle, ParamsBlock, new PolParams
            {
                Velocity = parameters.Velocity,
                JogSize1 = (int)(parameters.JogSize1 * steps),
                JogSize2 = (int)(parameters.JogSize2 * steps),
                JogSize3 = (int)(parameters.JogSize3 * steps)
            });
        }

        /// <summary>
        /// Loads the configuration and its settings: device settings are read from the device,
        /// otherwise the stored settings are sent to it.
        /// </summary>
        public PolarizerConfiguration GetDeviceConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Builds a new configuration on each call, and _settings is replaced even when the
            // lookup returns null.
            _configuration = new PolarizerConfiguration(deviceID);
            _settings = ThorlabsPolarizerSettings.GetSettings(_configuration);
            if (_settings != null && _settings.IsSettingsValid)
            {
                // UseDeviceSettings reads the device into the stored settings; any other mode
                // writes the stored settings to the device without persisting them.
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    GetSettings(_settings);
                }
                else
                {
                    SetSettings(_settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsPolarizerSettings PolarizerDeviceSettings => _settings;

        public bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        public void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            // This overload always updates the device.
            SetSettings(deviceSettings, true, persist);
        }

        /// <summary>
        /// Sends the velocity, jog steps and enabled paddles to the device.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            IPolarizerDeviceSettings settings = deviceSettings as IPolarizerDeviceSettings;
            if (settings == null)
            {
                // Settings of any other type are ignored without error.
                return;
            }
            // With updateDevice false nothing is sent, but persist still triggers PersistSettings.
            if (updateDevice)
            {
                ParameterSettings parameters = settings.Parameters;
                if (parameters != null)
                {
                    // Only velocity and the three jog sizes are sent; the section's HomePosition
                    // has no field in the block.
                    SetPolParams(new PolarizerParams { Velocity = parameters.Velocity, JogSize1 = parameters.JogSize1, JogSize2 = parameters.JogSize2, JogSize3 = parameters.JogSize3 });
                }
                if (settings.Paddles != null)
                {
                    // The enabled flags are kept in this instance only and are not written to the
                    // device.
                    SetEnabledPaddles(settings.Paddles.EnabledPaddles);
                }
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        public override void GetSettings(DeviceSettings deviceSettings)
        {
            IPolarizerDeviceSettings settings = deviceSettings as IPolarizerDeviceSettings;
            // Leaves the settings unchanged if they are of another type or the state machine is
            // invalid.
            if (settings == null || !IsCoreStateMachineValid)
            {
                return;
            }
            ParameterSettings parameters = settings.Parameters;
            if (parameters != null)
            {
                // Read from the device through the parameter block, already converted to degrees.
                PolarizerParams p = GetPolParams();
                parameters.Velocity = p.Velocity;
                parameters.JogSize1 = p.JogSize1;
                parameters.JogSize2 = p.JogSize2;
                parameters.JogSize3 = p.JogSize3;
            }
            if (settings.Paddles != null)
            {
                settings.Paddles.EnabledPaddles = _enabledPaddles;
            }
        }

        public void UpdateActors(DeviceSettings deviceSettings)
        {
            UpdateActors(deviceSettings, null);
        }
    }
}
