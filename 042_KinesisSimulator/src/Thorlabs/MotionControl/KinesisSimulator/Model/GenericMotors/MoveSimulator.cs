/*
 * Simulates the motion of one motor channel over time. Start checks a move, marks it Starting and
 * creates a 50 ms timer. The timer's callback steps a trapezoidal profile through Accelerating,
 * AtVelocity and Decelerating to Complete. Each phase records its start position and velocity and
 * restarts a shared stopwatch, so positions come from elapsed phase time rather than from adding
 * up ticks. Edited state copies are passed to Update(state) and broadcast as snapshots on
 * MoveUpdate. Completion raises MoveComplete, whose built-in handler disposes the timer, and Stop
 * either finishes at once or turns the profile into a deceleration.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.KinesisSimulator.Model.GenericModules;
using Thorlabs.MotionControl.Tools.Common;

#endregion

namespace Thorlabs.MotionControl.KinesisSimulator.Model.GenericMotors
{
    public class MoveSimulator : MoveSimulatorData
    {
        #region Fields

        /// <summary>
        /// Shared by all instances and seeded from the clock, so starting positions vary between
        /// runs.
        /// </summary>
        private static readonly Random _random = new Random((int) (DateTime.Now.Ticks % UInt32.MaxValue));

        /// <summary>
        /// Parameters of the current or most recent move; every phase reads them, and
        /// SignalComplete reports their MoveMode.
        /// </summary>
        private MoveParameters _moveParams;
        private LimitParams _reverseLimitParams;
        private LimitParams _forwardLimitParams;

        /// <summary>
        /// Rotary devices skip both limit tests and have their position reduced modulo 360 when
        /// homing starts.
        /// </summary>
        private readonly bool _rotaryDevice;

        /// <summary>
        /// Bounds for NormalizeDecimal's wrap-around: the real-unit equivalents of int.MaxValue and
        /// int.MinValue, or those integers themselves when no converter is given.
        /// </summary>
        private readonly decimal _maxDecimal;
        private readonly decimal _minDecimal;
        /// <summary>
        /// Measures time since the current phase began; StartAccelerating, StartAtVelocity,
        /// StartDecelerating and SetToComplete each restart it.
        /// </summary>
        private Stopwatch _stopWatch = new Stopwatch();

        /// <summary>
        /// Phase positions are computed as an offset from this value along the current Direction,
        /// and StartDecelerating uses it for the distance left to the target.
        /// </summary>
        private decimal _phaseStartPosition;
        /// <summary>
        /// Profile distances and times are set by StartAccelerating; StartDecelerating recomputes
        /// the deceleration values when it begins.
        /// </summary>
        private decimal _accelationDistance;
        private decimal _decelerationDistance;
        private decimal _constDistance;
        private decimal _phaseStartVelocity;
        private TimeSpan _accelerationTime;
        private TimeSpan _decelerationTime;
        private TimeSpan _constTime;
        /// <summary>
        /// Result to report when deceleration runs out; reset to Success for each move and switched
        /// to UserStopped by a profiled stop.
        /// </summary>
        private MoveCompleteTypes _moveCompleteTypes;

        /// <summary>
        /// Non-null only from Start until MoveComplete fires.
        /// </summary>
        private Timer _simulationTimer;

        /// <summary>
        /// Set while a tick is running, so a timer tick that arrives meanwhile returns without
        /// work.
        /// </summary>
        private bool _busy;

        #endregion

        #region Delegate Declarations

        /// <summary>
        /// Raised once per finished move by SetToComplete with the final snapshot, the move's mode
        /// and the outcome.
        /// </summary>
        public delegate void MoveCompleteDelegate(MoveUpdateParams updateParams, MoveModes moveMode,
            MoveCompleteTypes completeMode);

        public delegate void MoveUpdateDelegate(MoveUpdateParams updateParams);

        #endregion

        #region Events

        public event MoveUpdateDelegate MoveUpdate;
        public event MoveCompleteDelegate MoveComplete;

        #endregion

        #region Private Methods

        /// <summary>
        /// Picks the initial position. When [minPos, maxPos] overlaps [0,1), the raw NextDouble
        /// value is kept and redrawn until it lands in range, so minPos -5 and maxPos 100 give a
        /// result in [0,1). Otherwise the draw is scaled: minPos 5, maxPos 25 and a draw of 0.5
        /// give 15.
        /// </summary>
        private decimal RandomizePosition(decimal minPos, decimal maxPos)
        {
            decimal randomPosition;
            do
            {
                randomPosition = (decimal) _random.NextDouble();
                // A range that [0,1) misses is drawn across instead, or the loop never ends.
                if (minPos >= 1 || maxPos < 0)
                    randomPosition = minPos + (maxPos - minPos) * randomPosition;
            } while (randomPosition < minPos | randomPosition > maxPos);
            return randomPosition;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Broadcasts the current state without changing it.
        /// </summary>
        public void RequestUpdate()
        {
            Update();
        }

        /// <summary>
        /// Stored for TestReverseLimit and TestForwardLimit, which run on every position update.
        /// </summary>
        public void SetLimits(LimitParams reverseLimitParams, LimitParams forwardLimitParams)
        {
            _reverseLimitParams = reverseLimitParams;
            _forwardLimitParams = forwardLimitParams;
        }

        /// <summary>
        /// Returns a pair: V1 means the move must stop at the limit, and V2 is the switch state
        /// reported in ReverseLimitSwitch.
        /// </summary>
        private Pair<bool, bool> TestReverseLimit(decimal position, decimal targetPosition)
        {
            if (_rotaryDevice) return new Pair<bool, bool>(false, false);

            switch (_reverseLimitParams.Mode)
            {
                case LimitSwitchModes.LimitSwitchMakeOnContact:
                case LimitSwitchModes.LimitSwitchBreakOnContact:
                {
                    // Limit at 0 and position -0.1: a target of -5 gives (true, true) and ends the
                    // move, while a target of 10 gives (false, true), so the axis can drive back
                    // off the switch.
                    return new Pair<bool, bool>((position > targetPosition) && (position <= _reverseLimitParams.Position),
                        (position <= _reverseLimitParams.Position));
                }
                case LimitSwitchModes.LimitSwitchMakeOnHome:
                case LimitSwitchModes.LimitSwitchBreakOnHome:
                {
                    // Home-switch modes report the switch as made only inside the window from
                    // PostionLimit up to Position, and they never stop the move.
                    return
                        new Pair<bool, bool>(false,
                            (position <= _reverseLimitParams.Position) &&
                            (position >= _reverseLimitParams.PostionLimit));
                }
                case LimitSwitchModes.LimitSwitchModeUndefined:
                default:
                {
                    return new Pair<bool, bool>(false, false);
                }
            }
        }

        /// <summary>
        /// Mirror of TestReverseLimit for the upper side: the switch is made at or above Position,
        /// and V1 is set only while the target lies further forward.
        /// </summary>
        private Pair<bool, bool> TestForwardLimit(decimal position, decimal targetPosition)
        {
            if (_rotaryDevice) return new Pair<bool, bool>(false, false);

            switch (_forwardLimitParams.Mode)
            {
                case LimitSwitchModes.LimitSwitchMakeOnContact:
                case LimitSwitchModes.LimitSwitchBreakOnContact:
                {
                    return new Pair<bool, bool>((position < targetPosition) && (position >= _forwardLimitParams.Position),
                        (position >= _forwardLimitParams.Position));
                }
                // Only the contact modes give a forward switch; all other modes,
                // LimitSwitchMakeOnHome among them through default, report no switch and never
                // stop.
                case LimitSwitchModes.LimitSwitchModeUndefined:
                case LimitSwitchModes.LimitSwitchBreakOnHome:
                default:
                {
                    return new Pair<bool, bool>(false, false);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a stationary, unhomed channel at a random position within the given range, in
        /// phase Starting. No timer exists yet, so nothing moves until Start.
        /// </summary>
        public MoveSimulator(short channelNo, decimal minPosition, decimal maxPosition, bool reverseDirSense,
            bool rotaryDevice = false, DeviceUnitConverter converter = null)
        {
            // The converter maps the 32-bit device-unit range into real units, so wrap-around
            // happens where a device counter would overflow.
            if (converter != null)
            {
                _maxDecimal = converter.DeviceUnitToReal(int.MaxValue, DeviceUnitConverter.UnitTypes.Length);
                _minDecimal = converter.DeviceUnitToReal(int.MinValue, DeviceUnitConverter.UnitTypes.Length);
            }
            else
            {
                _maxDecimal = int.MaxValue;
                _minDecimal = int.MinValue;
            }

            _rotaryDevice = rotaryDevice;

            ReverseDirSense = reverseDirSense;
            MinimumPosition = minPosition;
            MaximumPosition = maxPosition;

            var currentState = new MoveUpdateParams
            {
                Channel = channelNo,
                Position = NormalizeDecimal(RandomizePosition(minPosition, maxPosition)),
                Velocity = 0,
                IsMoving = false,
                IsJogging = false,
                IsHoming = false,
                IsHomed = false,
                Direction = Directions.Stationary,
                MovePhase = MovePhases.Starting,
                ForwardLimitSwitch = false,
                ReverseLimitSwitch = false
            };
            Update(currentState);
            // The simulator's own completion handler, which stops the ticks once a move ends.
            MoveComplete += MoveSimulator_MoveComplete;
        }

        /// <summary>
        /// Wraps a value into [_minDecimal, _maxDecimal] by adding or subtracting the span. Without
        /// a converter the span is 4294967295, so 2147483657 becomes -2147483638.
        /// </summary>
        public decimal NormalizeDecimal(decimal value)
        {
            while (value > _maxDecimal)
            {
                value -= _maxDecimal - _minDecimal;
            }
            while (value < _minDecimal)
            {
                value += _maxDecimal - _minDecimal;
            }
            return value;
        }


        #endregion

        #region Desctructor (Finalizer)

        /// <summary>
        /// Guards Dispose so the timer is released only once.
        /// </summary>
        protected bool Disposed { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (_simulationTimer != null)
                    _simulationTimer.Dispose();

                Disposed = true;
                if (disposing)
                    GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                Dispose(true);
            }
        }

        /// <summary>
        /// Detaches the completion handler and releases the timer without suppressing finalization.
        /// </summary>
        ~MoveSimulator()
        {
            MoveComplete -= MoveSimulator_MoveComplete;
            Dispose(false);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Disposing and clearing the timer ends ticking after a move; the next Start creates a
        /// fresh timer.
        /// </summary>
        private void MoveSimulator_MoveComplete(MoveUpdateParams updateParams, MoveModes moveMode,
            MoveCompleteTypes completeMode)
        {
            if (_simulationTimer != null)
            {
                _simulationTimer.Dispose();
                _simulationTimer = null;
            }
        }

        #endregion

        #region Properties

        #region Public Properties

        #region ReverseDirSense

        public bool ReverseDirSense { get; private set; }

        public Directions CheckDirSense(Directions mode)
        {
            // mode is Forwards or Reverse, we reverse this if ReverseDirSense is true
            if (!ReverseDirSense)
                return mode;

            return mode == Directions.Forwards ? Directions.Reverse : Directions.Forwards;
        }

        /// <summary>
        /// Same Forwards/Reverse swap for TravelDirection values.
        /// </summary>
        public TravelDirection CheckDirSense(TravelDirection mode)
        {
            if (!ReverseDirSense)
                return mode;

            return mode == TravelDirection.Forwards ? TravelDirection.Reverse : TravelDirection.Forwards;
        }

        #endregion

        public decimal MinimumPosition { get; private set; }

        public decimal MaximumPosition { get; private set; }

        /// <summary>
        /// Start sets a Forwards or Reverse direction and SetToComplete resets it to Stationary, so
        /// this is true for the span of a move.
        /// </summary>
        public bool IsActive => Direction != Directions.Stationary;

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Moves the simulated position directly, with wrap-around, and broadcasts the new state;
        /// the move phase is unchanged.
        /// </summary>
        public bool UpdateCurrentPosition(decimal position)
        {
            MoveUpdateParams currentState = Clone();
            currentState.Position = NormalizeDecimal(position);
            Update(currentState);
            Update();
            return true;
        }

        /// <summary>
        /// Validates the profile, records the move flags and direction, then hands stepping to the
        /// timer. The Starting phase is what makes the first tick build the profile.
        /// </summary>
        public bool Start(MoveParameters moveParameters)
        {
            _moveParams = moveParameters;

            // A zero or negative velocity or acceleration would break the profile divisions, so
            // the call throws before any state is updated.
            if (_moveParams.Velocity <= decimal.Zero || _moveParams.Acceleration <= decimal.Zero)
            {
                throw new MotorSimulatorException("Illegal Velocity or Acceleration");
            }

            MoveUpdateParams currentState = Clone();
            currentState.Velocity = 0;

            currentState.IsMoving = moveParameters.MoveMode == MoveModes.Move ||
                                    moveParameters.MoveMode == MoveModes.MoveContinuous;
            currentState.IsJogging = moveParameters.MoveMode == MoveModes.Jog ||
                                     moveParameters.MoveMode == MoveModes.JogContinuous;
            currentState.IsHoming = moveParameters.MoveMode == MoveModes.Home;
            // A target equal to the current position counts as Forwards.
            currentState.Direction = moveParameters.TargetPosition < Position ? Directions.Reverse : Directions.Forwards;
            currentState.MovePhase = MovePhases.Starting;

            Update(currentState);

            // Homing a rotary device first reduces the position modulo 360, for example 725 to 5.
            if (currentState.IsHoming && _rotaryDevice)
                UpdateCurrentPosition(Position % 360);

            // First tick after 50 ms, then one every 50 ms.
            _simulationTimer = new Timer(SimulationTimerCallback, 0, 50, 50);

            return true;
        }

        /// <summary>
        /// An immediate stop completes at the current position with UserStopped. A profiled stop
        /// depends on the phase: Starting ends at once, Accelerating and AtVelocity begin a user
        /// deceleration, and Decelerating only relabels the outcome. It returns true in every case.
        /// </summary>
        public bool Stop(StopModes stopMode)
        {
            if (stopMode == StopModes.StopImmediate)
            {
                if (MovePhase != MovePhases.Complete)
                    SetToComplete(MoveCompleteTypes.UserStopped);

                return true;
            }

            switch (MovePhase)
            {
                case MovePhases.Starting:
                {
                    SetToComplete(MoveCompleteTypes.UserStopped);
                    break;
                }
                case MovePhases.Accelerating:
                case MovePhases.AtVelocity:
                {
                    StartDecelerating(true);
                    break;
                }
                case MovePhases.Decelerating:
                {
                    MarkAsStopping(true);
                    break;
                }
            }
            return true;
        }

        #endregion

        #region Private Methods

        #region Event Raisers

        /// <summary>
        /// Handlers receive a clone of the state taken at the time of the call.
        /// </summary>
        private void Update()
        {
            if (MoveUpdate != null)
                MoveUpdate(Clone());
        }

        private void SignalComplete(MoveCompleteTypes completeMode)
        {
            if (MoveComplete != null)
                MoveComplete(Clone(), _moveParams.MoveMode, completeMode);
        }

        #endregion

        /// <summary>
        /// Timer callback; the _busy flag keeps ticks from overlapping.
        /// </summary>
        private void SimulationTimerCallback(object deviceID)
        {
            if (_busy)
                return;

            _busy = true;
            try
            {
                UpdateSimulation();
            }
            catch (Exception ex)
            {
                // The wrapped exception is rethrown on the timer's thread, and finally still
                // clears _busy for later ticks.
                throw new SimulatorException("Simulator Timer Exception", ex);
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// Sets position to phase start plus or minus travel, updates both switch flags and writes
        /// the state back. Returns true when either limit test asks to stop. Example: phase start
        /// 10, travel 2.5, Reverse gives 7.5.
        /// </summary>
        private bool UpdateCurrentStatePosition(ref MoveUpdateParams currentState, decimal travel)
        {
            decimal currentPosition = currentState.Direction == Directions.Forwards
                ? _phaseStartPosition + travel
                : _phaseStartPosition - travel;
            currentState.Position = NormalizeDecimal(currentPosition);
            Pair<bool, bool> forwardLimit = TestForwardLimit(currentState.Position, _moveParams.TargetPosition);
            Pair<bool, bool> reverseLimit = TestReverseLimit(currentState.Position, _moveParams.TargetPosition);
            currentState.ForwardLimitSwitch = forwardLimit.V2;
            currentState.ReverseLimitSwitch = reverseLimit.V2;
            Update(currentState);
            return forwardLimit.V1 || reverseLimit.V1;
        }

        private void UpdateSimulation()
        {
            // t is seconds into the current phase, because every phase start restarts the
            // stopwatch.
            TimeSpan phaseTimeSpan = _stopWatch.Elapsed;
            var t = (decimal) phaseTimeSpan.TotalSeconds;
            MovePhases movePhase = MovePhase;

            switch (movePhase)
            {
                case MovePhases.Starting:
                {
                    // Builds the profile and enters Accelerating; the zero-travel check then ends
                    // a move that starts already on a limit in its direction.
                    StartAccelerating();

                    MoveUpdateParams currentState = Clone();

                    if (UpdateCurrentStatePosition(ref currentState, 0))
                    {
                        SetToComplete(MoveCompleteTypes.StoppedAtLimit);
                    }

                    break;
                }
                case MovePhases.Accelerating:
                {
                    MoveUpdateParams currentState = Clone();

                    // Constant-acceleration kinematics from rest: with acceleration 2 and t 0.5
                    // the distance is 0.25 and the velocity 1. Velocity is capped at the requested
                    // maximum.
                    decimal distanceFromPhaseStart = _moveParams.Acceleration*(t*t)/2;
                    currentState.Velocity = Math.Min(_moveParams.Acceleration*t, _moveParams.Velocity);
                    bool atLimit = UpdateCurrentStatePosition(ref currentState, distanceFromPhaseStart);

                    Update();

                    if (atLimit)
                    {
                        SetToComplete(MoveCompleteTypes.StoppedAtLimit);
                        break;
                    }

                    // Continuous modes always cruise. Timed moves cruise only if the profile left
                    // a constant-speed stretch; a triangular profile goes straight to
                    // deceleration.
                    if (phaseTimeSpan >= _accelerationTime)
                    {
                        if (_moveParams.MoveMode == MoveModes.JogContinuous ||
                            _moveParams.MoveMode == MoveModes.MoveContinuous)
                        {
                            StartAtVelocity();
                        }
                        else if (_constTime.TotalSeconds > 0)
                        {
                            StartAtVelocity();
                        }
                        else
                        {
                            StartDecelerating(false);
                        }
                    }
                    break;
                }
                case MovePhases.AtVelocity:
                {
                    MoveUpdateParams currentState = Clone();

                    // Velocity here is the value fixed by StartAtVelocity, so position grows
                    // linearly from the phase start.
                    decimal distanceFromPhaseStart = currentState.Velocity*t;
                    bool atLimit = UpdateCurrentStatePosition(ref currentState, distanceFromPhaseStart);

                    Update();

                    if (atLimit)
                    {
                        SetToComplete(MoveCompleteTypes.StoppedAtLimit);
                        break;
                    }

                    // Continuous modes stay at velocity until a limit or Stop ends them.
                    if (_moveParams.MoveMode != MoveModes.JogContinuous &&
                        _moveParams.MoveMode != MoveModes.MoveContinuous &&
                        phaseTimeSpan >= _constTime)
                    {
                        StartDecelerating(false);
                    }

                    break;
                }
                case MovePhases.Decelerating:
                {
                    MoveUpdateParams currentState = Clone();
                    // Velocity falls linearly from the phase-start velocity to zero. With start
                    // velocity 4 and acceleration 2 it reaches zero at t = 2 after covering 4 -
                    // 2*4/2... that is 8 - 4 = 4 units.
                    currentState.Velocity = Math.Max(_phaseStartVelocity - (_moveParams.Acceleration*t), 0);

                    if (currentState.Velocity > 0 || phaseTimeSpan < _decelerationTime)
                    {
                        decimal distanceFromPhaseStart = _phaseStartVelocity*t -
                                                         (_moveParams.Acceleration*(t*t)/2);
                        bool atLimit = UpdateCurrentStatePosition(ref currentState, distanceFromPhaseStart);

                        Update();

                        if (atLimit)
                        {
                            SetToComplete(MoveCompleteTypes.StoppedAtLimit);
                            break;
                        }
                    }
                    else
                    {
                        // Deceleration has run out, so the move ends with Success or, after a
                        // profiled stop, UserStopped.
                        SetToComplete(_moveCompleteTypes);
                    }

                    break;
                }
                case MovePhases.Complete:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Captures the start point and computes a trapezoidal profile. Example: velocity 10,
        /// acceleration 5 gives 2 s and 10 units for each ramp; travel 50 leaves 30 units, or 3 s,
        /// at constant speed. With travel 12 the ramps would overlap, so each takes 6 units and
        /// sqrt(2*6/5), about 1.55 s, with no constant stretch.
        /// </summary>
        private void StartAccelerating()
        {
            _phaseStartPosition = Position;

            MoveUpdateParams currentState = Clone();
            currentState.MovePhase = MovePhases.Accelerating;
            currentState.Velocity = 0;
            currentState.Position = NormalizeDecimal(Position);
            _phaseStartVelocity = 0;

            _moveCompleteTypes = MoveCompleteTypes.Success;

            decimal travelDistance = Math.Abs(_moveParams.TargetPosition - Position);
            decimal time = _moveParams.Velocity/_moveParams.Acceleration;
            _accelationDistance = 0.5M*_moveParams.Acceleration*time*time;
            _decelerationDistance = _accelationDistance;
            if (_accelationDistance + _decelerationDistance >= travelDistance)
            {
                _accelationDistance = travelDistance/2;
                _decelerationDistance = _accelationDistance;
                time = (decimal) Math.Sqrt((double) (2*_accelationDistance/_moveParams.Acceleration));
                _constDistance = 0;
            }
            else
            {
                _constDistance = travelDistance - (_accelationDistance + _decelerationDistance);
            }

            _accelerationTime = TimeSpan.FromSeconds((double) time);
            _decelerationTime = _accelerationTime;
            // Continuous modes end their cruise by Stop or a limit, not by time, so the constant
            // time is zero.
            if (_moveParams.MoveMode == MoveModes.JogContinuous || _moveParams.MoveMode == MoveModes.MoveContinuous)
            {
                _constTime = new TimeSpan();
            }
            else
            {
                _constTime = TimeSpan.FromSeconds((double) (_constDistance/_moveParams.Velocity));
            }

            Update(currentState);
            Update();

            // Restarted last so phase time counts from the end of the setup.
            _stopWatch.Restart();
        }

        /// <summary>
        /// Enters cruise at the current velocity, capped at the requested maximum, with the current
        /// position as the new origin.
        /// </summary>
        private void StartAtVelocity()
        {
            _phaseStartPosition = Position;

            MoveUpdateParams currentState = Clone();
            currentState.MovePhase = MovePhases.AtVelocity;
            currentState.Velocity = Math.Min(currentState.Velocity, _moveParams.Velocity);
            _phaseStartVelocity = currentState.Velocity;

            Update(currentState);
            Update();

            _stopWatch.Restart();
        }

        /// <summary>
        /// During a deceleration already in progress, a user stop only changes the reported
        /// outcome; the ramp keeps its timing.
        /// </summary>
        private void MarkAsStopping(bool userStopped)
        {
            MoveUpdateParams current = Clone();
            if ((current.MovePhase == MovePhases.Decelerating) &&
                userStopped && (_moveCompleteTypes != MoveCompleteTypes.UserStopped))
            {
                _moveCompleteTypes = MoveCompleteTypes.UserStopped;
                Update();
            }
        }

        /// <summary>
        /// Starts the ramp down from the current velocity. When already decelerating, a user stop
        /// only relabels the outcome, as in MarkAsStopping.
        /// </summary>
        private void StartDecelerating(bool userStopped)
        {
            _phaseStartPosition = Position;

            MoveUpdateParams currentState = Clone();
            if ((currentState.MovePhase == MovePhases.Decelerating) &&
                userStopped && (_moveCompleteTypes != MoveCompleteTypes.UserStopped))
            {
                _moveCompleteTypes = MoveCompleteTypes.UserStopped;
                Update();
                return;
            }

            _phaseStartVelocity = currentState.Velocity;

            if (userStopped)
            {
                // A user stop brakes at the profile acceleration: velocity 6 and acceleration 3
                // take 2 s, so the axis coasts past its current position rather than toward the
                // target.
                _decelerationTime = TimeSpan.FromSeconds((double) (currentState.Velocity/_moveParams.Acceleration));
                _moveCompleteTypes = MoveCompleteTypes.UserStopped;
            }
            else
            {
                // A scheduled ramp covers the remaining distance at average speed v/2: 4 units at
                // velocity 4 takes 2 s.
                _decelerationDistance = Math.Abs(_moveParams.TargetPosition - _phaseStartPosition);
                _decelerationTime =
                    TimeSpan.FromSeconds((double) (2*_decelerationDistance/currentState.Velocity));
            }

            currentState.MovePhase = MovePhases.Decelerating;
            Update(currentState);
            Update();

            _stopWatch.Restart();
        }

        /// <summary>
        /// Ends the move, broadcasts the final state and then raises MoveComplete, whose handler
        /// disposes the timer.
        /// </summary>
        private void SetToComplete(MoveCompleteTypes moveCompleteMode)
        {
            MoveUpdateParams currentState = Clone();

            // Only a successful move snaps to its target, or to TargetHomePosition when set, which
            // discards the timing error of 50 ms ticks; stopped moves keep their reached position.
            if (moveCompleteMode == MoveCompleteTypes.Success)
            {
                currentState.Position = NormalizeDecimal(
                    _moveParams.TargetHomePosition ?? _moveParams.TargetPosition);
            }
            currentState.Velocity = 0;
            currentState.MovePhase = MovePhases.Complete;
            currentState.Direction = Directions.Stationary;
            // IsHomed must be read from IsHoming before IsHoming is cleared below.
            currentState.IsHomed = currentState.IsHoming && (moveCompleteMode == MoveCompleteTypes.Success);
            currentState.IsMoving = false;
            currentState.IsJogging = false;
            currentState.IsHoming = false;
            Update(currentState);
            Update();
            SignalComplete(moveCompleteMode);

            _stopWatch.Restart();
        }

        #endregion

        #region Nested Types

        public enum Directions
        {
            Stationary = 0,
            Forwards = 1,
            Reverse = 2,
        }

        /// <summary>
        /// MoveContinuous and JogContinuous skip the timed constant-speed phase and cruise until
        /// stopped.
        /// </summary>
        public enum MoveModes
        {
            Move = 0,
            MoveContinuous = 1,
            Jog = 2,
            JogContinuous = 3,
            Home = 4,
            MoveMultiChannel = 5
        }

        public enum MoveCompleteTypes
        {
            Success = 0,
            StoppedAtLimit = 1,
            Stalled = 2,
            UserStopped = 3
        }

        /// <summary>
        /// Phases run in declared order; Stop and limits can jump straight to Complete.
        /// </summary>
        public enum MovePhases
        {
            Starting = 0,
            Accelerating = 1,
            AtVelocity = 2,
            Decelerating = 3,
            Complete = 4,
        }

        public enum StopModes
        {
            StopImmediate = 0,
            StopProfiled = 1,
        }

        /// <summary>
        /// Position is the switch threshold; PostionLimit bounds the window used only by the
        /// home-switch modes.
        /// </summary>
        public struct LimitParams
        {
            public decimal Position;
            public decimal PostionLimit;
            public LimitSwitchModes Mode;
        }

        public struct MoveParameters
        {
            public decimal TargetPosition;
            public decimal Velocity;
            public decimal Acceleration;
            public MoveModes MoveMode;
            public StopModes StopMode;
            /// <summary>
            /// When set, a successful move finishes here instead of at TargetPosition.
            /// </summary>
            public decimal? TargetHomePosition;
        }

        /// <summary>
        /// Value snapshot of a channel's state, passed to both events.
        /// </summary>
        public struct MoveUpdateParams
        {
            public short Channel;
            public decimal Position;
            public decimal Velocity;
            public bool IsMoving;
            public bool IsHoming;
            public bool IsHomed;
            public bool IsJogging;
            public Directions Direction;
            public MovePhases MovePhase;
            public bool ForwardLimitSwitch;
            public bool ReverseLimitSwitch;
        }

        #endregion
    }
}
