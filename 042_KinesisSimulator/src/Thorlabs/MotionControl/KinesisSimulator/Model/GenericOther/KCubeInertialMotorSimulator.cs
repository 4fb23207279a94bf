/*
 * Simulates an inertial-motor controller on top of InertialMotorSimulator, keeping its settings as
 * parameter blocks in the shared InertialMotor store. Blocks are keyed by a channel ID and a
 * sub-parameter code, and channel 0 holds device-wide settings. InitializeSimulation seeds these
 * blocks, and the move handlers read them back. Each move command takes its channel from the first
 * payload byte and goes through InvokeFunction. InvokeFunction refuses the move unless the stored
 * channel enable mode lets it run beside active moves, runs the move body, and turns any exception
 * into a logged false result.
 */
namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
    using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
    using Thorlabs.MotionControl.Tools.Logging;

    /// <summary>
    /// Keeps its own typed reference to the InertialMotor it passes to the base, so every handler
    /// here can read and write blocks by channel and sub-parameter code.
    /// </summary>
    public class KCubeInertialMotorSimulator : InertialMotorSimulator
    {
        #region Structs and Enums

        /// <summary>
        /// Device-wide block stored under channel 0 and Parameter2B. VerifyDevicesReady decides
        /// from it which moves may run at the same time.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ChannelEnableModeParameter
        {
            public ChannelEnableModes ChannelMode;
        }

        /// <summary>
        /// Values run from 0 (None) to 6 (Channels3and4) in declaration order. VerifyDevicesReady
        /// handles only the single-channel and paired values; any other value, None included, makes
        /// it refuse the move.
        /// </summary>
        private enum ChannelEnableModes : short
        {
            None,
            Channel1Only,
            Channel2Only,
            Channel3Only,
            Channel4Only,
            Channels1and2,
            Channels3and4
        }

        /// <summary>
        /// Underlying values are 0, 1 and 2. The home defaults use Dir_Reverse for both the
        /// direction and the limit switch.
        /// </summary>
        private enum Direction2 : short
        {
            Dir_Disabled,
            Dir_Forward,
            Dir_Reverse
        }

        private enum FBSignalMode : short
        {
            FB_Disabled,
            FB_LimitSwitch,
            FB_Encoder
        }

        /// <summary>
        /// With Pack = 1 the marshalled block has no padding: a 2-byte mode, a 4-byte encoder
        /// constant and four reserved shorts, 14 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FeedbackSigParams
        {
            public FBSignalMode FeedbackSignalMode;
            public int EncoderConst;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] Reserved;
        }

        /// <summary>
        /// MoveHome reads only HomeStepRate, as the home velocity; the direction, limit switch and
        /// offset are stored but not read in this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct HomeParameters
        {
            public Direction2 HomeDirection;
            public Direction2 HomeLimitSwitch;
            public int HomeStepRate;
            public int HomeOffset;
        }

        /// <summary>
        /// Per-channel jog settings under Parameter2D. GetJogParameters reports StepRate as the jog
        /// velocity.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct JogParameters2
        {
            public JogModes Mode;
            public int StepSizeFwd;
            public int StepSizeRev;
            public int StepRate;
            public int Acceleration;
        }

        private enum JoysticModes : short
        {
            JS_Velocity = 1,
            JS_Jog,
            JS_GotoPosition
        }

        private enum LimitSwitchModes : short
        {
            Ignore = 1,
            SwitchMakes,
            SwitchBreaks,
            SwitchMakes_HomeOnly,
            SwitchBreaks_HomeOnly
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct LimitSwitchParameters
        {
            public LimitSwitchModes ForwardLimit;
            public LimitSwitchModes ReverseLimit;
            public short StageID;
        }

        /// <summary>
        /// Packed per-channel block of 2+4+2+4+4+2+8 = 26 bytes, stored under Parameter15.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct MMIParameters
        {
            public JoysticModes JoystickMode;
            public int MaxStepRate;
            public Direction2 DirectionSense;
            public int PresetPos1;
            public int PresetPos2;
            public short DisplayIntensity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] Reserved;
        }

        private enum StageIdent : short
        {
            Stage_PIA = 1,
            Stage_PDR
        }

        /// <summary>
        /// Six-byte device-wide block under Parameter38. Only StageID carries a value, which is
        /// initialized to Stage_PIA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct StageSelectParameter
        {
            public short unusedChannel;
            public StageIdent StageID;
            public short unused;
        }

        /// <summary>
        /// Device-wide trigger wiring under Parameter17: each of the two triggers names a channel
        /// plus a mode and a polarity, six shorts in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TrigIOConfigParameters
        {
            public short TrigChannel1;
            public short TrigChannel2;
            public TrigModes Trig1Mode;
            public TrigPolarities Trig1Polarity;
            public TrigModes Trig2Mode;
            public TrigPolarities Trig2Polarity;
        }

        /// <summary>
        /// Input modes take 0 to 4 and output modes start at 10, so Trig_Out_AtEitherLimit is 18.
        /// </summary>
        private enum TrigModes : short
        {
            Trig_Disabled,
            Trig_In_GPI,
            Trig_InRelativeMove,
            Trig_InAbsoluteMove,
            Trig_InResetCount,
            Trig_Out_GP0 = 10,
            Trig_Out_InMotion,
            Trig_Out_AtMaxVelocity,
            Trig_Out_PosStepFwd,
            Trig_Out_PosStepRev,
            Trig_Out_PosStepBoth,
            Trig_Out_AtFwdLimit,
            Trig_Out_AtRevLimit,
            Trig_Out_AtEitherLimit
        }

        /// <summary>
        /// Eight ints and six reserved shorts, 44 bytes when packed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TrigParamsParameters
        {
            public int StartPosFwd;
            public int IntervalFwd;
            public int NumberOfPulsesFwd;
            public int StartPosRev;
            public int IntervalRev;
            public int NumberOfPulsesRev;
            public int PulseWidth;
            public int NumberOfCycles;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public short[] Reserved;
        }

        private enum TrigPolarities : short
        {
            Trig_High = 1,
            Trig_Low
        }

        #endregion

        #region Fields

        /// <summary>
        /// Same object the base receives. It is the parameter store that every handler in this
        /// class reads.
        /// </summary>
        private InertialMotor _inertialMotor;
        #endregion

        #region Constructors

        /// <summary>
        /// No parameter blocks are stored until InitializeSimulation runs, so move handlers called
        /// earlier fail their lookups.
        /// </summary>
        public KCubeInertialMotorSimulator(long deviceID, int deviceType, byte deviceAddress, InertialMotor inertialMotor)
            : base(deviceID, deviceType, deviceAddress, inertialMotor)
        {
            _inertialMotor = inertialMotor;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Runs the base initialization first and then stores this controller's defaults. The base
        /// result is ignored, and true is always returned.
        /// </summary>
        public override bool InitializeSimulation(long deviceID, string actuator)
        {

            base.InitializeSimulation(deviceID, actuator);

            // initialize channel parameters
            for (byte _channel = 1; _channel <= _inertialMotor.ChannelCount; _channel++)
            {
                // The loop counter is a 1-based index up to ChannelCount. Blocks are keyed by the
                // converted channel ID, which matches the channel byte that move commands carry.
                var channelID = IndextoID(_channel);

                _inertialMotor.UpdateData<LimitSwitchParameters>(channelID, DeviceConstants.SubParameters.ParameterB, new LimitSwitchParameters
                {
                    ForwardLimit = LimitSwitchModes.Ignore,
                    ReverseLimit = LimitSwitchModes.Ignore,
                    StageID = 1
                });

                // Home defaults are reverse direction with a step rate of 200, which MoveHome uses
                // as the home velocity.
                _inertialMotor.UpdateData<HomeParameters>(channelID, DeviceConstants.SubParameters.ParameterF, new HomeParameters
                {
                    HomeDirection = Direction2.Dir_Reverse,
                    HomeLimitSwitch = Direction2.Dir_Reverse,
                    HomeOffset = 100,
                    HomeStepRate = 200
                });

                _inertialMotor.UpdateData<MMIParameters>(channelID, DeviceConstants.SubParameters.Parameter15, new MMIParameters
                {
                    JoystickMode = JoysticModes.JS_Jog,
                    DirectionSense = Direction2.Dir_Forward,
                    DisplayIntensity = 60,
                    MaxStepRate = 10000,
                    PresetPos1 = 0,
                    PresetPos2 = 0,
                    Reserved = new short[4],
                });

                _inertialMotor.UpdateData<TrigParamsParameters>(channelID, DeviceConstants.SubParameters.Parameter19, new TrigParamsParameters
                {
                    StartPosFwd = 0,
                    StartPosRev = 0,
                    IntervalFwd = 1000,
                    IntervalRev = 1000,
                    NumberOfCycles = 1,
                    NumberOfPulsesFwd = 0,
                    NumberOfPulsesRev = 0,
                    PulseWidth = 100,
                    Reserved = new short[6]
                });

                // Defaults are single-step jogs of 250 in each direction at step rate 500 and
                // acceleration 10000, as GetJogParameters reads them back.
                _inertialMotor.UpdateData<JogParameters2>(channelID, DeviceConstants.SubParameters.Parameter2D, new JogParameters2
                {
                    Mode = JogModes.SingleStep,
                    StepSizeFwd = 250,
                    StepSizeRev = 250,
                    StepRate = 500,
                    Acceleration = 10000
                });

                _inertialMotor.UpdateData<FeedbackSigParams>(channelID, DeviceConstants.SubParameters.Parameter30, new FeedbackSigParams
                {
                    FeedbackSignalMode = FBSignalMode.FB_Disabled,
                    EncoderConst = 0,
                    Reserved = new short[4]
                });

                _inertialMotor.UpdateData<int>(channelID, DeviceConstants.SubParameters.Parameter32, 1000);
                _inertialMotor.UpdateData<int>(channelID, DeviceConstants.SubParameters.Parameter34, 0);

            }

            // The device-wide blocks are keyed by channel 0 instead of a channel ID. Both triggers
            // start disabled and are bound to channels 1 and 2.
            _inertialMotor.UpdateData(0, DeviceConstants.SubParameters.Parameter17, new TrigIOConfigParameters
            {
                Trig1Mode = TrigModes.Trig_Disabled,
                Trig2Mode = TrigModes.Trig_Disabled,
                Trig1Polarity = TrigPolarities.Trig_High,
                Trig2Polarity = TrigPolarities.Trig_High,
                TrigChannel1 = 1,
                TrigChannel2 = 2
            });

            // With mode None, VerifyDevicesReady refuses every move until another mode is stored.
            _inertialMotor.UpdateData(0, DeviceConstants.SubParameters.Parameter2B, new ChannelEnableModeParameter
            {
                ChannelMode = ChannelEnableModes.None
            });

            _inertialMotor.UpdateData(0, DeviceConstants.SubParameters.Parameter38, new StageSelectParameter()
            {
                unusedChannel = 0,
                StageID = StageIdent.Stage_PIA,
                unused = 0
            });

            _inertialMotor.UpdateData(DeviceConstants.Getters.GDU_controller_time_utc_Message, DeviceAddress, (ushort)2);

            return true;
        }

        /// <summary>
        /// Reads the channel's JogParameters2 block and widens its ints to decimals, with StepRate
        /// serving as the velocity. Throws SimulatorException when the channel has no block stored.
        /// </summary>
        protected override void GetJogParameters(byte channel, out decimal acceleration, out decimal velocity, out JogModes jogMode, out decimal stepSizeFwd, out decimal stepSizeRev)
        {
            var parameter = _inertialMotor.RetrieveData<JogParameters2>(channel, DeviceConstants.SubParameters.Parameter2D);

            if (!parameter.HasValue)
                throw new SimulatorException("jog parameters unavailable");

            acceleration = parameter.Value.Acceleration;
            velocity = parameter.Value.StepRate;
            jogMode = parameter.Value.Mode;
            stepSizeFwd = parameter.Value.StepSizeFwd;
            stepSizeRev = parameter.Value.StepSizeRev;
        }

        /// <summary>
        /// Body of a relative move, run through InvokeFunction. The payload must be exactly 6
        /// bytes: byte 0 is the channel ID and bytes 2 to 5 an int distance. Example: distance 500
        /// from position 1000 gives target 1500, reached with the stored drive acceleration and
        /// with StepRate as velocity.
        /// </summary>
        private void MoveRelative(byte[] data)
        {

            if (data == null || data.Length != 6) throw new SimulatorException("No stored MoveAbsolute Parameter");

            // The channel ID from the message is used directly as the storage key, while index
            // selects the move simulator.
            var channel = Utilities.DeserializeMsg<byte>(data);
            var index = IDtoIndex(channel);

            var parameter = _inertialMotor.RetrieveData<DriveParameters>(channel, DeviceConstants.SubParameters.Parameter7);

            if (!parameter.HasValue) throw new SimulatorException("Drive parameters unavailable");

            // The current position is read when the move starts, so the distance is measured from
            // where the motor is now.
            var position = Utilities.DeserializeMsg<int>(data, 2) + Position._position;

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Relative Simulation started");

            var moveParameter = new MoveSimulator.MoveParameters
            {
                TargetPosition = position,
                StopMode = MoveSimulator.StopModes.StopImmediate,
                MoveMode = MoveSimulator.MoveModes.Move,
                Acceleration = parameter.Value.Acceleration,
                Velocity = parameter.Value.StepRate
            };

            // Starts the move for this channel only. InvokeFunction has already checked it against
            // the other channels through VerifyDevicesReady.
            _moveSimulators[index].Start(moveParameter);
        }

        /// <summary>
        /// Each command wrapper logs the command and takes the channel from the first payload byte.
        /// It then hands the data-only overload to InvokeFunction, which turns any failure into a
        /// false return.
        /// </summary>
        public override bool MoveAbsolute(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Absolute Simulation received", Cmd(cmd));
            return InvokeFunction(Utilities.DeserializeMsg<byte>(data), () => MoveAbsolute(data));
        }

        public override bool MoveJog(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Jog Simulation received", Cmd(cmd));
            return InvokeFunction(Utilities.DeserializeMsg<byte>(data), () => MoveJog(data));
        }

        public override bool MoveVelocity(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move At Velocity Simulation received", Cmd(cmd));
            return InvokeFunction(Utilities.DeserializeMsg<byte>(data), () => MoveVelocity(data));
        }

        /// <summary>
        /// Same wrapper pattern for relative moves. It is declared virtual here, so derived
        /// simulators can override it.
        /// </summary>
        public virtual bool MoveRelative(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Relative Simulation received", Cmd(cmd));
            return InvokeFunction(Utilities.DeserializeMsg<byte>(data), () => MoveRelative(data));
        }

        /// <summary>
        /// Body of a home move, with the same 6-byte check and channel byte as MoveRelative. It
        /// aims at position 0, using the drive acceleration and HomeStepRate (200 by default) as
        /// velocity. The drive and home blocks must both be stored, or SimulatorException is
        /// thrown.
        /// </summary>
        private void MoveHome(byte[] data)
        {
            if (data == null || data.Length != 6) throw new SimulatorException("No stored MoveAbsolute Parameter");

            var channel = Utilities.DeserializeMsg<byte>(data);
            var index = IDtoIndex(channel);

            var parameter = _inertialMotor.RetrieveData<DriveParameters>(channel, DeviceConstants.SubParameters.Parameter7);
            var parameter2 = _inertialMotor.RetrieveData<HomeParameters>(channel, DeviceConstants.SubParameters.ParameterF);

            if (!parameter2.HasValue || !parameter.HasValue) throw new SimulatorException("Home / Drive parameters unavailable");

            decimal position = 0;

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Home Simulation started");

            var moveParameter = new MoveSimulator.MoveParameters
            {
                TargetPosition = position,
                StopMode = MoveSimulator.StopModes.StopImmediate,
                MoveMode = MoveSimulator.MoveModes.Home,
                Acceleration = parameter.Value.Acceleration,
                Velocity = parameter2.Value.HomeStepRate
            };

            _moveSimulators[index].Start(moveParameter);
        }

        public virtual bool MoveHome(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Home Simulation received", Cmd(cmd));
            return InvokeFunction(Utilities.DeserializeMsg<byte>(data), () => MoveHome(data));
        }

        /// <summary>
        /// Throws InertialMotorSimulatorException unless the stored channel enable mode lets a move
        /// on this channel start now; a normal return means the move is allowed. With no stored
        /// mode, or None, or any value not listed below, it always throws.
        /// </summary>
        private void VerifyDevicesReady(byte channel)
        {
            var index = IDtoIndex(channel);


            var channelParameter = _inertialMotor.RetrieveData<ChannelEnableModeParameter>(0, DeviceConstants.SubParameters.Parameter2B);
            if (channelParameter.HasValue)
            {
                switch (channelParameter.Value.ChannelMode)
                {
                    case ChannelEnableModes.Channel1Only:
                    case ChannelEnableModes.Channel2Only:
                    case ChannelEnableModes.Channel3Only:
                    case ChannelEnableModes.Channel4Only:
                        // Single-channel modes allow the move only when no move simulator at all
                        // is active. For example, a running jog on any channel blocks a new move.
                        if (!_moveSimulators.Values.Any(item => item.IsActive)) return;
                        break;
                    case ChannelEnableModes.Channels1and2:
                        // Paired mode 1 and 2 allows the move when this channel's simulator and
                        // the simulators keyed 3 and 4 are all idle. The other channel of the pair
                        // is not checked.
                        if (!_moveSimulators[index].IsActive && !_moveSimulators[3].IsActive && !_moveSimulators[4].IsActive)
                            return;
                        break;
                    case ChannelEnableModes.Channels3and4:
                        // Mirror of the case above: this channel's simulator and the simulators
                        // keyed 1 and 2 must be idle.
                        if (!_moveSimulators[index].IsActive && !_moveSimulators[1].IsActive && !_moveSimulators[2].IsActive)
                            return;
                        break;
                }

            }

            throw new InertialMotorSimulatorException("Simulator is already in motion");
        }

        /// <summary>
        /// Common gate for every move command. Readiness is checked before the body runs, so a
        /// refused move never reaches Start. Any exception is logged and gives false, so callers
        /// get true only when the body finished without throwing.
        /// </summary>
        private bool InvokeFunction(byte channel, Action motorFunction)
        {
            try
            {
                if (_moveSimulators == null) throw new SimulatorException("Simulator not initialized");


                VerifyDevicesReady(channel);

                motorFunction.Invoke();

                return true;
            }
            catch (SimulatorException ex)
            {
                // The handlers differ only in log title. Exceptions of unlisted types are logged
                // whole, not just by message.
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (InertialMotorSimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Motor Simulator Error", ex.Message);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Unknown Simulator Error", ex);
            }
            return false;
        }
        #endregion
    }
}
