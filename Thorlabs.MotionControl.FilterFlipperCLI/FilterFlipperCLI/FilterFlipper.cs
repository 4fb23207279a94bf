/*
 * Drives a motorised filter flipper through the native motor layer as a simple motor with two
 * positions. RegisterDevice adds CreateDevice to DeviceFactory for every prefix in
 * SupportedDevices. Instances come only from the static creators, because the constructor is
 * protected and stores only the serial number. Connect opens the native handle and the core state
 * machine, and the position and move members check them before each native call.
 * GetDeviceConfiguration loads the configuration and its settings. Depending on the startup mode,
 * it then reads the device into the settings or writes the settings to the device. SetSettings and
 * GetSettings exchange one FlipperParams block with the device. Home is a move to position 1, and
 * each move has a callback form and a blocking form that waits up to a timeout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.SimpleMotor;

namespace Thorlabs.MotionControl.FilterFlipperCLI
{
    /// <summary>
    /// The motorised filter flipper: a simple motor that flips between position 1 and position 2.
    /// </summary>
    public class FilterFlipper : GenericSimpleMotorCLI
    {
        /// <summary>
        /// This is the only prefix that SupportedDevices lists, so it is the only one registered
        /// and unregistered.
        /// </summary>
        public const int DevicePrefix = 37;

        /// <summary>
        /// The same block ID is used by SetBlock in SetSettings and by GetBlock in GetSettings.
        /// </summary>
        private const int FlipperBlock = 20;

        /// <summary>
        /// With sequential layout, the declaration order of the fields fixes the memory layout
        /// passed to SetBlock and GetBlock. The two pulse widths come after all four shorts, and
        /// reordering any field changes what the native calls read and write. The order of the
        /// object initializer in SetSettings does not affect the layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FlipperParams
        {
            public uint TransitTime;
            public short IO1OperMode, IO1SignalMode, IO2OperMode, IO2SignalMode;
            public uint IO1PulseWidth, IO2PulseWidth;
        }

        /// <summary>
        /// Null until GetDeviceConfiguration runs; IsSettingsKnown is false while it is null.
        /// </summary>
        private FilterFlipperConfiguration _configuration;

        /// <summary>
        /// Null until GetDeviceConfiguration runs, and possibly null after it as well.
        /// </summary>
        private ThorlabsFilterFlipperSettings _settings;

        protected FilterFlipper(string serialNo)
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
                // CreateDevice is registered as the creation callback for the prefix.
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
            // The prefix is not read, so a FilterFlipper is made whatever the prefix.
            return CreateFilterFlipper(serialNo);
        }

        public static FilterFlipper CreateFilterFlipper(string serialNo)
        {
            return new FilterFlipper(serialNo);
        }

        public override void Connect(string serialNo)
        {
            ConnectDevice(serialNo);
            // The device is connected first, and then the core state machine is built around the
            // handle that NativeMotor.Open returns.
            InitializeCoreStateMachine(NativeMotor.Open(serialNo, 1));
            _functionActorCollection = new FunctionActorCollection();
            // A new actor collection is made on every Connect, with only the "Wait" actor in it.
            _functionActorCollection.SetFunctionActor("Wait", new WaitActor(this));
        }

        /// <summary>
        /// The status is a constant, whatever the connection state.
        /// </summary>
        public override ThorlabsConnectionManager.CommsStatusType CommsStatus => ThorlabsConnectionManager.CommsStatusType.OK;

        public override ThorlabsConnectionManager.DeviceTypes DeviceType => ThorlabsConnectionManager.DeviceTypes.SingleDevice;

        /// <summary>
        /// A new default LimitsData is returned on every read.
        /// </summary>
        public override LimitsData MotorPositionLimits => new LimitsData();

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsSettingsInitialized()
        {
            // Settings count as initialized as soon as the device is connected and the state
            // machine is valid; nothing is read from the device for this.
            return IsCoreStateMachineValid && IsConnected;
        }

        protected override unsafe StatusBase CurrentStatus()
        {
            if (!IsCoreStateMachineValid)
            {
                // Without a valid state machine there is no handle to query, so no status is
                // returned.
                return null;
            }
            // The status struct lives on this method's stack, so its address is valid only during
            // this call.
            MotorStatusStruct status = new MotorStatusStruct();
            NativeMotor.GetStatus(MotorHandle, &status);
            return new SimpleStatus(&status);
        }

        /// <summary>
        /// Each read queries the device again.
        /// </summary>
        public StatusBase Status => CurrentStatus();

        /// <summary>
        /// Loads the configuration and its settings: device settings are read from the device,
        /// otherwise the stored settings are sent to it.
        /// </summary>
        public FilterFlipperConfiguration GetDeviceConfiguration(string deviceID, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _configuration = new FilterFlipperConfiguration(deviceID);
            _settings = ThorlabsFilterFlipperSettings.GetSettings(_configuration);
            // Null or invalid settings are neither read nor sent, but the configuration is still
            // stored and returned.
            if (_settings != null && _settings.IsSettingsValid)
            {
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    // UseDeviceSettings copies the device's values into the settings.
                    GetSettings(_settings);
                }
                else
                {
                    // Any other mode writes the settings to the device without persisting them.
                    SetSettings(_settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsFilterFlipperSettings FilterFlipperDeviceSettings => _settings;

        public override bool IsSettingsKnown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// The position the flipper is at: 1 or 2, 0 between them.
        /// </summary>
        public uint Position
        {
            get
            {
                VerifyCoreStateMachine(1);
                // The native int position is cast to uint, so 1 and 2 come back unchanged.
                return (uint)NativeMotor.GetPosition(MotorHandle);
            }
        }

        public override void RequestPosition()
        {
            // Only the state machine is checked here; no request is sent, because Position reads
            // from the device on demand.
            VerifyCoreStateMachine(1);
        }

        public override ulong Home(Action<ulong> callback)
        {
            // Homing is a move to position 1 with the same callback.
            return SetPosition(1, callback);
        }

        public override void Home(int waitTimeout)
        {
            // The wait handler must be set up before the move starts, so that Wait has something
            // to wait on.
            Home(InitializeWaitHandler());
            Wait(waitTimeout);
        }

        /// <summary>
        /// Flips to position 1 or 2.
        /// </summary>
        public ulong SetPosition(uint position, Action<ulong> callback)
        {
            VerifyDeviceConnected(1);
            // The position is cast to int and sent without any range check.
            NativeMotor.MoveTo(MotorHandle, (int)position);
            // A new command ID is made after MoveTo returns and handed straight to
            // CompleteCommand; no status is polled here.
            ulong commandID = NewCommandID();
            CompleteCommand(commandID, callback);
            return commandID;
        }

        public void SetPosition(uint position, int waitTimeout)
        {
            // This is the blocking form; it returns after Wait, with the given timeout.
            SetPosition(position, InitializeWaitHandler());
            Wait(waitTimeout);
        }

        /// <summary>
        /// Sends the transit time and the digital I/O setup to the device.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            FilterFlipperSettings settings = (deviceSettings as IFilterFlipperDeviceSettings)?.FilterFlipper;
            // Settings of another type return here without touching the device, even when persist
            // is true.
            if (settings == null)
            {
                return;
            }
            // When updateDevice is false and persist is true, the device only persists what it
            // already holds.
            if (updateDevice)
            {
                VerifyDeviceConnected(1);
                // Each enum mode is cast to short, to match the native field width.
                FlipperParams p = new FlipperParams
                {
                    TransitTime = settings.TransitTime,
                    IO1OperMode = (short)settings.IO1OperatingMode,
                    IO1SignalMode = (short)settings.IO1SignalMode,
                    IO1PulseWidth = settings.IO1PulseWidth,
                    IO2OperMode = (short)settings.IO2OperatingMode,
                    IO2SignalMode = (short)settings.IO2SignalMode,
                    IO2PulseWidth = settings.IO2PulseWidth
                };
                NativeMotor.SetBlock(MotorHandle, FlipperBlock, p);
            }
            if (persist)
            {
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the settings; a device never set leaves them as they are.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            FilterFlipperSettings settings = (deviceSettings as IFilterFlipperDeviceSettings)?.FilterFlipper;
            FlipperParams p = new FlipperParams();
            // The checks run in order: the settings type first, then the state machine, and only
            // then the native read. A failed read leaves every field of the settings unchanged.
            if (settings == null || !IsCoreStateMachineValid || !NativeMotor.GetBlock(MotorHandle, FlipperBlock, ref p))
            {
                return;
            }
            settings.TransitTime = p.TransitTime;
            // The casts from short to enum do not check the range, so a value the device sends
            // outside the enum is stored as it is.
            settings.IO1OperatingMode = (FilterFlipperSettings.FFOperatingModes)p.IO1OperMode;
            settings.IO1SignalMode = (FilterFlipperSettings.FFSignalModes)p.IO1SignalMode;
            settings.IO1PulseWidth = p.IO1PulseWidth;
            settings.IO2OperatingMode = (FilterFlipperSettings.FFOperatingModes)p.IO2OperMode;
            settings.IO2SignalMode = (FilterFlipperSettings.FFSignalModes)p.IO2SignalMode;
            settings.IO2PulseWidth = p.IO2PulseWidth;
        }
    }
}
