/*
 * Drives the T-Cube inertial motor controller through a native controller pointer that Connect
 * opens. Every device call first runs VerifyDevice, which throws once the pointer is zero or the
 * device is disconnected. The call then reads or writes named per-channel values through
 * NativeController, using the handle stored at that pointer. Settings flow both ways between
 * ThorlabsInertialMotorSettings and the device, and drive and jog values are range-checked on the
 * way in. Movement and enable calls end with RequestStatus, which rebuilds all four channels'
 * status and raises StatusUpdate once per channel while status is listened to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using System.Linq;
using MotorChannels = Thorlabs.MotionControl.TCube.InertialMotorCLI.InertialMotorStatus.MotorChannels;

namespace Thorlabs.MotionControl.TCube.InertialMotorCLI
{
    /// <summary>
    /// What an inertial motor controller offers its panels.
    /// </summary>
    public interface IInertialMotor : IGenericDeviceCLI
    {
        /// <summary>
        /// Raised by RequestStatus once per channel, in order from Channel1 to Channel4.
        /// </summary>
        event EventHandler<InertialMotorStatusEventArgs> StatusUpdate;

        /// <summary>
        /// Rebuilt from the device on every read rather than cached.
        /// </summary>
        IDictionary<MotorChannels, InertialMotorStatus> Status { get; }

        ThorlabsInertialMotorSettings InertialMotorDeviceSettings { get; }

        InertialMotorConfiguration GetInertialMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        void UpdateActors(DeviceSettings deviceSettings);

        InertialMotorStatus ChannelStatus(MotorChannels channel);

        bool IsMoving();

        JogParams GetJogParameters(MotorChannels channel);

        void SetJogParameters(MotorChannels channel, JogParams jogParams);
    }

    /// <summary>
    /// The T-Cube inertial motor controller: four channels driven in steps. A move reaches its
    /// target, a stepped jog moves by the jog step, a continuous jog runs until stopped.
    /// </summary>
    public unsafe class TCubeInertialMotor : GenericDeviceCLI, IInertialMotor
    {
        /// <summary>
        /// Prefix under which DeviceFactory creates this class and under which the inertia settings
        /// factory is registered.
        /// </summary>
        public const int DevicePrefix = 65;

        /// <summary>
        /// Used in place of a channel number for the display mask, the enable state and the enabled
        /// test.
        /// </summary>
        private const short Channel = 0;

        /// <summary>
        /// Fixed order in which settings are sent and read and status is built; it also sets the
        /// order of the StatusUpdate events.
        /// </summary>
        private static readonly MotorChannels[] Channels = { MotorChannels.Channel1, MotorChannels.Channel2, MotorChannels.Channel3, MotorChannels.Channel4 };

        /// <summary>
        /// Set by GetInertialMotorConfiguration; until then IsSettingsKnown is false.
        /// </summary>
        private InertialMotorConfiguration _configuration;
        private ThorlabsInertialMotorSettings _inertialMotorDeviceSettings;
        /// <summary>
        /// Counter behind the command ids. It changes only through Interlocked.Increment, so
        /// concurrent commands still get distinct ids.
        /// </summary>
        private long _lastCommandID;

        public event EventHandler<InertialMotorStatusEventArgs> StatusUpdate;

        protected TCubeInertialMotor(string serialNo)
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
            return CreateTCubeInertialMotor(serialNo);
        }

        public static TCubeInertialMotor CreateTCubeInertialMotor(string serialNo)
        {
            return new TCubeInertialMotor(serialNo);
        }

        #region Configuration and settings

        /// <summary>
        /// Loads the configuration: device settings are read from the device, otherwise the
        /// stored settings are sent to it.
        /// </summary>
        public InertialMotorConfiguration GetInertialMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            // Each call replaces any earlier configuration, and building it registers the settings
            // factory before the settings are read.
            _configuration = new InertialMotorConfiguration(serialNo);
            ThorlabsInertialMotorSettings settings = ThorlabsInertialMotorSettings.GetSettings(_configuration);
            // Missing or invalid settings are skipped: the configuration is still returned and the
            // stored settings stay as they were.
            if (settings != null && settings.IsSettingsValid)
            {
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _inertialMotorDeviceSettings = settings;
                    // In device mode the stored object is filled from the device, but GetSettings
                    // does nothing until the device reports its settings initialized.
                    GetSettings(settings);
                }
                else
                {
                    // Otherwise the stored values are sent to the device without persisting, and
                    // SetSettings also keeps the object as the current settings.
                    SetSettings(settings, true, false);
                }
            }
            return _configuration;
        }

        public ThorlabsInertialMotorSettings InertialMotorDeviceSettings
        {
            get { return _inertialMotorDeviceSettings; }
        }

        public override bool IsSettingsKnown
        {
            // The attribute marshals the result as a one-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _configuration != null && DeviceSettingsManager.Instance.IsDeviceSettingsKnown(_configuration.DeviceSettingsName); }
        }

        /// <summary>
        /// Takes inertial motor settings; each channel's drive, jog, button and pot parameters
        /// and the display go to the device when it is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            ThorlabsInertialMotorSettings settings = deviceSettings as ThorlabsInertialMotorSettings;
            // Null, invalid or differently typed settings are ignored without error and leave the
            // current settings unchanged.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            _inertialMotorDeviceSettings = settings;
            if (updateDevice)
            {
                VerifyDevice(1);
                foreach (MotorChannels channel in Channels)
                {
                    // Channels are written one at a time, drive and then jog through the checked
                    // setters. A value out of range throws partway through and leaves the earlier
                    // channels already written. Button and pot values go straight to the
                    // controller.
                    DriveSettings.SettingsChannel drive = settings.Drive.Channel(channel);
                    SetDriveParameters(channel, new DriveParams { MaxVoltage = (short)drive.MaxVoltage, StepRate = drive.StepRate, StepAcceleration = drive.StepAcceleration });
                    JogSettings.SettingsChannel jog = settings.Jog.Channel(channel);
                    SetJogParameters(channel, new JogParams { JogMode = jog.JogMode, JogStep = jog.JogStep, JogRate = jog.JogRate, JogAcceleration = jog.JogAcceleration });
                    ButtonSettings.SettingsChannel button = settings.Button.Channel(channel);
                    // The button array is ordered mode, first position, second position, the same
                    // order GetSettings reads back.
                    NativeController.Set(Handle, "Button", (short)channel, new[] { (int)button.ButtonMode, button.Position1, button.Position2 });
                    NativeController.Set(Handle, "MaxPotStepRate", (short)channel, settings.Pot.Channel(channel).MaxPotStepRate);
                }
                // The display mask is sent once, after the channel loop.
                NativeController.Set(Handle, "DisplayMask", Channel, settings.Display.DisplayMask);
            }
            if (persist)
            {
                // Settings are persisted even when updateDevice is false.
                PersistSettings();
            }
        }

        /// <summary>
        /// Reads what the device holds into the inertial motor settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            ThorlabsInertialMotorSettings settings = deviceSettings as ThorlabsInertialMotorSettings;
            // Nothing is read unless the settings are valid and the device reports its settings
            // initialized.
            if (settings == null || !settings.IsSettingsValid || !IsSettingsInitialized())
            {
                return;
            }
            foreach (MotorChannels channel in Channels)
            {
                DriveParams drive = GetDriveParameters(channel);
                DriveSettings.SettingsChannel driveSettings = settings.Drive.Channel(channel);
                driveSettings.MaxVoltage = drive.MaxVoltage;
                driveSettings.StepRate = drive.StepRate;
                driveSettings.StepAcceleration = drive.StepAcceleration;
                JogParams jog = GetJogParameters(channel);
                JogSettings.SettingsChannel jogSettings = settings.Jog.Channel(channel);
                jogSettings.JogMode = jog.JogMode;
                jogSettings.JogStep = jog.JogStep;
                jogSettings.JogRate = jog.JogRate;
                jogSettings.JogAcceleration = jog.JogAcceleration;
                // Null is passed as the default here; when null comes back, that channel's button
                // settings keep their values.
                int[] button = NativeController.Get<int[]>(Handle, "Button", (short)channel, null);
                if (button != null)
                {
                    settings.Button.Channel(channel).ButtonMode = (ButtonParams.InertialMotorButtonModes)button[0];
                    settings.Button.Channel(channel).Position1 = button[1];
                    settings.Button.Channel(channel).Position2 = button[2];
                }
                settings.Pot.Channel(channel).MaxPotStepRate = NativeController.Get(Handle, "MaxPotStepRate", (short)channel, settings.Pot.Channel(channel).MaxPotStepRate);
            }
            settings.Display.DisplayMask = NativeController.Get(Handle, "DisplayMask", Channel, settings.Display.DisplayMask);
        }

        /// <summary>
        /// Calls the base overload with null as the second argument.
        /// </summary>
        public void UpdateActors(DeviceSettings deviceSettings)
        {
            UpdateActors(deviceSettings, null);
        }

        #endregion

        #region Parameters

        /// <summary>
        /// A voltage, rate or acceleration outside the controller's range is refused.
        /// </summary>
        public void SetDriveParameters(MotorChannels channel, DriveParams driveParams)
        {
            VerifyDevice(1);
            // For example, a MaxVoltage of 130 is above 125 and throws before anything is sent,
            // while 85 and 125 both pass.
            if (driveParams.MaxVoltage < DriveParams.MaxVoltage_Min || driveParams.MaxVoltage > DriveParams.MaxVoltage_Max)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetDriveParameters", "MaxVoltage", driveParams.MaxVoltage);
            }
            // The rate and acceleration checks are the same ones used for jog parameters.
            VerifyRate("SetDriveParameters", driveParams.StepRate, driveParams.StepAcceleration);
            // The short voltage is widened to int in the array, which is sent in the order
            // voltage, rate, acceleration that GetDriveParameters reads back.
            NativeController.Set(Handle, "Drive", (short)channel, new[] { driveParams.MaxVoltage, driveParams.StepRate, driveParams.StepAcceleration });
        }

        public DriveParams GetDriveParameters(MotorChannels channel)
        {
            VerifyDevice(1);
            // The fallback array passed to Get holds 120, 500 and 10000, all within the
            // DriveParams ranges.
            int[] drive = NativeController.Get(Handle, "Drive", (short)channel, new[] { 120, 500, 10000 });
            return new DriveParams { MaxVoltage = (short)drive[0], StepRate = drive[1], StepAcceleration = drive[2] };
        }

        /// <summary>
        /// A step, rate or acceleration outside the controller's range is refused.
        /// </summary>
        public void SetJogParameters(MotorChannels channel, JogParams jogParams)
        {
            VerifyDevice(1);
            // A step of zero or less throws; there is no upper bound here.
            if (jogParams.JogStep < 1)
            {
                throw new DeviceParameterRangeException(SerialNo, "SetJogParameters", "JogStep", jogParams.JogStep);
            }
            VerifyRate("SetJogParameters", jogParams.JogRate, jogParams.JogAcceleration);
            // Every check comes before the first Set, so a refused call leaves the channel
            // unchanged. The single step value is written to both directions.
            NativeController.Set(Handle, "JogMode", (short)channel, (int)jogParams.JogMode);
            NativeController.Set(Handle, NativeController.JogStepForward, (short)channel, jogParams.JogStep);
            NativeController.Set(Handle, NativeController.JogStepReverse, (short)channel, jogParams.JogStep);
            NativeController.Set(Handle, "JogRate", (short)channel, new[] { jogParams.JogRate, jogParams.JogAcceleration });
        }

        public JogParams GetJogParameters(MotorChannels channel)
        {
            VerifyDevice(1);
            // Values passed to Get as fallbacks: rate 500 and acceleration 10000 here, and mode
            // Stepped and step 250 below.
            int[] rate = NativeController.Get(Handle, "JogRate", (short)channel, new[] { 500, 10000 });
            return new JogParams
            {
                JogMode = (InertialMotorJogMode)NativeController.Get(Handle, "JogMode", (short)channel, (int)InertialMotorJogMode.Stepped),
                JogStep = NativeController.Get(Handle, NativeController.JogStepForward, (short)channel, 250),
                JogRate = rate[0],
                JogAcceleration = rate[1]
            };
        }

        /// <summary>
        /// The bounds are inclusive: a rate of 1 or 2000 passes, while 2001 throws naming
        /// "StepRate". Acceleration passes from 1 to 100000. The function name passed in appears in
        /// the exception.
        /// </summary>
        private void VerifyRate(string functionName, int rate, int acceleration)
        {
            if (rate < DriveParams.StepRate_Min || rate > DriveParams.StepRate_Max)
            {
                throw new DeviceParameterRangeException(SerialNo, functionName, "StepRate", rate);
            }
            if (acceleration < DriveParams.Acceleration_Min || acceleration > DriveParams.Acceleration_Max)
            {
                throw new DeviceParameterRangeException(SerialNo, functionName, "StepAcceleration", acceleration);
            }
        }

        #endregion

        #region Movement

        public int GetPosition(MotorChannels channel)
        {
            VerifyDevice(1);
            return NativeController.Get(Handle, NativeController.Position, (short)channel, 0);
        }

        public void SetPositionAs(MotorChannels channel, int position)
        {
            // The value is written as the channel's position, and then status is pushed to
            // listeners.
            VerifyDevice(1);
            NativeController.Set(Handle, NativeController.Position, (short)channel, position);
            RequestStatus();
        }

        /// <summary>
        /// Moves a channel to a position, refusing one outside the controller's travel; the
        /// callback, if any, gets the command's id once the move is done.
        /// </summary>
        public ulong MoveTo(MotorChannels channel, int position, Action<ulong> callback)
        {
            VerifyDevice(1);
            // Only the lower bound is tested. Position_Min is -int.MaxValue, so only int.MinValue,
            // -2147483648, is refused, and no int can exceed Position_Max.
            if (position < DriveParams.Position_Min)
            {
                throw new MoveToInvalidPositionException(SerialNo, "MoveTo", position);
            }
            NativeController.MoveTo(Handle, (short)channel, position);
            // Returns as soon as the command has been sent.
            return Complete(callback);
        }

        /// <summary>
        /// A stepped jog moves by the jog step; a continuous jog runs until the channel is stopped.
        /// </summary>
        public ulong Jog(MotorChannels channel, InertialMotorJogDirection direction, Action<ulong> callback)
        {
            VerifyDevice(1);
            // The mode is read from the device on each jog, so a mode changed through
            // SetJogParameters applies from the next call.
            if (GetJogParameters(channel).JogMode == InertialMotorJogMode.Continuous)
            {
                // A continuous jog writes the direction bit, 0x10 forward or 0x20 reverse, to the
                // channel's Moving value; Stop writes 0 to end it.
                NativeController.Set(Handle, "Moving", (short)channel, direction == InertialMotorJogDirection.Forward ? InertialMotorStatus.MovingForwardBit : InertialMotorStatus.MovingReverseBit);
            }
            else
            {
                NativeController.Jog(Handle, (short)channel, direction == InertialMotorJogDirection.Forward);
            }
            return Complete(callback);
        }

        public void Stop(MotorChannels channel)
        {
            VerifyDevice(1);
            NativeController.Set(Handle, "Moving", (short)channel, 0u);
            RequestStatus();
        }

        private ulong Complete(Action<ulong> callback)
        {
            // Ids start at 1 and rise by one per command across all channels; the long counter is
            // cast to ulong.
            ulong commandID = (ulong)Interlocked.Increment(ref _lastCommandID);
            RequestStatus();
            // The callback runs on the calling thread right after status is requested, before
            // Complete returns the id.
            callback?.Invoke(commandID);
            return commandID;
        }

        public bool IsMoving()
        {
            // The device counts as moving if any channel has a moving bit, and this reads all four
            // channels' status from the device.
            return Status.Values.Any(status => status.IsMoving);
        }

        public override bool IsDeviceBusy
        {
            // IsSettingsInitialized is tested first, so IsMoving's status reads are not made
            // before the device has settings.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsSettingsInitialized() && IsMoving(); }
        }

        #endregion

        #region Status

        public InertialMotorStatus ChannelStatus(MotorChannels channel)
        {
            VerifyDevice(1);
            // Example: a channel jogging forward while the device is enabled gives 0x10 |
            // 0x80000000 = 0x80000010, so IsMoving is true. Enable is tested with the Channel
            // constant, so every channel shares that bit.
            uint bits = NativeController.Get(Handle, "Moving", (short)channel, 0u) | (NativeController.IsEnabled(Handle, Channel) ? InertialMotorStatus.EnabledBit : 0u);
            return new InertialMotorStatus(channel, GetPosition(channel), bits);
        }

        public IDictionary<MotorChannels, InertialMotorStatus> Status
        {
            // Each read calls ChannelStatus four times, and each call makes its own device reads.
            get { return Channels.ToDictionary(channel => channel, ChannelStatus); }
        }

        public override uint GetStatusBits()
        {
            // Only Channel1's bits are reported through the base status bits.
            return ChannelStatus(MotorChannels.Channel1).Status;
        }

        /// <summary>
        /// Each channel's status is passed to StatusUpdate while status is listened to.
        /// </summary>
        public override void RequestStatus()
        {
            VerifyDevice(1);
            // With listening off, the call still verifies the device but builds no status.
            if (_listenToStatus)
            {
                foreach (InertialMotorStatus status in Status.Values)
                {
                    StatusUpdate?.Invoke(this, new InertialMotorStatusEventArgs(status));
                }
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
            // Any controller from an earlier Connect is released before the pointer is replaced.
            NativeModule.Release((void*)_pController);
            _pController = NativeController.Open(serialNo);
        }

        private long Handle
        {
            // The handle is the long stored at the controller pointer, so it can only be read
            // while _pController is nonzero, which VerifyDevice checks.
            get { return *(long*)_pController; }
        }

        protected override void VerifyDevice(int functionDepth)
        {
            // The depth is raised by one for the base call because that call adds a frame.
            base.VerifyDevice(functionDepth + 1);
            if (_pController == IntPtr.Zero || !IsConnected)
            {
                // The stack frame at functionDepth names the caller: with depth 1 from MoveTo, the
                // exception names MoveTo.
                throw new DeviceNotReadyException(SerialNo, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        public override void DisconnectTidyUp()
        {
            // Polling stops before the controller is released, and the zeroed pointer makes later
            // calls fail in VerifyDevice.
            StopPolling();
            NativeModule.Release((void*)_pController);
            _pController = IntPtr.Zero;
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal tidies up the native controller; a call with disposing false
            // goes straight to the base.
            if (disposing)
            {
                DisconnectTidyUp();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
