/*
 * Simulates a three-channel polarizer controller on top of SimulatorBase. Incoming command byte
 * arrays are parsed into a channel bit, a position in steps or a jog direction, converted to
 * degrees, and handed to one GenericMotors.MoveSimulator per channel. The move simulators call
 * back with progress and completion. Those callbacks rewrite the shared PolarizerStatus, push the
 * affected channel's status bytes to the device, raise StatusUpdated and, at completion, send a
 * stopped, homed or completed response. InitializeSimulation must run before any move or stop
 * command, and InvokeFunction lets only one channel move at a time because the target position and
 * active channel are single fields shared by all channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericOther
{
    public class PolarizerSimulator : SimulatorBase
    {
        private readonly object _lockObject = new object();

        protected object LockObject
        {
            get { return _lockObject; }
        }

        /// <summary>
        /// Velocity in steps per second at 100 percent. CalcRealVelocity scales the stored
        /// percentage against this value.
        /// </summary>
        private const int _maxStepsPerSecond = 2740;

        /// <summary>
        /// Target of the current move in steps. It is a single field shared by every channel:
        /// MoveAbsolute, Home and MoveJog set it, and SimulationTimerCallback reads it.
        /// </summary>
        private int _targetPosition;
        /// <summary>
        /// DisposeTimer releases it and sets it back to null, so null means no timer is held.
        /// </summary>
        private System.Threading.Timer _simulationTimer = null;

        /// <summary>
        /// Per-channel status bits and positions, in steps, that the UpdateStatus overloads
        /// serialize to the device.
        /// </summary>
        private PolarizerStatus _status;

        /// <summary>
        /// One move simulator per channel, keyed by channel index 1..3. It stays null until
        /// InitializeSimulation runs, and the command handlers check for that.
        /// </summary>
        protected Dictionary<int, GenericMotors.MoveSimulator> _moveSimulators;

        /// <summary>
        /// Index (1..3) of the channel whose move is in progress, or 0 when none is. The completion
        /// handler uses it, not the update's own channel, to address its response, and then resets
        /// it.
        /// </summary>
        private short _activeChannel = 0;

        /// <summary>
        /// Raised after each move update or completion with a new PolarizerStatus built from the
        /// current status.
        /// </summary>
        public event StatusUpdatedDelegate StatusUpdated;

        public delegate void StatusUpdatedDelegate(PolarizerStatus status);

        /// <summary>
        /// Sequential layout with Pack = 1 fixes the block as five consecutive shorts, 10 bytes, so
        /// field order decides the offsets when the block is stored and read back under
        /// MOT_GET_POLPARAMS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        protected struct PolarizerParameters
        {
            /// <summary>
            /// Speed as a percentage. CalcRealVelocity turns 100 into 2740 steps per second.
            /// </summary>
            public short Velocity;
            /// <summary>
            /// Home target in steps, which Home converts to degrees before starting the move.
            /// </summary>
            public short HomePosition;
            /// <summary>
            /// Jog distance in steps for channel 1. JogStepSize2 and JogStepSize3 serve channels 2
            /// and 3.
            /// </summary>
            public short JogStepSize1;
            public short JogStepSize2;
            public short JogStepSize3;
        };

        /// <summary>
        /// Evaluates to null if the base device is not a Polarizer, because the cast uses as.
        /// </summary>
        protected Polarizer Device
        {
            get { return GenericDevice as Polarizer; }
        }

        private static int _maxTravel = 1370;
        /// <summary>
        /// 1370 steps over 170 degrees, which is about 8.0588 steps per degree.
        /// </summary>
        private static decimal _stepsPerDegree = (((decimal)_maxTravel) / 170);

        /// <summary>
        /// Truncates toward zero. For example, 10 degrees gives 80.588, which is returned as 80
        /// steps.
        /// </summary>
        public static int DegreesToSteps(decimal degrees)
        {
            return (int)(degrees * _stepsPerDegree);
        }

        /// <summary>
        /// Inverse of DegreesToSteps, without rounding. For example, 80 steps give 13600 / 1370,
        /// about 9.927 degrees, so a degree value does not survive a round trip exactly.
        /// </summary>
        public static decimal StepsToDegrees(int steps)
        {
            return ((decimal)steps / _stepsPerDegree);
        }

        /// <summary>
        /// Seeds the device's stored replies for this bay: hardware info, stage axis parameters,
        /// default polarizer parameters and zeroed homing parameters. Later reads, such as
        /// GetParameters, depend on these being present.
        /// </summary>
        public override void PopulateHeader(byte bay, uint serialNumber, string modelNumber, ushort modelType, DeviceVersion firmwareVersion,
            string notes, ushort hardwareVersion, ushort modState, ushort identNumber, ushort numberOfChannels)
        {
            Bay = bay;
            var deviceData = new List<byte>()
            {
                0, 0, 0, 0, 0, 0, 0, 0, 0xA4, 6
            };

            // The ident number is fixed at 1370 rather than taken from the identNumber argument.
            var motorHeader = new TLI_HardwareInformation
            {
                _serialNumber = serialNumber,
                _modelNumber = modelNumber.ToBytes(8),
                _type = modelType,
                _notes = notes.ToBytes(48),
                _firmwareVersion = firmwareVersion.ToUInt32(),
                _hardwareVersion = hardwareVersion,
                _deviceDependantData = deviceData.ToArray(),
                _identNumber = 1370,
                _modificationStateVersion = modState,
                _numberOfChannels = numberOfChannels
            };
            GenericDevice.UpdateData(DeviceConstants.Getters.MGMSG_HW_GET_INFO, bay, motorHeader);
            GenericDevice.UpdateData(DeviceConstants.Getters.PZMOT_GET_STAGEAXISPARAMS, bay, (short)255);
            // Defaults are 100 percent speed, home at step 0 and a one-step jog on every channel.
            GenericDevice.UpdateData(DeviceConstants.Getters.MOT_GET_POLPARAMS, bay,
                new PolarizerParameters()
                {
                    HomePosition = 0,
                    JogStepSize1 = 1,
                    JogStepSize2 = 1,
                    JogStepSize3 = 1,
                    Velocity = 100,
                }, true);

            // Ten zeroed ints serve as the homing parameter reply.
            var dev = new TLI_DEVPARAMS();
            dev.Data = new int[10];
            GenericDevice.UpdateData(DeviceConstants.Getters.MGMSG_MOT_GET_HOMEPARAMS, bay, dev);
        }

        public PolarizerSimulator(long deviceID, int deviceType, byte deviceAddress, Polarizer genericMotor)
            : base(deviceID, deviceType, deviceAddress, genericMotor)
        {
            _status = new PolarizerStatus();
        }

        /// <summary>
        /// The Disposed guard makes a second call do nothing. The timer and every move simulator
        /// are released before the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                DisposeTimer();

                if (_moveSimulators != null)
                {
                    foreach (var moveSimulator in _moveSimulators)
                    {
                        moveSimulator.Value.Dispose();
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Stores an enable-state reply of 1, builds one move simulator per channel index 1..3
        /// wired to the update and completion handlers, then pushes all three channel statuses. It
        /// must run before any command handler, since those handlers reject calls while
        /// _moveSimulators is null. deviceID and actuator are not used here.
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID, string actuator)
        {
            Device.UpdateData(DeviceConstants.Getters.MGMSG_MOT_GET_ENABLESTATE, DeviceAddress, (byte)1);

            _moveSimulators = new Dictionary<int, GenericMotors.MoveSimulator>();
            // The loop counter is the channel index. It keys the dictionary and is passed to the
            // simulator.
            for (short i = 1; i <= 3; i++)
            {
                var moveSimulator = new GenericMotors.MoveSimulator(
                    i,
                    0,
                    1781,
                    false
                );
                // Progress and completion events from each simulator flow back through these two
                // handlers into _status and the device responses.
                moveSimulator.MoveUpdate += MoveSimulatorOnMoveUpdate;
                moveSimulator.MoveComplete += MoveSimulatorMoveComplete;
                _moveSimulators.Add(i, moveSimulator);
            }
            UpdateStatus(true);

            return true;
        }

        public override void UnitializeSimulation()
        {
            Dispose();
        }

        /// <summary>
        /// Asks each channel's simulator for an update, then pushes all statuses. It indexes
        /// _moveSimulators directly, so InitializeSimulation has to have run first.
        /// </summary>
        public override void InitializeSimulator()
        {
            for (int i = 1; i <= 3; i++)
            {
                _moveSimulators[i].RequestUpdate();
            }

            UpdateStatus(true);
        }

        private void DisposeTimer()
        {
            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }
        }

        /// <summary>
        /// Public entry point for a stop command. It returns true once the channel's simulator has
        /// been told to stop immediately. It returns false, after logging, if the simulator is
        /// uninitialized, the payload is malformed, or any other exception occurs.
        /// </summary>
        public bool MoveStop(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Stop Simulation received", Cmd(cmd));
            try
            {
                if (_moveSimulators == null)
                    throw new SimulatorException("Simulator not initialized");

                MoveStop(data);
                return true;
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (Exception ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Unknown Simulator Error", ex);
            }
            return false;
        }

        /// <summary>
        /// Expects exactly two bytes, where the first is the channel bit (1, 2 or 4), mapped to
        /// index 1..3. An index with no simulator throws from the dictionary lookup, and the public
        /// MoveStop's generic catch handles that.
        /// </summary>
        protected void MoveStop(byte[] data)
        {
            if (data == null || data.Length != 2)
                throw new SimulatorException("No stored MoveAbsolute Parameter");

            byte bits = Utilities.DeserializeMsg<byte>(data);
            byte index = IDtoIndex(bits);

            _moveSimulators[index].Stop(GenericMotors.MoveSimulator.StopModes.StopImmediate);
        }

        /// <summary>
        /// Handlers are detached before stopping, so nothing the simulators raise afterwards
        /// reaches this class. Each channel is then stopped immediately.
        /// </summary>
        public void ShutDown()
        {
            if (_moveSimulators != null)
            {
                foreach (var moveSimulator in _moveSimulators)
                {
                    moveSimulator.Value.MoveUpdate -= MoveSimulatorOnMoveUpdate;
                    moveSimulator.Value.MoveComplete -= MoveSimulatorMoveComplete;

                    moveSimulator.Value.Stop(GenericMotors.MoveSimulator.StopModes.StopImmediate);
                }
            }
        }

        /// <summary>
        /// Pushes all three channels, using status ID 4 for channel 3 to match IndextoID.
        /// initialUpdate is not consulted.
        /// </summary>
        protected override DeviceConstants.Getters UpdateStatus(bool initialUpdate)
        {   //Send responses to update all channels
            Device.SetStatusData(1, _status.GetChannelStatus(1).ToBytes());
            Device.SetStatusData(2, _status.GetChannelStatus(2).ToBytes());
            Device.SetStatusData(4, _status.GetChannelStatus(3).ToBytes());
            return DeviceConstants.Getters.PZMOT_GET_STATUSUPDATE;
        }

        /// <summary>
        /// channel is an index from 1 to 3. IndextoID converts it to the bit ID the device keys
        /// status by; for example, 3 becomes 4.
        /// </summary>
        protected DeviceConstants.Getters UpdateStatus(byte channel)
        {   //Send responses to update a given channel
            byte id = IndextoID(channel);
            Device.SetStatusData(id, _status.GetChannelStatus(channel).ToBytes());
            return DeviceConstants.Getters.PZMOT_GET_STATUSUPDATE;
        }

        /// <summary>
        /// Translates a simulator update into status bits: position converted from degrees to
        /// steps, homing state, direction flags and limit switches. It then pushes that channel and
        /// raises StatusUpdated.
        /// </summary>
        protected virtual void UpdateStatus(GenericMotors.MoveSimulator.MoveUpdateParams updateParams)
        {
            short channel = updateParams.Channel;

            var channelStatus = _status.GetChannelStatus(channel);

            channelStatus.Position = DegreesToSteps(updateParams.Position);

            channelStatus.InMotionHoming = updateParams.IsHoming;
            // Homed is cleared while homing and afterwards latches. Once an update reports homed,
            // the flag stays set through later moves.
            if (updateParams.IsHoming)
            {
                channelStatus.InMotionHomed = false;
            }
            else
            {
                channelStatus.InMotionHomed = updateParams.IsHomed || channelStatus.InMotionHomed;
            }
            // Homing counts as motion, so a homing channel shows moving forward or reverse
            // according to its direction. The jog flags reflect only jogs.
            channelStatus.InMotionMovingForward = (updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == GenericMotors.MoveSimulator.Directions.Forwards;
            channelStatus.InMotionMovingReverse = (updateParams.IsMoving || updateParams.IsJogging || updateParams.IsHoming) && updateParams.Direction == GenericMotors.MoveSimulator.Directions.Reverse;
            channelStatus.InMotionJoggingForward = updateParams.IsJogging && updateParams.Direction == GenericMotors.MoveSimulator.Directions.Forwards;
            channelStatus.InMotionJoggingReverse = updateParams.IsJogging && updateParams.Direction == GenericMotors.MoveSimulator.Directions.Reverse;

            channelStatus.ReverseHardwareLimit = updateParams.ReverseLimitSwitch;
            channelStatus.ForwardHardwareLimit = updateParams.ForwardLimitSwitch;

            UpdateStatus((byte)channel);
            StatusUpdated?.Invoke(new PolarizerStatus(_status));
        }

        /// <summary>
        /// Virtual so that derived simulators can answer the poll with a different status getter.
        /// </summary>
        protected virtual DeviceConstants.Getters GetUpdateStatusGetter()
        {
            return DeviceConstants.Getters.MOT_GET_STATUSBITS;
        }

        /// <summary>
        /// Periodic poll reply, sent to DeviceAddress with a short value of 1.
        /// </summary>
        protected override void OnUpdateTimer()
        {
            Device.SendResponse(GetUpdateStatusGetter(), DeviceAddress, (short)1);
        }

        /// <summary>
        /// The payload is two bytes: a channel bitmask, then an enable flag where only 1 means
        /// enable. For example, {0x05, 1} enables channels 1 and 3 and leaves channel 2 unchanged.
        /// Any other length returns false without touching status, after the base call and the log
        /// entry have already run.
        /// </summary>
        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            base.EnableChannel(cmd, destination, bytes);
            EventLogManager.DefaultLogger.RecordInfo(GenericDevice.SerialNumber, "EnableChannel received", Cmd(cmd));

            if (bytes.Length == 2)
            {
                var bits = bytes[0];
                var enable = bytes[1] == 1;

                if ((bits & 0x01) > 0) _status.GetChannelStatus(1).ChannelEnabled = enable;
                if ((bits & 0x02) > 0) _status.GetChannelStatus(2).ChannelEnabled = enable;
                if ((bits & 0x04) > 0) _status.GetChannelStatus(3).ChannelEnabled = enable;

                // Stores the flag byte as the enable-state reply for the destination, after which
                // all channel statuses are republished.
                GenericDevice.UpdateData(DeviceConstants.Getters.MGMSG_MOT_GET_ENABLESTATE, destination, bytes[1], false);
                UpdateStatus(false);

                return true;
            }

            return false;
        }
        /// <summary>
        /// Only logs the request; storing parameters is not simulated, and the result is always
        /// false.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters", Cmd(cmd));
            return false;
        }

        /// <summary>
        /// Common wrapper for move commands. It rejects the call if the simulator is uninitialized
        /// or if any channel is still active, so only one move runs at a time. It turns every
        /// exception into a logged false and returns true once motorFunction returns.
        /// </summary>
        private bool InvokeFunction(Action motorFunction)
        {
            try
            {
                if (_moveSimulators == null)
                    throw new SimulatorException("Simulator not initialized");

                if (_moveSimulators.Values.Any(item => item.IsActive))
                    throw new InertialMotorSimulatorException("Simulator is already in motion");

                motorFunction();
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
        /// Progress from any channel's simulator goes straight into the status update.
        /// </summary>
        protected void MoveSimulatorOnMoveUpdate(GenericMotors.MoveSimulator.MoveUpdateParams updateParams)
        {
            UpdateStatus(updateParams);
        }

        /// <summary>
        /// Makes a final status update, then sends one raw response, chosen in this order: a user
        /// stop gives MOT_MOVE_STOPPED, otherwise a home move gives MOT_MOVE_HOMED, else
        /// MOT_MOVE_COMPLETED. The two-byte payload is the bit ID of _activeChannel followed by 0.
        /// </summary>
        protected virtual void MoveSimulatorMoveComplete(GenericMotors.MoveSimulator.MoveUpdateParams updateParams, GenericMotors.MoveSimulator.MoveModes moveMode, GenericMotors.MoveSimulator.MoveCompleteTypes completeMode)
        {
            UpdateStatus(updateParams);
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Signal End Of Move", new Dictionary<string, object>() { { "Channel", _activeChannel }, { "Mode", moveMode }, { "CompletedMode", completeMode } });

            byte[] data = new byte[] { IndextoID((byte)_activeChannel), 0 };

            if (completeMode == GenericMotors.MoveSimulator.MoveCompleteTypes.UserStopped)
                Device.SendRawResponse(DeviceConstants.Responses.MOT_MOVE_STOPPED, DeviceAddress, data);
            else if (moveMode == GenericMotors.MoveSimulator.MoveModes.Home)
                Device.SendRawResponse(DeviceConstants.Responses.MOT_MOVE_HOMED, DeviceAddress, data);
            else
                Device.SendRawResponse(DeviceConstants.Responses.MOT_MOVE_COMPLETED, DeviceAddress, data);
            // Clears the active channel so that a later completion or timer callback does not
            // address this channel.
            _activeChannel = 0;
        }


        /// <summary>
        /// Overwrites a channel's current position without moving it. The payload holds a short
        /// channel ID at offset 0, of which only the low byte is used, and an int position in steps
        /// at offset 2, so it needs at least 6 bytes. While any channel is active, it only logs a
        /// warning and still returns true.
        /// </summary>
        public bool SetPositionCounter(byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "SetPositionCounter received");

            try
            {
                // Verify simulator setup
                if (_moveSimulators == null)
                    throw new SimulatorException("Simulator not initialized");

                // Verify motor is not currently moving
                if (_moveSimulators.Values.Any(item => item.IsActive))
                {
                    EventLogManager.DefaultLogger.RecordWarning(DeviceIDStr, "Motor Simulator Error", "Simulator is busy");
                    return true;
                }

                if (data == null || data.Length < 6)
                    throw new SimulatorException("Position undefined");

                // Get channel id
                short id = Utilities.DeserializeMsg<short>(data);
                short channel = IDtoIndex((byte)id);
                _activeChannel = channel;

                // Get position
                int position = Utilities.DeserializeMsg<int>(data, 2);

                // For example, 806 steps become 806 × 170 / 1370, about 100.015 degrees.
                decimal degrees = StepsToDegrees(position);

                _moveSimulators[channel].UpdateCurrentPosition(degrees);

                return true;
            }
            catch (SimulatorException ex)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", ex.Message);
            }
            catch (GenericMotors.MotorSimulatorException ex)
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
        /// Uses integer math. For example, 50 percent gives 50 × 2740 / 100 = 1370 steps per
        /// second, and any remainder of the division is truncated.
        /// </summary>
        private int CalcRealVelocity(int percentVelocity)
        {
            return (percentVelocity * _maxStepsPerSecond) / 100;
        }

        /// <summary>
        /// The payload must be exactly six bytes: the channel bit at offset 0 and the target in
        /// steps as an int at offset 2. Byte 1 is not read. The method throws before changing any
        /// state if no parameters are stored.
        /// </summary>
        protected void MoveAbsolute(byte[] data)
        {
            if (data == null || data.Length != 6)
                throw new SimulatorException("No stored MoveAbsolute Parameter");

            byte bits = Utilities.DeserializeMsg<byte>(data);
            byte index = IDtoIndex(bits);

            var parameterData = GetParameters();

            if (parameterData == null)
                throw new SimulatorException("Parameters unavailable");

            // Kept in steps; it is converted to degrees only for the simulator.
            _targetPosition = Utilities.DeserializeMsg<int>(data, 2);

            _activeChannel = index;

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Absolute Simulation started", new Dictionary<string, object>() { { "Channel", bits }, { "Channel Index", index } });

            // Acceleration is fixed, and only the velocity comes from the stored parameters.
            var moveParams = new GenericMotors.MoveSimulator.MoveParameters()
            {
                TargetPosition = StepsToDegrees(_targetPosition),
                StopMode = GenericMotors.MoveSimulator.StopModes.StopImmediate,
                MoveMode = GenericMotors.MoveSimulator.MoveModes.Move,
                Acceleration = 10000,
                Velocity = CalcRealVelocity(parameterData.Value.Velocity),
            };

            _moveSimulators[index].Start(moveParams);
        }

        /// <summary>
        /// Runs MoveAbsolute through InvokeFunction, so a busy or uninitialized simulator, or a bad
        /// payload, produces a logged false instead of an exception.
        /// </summary>
        public virtual bool MoveAbsolute(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Absolute Simulation received", Cmd(cmd));
            return InvokeFunction(() =>
            {
                MoveAbsolute(data);
            });
        }

        /// <summary>
        /// The two-byte payload carries only the channel bit. The target is the stored HomePosition
        /// in steps, and the move runs in Home mode, so its completion reports MOT_MOVE_HOMED.
        /// </summary>
        protected void Home(byte[] data)
        {
            if (data == null || data.Length != 2)
                throw new SimulatorException("No stored MoveAbsolute Parameter");

            byte bits = Utilities.DeserializeMsg<byte>(data);
            byte index = IDtoIndex(bits);

            var parameterData = GetParameters();

            if (parameterData == null)
                throw new SimulatorException("Parameters unavailable");

            _activeChannel = index;
            _targetPosition = parameterData.Value.HomePosition;

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Absolute Simulation started", new Dictionary<string, object>() { { "Channel", bits }, { "Channel Index", index } });

            var moveParams = new GenericMotors.MoveSimulator.MoveParameters()
            {
                TargetPosition = StepsToDegrees(_targetPosition),
                StopMode = GenericMotors.MoveSimulator.StopModes.StopImmediate,
                MoveMode = GenericMotors.MoveSimulator.MoveModes.Home,
                Acceleration = 10000,
                Velocity = CalcRealVelocity(parameterData.Value.Velocity),
            };

            _moveSimulators[index].Start(moveParams);
        }

        public virtual bool Home(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Home Simulation received", Cmd(cmd));
            return InvokeFunction(() =>
            {
                Home(data);
            });
        }

        /// <summary>
        /// Reads the block that PopulateHeader stored, and every caller throws if the result is
        /// null.
        /// </summary>
        protected PolarizerParameters? GetParameters()
        {
            return Device.RetrieveData<PolarizerParameters>(DeviceConstants.Getters.MOT_GET_POLPARAMS, DeviceAddress);
        }

        /// <summary>
        /// The two-byte payload holds the channel bit, then a direction byte that is cast to
        /// TravelDirection and passed through the channel's CheckDirSense. The target is the
        /// current position, truncated to steps, plus or minus that channel's jog step size.
        /// </summary>
        protected void MoveJog(byte[] data)
        {
            if (data == null || data.Length != 2)
                throw new SimulatorException("Invalid jog command");

            byte bits = Utilities.DeserializeMsg<byte>(data);
            byte index = IDtoIndex(bits);

            var direction = _moveSimulators[index].CheckDirSense((GenericMotors.TravelDirection)Utilities.DeserializeMsg<byte>(data, 1));

            if (data == null || data.Length != 2)
                throw new SimulatorException("direction parameters unavailable");

            var parameterData = GetParameters();

            if (parameterData == null)
                throw new SimulatorException("Parameters unavailable");

            var moveParams = new GenericMotors.MoveSimulator.MoveParameters()
            {
                Acceleration = 10000,
                Velocity = CalcRealVelocity(parameterData.Value.Velocity),
                StopMode = GenericMotors.MoveSimulator.StopModes.StopImmediate,
            };


            _activeChannel = index;
            moveParams.MoveMode = GenericMotors.MoveSimulator.MoveModes.Jog;

            int stepSize;
            // Index 1..3 picks JogStepSize1..3, and any other index falls back to JogStepSize1.
            switch (index)
            {
                case 1:
                    stepSize = parameterData.Value.JogStepSize1;
                    break;
                case 2:
                    stepSize = parameterData.Value.JogStepSize2;
                    break;
                case 3:
                    stepSize = parameterData.Value.JogStepSize3;
                    break;
                default:
                    stepSize = parameterData.Value.JogStepSize1;
                    break;
            }

            // For example, at 10 degrees the position reads as 80 steps, so a forward jog of 1
            // targets 81 steps, which is 81 × 170 / 1370, about 10.051 degrees. Because truncation
            // happens first, each jog counts from a whole step.
            var currentPosition = DegreesToSteps(_moveSimulators[(int)index].Position);
            _targetPosition = direction == GenericMotors.TravelDirection.Forwards ? currentPosition + stepSize : currentPosition - stepSize;
            moveParams.TargetPosition = StepsToDegrees(_targetPosition);

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Jog Simulation started", new Dictionary<string, object>() { { "Channel", bits }, { "Channel Index", index } });
            _moveSimulators[index].Start(moveParams);
        }

        public virtual bool MoveJog(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Jog Simulation received", Cmd(cmd));
            return InvokeFunction(() =>
            {
                MoveJog(data);
            });
        }

        /// <summary>
        /// Releases the timer, then, if the active channel is a valid index, snaps that channel's
        /// status position to the target steps and pushes it.
        /// </summary>
        private void SimulationTimerCallback(object state)
        {
            DisposeTimer();

            if (_activeChannel > 0 && _activeChannel <= 3)
            {
                _status.GetChannelStatus(_activeChannel).Position = _targetPosition;
                UpdateStatus((byte)_activeChannel);
            }
        }

        /// <summary>
        /// Converts a channel index to its bit ID: 1→1, 2→2, 3→4, 4→8. Any other value passes
        /// through unchanged.
        /// </summary>
        public static byte IndextoID(byte id)
        {
            switch (id)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 4;
                case 4:
                    return 8;
                default:
                    return id;
            }
        }

        /// <summary>
        /// Inverse of IndextoID: bits 1, 2, 4 and 8 become indices 1 to 4, and any other value is
        /// returned as it is.
        /// </summary>
        public static byte IDtoIndex(byte bits)
        {
            switch (bits)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 4:
                    return 3;
                case 8:
                    return 4;
                default:
                    return bits;
            }
        }

    }
}
