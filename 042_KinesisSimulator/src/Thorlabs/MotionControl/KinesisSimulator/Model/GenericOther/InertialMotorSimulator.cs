/*
 * Simulates an inertial motor controller. It seeds position, drive, pot and button parameter
 * blocks for each channel into the device model and builds one MoveSimulator per channel. It then
 * turns incoming command byte arrays into moves on those simulators. Moves report back through
 * MoveUpdate and MoveComplete handlers, which rewrite one shared channel status, push it to the
 * device model and raise StatusUpdated; a finished move also sends a stopped, homed or completed
 * response. InitializeSimulation must run before InitializeSimulator and before any command,
 * because it creates the simulator dictionary; commands sent earlier are logged and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    /// <summary>
    /// Abstract because derived classes must supply the jog settings through GetJogParameters.
    /// </summary>
    public abstract class InertialMotorSimulator : SimulatorBase
    {
        /// <summary>
        /// Keyed by channel index 1 to ChannelCount, not by message channel ID. It stays null until
        /// InitializeSimulation runs, and Dispose and ShutDown both allow for that.
        /// </summary>
        protected Dictionary<int, MoveSimulator> _moveSimulators;

        /// <summary>
        /// Holds positions and status bits for up to four channels. Every move update rewrites it,
        /// and it is what gets pushed to the device model and serialized into completion responses.
        /// </summary>
        private InertialMotorStatus.ChannelStatus _status;

        private InertialMotor _inertialMotor;

        protected InertialMotorSimulator(long deviceID, int deviceType, byte deviceAddress, InertialMotor inertialMotor)
            : base(deviceID, deviceType, deviceAddress, inertialMotor)
        {
            _inertialMotor = inertialMotor;

            // The container is used only to obtain the initial channel status data.
            var statuscontainer = new InertialMotorStatus();
            _status = statuscontainer.Data;

            //Set up some default parameters
            Position = new PositionParameters() { _position = 0, _encoder = 0 };
            // These defaults are written to every channel by InitializeSimulation. MoveAbsolute
            // later reads StepRate and Acceleration back from the device model as its velocity and
            // acceleration.
            Drive = new DriveParameters() { MaxVoltage = 120, StepRate = 500, Acceleration = 10000 };
            Pot = new PotParameters() { MaxStepRate = 1000 };
            Button = new ButtonParameters() { Mode = 1, Position1 = 0, Position2 = 1000, Unused = 0 };
        }
        
        
        /// <summary>
        /// Sequential layout with Pack = 1 leaves no padding, so the struct is exactly 8 bytes (two
        /// Int32s).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        protected struct PositionParameters
        {
            public Int32 _position;
            public Int32 _encoder;
        }
        protected PositionParameters Position { get; set; }

        /// <summary>
        /// Packed to 10 bytes: Int16 (2) + Int32 (4) + Int32 (4), with no padding after MaxVoltage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        protected struct DriveParameters
        {
            public Int16 MaxVoltage;
            public Int32 StepRate; // 500;
            public Int32 Acceleration; // 10000; 
        }
        private DriveParameters Drive {get;}

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PotParameters
        {
            public Int32 MaxStepRate; // 1000;
        }
        private PotParameters Pot { get; }

        /// <summary>
        /// Packed to 14 bytes: Int16 (2) + three Int32s (12).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ButtonParameters
        {
            public Int16 Mode; // 1;
            public Int32 Position1; // 0;
            public Int32 Position2; // 1000;
            public Int32 Unused; // 0;
        }
        private ButtonParameters Button { get; }
        protected object LockObject { get; } = new object();

        #region Public Methods
        /// <summary>
        /// The Disposed guard stops a second call from disposing the move simulators again. The
        /// null check covers disposal before InitializeSimulation has run. Event handlers are
        /// detached separately, in ShutDown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (_moveSimulators != null)
                {
                    foreach (KeyValuePair<int, MoveSimulator> moveSimulator in _moveSimulators)
                    {
                        moveSimulator.Value.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Converts a channel index into the bit-style channel ID used in messages and parameter
        /// keys: 1→1, 2→2, 3→4, 4→8. Any other value passes through unchanged.
        /// </summary>
        public static byte IndextoID(byte id)
        {
            switch(id)
            {
                case 3:
                    return 4;
                case 4:
                    return 8;
                default:
                    return id;
            }
            
        }
        /// <summary>
        /// Inverse of IndextoID: 4→3 and 8→4. Other values pass through, so a message byte of 2
        /// gives index 2, and a raw 3 also stays 3.
        /// </summary>
        public static byte IDtoIndex(byte bits)
        {
            switch (bits)
            {
                case 4:
                    return 3;
                case 8:
                    return 4;
                default:
                    return bits;
            }
            
        }

        /// <summary>
        /// Writes two device-wide settings, then the four parameter blocks for each channel, then
        /// creates the move simulators. It always returns true; deviceID and actuator are not read
        /// here.
        /// </summary>
        public virtual bool InitializeSimulation(Int64 deviceID, string actuator)
        {
            _inertialMotor.UpdateData(DeviceConstants.Getters.PZMOT_GET_DRIVEOUTPUTPOLARITY, DeviceAddress, (byte)1);
            _inertialMotor.UpdateData(DeviceConstants.Getters.PZMOT_GET_UALLOC, DeviceAddress, (UInt16)0);

            for (byte i = 1; i <= _inertialMotor.ChannelCount; i++)
            {
                var channelID = IndextoID(i);
                // Blocks are stored under the bit-style ID, so channel 3's blocks sit under ID 4.
                // MoveAbsolute reads Parameter7 with the raw message ID, which matches this key.
                _inertialMotor.UpdateData(channelID, DeviceConstants.SubParameters.Parameter5, Position);
                _inertialMotor.UpdateData(channelID, DeviceConstants.SubParameters.Parameter7, Drive);
                _inertialMotor.UpdateData(channelID, DeviceConstants.SubParameters.Parameter11, Pot);
                _inertialMotor.UpdateData(channelID, DeviceConstants.SubParameters.Parameter13, Button);
            }
            
            // Recreated on each call. The loop below fills keys 1..ChannelCount, matching what
            // IDtoIndex produces for IDs 1, 2, 4 and 8.
            _moveSimulators = new Dictionary<int, MoveSimulator>();
            for (byte i = 1; i <= _inertialMotor.ChannelCount; i++)
            {
                // The travel range is -int.MaxValue to int.MaxValue, so moves within Int32
                // positions are not clipped by this simulator's limits.
                var motorSimulator = new MoveSimulator(i, -int.MaxValue, int.MaxValue,false,false);
                motorSimulator.MoveUpdate += MoveSimulatorOnMoveUpdate;
                motorSimulator.MoveComplete += MoveSimulatorMoveComplete;
                _moveSimulators.Add(i, motorSimulator);
            }
            return true;
        }
        /// <summary>
        /// Disposes the whole simulator, which in turn disposes every move simulator.
        /// </summary>
        public override void UnitializeSimulation()
        {
            Dispose();
        }

        /// <summary>
        /// Requires InitializeSimulation to have run first; if _moveSimulators is still null,
        /// indexing it throws.
        /// </summary>
        public override void InitializeSimulator()
        {
            for (byte ch = 1; ch <= _inertialMotor.ChannelCount; ch++)
            {
                // Each update passes through MoveSimulatorOnMoveUpdate, so the status structure
                // and device model receive every channel's starting position.
                _moveSimulators[ch].RequestUpdate(); // generate update so that simulators knows where it is
            }
        }

        /// <summary>
        /// Handlers are detached before each Stop, so any update raised by the stop no longer
        /// reaches this class and no completion response is sent.
        /// </summary>
        public void ShutDown()
        {
            if (_moveSimulators == null)
            {
                return;
            }
            foreach (KeyValuePair<int, MoveSimulator> moveSimulator in _moveSimulators)
            {
                moveSimulator.Value.MoveUpdate -= MoveSimulatorOnMoveUpdate;
                moveSimulator.Value.MoveComplete -= MoveSimulatorMoveComplete;
                moveSimulator.Value.Stop(MoveSimulator.StopModes.StopImmediate);
            }
        }

        /// <summary>
        /// Subscribers receive a new InertialMotorStatus built from _status after each move update.
        /// </summary>
        public delegate void StatusUpdatedDelegate(InertialMotorStatus status);
        public event StatusUpdatedDelegate StatusUpdated;
        #endregion

        #region Message Handling
        /// <summary>
        /// Refreshes the status first so the response carries the final position. A user stop takes
        /// precedence over a home, so a stopped home reports PZMOT_MOVE_STOPPED. Only the finished
        /// channel's slice of the status is serialized.
        /// </summary>
        protected virtual void MoveSimulatorMoveComplete(MoveSimulator.MoveUpdateParams updateParams,
            MoveSimulator.MoveModes moveMode, MoveSimulator.MoveCompleteTypes completeMode)
        {
            UpdateStatus(updateParams);
            EventLogManager.DefaultLogger.RecordDiagnostic(this.DeviceIDStr, "Signal End Of Move");
            var message = Utilities.SerializeMessage(InertialMotorStatus.GetChannel(_status, (byte)updateParams.Channel));
            if (completeMode == MoveSimulator.MoveCompleteTypes.UserStopped)
            {
                _inertialMotor.SendChannelResponse(DeviceConstants.Responses.PZMOT_MOVE_STOPPED, DeviceAddress, 1, message);
            }
            else if (moveMode == MoveSimulator.MoveModes.Home)
            {
                _inertialMotor.SendChannelResponse(DeviceConstants.Responses.PZMOT_HOME_COMPLETED, DeviceAddress, 1, message);
            }
            else
            {
                _inertialMotor.SendChannelResponse(DeviceConstants.Responses.PZMOT_MOVE_COMPLETED, DeviceAddress, 1, message);
            }
        }

        protected void MoveSimulatorOnMoveUpdate(MoveSimulator.MoveUpdateParams updateParams)
        {
            UpdateStatus(updateParams);
        }

        /// <summary>
        /// Motion is reported as the value 48 when the channel is moving, jogging or homing, and 0
        /// otherwise. All four bit fields are cleared first, so only the reporting channel can show
        /// motion, while other channels keep their last positions. For example, channel 2 jogging
        /// at 1500 gives Position2 = 1500 and StatusBits2 = 48, with bits 1, 3 and 4 set to 0.
        /// Positions are cast from decimal to int, which truncates fractions. A channel outside 1
        /// to 4 only clears the bits.
        /// </summary>
        protected virtual void UpdateStatus(MoveSimulator.MoveUpdateParams updateParams)
        {
            var statusbits = updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming ? 48 : 0;

            _status.StatusBits1 = 0;
            _status.StatusBits2 = 0;
            _status.StatusBits3 = 0;
            _status.StatusBits4 = 0;
            switch (updateParams.Channel)
            {
                case 1:
                    _status.Position1 = (int)updateParams.Position;
                    _status.StatusBits1 = (uint)statusbits;
                    break;
                case 2:
                    _status.Position2 = (int)updateParams.Position;
                    _status.StatusBits2 = (uint)statusbits;
                    break;
                case 3:
                    _status.Position3 = (int)updateParams.Position;
                    _status.StatusBits3 = (uint)statusbits;
                    break;
                case 4:
                    _status.Position4 = (int)updateParams.Position;
                    _status.StatusBits4 = (uint)statusbits;
                    break;
            }

            // Pushes the updated structure to the device model as a non-initial update before
            // subscribers are notified.
            UpdateStatus(true);

            StatusUpdated?.Invoke(new InertialMotorStatus(_status));
        }
        /// <summary>
        /// Stores _status under PZMOT_GET_STATUSUPDATE and passes initialUpdate through. Returns
        /// the getter under which the status was stored.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {
            _inertialMotor.UpdateData(DeviceConstants.Getters.PZMOT_GET_STATUSUPDATE, DeviceAddress, _status, initialUpdate);
            return DeviceConstants.Getters.PZMOT_GET_STATUSUPDATE;
        }
        /// <summary>
        /// OnUpdateTimer uses this to choose which getter to report, so derived classes can change
        /// the periodic response without overriding the timer.
        /// </summary>
        protected virtual DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.PZMOT_GET_STATUSUPDATE;
        }

        protected override void OnUpdateTimer()
        {
            _inertialMotor.SendResponse(GetUpdateStatusGetter(), DeviceAddress);
        }
        #endregion
        #region Commands

        /// <summary>
        /// Only logs the request; it always returns false.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }


        /// <summary>
        /// Shared guard for the move commands. It refuses to start a move if the simulators do not
        /// exist or if any channel is active, not just the target channel. Exceptions from
        /// motorFunction are also caught here, logged, and turned into false.
        /// </summary>
        private bool InvokeFunction(Action motorFunction)
        {
            try
            {
                if (_moveSimulators == null)
                {
                    throw new SimulatorException($"Simulator not initialized");
                }
                if (_moveSimulators.Values.Any(item => item.IsActive))
                {
                    throw new InertialMotorSimulatorException($"Simulator is already in motion");
                }
                motorFunction.Invoke();
                return true;
            }
            catch (SimulatorException ex)
            {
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

        /// <summary>
        /// The payload must be at least 6 bytes: the channel ID in the first byte and an Int32
        /// position at offset 2. If any channel is moving, it logs a warning and returns true
        /// without changing the position.
        /// </summary>
        public bool SetPositionCounter(byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "SetPositionCounter received");
            try
            {
                if (_moveSimulators == null)
                {
                    throw new SimulatorException($"Simulator not initialized");
                }
                if (_moveSimulators.Values.Any(item => item.IsActive))
                {
                    EventLogManager.DefaultLogger.RecordWarning(DeviceIDStr, "Motor Simulator Error", "Simulator is busy");
                    return true;
                }
                if ((data == null) || (data.Length < 6))
                {
                    throw new SimulatorException("Position undefined");
                }
                // A channel byte of 8 maps to dictionary key 4. An ID that has no key raises
                // KeyNotFoundException, which the generic catch logs, so the method returns false.
                var channelIdent = IDtoIndex(Utilities.DeserializeMsg<byte>(data));
                var position = (decimal)Utilities.DeserializeMsg<Int32>(data, 2);
                _moveSimulators[channelIdent].UpdateCurrentPosition(position);
                return true;
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (MotorSimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Motor Simulator Error", ex.Message);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Unknown Simulator Error", ex);
            }
            return false;
        }

        /// <summary>
        /// Expects exactly 6 bytes: the channel ID in the first byte and an Int32 target at offset
        /// 2. Drive parameters are looked up with the raw ID, while the simulator is looked up by
        /// index. With the default drive block, the move runs at velocity 500 and acceleration
        /// 10000.
        /// </summary>
        protected void MoveAbsolute(byte[] data)
        {
            if (data == null)
            {
                throw new SimulatorException("MoveAbsolute data is not set to an instance of an object");    
            }
            if (data.Length != 6)
            {
                throw new SimulatorException("MoveAbsolute data length should be 6 bytes but is " + data.Length);    
            }
            var channelIdent = Utilities.DeserializeMsg<byte>(data);
            var channel = IDtoIndex(channelIdent);
            var driveParameters = _inertialMotor.RetrieveData<DriveParameters>(channelIdent, DeviceConstants.SubParameters.Parameter7);
            // RetrieveData returns a nullable value, so a channel with no stored drive block is
            // rejected here rather than failing at .Value below.
            if (driveParameters == null)
            {
                throw new SimulatorException("Drive parameters unavailable");
            }
            var targetPosition = (decimal)Utilities.DeserializeMsg<Int32>(data, 2);
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Absolute Simulation started");
            var moveParameters = new MoveSimulator.MoveParameters()
            {
                TargetPosition = targetPosition ,
                StopMode = MoveSimulator.StopModes.StopImmediate,
                MoveMode = MoveSimulator.MoveModes.Move,
                Acceleration = driveParameters.Value.Acceleration,
                Velocity = driveParameters.Value.StepRate
            };

            _moveSimulators[channel].Start(moveParameters);
        }
        public virtual bool MoveAbsolute(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(this.DeviceIDStr, "Move Absolute Simulation received", Cmd(cmd));
            return InvokeFunction(()=>MoveAbsolute(data));
        }

        /// <summary>
        /// Receives the raw message channel ID, not the dictionary index.
        /// </summary>
        protected abstract void GetJogParameters(byte channel, out decimal acceleration, out decimal velocity, out JogModes moveMode, out decimal stepSizeFwd, out decimal stepSizeRev);

        /// <summary>
        /// Expects 2 bytes: the channel ID, then a direction byte. CheckDirSense may change that
        /// direction before it is used.
        /// </summary>
        protected void MoveJog(byte[] data)
        {
            if ((data == null)||(data.Length != 2))
            {
                throw new SimulatorException("Invalid jog command");
            }
            var channelIdent = Utilities.DeserializeMsg<byte>(data);
            var channel = IDtoIndex(channelIdent);
            var direction = _moveSimulators[channel].CheckDirSense((TravelDirection)Utilities.DeserializeMsg<byte>(data, 1));
            GetJogParameters(channelIdent, out decimal acceleration, out decimal velocity, out JogModes moveMode, out decimal stepSizeFwd, out decimal stepSizeRev);

            var moveParameters = new MoveSimulator.MoveParameters()
            {
                Acceleration = acceleration,
                Velocity = velocity,
                StopMode = MoveSimulator.StopModes.StopImmediate
            };

            // Single-step jogs move relative to the current position; for example, position 100
            // with stepSizeFwd 20 going forwards targets 120. Any other jog mode runs continuously
            // toward ±1,000,000,000 until stopped.
            if (moveMode == JogModes.SingleStep)
            {
                moveParameters.MoveMode = MoveSimulator.MoveModes.Jog;
                var stepsize = (direction == TravelDirection.Forwards) ? stepSizeFwd : stepSizeRev;
                moveParameters.TargetPosition = (direction == TravelDirection.Forwards)
                    ? _moveSimulators[channel].Position + stepsize
                    : _moveSimulators[channel].Position - stepsize;
            }
            else
            {
                moveParameters.MoveMode = MoveSimulator.MoveModes.JogContinuous;
                moveParameters.TargetPosition = (direction == TravelDirection.Forwards)
                    ? 1000000000m
                    : -1000000000m;
            }
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Jog Simulation started");
            _moveSimulators[channel].Start(moveParameters);
        }
        public virtual bool MoveJog(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Jog Simulation received", Cmd(cmd));
            return InvokeFunction(()=>MoveJog(data));
        }

        /// <summary>
        /// Velocity parameters come from one device-wide MOT_GET_VELPARAMS entry, not from a
        /// per-channel block, and they are checked before the payload. The ±1e15 target makes the
        /// move effectively unbounded, and it uses a profiled stop.
        /// </summary>
        protected void MoveVelocity(byte[] data)
        {
            var velocityParameters = _inertialMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            if (velocityParameters == null)
            {
                throw new SimulatorException("Velocity parameters unavailable");
            }
            if ((data == null)||(data.Length != (2)))
            {
                    throw new SimulatorException("direction parameters unavailable");
            }
            var channelIdent = IDtoIndex(Utilities.DeserializeMsg<byte>(data));
            var direction = _moveSimulators[channelIdent].CheckDirSense((TravelDirection)Utilities.DeserializeMsg<byte>(data, 1));
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move At Velocity Simulation started");
            var moveParameters = new MoveSimulator.MoveParameters()
            {
                TargetPosition = (direction == TravelDirection.Forwards) ? 1000000000000000m : -1000000000000000m,
                StopMode = MoveSimulator.StopModes.StopProfiled,
                MoveMode = MoveSimulator.MoveModes.MoveContinuous,
                Acceleration = velocityParameters.Value.Acceleration,
                Velocity = velocityParameters.Value.MaxVelocity
            };
            _moveSimulators[channelIdent].Start(moveParameters);
        }
        public virtual bool MoveVelocity(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move At Velocity Simulation received", Cmd(cmd));
            return InvokeFunction(()=>MoveVelocity(data));
        }

        /// <summary>
        /// Returns true without action when no channel is active. Otherwise it needs a 2-byte
        /// payload, but only the first byte (the channel) is read; the stop is always immediate.
        /// </summary>
        public virtual bool MoveStop(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "MoveStop received", Cmd(cmd));
            try
            {
                if (_moveSimulators == null)
                {
                    throw new SimulatorException($"Simulator not initialized");
                }
                if (!_moveSimulators.Values.Any(item => item.IsActive))
                {
                    EventLogManager.DefaultLogger.RecordWarning(DeviceIDStr, "Motor Simulator Error", "Simulator is already stationary");
                    return true;
                }
                if ((data == null)||(data.Length != 2))
                {
                    throw new SimulatorException("stop mode parameters unavailable");
                }
                var channelIdent = IDtoIndex(Utilities.DeserializeMsg<byte>(data));
                // IDtoIndex turns the channel byte into the dictionary key, so an ID of 8 stops
                // the simulator stored under key 4.
                _moveSimulators[channelIdent].Stop(MoveSimulator.StopModes.StopImmediate);
                return true;
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (MotorSimulatorException ex)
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

        #region Acks
        /// <summary>
        /// Only logs the acknowledgement and always returns true.
        /// </summary>
        public virtual bool AckStatus(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnosticExt(
                DeviceIDStr,
                ExtendedLoggingCatagory.MessageProcessing,
                "Piezo Status Ack received",
                Cmd(cmd));
            return true;
        }
        #endregion
    }
}
