/*
 * Simulates one motor channel of a motion-control device. Command handlers decode the incoming
 * message bytes, or fall back to parameters stored on the GenericMotor, convert device units to
 * real units and start a MoveSimulator that carries out the motion. InitializeSimulation must run
 * first: it loads the device settings, builds the unit converter through a subclass override,
 * seeds the stored parameters and creates the MoveSimulator. Every move handler then refreshes the
 * limit switches before starting a move. Progress returns through MoveUpdate, which raises
 * StatusUpdated with the shared Status object, while completion handling and the periodic status
 * getter are left to subclasses.
 */
using System;
using System.Timers;

using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.GenericMotorUI.Models.Settings;

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    /// <summary>
    /// Abstract base for motor channel simulators; a subclass must supply the converter factory,
    /// the move-complete handler and the status getter, and set ForwardDirectionSense before
    /// InitializeSimulation reads it.
    /// </summary>
    public abstract class MotorSimulator : SimulatorBase, IMoveAbsolute, IMoveStop, IEEPROMParamsSimulator
    {
        #region Enums

        /// <summary>
        /// Hardware variant passed to CreateDeviceUnitConverter so a subclass can pick the right
        /// unit conversion.
        /// </summary>
        public enum MotorVersion
        {
            /// <summary>
            /// Brushless is 0 and DCMotor is 1; the two stepper values follow implicitly as 2 and
            /// 3.
            /// </summary>
            Brushless = 0,
            DCMotor,
            Stepper_V1,
            Stepper_Trinamics,
            // Other names: the older steppers (hardware below 3) take the V1 converter, the newer the V2
            Stepper_BSC001 = Stepper_V1,
            HDR150 = Stepper_V1,
            /// <summary>
            /// Stepper_V2 and HDR50 share the value of Stepper_Trinamics.
            /// </summary>
            Stepper_V2 = Stepper_Trinamics,
            HDR50 = Stepper_Trinamics
        }

        #endregion

        #region Events

        /// <summary>
        /// Receives the same Status instance each time, not a snapshot, so later changes to Status
        /// show through it.
        /// </summary>
        public delegate void StatusUpdatedDelegate(MotorStatus status);
        public event StatusUpdatedDelegate StatusUpdated;

        #endregion

        #region Filds

        /// <summary>
        /// Created in InitializeSimulation and set back to null by Dispose; every move handler
        /// depends on it being non-null.
        /// </summary>
        protected MoveSimulator _moveSimulator;

        /// <summary>
        /// Null until InitializeSimulation; every conversion between device units and real units
        /// goes through it.
        /// </summary>
        protected DeviceUnitConverter _deviceUnitConverter;

        #endregion

        #region Properties

        /// <summary>
        /// Cast of the base device; if the device passed to the constructor is not a
        /// GenericMotorDevice this is null and every parameter lookup fails.
        /// </summary>
        protected GenericMotorDevice GenericMotor => GenericDevice as GenericMotorDevice;
        /// <summary>
        /// Supplied by the subclass constructor and changed in place, for example by EnableChannel.
        /// </summary>
        protected MotorStatus Status { get; private set; }
        protected object LockObject { get; } = new object();
        /// <summary>
        /// Starts true in the constructor; this class only writes it, through SuspendEndOfMoves and
        /// ResumeEndOfMoves.
        /// </summary>
        protected bool EndOfMoveMessages { get; private set; }


        /// <summary>
        /// Compared against the settings' DirSense when the MoveSimulator is built, so its value
        /// must be set before InitializeSimulation runs.
        /// </summary>
        public int ForwardDirectionSense { get; protected set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only records state; no simulation exists until InitializeSimulation succeeds.
        /// </summary>
        protected MotorSimulator(long deviceID, int deviceType, byte deviceAddress, GenericMotorDevice genericMotor, MotorStatus status)
            : base(deviceID, deviceType, deviceAddress, genericMotor)
        {
            EndOfMoveMessages = true;
            Status = status;
            HomePosition = 0.0M;
        }

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            // The Disposed guard makes a second Dispose call a no-op.
            if (!Disposed)
            {
                if (_moveSimulator != null)
                {
                    // Releases the MoveSimulator but leaves its event handlers attached; ShutDown
                    // is what detaches them.
                    _moveSimulator.Dispose();
                    _moveSimulator = null;
                }
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Initialization
        /// <summary>
        /// Returns false, having logged only the missing-settings case, if settings cannot be
        /// loaded or the converter is absent or invalid; in that case no MoveSimulator is created
        /// and later move commands fail with "Simulator not initialized".
        /// </summary>
        public virtual bool InitializeSimulation(long deviceID, string actuator, MotorVersion motorVersion)
        {
            var settings = DeviceSettings.Instance.GetDeviceSettings(DeviceType, actuator);
            if (settings == null)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, actuator, "Failed to load settings");
                return false;
            }
            // The base CreateDeviceUnitConverter returns null, so a subclass that does not
            // override it can never initialize.
            _deviceUnitConverter = CreateDeviceUnitConverter(settings, motorVersion);
            if (_deviceUnitConverter == null || !_deviceUnitConverter.IsValid)
            {
                return false;
            }

            // Seeds the GenericMotor's stored responses: fixed values for status, enable state and
            // buttons, settings-derived values converted to device units, and zero for the
            // move-absolute, extended-velocity, steps-per-revolution and encoder entries.
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_DCSTATUSUPDATE, DeviceAddress, (byte)0x01, true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_REQ_CHANENABLESTATE, DeviceAddress, (ushort)0x00, true);
            // Button parameters are stored under address 0x50 rather than DeviceAddress.
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_BUTTONPARAMS, 0x50, (ushort)0x00, true);

            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_HOMEPARAMS, DeviceAddress, settings.HomeParameters(_deviceUnitConverter), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress, settings.VelocityParameters(_deviceUnitConverter), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_JOGPARAMS, DeviceAddress, settings.JogParameters(_deviceUnitConverter), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_BACKLASH, DeviceAddress, settings.BacklashParameters(_deviceUnitConverter), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_LIMITSWITCHPARAMS, DeviceAddress, settings.LimitSwitchParameters(_deviceUnitConverter), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_POWERPARAMS, DeviceAddress, settings.PowerParameters(), true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_MOVERELPARAMS, DeviceAddress, settings.MoveRelativeParameters(_deviceUnitConverter), true);
            // A stored absolute target of 0 means a MoveAbsolute with no payload moves to real
            // position DeviceUnitToReal(0), normally zero, until the stored value is changed.
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_MOVEABSPARAMS, DeviceAddress, 0, true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_VELPARAMSEXT, DeviceAddress, 0, true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_STEPSPERREV, DeviceAddress, 0, true);
            GenericMotor.UpdateData(DeviceConstants.Getters.MOT_GET_ENCCOUNTER, DeviceAddress, 0, true);

            // The direction flag is true when the settings' DirSense differs from
            // ForwardDirectionSense; the next argument is true only when AxisID equals 3.
            _moveSimulator = new MoveSimulator(1, settings.Physical.MinPos, settings.Physical.MaxPos,
                                                   settings.Physical.DirSense != ForwardDirectionSense,
                                                   settings.AxisID == 3,
                                                   _deviceUnitConverter);
            // Handlers are attached only after the MoveSimulator is fully constructed, so no
            // update can arrive before setup is done.
            _moveSimulator.MoveUpdate += MoveSimulatorOnMoveUpdate;
            _moveSimulator.MoveComplete += MoveSimulatorMoveComplete;
            return true;
        }

        /// <summary>
        /// Stops and detaches the motion first, then disposes, which also releases the
        /// MoveSimulator.
        /// </summary>
        public override void UnitializeSimulation()
        {
            ShutDown();
            Dispose();
        }

        public void ShutDown()
        {
            if (_moveSimulator != null)
            {
                // Handlers are removed before the immediate stop, so any update or completion
                // raised by that stop does not reach this object.
                _moveSimulator.MoveUpdate -= MoveSimulatorOnMoveUpdate;
                _moveSimulator.MoveComplete -= MoveSimulatorMoveComplete;
                _moveSimulator.Stop(MoveSimulator.StopModes.StopImmediate);
            }
        }

        #endregion

        /// <summary>
        /// Every MoveSimulator progress tick is turned into a status update.
        /// </summary>
        protected void MoveSimulatorOnMoveUpdate(MoveSimulator.MoveUpdateParams updateParams)
        {
            UpdateStatus(updateParams);
        }

        protected abstract void MoveSimulatorMoveComplete(MoveSimulator.MoveUpdateParams updateParams, MoveSimulator.MoveModes moveMode, MoveSimulator.MoveCompleteTypes completeMode);

        /// <summary>
        /// The base version ignores the move data and only raises StatusUpdated; subclasses can
        /// override it to copy position into Status first.
        /// </summary>
        protected virtual void UpdateStatus(MoveSimulator.MoveUpdateParams updateParams)
        {
            StatusUpdated?.Invoke(Status);
        }

        public DeviceUnitConverter Converter => _deviceUnitConverter;
        protected virtual DeviceUnitConverter CreateDeviceUnitConverter(XmlDeviceSettings settings, MotorVersion motorVersion)
        {
            return null;
        }

        /// <summary>
        /// On each update timer tick, sends the subclass-chosen status getter response to
        /// DeviceAddress.
        /// </summary>
        protected override void OnUpdateTimer()
        {
            GenericMotor.SendResponse(GetUpdateStatusGetter(), DeviceAddress);
        }

        protected abstract DeviceConstants.Getters GetUpdateStatusGetter();

        /// <summary>
        /// Used as the home target position in MoveHome; it starts at 0 and can be set by callers.
        /// </summary>
        public decimal HomePosition { get; set; }

        #region Messages

        /// <summary>
        /// The base handler always runs first; the enable state is then read from a two-byte
        /// payload whose second byte is 1 for enabled and anything else for disabled. Other payload
        /// lengths return false and leave Status unchanged.
        /// </summary>
        public override bool EnableChannel(DeviceConstants.Commands cmd, byte destination, byte[] bytes)
        {
            base.EnableChannel(cmd, destination, bytes);
            if (bytes.Length == 2)
            {
                Status.ChannelEnabled = (bytes[1] == 1);
                UpdateStatus(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs the request and returns false; no parameters are stored.
        /// </summary>
        public bool EEPROMParams(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Store EEprom Parameters on motor channel", Cmd(cmd));
            return false;
        }

        /// <summary>
        /// Always returns true; only the flag changes.
        /// </summary>
        public virtual bool SuspendEndOfMoves(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Suspend EndOfMoves received", Cmd(cmd));
            EndOfMoveMessages = false;
            return true;
        }

        public virtual bool ResumeEndOfMoves(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Resume EndOfMoves received", Cmd(cmd));
            EndOfMoveMessages = true;
            return true;
        }

        /// <summary>
        /// Shared gate for the move commands. It refuses to start when the simulator is
        /// uninitialized or already moving, logs any exception by category and returns false
        /// instead of propagating it, so command handlers report success as a plain bool.
        /// </summary>
        private bool InvokeFunction(Action motorFunction)
        {
            try
            {
                if (_moveSimulator == null) throw new SimulatorException("Simulator not initialized");
                if (_moveSimulator.IsActive) throw new MotorSimulatorException("Simulator is already in motion");
                motorFunction.Invoke();
                return true;
            }
            catch (SimulatorException simException)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", simException.Message);
            }
            catch (MotorSimulatorException motorException)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Motor Simulator Error", motorException.Message);
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Unknown Simulator Error", exception);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the limits from the stored limit-switch parameters before each move. Each hard
        /// limit sits 1% of the travel range beyond its end of travel, so the switch is reached
        /// just past the soft range. When no parameters are stored, both switches are ignored.
        /// </summary>
        protected void UpdateLimitSwitches()
        {
            LimitSwitchParameters? limitSwitchParams = GenericMotor.RetrieveData<LimitSwitchParameters>(DeviceConstants.Getters.MOT_GET_LIMITSWITCHPARAMS, DeviceAddress);
            // The decimal constructor with scale 2 yields 0.01. For example, with travel from 0 to
            // 25, scope is 0.25, so the limits sit at -0.25 and 25.25.
            decimal scope = ((_moveSimulator.MaximumPosition - _moveSimulator.MinimumPosition) *new decimal(1, 0, 0, false, 2));
            if (limitSwitchParams.HasValue)
            {
                MoveSimulator.LimitParams anticlockwiseLimit = new MoveSimulator.LimitParams
                {
                    Mode = limitSwitchParams.Value.AnticlockwiseHardwareLimit,
                    Position = _moveSimulator.MinimumPosition - scope,
                    PostionLimit = 0
                };
                MoveSimulator.LimitParams clockwiseLimit = new MoveSimulator.LimitParams
                {
                    Mode = limitSwitchParams.Value.ClockwiseHardwareLimit,
                    Position = _moveSimulator.MaximumPosition + scope,
                    PostionLimit = 0
                };
                _moveSimulator.SetLimits(anticlockwiseLimit, clockwiseLimit);
            }
            else
            {
                MoveSimulator.LimitParams anticlockwiseLimit = new MoveSimulator.LimitParams { Mode = LimitSwitchModes.LimitSwitchIgnoreSwitch };
                MoveSimulator.LimitParams clockwiseLimit = new MoveSimulator.LimitParams { Mode = LimitSwitchModes.LimitSwitchIgnoreSwitch };
                _moveSimulator.SetLimits(anticlockwiseLimit, clockwiseLimit);
            }
        }

        /// <summary>
        /// Throws SimulatorException when home or velocity parameters are missing; InvokeFunction
        /// catches and logs it.
        /// </summary>
        private void MoveHome()
        {
            // Reads the stored limit-switch parameters and resets the MoveSimulator's limits
            // before the home move is built.
            UpdateLimitSwitches();

            VelocityParameters? velocityParams = GenericMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            HomeParameters? homeParams = GenericMotor.RetrieveData<HomeParameters>(DeviceConstants.Getters.MOT_GET_HOMEPARAMS, DeviceAddress);
            if (!homeParams.HasValue || !velocityParams.HasValue)
            {
                throw new SimulatorException("Home parameters unavailable");
            }
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Home Simulation started");
            // Acceleration comes from the velocity parameters, but speed comes from the home
            // parameters. The target defaults to 0 for a reverse home and is replaced by the
            // maximum position for a forward home.
            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
            {
                TargetPosition = 0,
                TargetHomePosition = HomePosition,
                StopMode = MoveSimulator.StopModes.StopProfiled,
                MoveMode = MoveSimulator.MoveModes.Home,
                Acceleration = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                Velocity = _deviceUnitConverter.DeviceUnitToReal(homeParams.Value.HomeVelocity, DeviceUnitConverter.UnitTypes.Velocity)
            };
            if (homeParams.Value.HomeDirection == TravelDirection.Forwards)
            {
                moveParams.TargetPosition = _moveSimulator.MaximumPosition;
                // For linear K-Cube and T-Cube stepper stages homing forwards, the home position
                // becomes the maximum position instead of HomePosition; rotational stages keep
                // HomePosition.
                if (GenericMotor is KCubeStepperMotor || GenericMotor is TCubeStepperMotor)
                {
                    if (!_deviceUnitConverter.RotationalStage) //stepper KCubes adjust the home position when moving to forward limit
                    {
                        moveParams.TargetHomePosition = _moveSimulator.MaximumPosition;
                    }
                }
            }
            _moveSimulator.Start(moveParams);
        }

        public virtual bool MoveHome(DeviceConstants.Commands cmd)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Home Simulation received", Cmd(cmd));
            return InvokeFunction(() => MoveHome());
        }

        /// <summary>
        /// With a six-byte payload, the distance is the int starting at byte 2 of the message;
        /// otherwise the stored move-relative distance is used. The target is the current position
        /// plus that distance, so a distance of 2.5 from position 10 targets 12.5.
        /// </summary>
        private void MoveRelative(byte[] data)
        {
            // Limits are reset before the move so that parameters changed since the last move take
            // effect.
            UpdateLimitSwitches();

            VelocityParameters? velocityParams = GenericMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            if (!velocityParams.HasValue)
            {
                throw new SimulatorException("Velocity parameters unavailable");
            }

            decimal relativeDistance;
            if (data != null && data.Length == 6)
            {
                var deviceDistance = Utilities.DeserializeMsg<int>(data, 2);
                relativeDistance = _deviceUnitConverter.DeviceUnitToReal(deviceDistance, DeviceUnitConverter.UnitTypes.Length);
            }
            else
            {
                // The stored value is the one seeded from the settings at initialization, unless
                // it has been replaced since.
                int? deviceDistance = GenericMotor.RetrieveData<int>(DeviceConstants.Getters.MOT_GET_MOVERELPARAMS, DeviceAddress);
                if (!deviceDistance.HasValue)
                {
                    throw new SimulatorException("No stored MoveRealative Parameter");
                }
                relativeDistance = _deviceUnitConverter.DeviceUnitToReal(deviceDistance.Value, DeviceUnitConverter.UnitTypes.Length);
            }

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Relative Simulation started");
            // Position is read at the time the move starts, so the result depends on where any
            // previous move actually stopped.
            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
                {
                    TargetPosition = _moveSimulator.Position + relativeDistance,
                    TargetHomePosition = null,
                    StopMode = MoveSimulator.StopModes.StopProfiled,
                    MoveMode = MoveSimulator.MoveModes.Move,
                    Acceleration = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                    Velocity = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.MaxVelocity, DeviceUnitConverter.UnitTypes.Velocity)
                };
            _moveSimulator.Start(moveParams);
        }

        public virtual bool MoveRelative(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Relative Simulation received", Cmd(cmd));
            return InvokeFunction(() => MoveRelative(data));
        }

        /// <summary>
        /// Same decoding as MoveRelative, but the value is used directly as the target, and the
        /// fallback reads the stored move-absolute parameter.
        /// </summary>
        private void MoveAbsolute(byte[] data)
        {
            UpdateLimitSwitches();
            VelocityParameters? velocityParams = GenericMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            if (!velocityParams.HasValue)
            {
                throw new SimulatorException("Velocity parameters unavailable");
            }

            decimal absolutePosition;

            if (data != null && data.Length == 6)
            {
                var deviceDistance = Utilities.DeserializeMsg<int>(data, 2);
                absolutePosition = _deviceUnitConverter.DeviceUnitToReal(deviceDistance, DeviceUnitConverter.UnitTypes.Length);
            }
            else
            {
                int? deviceDistance = GenericMotor.RetrieveData<int>(DeviceConstants.Getters.MOT_GET_MOVEABSPARAMS, DeviceAddress);
                if (!deviceDistance.HasValue)
                {
                    throw new SimulatorException("No stored MoveAbsolute Parameter");
                }
                absolutePosition = _deviceUnitConverter.DeviceUnitToReal(deviceDistance.Value, DeviceUnitConverter.UnitTypes.Length);
            }

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Absolute Simulation started");

            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
                {
                    TargetPosition = absolutePosition,
                    TargetHomePosition = null,
                    StopMode = MoveSimulator.StopModes.StopProfiled,
                    MoveMode = MoveSimulator.MoveModes.Move,
                    Acceleration = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                    Velocity = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.MaxVelocity, DeviceUnitConverter.UnitTypes.Velocity)
                };
            _moveSimulator.Start(moveParams);
        }

        public virtual bool MoveAbsolute(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordDiagnostic(DeviceIDStr, "Move Absolute Simulation received", Cmd(cmd));
            return InvokeFunction(() => MoveAbsolute(data));
        }

        /// <summary>
        /// Needs a two-byte payload whose second byte is the direction; the direction is passed
        /// through CheckDirSense before use. Missing jog parameters or a wrong payload length
        /// throw, and InvokeFunction logs the error.
        /// </summary>
        private void MoveJog(byte[] data)
        {
            UpdateLimitSwitches();

            JogParameters? jogParams = GenericMotor.RetrieveData<JogParameters>(DeviceConstants.Getters.MOT_GET_JOGPARAMS, DeviceAddress);
            if (!jogParams.HasValue)
            {
                throw new SimulatorException("Jog parameters unavailable");
            }

            if (data == null || data.Length != 2)
            {
                throw new SimulatorException("direction parameters unavailable");
            }

            TravelDirection direction = _moveSimulator.CheckDirSense((TravelDirection)Utilities.DeserializeMsg<byte>(data, 1));

            // Unlike the other moves, the stop mode follows the jog parameters: Immediate maps to
            // StopImmediate and any other mode to StopProfiled.
            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
            {
                TargetHomePosition = null,
                Acceleration = _deviceUnitConverter.DeviceUnitToReal(jogParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                Velocity = _deviceUnitConverter.DeviceUnitToReal(jogParams.Value.MaxVelocity, DeviceUnitConverter.UnitTypes.Velocity),
                StopMode = jogParams.Value.StopMode == StopModes.Immediate ? MoveSimulator.StopModes.StopImmediate : MoveSimulator.StopModes.StopProfiled
            };

            // A single-step jog moves the step size from the current position. For example, a step
            // of 0.5 forwards from 3 targets 3.5, and backwards targets 2.5.
            if (jogParams.Value.Mode == JogModes.SingleStep)
            {
                moveParams.MoveMode = MoveSimulator.MoveModes.Jog;
                decimal jogDistance = _deviceUnitConverter.DeviceUnitToReal(jogParams.Value.StepSize, DeviceUnitConverter.UnitTypes.Length);
                moveParams.TargetPosition = direction == TravelDirection.Forwards ?
                   _moveSimulator.Position + jogDistance : _moveSimulator.Position - jogDistance;
            }
            else
            {
                moveParams.MoveMode = MoveSimulator.MoveModes.JogContinuous;
                // A continuous jog aims at plus or minus 1e15, a target it will not reach, so the
                // motion ends only through a stop command or a limit.
                moveParams.TargetPosition = direction == TravelDirection.Forwards ?
                     new decimal(1E+15) : new decimal(-1E+15);
            }

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Jog Simulation started");

            _moveSimulator.Start(moveParams);
        }

        public virtual bool MoveJog(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move Jog Simulation received", Cmd(cmd));
            return InvokeFunction(() => MoveJog(data));
        }

        /// <summary>
        /// Runs like a continuous jog but uses the velocity parameters and always a profiled stop;
        /// the direction byte is decoded and checked in the same way as in MoveJog.
        /// </summary>
        private void MoveVelocity(byte[] data)
        {
            UpdateLimitSwitches();

            VelocityParameters? velocityParams = GenericMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            if (!velocityParams.HasValue)
            {
                throw new SimulatorException("Velocity parameters unavailable");
            }

            if (data == null || data.Length != 2)
            {
                throw new SimulatorException("direction parameters unavailable");
            }

            TravelDirection direction = _moveSimulator.CheckDirSense((TravelDirection)Utilities.DeserializeMsg<byte>(data, 1));

            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move At Velocity Simulation started");

            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
            {
                TargetPosition = direction == TravelDirection.Forwards ? new decimal(1E+15) : new decimal(-1E+15),
                TargetHomePosition = null,
                StopMode = MoveSimulator.StopModes.StopProfiled,
                MoveMode = MoveSimulator.MoveModes.MoveContinuous,
                Acceleration = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                Velocity = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.MaxVelocity, DeviceUnitConverter.UnitTypes.Velocity)
            };
            _moveSimulator.Start(moveParams);
        }

        public virtual bool MoveVelocity(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move At Velocity Simulation received", Cmd(cmd));
            return InvokeFunction(() => MoveVelocity(data));
        }

        /// <summary>
        /// Returns true without stopping when already stationary, even if the payload is missing or
        /// malformed. When moving, it needs a two-byte payload whose second byte is the stop mode.
        /// </summary>
        public virtual bool MoveStop(DeviceConstants.Commands cmd, byte[] data)
        {
            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "MoveStop received", Cmd(cmd));
            try
            {
                if (_moveSimulator == null) throw new SimulatorException("Simulator not initialized");
                if (!_moveSimulator.IsActive)
                {
                    EventLogManager.DefaultLogger.RecordWarning(DeviceIDStr, "Motor Simulator Error", "Simulator is already stationary");
                    return true; //so long as it's not moving this isn't a big deal
                }
                if (data == null || data.Length != 2)
                {
                    throw new SimulatorException("stop mode parameters unavailable");
                }
                StopModes stopMode = (StopModes)Utilities.DeserializeMsg<byte>(data, 1);
                // The byte is cast through StopModes to MoveSimulator.StopModes by numeric value,
                // so the two enums must keep matching numbers.
                _moveSimulator.Stop((MoveSimulator.StopModes)stopMode);
                return true;
            }
            catch (SimulatorException simException)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Simulator Error", simException.Message);
            }
            catch (MotorSimulatorException motorException)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Motor Simulator Error", motorException.Message);
            }
            catch (Exception exception)
            {
                EventLogManager.DefaultLogger.RecordError(DeviceIDStr, "Unknown Simulator Error", exception);
            }
            return false;
        }

        /// <summary>
        /// Called directly rather than through InvokeFunction, so a missing-parameter
        /// SimulatorException reaches the caller and a move already in progress is not checked
        /// here.
        /// </summary>
        public void MoveAsPartOfMultiChannel(int devicePosition)
        {
            UpdateLimitSwitches();

            VelocityParameters? velocityParams = GenericMotor.RetrieveData<VelocityParameters>(DeviceConstants.Getters.MOT_GET_VELPARAMS, DeviceAddress);
            if (!velocityParams.HasValue)
            {
                throw new SimulatorException("Velocity parameters unavailable");
            }

            // The device value is converted and used as the absolute target, not added to the
            // current position.
            decimal relativeDistance = _deviceUnitConverter.DeviceUnitToReal(devicePosition, DeviceUnitConverter.UnitTypes.Length);


            EventLogManager.DefaultLogger.RecordInfo(DeviceIDStr, "Move as part of multichannel Simulation started");
            MoveSimulator.MoveParameters moveParams = new MoveSimulator.MoveParameters
            {
                TargetPosition = relativeDistance,
                TargetHomePosition = null,
                StopMode = MoveSimulator.StopModes.StopProfiled,
                MoveMode = MoveSimulator.MoveModes.MoveMultiChannel,
                Acceleration = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.Acceleration, DeviceUnitConverter.UnitTypes.Acceleration),
                Velocity = _deviceUnitConverter.DeviceUnitToReal(velocityParams.Value.MaxVelocity, DeviceUnitConverter.UnitTypes.Velocity)
            };
            _moveSimulator.Start(moveParams);
        }

        #endregion
    }
}
