/*
 * Drives a motor through native parameter blocks reached via NativeMotor and MotorHandle.
 * Device-unit methods move raw integers, and real-unit methods convert through a
 * DeviceUnitConverter. Valid motor settings pass through UpdateDeviceUnitConverter, which rebuilds
 * the converter, the AdvancedMotorLimits and the position limits in _limitsData, then raises the
 * limit change event. Absolute, relative and jog moves go through StartMove, which checks the
 * target, sends it, stores it and registers the callback under a new command ID. Every overload
 * taking waitTimeout passes a wait handler as callback and then blocks.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotor;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using std;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    /// <summary>
    /// The motor with units, limits, parameters and settings; every motor controller channel
    /// derives from it. Moves are checked against the position limits before they are sent.
    /// </summary>
    public abstract partial class GenericAdvancedMotorCLI : GenericMotorCLI, IGenericAdvancedMotor
    {
        /// <summary>
        /// Set by the last LoadMotorConfiguration; null before that or when GetMotorConfiguration
        /// returns null.
        /// </summary>
        private Settings.MotorConfiguration _motorConfiguration;
        /// <summary>
        /// The settings last accepted by SetSettings or by LoadMotorConfiguration's device-settings
        /// branch; IsMotorSettingsValid tests this field.
        /// </summary>
        private MotorDeviceSettings _motorDeviceSettings;
        /// <summary>
        /// Created lazily by UnitConverter or rebuilt by UpdateDeviceUnitConverter; disposed when
        /// replaced and in Dispose.
        /// </summary>
        private DeviceUnitConverter _unitConverter;
        /// <summary>
        /// Built only by UpdateDeviceUnitConverter, so it stays null until valid physical settings
        /// have been applied.
        /// </summary>
        private AdvancedMotorLimits _advancedMotorLimits;
        /// <summary>
        /// The limits every targeted move is checked against; UpdateLimitsData replaces it whole
        /// from the fields below and the advanced limits.
        /// </summary>
        private LimitsData _limitsData = new LimitsData();
        /// <summary>
        /// This field and the two rotation fields feed UpdateLimitsData. Each can change through
        /// settings or through its own setter, and every change rebuilds _limitsData.
        /// </summary>
        private LimitSettings.LimitsSoftwareApproachPolicies _approachPolicy;
        private RotationSettings.RotationModes _rotationMode;
        private RotationSettings.RotationDirections _rotationDirection;
        /// <summary>
        /// Never null, because SetCalibrationFile turns a null name into an empty one.
        /// </summary>
        private string _calibrationFile = "";
        private bool _calibrationActive;
        /// <summary>
        /// Last commanded target in device units: set by StartMove, zeroed by Home and set to the
        /// live position by Stop. It is never read back from the device.
        /// </summary>
        private int _targetPosition;

        protected GenericAdvancedMotorCLI()
        {
        }

        /// <summary>
        /// Runs the core state machine check, then throws DeviceNotReadyException if the motor is
        /// not connected. functionDepth counts frames above this method, and the frame at that
        /// depth names the method in the exception. Public methods pass 1 to name themselves;
        /// StartMove passes 2 so that, for example, MoveTo_DeviceUnit is reported rather than
        /// StartMove.
        /// </summary>
        private void VerifyMotor(int functionDepth)
        {
            // One frame is added because the check is made from inside this method.
            VerifyCoreStateMachine(functionDepth + 1);
            if (!IsConnected)
            {
                throw new DeviceNotReadyException(DeviceID, new StackFrame(functionDepth, true).GetMethod().Name);
            }
        }

        /// <summary>
        /// Reads a native block into a default T and returns it. Only the state machine is checked,
        /// not the connection. Depth 2 points past this helper to its caller, the same way
        /// VerifyMotor counts.
        /// </summary>
        private T GetBlock<T>(int blockId) where T : unmanaged
        {
            VerifyCoreStateMachine(2);
            T value = default(T);
            NativeMotor.GetBlock(MotorHandle, blockId, ref value);
            return value;
        }

        /// <summary>
        /// Writes a block after the same state-machine check as GetBlock; T is limited to unmanaged
        /// values such as int or the MOT_ parameter structs used below.
        /// </summary>
        private void SetBlock<T>(int blockId, T value) where T : unmanaged
        {
            VerifyCoreStateMachine(2);
            NativeMotor.SetBlock(MotorHandle, blockId, value);
        }

        /// <summary>
        /// The potentiometer's preset thresholds and velocities as the device holds them.
        /// </summary>
        protected PotentiometerParameters_DeviceUnit GetPotentiometerBlocks()
        {
            PotentiometerParameters_DeviceUnit parameters = new PotentiometerParameters_DeviceUnit();
            // There are four presets, each stored in two adjacent blocks: the threshold at
            // Potentiometer + 2i and the velocity in the next block. For example, preset 2 uses
            // Potentiometer + 4 and Potentiometer + 5.
            for (uint i = 0; i < 4; i++)
            {
                parameters[i].Threshold = GetBlock<int>(MotorBlocks.Potentiometer + 2 * (int)i);
                parameters[i].Velocity = GetBlock<int>(MotorBlocks.Potentiometer + 2 * (int)i + 1);
            }
            return parameters;
        }

        /// <summary>
        /// Writes the four presets to the same block pairs GetPotentiometerBlocks reads, threshold
        /// first. Values are sent in device units without any check.
        /// </summary>
        protected void SetPotentiometerBlocks(PotentiometerParameters_DeviceUnit parameters)
        {
            for (uint i = 0; i < 4; i++)
            {
                SetBlock(MotorBlocks.Potentiometer + 2 * (int)i, parameters[i].Threshold);
                SetBlock(MotorBlocks.Potentiometer + 2 * (int)i + 1, parameters[i].Velocity);
            }
        }

        #region Calibration

        public void SetCalibrationFile(string filename, [MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            _calibrationFile = filename ?? "";
            // The file is active only when enabled and the name is non-empty: (null, true) stores
            // an empty name and stays inactive.
            _calibrationActive = enabled && _calibrationFile.Length > 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCalibrationActive()
        {
            return _calibrationActive;
        }

        public string GetCalibrationFile()
        {
            return _calibrationFile;
        }

        #endregion

        #region Status

        public StatusBase Status
        {
            // A new status is built on each read, and it is null while the core state machine is
            // invalid.
            get { return CurrentStatus(); }
        }

        /// <summary>
        /// A stepper status with the encoder count; motors with another status type override it.
        /// </summary>
        protected override unsafe StatusBase CurrentStatus()
        {
            if (!IsCoreStateMachineValid)
            {
                return null;
            }
            StepperStatusStruct status = new StepperStatusStruct();
            // The motor status and the encoder count come from two separate native calls and are
            // combined into one struct before wrapping.
            NativeMotor.GetStatus(MotorHandle, &status.Motor);
            status.Encoder = NativeMotor.GetEncoder(MotorHandle);
            return new StepperStatus(&status);
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Each motor type supplies its configuration for the serial number and startup mode. A
        /// null result makes LoadMotorConfiguration skip all settings handling.
        /// </summary>
        public abstract Settings.MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        /// <summary>
        /// Loads the motor configuration and its settings: device settings are read from the
        /// device, otherwise the stored settings are sent to it.
        /// </summary>
        public Settings.MotorConfiguration LoadMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode)
        {
            _motorConfiguration = GetMotorConfiguration(serialNo, startupSettingsMode);
            // Settings are applied only when the configuration exists and its current settings are
            // valid. Otherwise the configuration is returned and the motor's stored settings stay
            // as they were.
            MotorDeviceSettings settings = _motorConfiguration == null ? null : GetCurrentMotorSettings(_motorConfiguration);
            if (settings != null && settings.IsSettingsValid)
            {
                // In device-settings mode the settings object is filled from the device. This
                // happens after the converter is rebuilt, so GetSettings converts with the new
                // one; SetSettings, UpdateActors and PersistSettings are not called here.
                if (startupSettingsMode == DeviceConfiguration.DeviceSettingsUseOptionType.UseDeviceSettings)
                {
                    _motorDeviceSettings = settings;
                    UpdateDeviceUnitConverter(settings);
                    GetSettings(settings);
                }
                else
                {
                    // Any other mode writes the configured settings to the device without
                    // persisting them, and SetSettings's VerifyMotor check requires a connected
                    // motor here.
                    SetSettings(settings, true, false);
                }
            }
            return _motorConfiguration;
        }

        /// <summary>
        /// The configuration's current settings as this motor's own settings type.
        /// </summary>
        protected virtual MotorDeviceSettings GetCurrentMotorSettings(Settings.MotorConfiguration configuration)
        {
            // Virtual, so a derived motor can ask the configuration for its own settings type
            // instead.
            return configuration.GetCurrentDeviceSettings<MotorDeviceSettings>();
        }

        public Settings.MotorConfiguration LoadMotorConfiguration(string serialNo)
        {
            // Uses configured settings, so this overload always sends the stored settings to the
            // device.
            return LoadMotorConfiguration(serialNo, DeviceConfiguration.DeviceSettingsUseOptionType.UseConfiguredSettings);
        }

        public Settings.MotorConfiguration MotorConfiguration
        {
            get { return _motorConfiguration; }
        }

        public MotorDeviceSettings MotorDeviceSettings
        {
            get { return _motorDeviceSettings; }
        }

        /// <summary>
        /// A connected motor holds the settings it read from its device.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsSettingsInitialized()
        {
            // Depends only on the state machine and the connection, not on whether any settings
            // were loaded.
            return IsCoreStateMachineValid && IsConnected;
        }

        public bool IsMotorSettingsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _motorDeviceSettings != null && _motorDeviceSettings.IsSettingsValid; }
        }

        public bool IsActuatorDefined
        {
            // Same test as IsMotorSettingsValid.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsMotorSettingsValid; }
        }

        /// <summary>
        /// Rebuilds the unit converter, the advanced limits and the position limits from the
        /// physical settings.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool UpdateDeviceUnitConverter(DeviceSettings deviceSettings)
        {
            MotorDeviceSettings settings = deviceSettings as MotorDeviceSettings;
            // The method returns false and changes nothing for null, non-motor or invalid
            // settings, for settings without physical data, or for an invalid core state machine.
            PhysicalSettings physical = settings == null || !settings.IsSettingsValid ? null : settings.Physical;
            if (physical == null || !IsCoreStateMachineValid)
            {
                return false;
            }
            // The old converter is disposed before its replacement is made. The limits below get a
            // converter of their own, which AdvancedMotorLimits releases on dispose.
            _unitConverter?.Dispose();
            _unitConverter = new DeviceUnitConverter(NativeMotor.GetConverter(MotorHandle));
            bf limits = new bf();
            // Gives 0 for device units, 2 for a rotational stage and 1 otherwise; for example, a
            // linear stage in real units gives 1.
            limits.TravelMode = physical.UseDeviceUnits ? 0 : (physical.TravelMode == PhysicalSettings.TravelModes.Rotational ? 2 : 1);
            limits.TravelMin = (double)physical.MinPosUnit;
            limits.TravelMax = (double)physical.MaxPosUnit;
            limits.VelocityMax = (double)physical.MaxVelUnit;
            limits.VelocityDriveMax = (double)physical.MaxContinuousVelUnit;
            limits.AccelerationMax = (double)physical.MaxAccnUnit;
            // DisplayDP sets the significant figures of length, velocity and acceleration alike.
            limits.LengthSigFigs = limits.VelocitySigFigs = limits.AccelerationSigFigs = physical.DisplayDP;
            _advancedMotorLimits?.Dispose();
            _advancedMotorLimits = new AdvancedMotorLimits(cr.Make(limits), new DeviceUnitConverter(NativeMotor.GetConverter(MotorHandle)));
            // Without limit settings, the previous approach policy is kept.
            if (settings.Limit != null)
            {
                _approachPolicy = settings.Limit.LimitsSoftwareApproachPolicy;
            }
            // Rotation mode and direction are taken only for rotational stages. A linear stage
            // keeps whatever was last set, including values set through SetRotationModes.
            if (settings.Rotation != null && physical.TravelMode == PhysicalSettings.TravelModes.Rotational)
            {
                _rotationMode = settings.Rotation.RotationMode;
                _rotationDirection = settings.Rotation.RotationDirection;
            }
            // Rebuilding the limits last means the change event carries the new range, policy and
            // rotation values together.
            UpdateLimitsData();
            return true;
        }

        /// <summary>
        /// Builds a native CLimitsData from the advanced limits, rotation mode, rotation direction
        /// and approach policy, with enums stored as their integer values. It wraps the result as
        /// _limitsData and raises MotorPositionLimitChanged.
        /// </summary>
        private unsafe void UpdateLimitsData()
        {
            CLimitsData data = new CLimitsData();
            // Without advanced limits, MinValue and MaxValue keep what new CLimitsData() gives
            // them. The CheckTarget clamp and the MoveContinuous check run only when MinValue <
            // MaxValue.
            if (_advancedMotorLimits != null)
            {
                data.MinValue = _advancedMotorLimits.LengthMinimum_DeviceUnit;
                data.MaxValue = _advancedMotorLimits.LengthMaximum_DeviceUnit;
            }
            data.Mode = (int)_rotationMode;
            data.Direction = (int)_rotationDirection;
            data.Policy = (int)_approachPolicy;
            _limitsData = new LimitsData(&data);
            // The event receives a new LimitsData made from _limitsData, not the field instance
            // itself.
            raise_MotorPositionLimitChanged(this, new MotorLimitChangedEventArgs(new LimitsData(_limitsData)));
        }

        public unsafe DeviceUnitConverter UnitConverter
        {
            get
            {
                // Returns null while the state machine is invalid, unless a converter was built
                // earlier.
                if (_unitConverter == null && IsCoreStateMachineValid)
                {
                    _unitConverter = new DeviceUnitConverter(NativeMotor.GetConverter(MotorHandle));
                }
                return _unitConverter;
            }
        }

        public AdvancedMotorLimits AdvancedMotorLimits
        {
            get { return _advancedMotorLimits; }
        }

        public override LimitsData MotorPositionLimits
        {
            get { return new LimitsData(_limitsData); }
        }

        public bool CanHome
        {
            // Always true for this class.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public bool NeedsHoming
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsCoreStateMachineValid && (NativeMotor.GetStatusBits(MotorHandle) & NativeMotor.Homed) == 0; }
        }

        public bool IsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return IsCoreStateMachineValid && (NativeMotor.GetStatusBits(MotorHandle) & NativeMotor.Enabled) != 0; }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Takes motor settings: units and limits always, the motion parameters when the device
        /// is to be updated.
        /// </summary>
        public override void SetSettings(DeviceSettings deviceSettings, [MarshalAs(UnmanagedType.U1)] bool updateDevice, [MarshalAs(UnmanagedType.U1)] bool persist)
        {
            MotorDeviceSettings settings = deviceSettings as MotorDeviceSettings;
            // Null, non-motor or invalid settings are ignored without error, and the persist and
            // actor-update steps are skipped with them.
            if (settings == null || !settings.IsSettingsValid)
            {
                return;
            }
            // The settings are stored and applied to units and limits even when updateDevice is
            // false, so software limits can change without any device write.
            _motorDeviceSettings = settings;
            UpdateDeviceUnitConverter(settings);
            if (updateDevice)
            {
                // Device writes need a connected motor. VerifyMotor throws otherwise, after the
                // settings above have already been stored.
                VerifyMotor(1);
                DeviceUnitConverter c = UnitConverter;
                if (settings.Control != null)
                {
                    // Only max velocity and acceleration are sent. That overload reads the
                    // device's velocity block first, so the device's minimum velocity is kept.
                    SetVelocityParams_DeviceUnit(c.RealToDeviceUnit(settings.Control.DefMaxVel, DeviceUnitConverter.UnitType.Velocity), c.RealToDeviceUnit(settings.Control.DefAccn, DeviceUnitConverter.UnitType.Acceleration));
                }
                JogSettings jog = settings.Jog;
                if (jog != null)
                {
                    // The jog block is replaced whole, with each real value converted. For
                    // example, with 1000 device units per mm, a 0.5 mm step size would be sent as
                    // 500.
                    MOT_JogParameters p = new MOT_JogParameters();
                    p.mode = (short)jog.JogMode;
                    p.stopMode = (short)jog.JogStopMode;
                    p.stepSize = c.RealToDeviceUnit(jog.JogStepSize, DeviceUnitConverter.UnitType.Length);
                    p.velParams.minVelocity = c.RealToDeviceUnit(jog.JogMinVel, DeviceUnitConverter.UnitType.Velocity);
                    p.velParams.maxVelocity = c.RealToDeviceUnit(jog.JogMaxVel, DeviceUnitConverter.UnitType.Velocity);
                    p.velParams.acceleration = c.RealToDeviceUnit(jog.JogAccn, DeviceUnitConverter.UnitType.Acceleration);
                    SetBlock(NativeMotor.JogBlock, p);
                }
                HomeSettings home = settings.Home;
                if (home != null)
                {
                    // Direction and limit switch are enum values narrowed to short; velocity and
                    // zero offset are converted to device units.
                    MOT_HomingParameters p = new MOT_HomingParameters();
                    p.direction = (short)home.HomeDir;
                    p.limitSwitch = (short)home.HomeLimitSwitch;
                    p.velocity = c.RealToDeviceUnit(home.HomeVel, DeviceUnitConverter.UnitType.Velocity);
                    p.offsetDistance = c.RealToDeviceUnit(home.HomeZeroOffset, DeviceUnitConverter.UnitType.Length);
                    SetBlock(NativeMotor.HomeBlock, p);
                }
                LimitSettings limit = settings.Limit;
                if (limit != null)
                {
                    // Soft limit positions are converted as lengths; hardware limit and soft limit
                    // mode are enums narrowed to short.
                    MOT_LimitSwitchParameters p = new MOT_LimitSwitchParameters();
                    p.clockwiseHardwareLimit = (short)limit.CWHardLimit;
                    p.anticlockwiseHardwareLimit = (short)limit.CCWHardLimit;
                    p.softLimitMode = (short)limit.SoftLimitMode;
                    p.clockwisePosition = c.RealToDeviceUnit(limit.CWSoftLimitUnit, DeviceUnitConverter.UnitType.Length);
                    p.anticlockwisePosition = c.RealToDeviceUnit(limit.CCWSoftLimitUnit, DeviceUnitConverter.UnitType.Length);
                    SetBlock(NativeMotor.LimitSwitchBlock, p);
                }
                if (settings.Misc != null)
                {
                    // SetBacklash converts the distance to device units and writes the backlash
                    // block.
                    SetBacklash(settings.Misc.BacklashDistUnit);
                }
                // Potentiometer settings come from IPotentiometerDeviceSettings, or else from
                // DCMotorSettings; any other settings type skips the loop.
                Thorlabs.MotionControl.GenericMotorCLI.Settings.PotentiometerSettings pot = (settings as Thorlabs.MotionControl.GenericMotorCLI.Settings.IPotentiometerDeviceSettings)?.Potentiometer ?? (settings as DCMotorSettings)?.Potentiometer;
                for (int i = 0; pot != null && i < 4; i++)
                {
                    // Positions are written unchanged while velocities are converted from real
                    // units, matching the reads in GetSettings.
                    SetBlock(MotorBlocks.Potentiometer + 2 * i, pot.Positions[i]);
                    SetBlock(MotorBlocks.Potentiometer + 2 * i + 1, c.RealToDeviceUnit(pot.VelocityUnit[i], DeviceUnitConverter.UnitType.Velocity));
                }
            }
            if (persist)
            {
                // Persisting happens only once every device write has returned, because any
                // exception above leaves the method first.
                PersistSettings();
            }
            // Actors are updated on every accepted call, whether or not the device was written.
            UpdateActors(settings, null);
        }

        /// <summary>
        /// Reads the motion parameters the device holds into the motor settings.
        /// </summary>
        public override void GetSettings(DeviceSettings deviceSettings)
        {
            MotorDeviceSettings settings = deviceSettings as MotorDeviceSettings;
            // Returns without change for unusable settings or an invalid state machine. The
            // connection itself is not checked here.
            if (settings == null || !settings.IsSettingsValid || !IsCoreStateMachineValid)
            {
                return;
            }
            DeviceUnitConverter c = UnitConverter;
            if (settings.Control != null)
            {
                // GetVelocityParams and the other Get…Params calls below already return real
                // units, so only the potentiometer velocities need an explicit conversion.
                VelocityParameters velocity = GetVelocityParams();
                settings.Control.DefMinVel = velocity.MinVelocity;
                settings.Control.DefMaxVel = velocity.MaxVelocity;
                settings.Control.DefAccn = velocity.Acceleration;
            }
            JogSettings jog = settings.Jog;
            if (jog != null)
            {
                JogParameters p = GetJogParams();
                jog.JogMode = p.JogMode;
                jog.JogStopMode = p.StopMode;
                jog.JogStepSize = p.StepSize;
                jog.JogMinVel = p.VelocityParams.MinVelocity;
                jog.JogMaxVel = p.VelocityParams.MaxVelocity;
                jog.JogAccn = p.VelocityParams.Acceleration;
            }
            HomeSettings home = settings.Home;
            if (home != null)
            {
                HomeParameters p = GetHomingParams();
                home.HomeDir = p.Direction;
                home.HomeLimitSwitch = p.LimitSwitch;
                home.HomeVel = p.Velocity;
                home.HomeZeroOffset = p.OffsetDistance;
            }
            LimitSettings limit = settings.Limit;
            if (limit != null)
            {
                LimitSwitchParameters p = GetLimitSwitchParams();
                limit.CWHardLimit = p.ClockwiseHardwareLimit;
                limit.CCWHardLimit = p.AnticlockwiseHardwareLimit;
                limit.SoftLimitMode = p.SoftLimitModes;
                limit.CWSoftLimitUnit = p.ClockwisePosition;
                limit.CCWSoftLimitUnit = p.AnticlockwisePosition;
            }
            if (settings.Misc != null)
            {
                // Backlash comes back as a rounded real value.
                settings.Misc.BacklashDistUnit = GetBacklash();
            }
            Thorlabs.MotionControl.GenericMotorCLI.Settings.PotentiometerSettings pot = (settings as Thorlabs.MotionControl.GenericMotorCLI.Settings.IPotentiometerDeviceSettings)?.Potentiometer ?? (settings as DCMotorSettings)?.Potentiometer;
            // Reads the same block pairs SetSettings writes: the position unchanged and the
            // velocity converted to real units.
            for (int i = 0; pot != null && i < 4; i++)
            {
                pot.Positions[i] = GetBlock<int>(MotorBlocks.Potentiometer + 2 * i);
                pot.VelocityUnit[i] = c.DeviceUnitToReal(GetBlock<int>(MotorBlocks.Potentiometer + 2 * i + 1), DeviceUnitConverter.UnitType.Velocity);
            }
        }

        #endregion

        #region Moves

        public override ulong Home(Action<ulong> callback)
        {
            VerifyMotor(1);
            // The home command is sent before the target is set to 0 and the callback is
            // registered under a new command ID.
            NativeMotor.Home(MotorHandle);
            _targetPosition = 0;
            ulong commandID = NewCommandID();
            CompleteCommand(commandID, callback);
            return commandID;
        }

        public override void Home(int waitTimeout)
        {
            // InitializeWaitHandler supplies the callback and Wait blocks up to waitTimeout, the
            // same pairing WaitFor uses for the other moves.
            Home(InitializeWaitHandler());
            Wait(waitTimeout);
        }

        /// <summary>
        /// Refuses a target outside the position limits; a partial move policy clips it instead.
        /// </summary>
        private int CheckTarget(int position, string functionName)
        {
            // A target the limits data rejects raises MoveToInvalidPositionException, with the
            // position reported in real units.
            if (!_limitsData.IsValidPosition(position, PositionType.Position))
            {
                throw new MoveToInvalidPositionException(DeviceID, functionName, UnitConverter.DeviceUnitToReal(position, DeviceUnitConverter.UnitType.Length));
            }
            // For an accepted target under AllowPartialMoves with a linear range and a real range,
            // the target is clamped. For example, with min 0 and max 10000, a target of 12000
            // becomes 10000 and -50 becomes 0.
            if (_limitsData.LimitsSoftwareApproachPolicy == LimitSettings.LimitsSoftwareApproachPolicies.AllowPartialMoves
                && _limitsData.Mode == RotationSettings.RotationModes.LinearRange && _limitsData.MinValue < _limitsData.MaxValue)
            {
                position = Math.Min(Math.Max(position, _limitsData.MinValue), _limitsData.MaxValue);
            }
            return position;
        }

        private ulong StartMove(int position, Action<ulong> callback, string functionName)
        {
            // Depth 2 reports the public move method that called this helper, not StartMove.
            VerifyMotor(2);
            // A rejected target throws here, before anything is sent to the device.
            position = CheckTarget(position, functionName);
            NativeMotor.MoveTo(MotorHandle, position);
            // The clamped value is stored, so TargetPosition shows where the motor was actually
            // sent.
            _targetPosition = position;
            ulong commandID = NewCommandID();
            CompleteCommand(commandID, callback);
            return commandID;
        }

        private void WaitFor(Func<Action<ulong>, ulong> move, int waitTimeout)
        {
            // The move's callback is the wait handler, and Wait then blocks until completion or
            // waitTimeout.
            move(InitializeWaitHandler());
            Wait(waitTimeout);
        }

        public ulong MoveTo_DeviceUnit(int position, Action<ulong> callback)
        {
            return StartMove(position, callback, "MoveTo_DeviceUnit");
        }

        public void MoveTo_DeviceUnit(int position, int waitTimeout)
        {
            WaitFor(cb => MoveTo_DeviceUnit(position, cb), waitTimeout);
        }

        public ulong MoveTo(decimal position, Action<ulong> callback)
        {
            // The real position is converted to device units first, so the limits check always
            // works in device units.
            return StartMove(UnitConverter.RealToDeviceUnit(position, DeviceUnitConverter.UnitType.Length), callback, "MoveTo");
        }

        public void MoveTo(decimal position, int waitTimeout)
        {
            WaitFor(cb => MoveTo(position, cb), waitTimeout);
        }

        public ulong MoveJog(MotorDirection direction, Action<ulong> callback)
        {
            // Checked here as well, because the jog block and the live position are read before
            // StartMove's own check.
            VerifyMotor(1);
            int step = GetJogParams_DeviceUnit().StepSize;
            // The step comes from the device's jog block. For example, position 1000 with step 200
            // Backward gives target 800, which CheckTarget then checks.
            return StartMove(Position_DeviceUnit + (direction == MotorDirection.Backward ? -step : step), callback, "MoveJog");
        }

        public void MoveJog(MotorDirection direction, int waitTimeout)
        {
            WaitFor(cb => MoveJog(direction, cb), waitTimeout);
        }

        public ulong MoveRelative(Action<ulong> callback)
        {
            // The target is the live position plus the device's stored relative distance, both
            // read before StartMove checks the connection.
            return StartMove(Position_DeviceUnit + GetMoveRelativeDistance_DeviceUnit(), callback, "MoveRelative");
        }

        public void MoveRelative(int waitTimeout)
        {
            WaitFor(cb => MoveRelative(cb), waitTimeout);
        }

        public ulong MoveRelative(MotorDirection direction, decimal stepSize, Action<ulong> callback)
        {
            // A negative converted size survives the uint cast and the later cast back to int in
            // an unchecked context. So a stepSize converting to -500 moving Forward targets
            // position - 500.
            return MoveRelative_DeviceUnit(direction, (uint)UnitConverter.RealToDeviceUnit(stepSize, DeviceUnitConverter.UnitType.Length), callback);
        }

        public void MoveRelative(MotorDirection direction, decimal stepSize, int waitTimeout)
        {
            WaitFor(cb => MoveRelative(direction, stepSize, cb), waitTimeout);
        }

        public ulong MoveRelative_DeviceUnit(MotorDirection direction, uint stepSize, Action<ulong> callback)
        {
            // In an unchecked context, a stepSize above int.MaxValue turns negative here, which
            // reverses the direction.
            int step = (int)stepSize;
            return StartMove(Position_DeviceUnit + (direction == MotorDirection.Backward ? -step : step), callback, "MoveRelative");
        }

        public void MoveRelative_DeviceUnit(MotorDirection direction, uint stepSize, int waitTimeout)
        {
            WaitFor(cb => MoveRelative_DeviceUnit(direction, stepSize, cb), waitTimeout);
        }

        public ulong MoveAbsolute(Action<ulong> callback)
        {
            // The target is the device's stored absolute position, as set by
            // SetMoveAbsolutePosition.
            return StartMove(GetMoveAbsolutePosition_DeviceUnit(), callback, "MoveAbsolute");
        }

        public void MoveAbsolute(int waitTimeout)
        {
            WaitFor(cb => MoveAbsolute(cb), waitTimeout);
        }

        public ulong Stop(Action<ulong> callback)
        {
            VerifyMotor(1);
            NativeMotor.Stop(MotorHandle);
            // The target becomes the position read right after the stop command is sent.
            _targetPosition = Position_DeviceUnit;
            ulong commandID = NewCommandID();
            CompleteCommand(commandID, callback);
            return commandID;
        }

        public void Stop(int waitTimeout)
        {
            WaitFor(cb => Stop(cb), waitTimeout);
        }

        /// <summary>
        /// Sends the same stop command as Stop but creates no command ID or callback; it requests a
        /// status update instead.
        /// </summary>
        public void StopImmediate()
        {
            VerifyMotor(1);
            NativeMotor.Stop(MotorHandle);
            _targetPosition = Position_DeviceUnit;
            RequestStatus();
        }

        public ulong MoveContinuous(MotorDirection direction)
        {
            VerifyMotor(1);
            // When a real range exists (MinValue < MaxValue), continuous motion is refused if the
            // limits data says the motor cannot move that way from here; Forward is passed as
            // true.
            if (_limitsData.MinValue < _limitsData.MaxValue && !_limitsData.CanMoveContinuous(Position_DeviceUnit, direction == MotorDirection.Forward))
            {
                throw new MoveToInvalidPositionException(DeviceID, "MoveContinuous", DevicePosition);
            }
            NativeMotor.MoveContinuous(MotorHandle, (short)direction);
            RequestStatus();
            // This ID is never passed to CompleteCommand, so no callback is registered for it.
            return NewCommandID();
        }

        public ulong MoveContinuousAtVelocity(MotorDirection direction, int velocity)
        {
            // The new max velocity is written to the device's velocity block and stays there after
            // the move; minimum velocity and acceleration are kept.
            VelocityParameters_DeviceUnit parameters = GetVelocityParams_DeviceUnit();
            parameters.MaxVelocity = velocity;
            SetVelocityParams_DeviceUnit(parameters);
            return MoveContinuous(direction);
        }

        public ulong JogContinuous(MotorDirection direction)
        {
            return MoveContinuous(direction);
        }

        #endregion

        #region Position

        public decimal TargetPosition
        {
            // The stored target converted to real units and rounded by the converter.
            get { return UnitConverter.DeviceUnitToRoundedReal(_targetPosition, DeviceUnitConverter.UnitType.Length); }
        }

        public int TargetPosition_DeviceUnit
        {
            get { return _targetPosition; }
        }

        public decimal DevicePosition
        {
            get { return UnitConverter.DeviceUnitToRoundedReal(Position_DeviceUnit, DeviceUnitConverter.UnitType.Length); }
        }

        public int Position_DeviceUnit
        {
            get
            {
                // Reading the position needs a valid state machine but not a connection.
                VerifyCoreStateMachine(1);
                return NativeMotor.GetPosition(MotorHandle);
            }
        }

        public override void RequestPosition()
        {
            RequestStatus();
        }

        public int GetPositionCounter()
        {
            return Position_DeviceUnit;
        }

        public void SetPositionCounter(int positionCounter)
        {
            VerifyMotor(1);
            // Overwrites the device's position counter; the stored target position is not
            // adjusted.
            NativeMotor.SetPositionCounter(MotorHandle, positionCounter);
        }

        public int GetEncoderCounter()
        {
            VerifyCoreStateMachine(1);
            return NativeMotor.GetEncoder(MotorHandle);
        }

        public void SetEncoderCounter(int encoderCounter)
        {
            VerifyMotor(1);
            NativeMotor.SetEncoderCounter(MotorHandle, encoderCounter);
        }

        public void SuspendMoveMessages()
        {
            // Status listening stays off until ResumeMoveMessages turns it back on.
            SetListenToStatus(false);
        }

        public void ResumeMoveMessages()
        {
            SetListenToStatus(true);
        }

        [Obsolete("ResetMovementSettings is obsolete, please use ResetRotationModes instead")]
        public void ResetMovementSettings()
        {
            ResetRotationModes();
        }

        public void ResetRotationModes()
        {
            // Sets linear range with quickest direction, and UpdateLimitsData then raises the
            // limit change event.
            SetRotationModes(RotationSettings.RotationModes.LinearRange, RotationSettings.RotationDirections.Quickest);
        }

        [Obsolete("SetMovementSettings is obsolete, please use SetRotationModes instead")]
        public void SetMovementSettings(RotationSettings.RotationModes mode, RotationSettings.RotationDirections direction)
        {
            SetRotationModes(mode, direction);
        }

        public void SetRotationModes(RotationSettings.RotationModes mode, RotationSettings.RotationDirections direction)
        {
            // Overrides what the settings gave. A later UpdateDeviceUnitConverter on a rotational
            // stage with rotation settings overwrites these values again.
            _rotationMode = mode;
            _rotationDirection = direction;
            UpdateLimitsData();
        }

        #endregion

        #region Parameters

        public VelocityParameters_DeviceUnit GetVelocityParams_DeviceUnit()
        {
            // Each call reads the velocity block from the device; nothing is cached.
            MOT_VelocityParameters p = GetBlock<MOT_VelocityParameters>(NativeMotor.VelocityBlock);
            VelocityParameters_DeviceUnit parameters = new VelocityParameters_DeviceUnit();
            parameters.MinVelocity = p.minVelocity;
            parameters.MaxVelocity = p.maxVelocity;
            parameters.Acceleration = p.acceleration;
            return parameters;
        }

        public void GetVelocityParams_DeviceUnit(ref int maxVelocity, ref int acceleration)
        {
            VelocityParameters_DeviceUnit parameters = GetVelocityParams_DeviceUnit();
            maxVelocity = parameters.MaxVelocity;
            acceleration = parameters.Acceleration;
        }

        public VelocityParameters GetVelocityParams()
        {
            return new VelocityParameters(GetVelocityParams_DeviceUnit(), UnitConverter);
        }

        public void GetVelocityParams(ref decimal maxVelocity, ref decimal acceleration)
        {
            VelocityParameters parameters = GetVelocityParams();
            maxVelocity = parameters.MaxVelocity;
            acceleration = parameters.Acceleration;
        }

        public void SetVelocityParams_DeviceUnit(VelocityParameters_DeviceUnit velocityParameters)
        {
            MOT_VelocityParameters p = new MOT_VelocityParameters();
            p.minVelocity = velocityParameters.MinVelocity;
            p.maxVelocity = velocityParameters.MaxVelocity;
            p.acceleration = velocityParameters.Acceleration;
            SetBlock(NativeMotor.VelocityBlock, p);
        }

        public void SetVelocityParams_DeviceUnit(int maxVelocity, int acceleration)
        {
            // Read-modify-write: the device's current minimum velocity is kept, so a minimum of 10
            // stays 10 when max and acceleration change.
            VelocityParameters_DeviceUnit parameters = GetVelocityParams_DeviceUnit();
            parameters.MaxVelocity = maxVelocity;
            parameters.Acceleration = acceleration;
            SetVelocityParams_DeviceUnit(parameters);
        }

        public void SetVelocityParams(VelocityParameters velocityParameters)
        {
            SetVelocityParams_DeviceUnit(new VelocityParameters_DeviceUnit(velocityParameters, UnitConverter));
        }

        public void SetVelocityParams(decimal maxVelocity, decimal acceleration)
        {
            // Current real values are read first, so the minimum velocity is written back after a
            // round trip through the converter.
            VelocityParameters parameters = GetVelocityParams();
            parameters.MaxVelocity = maxVelocity;
            parameters.Acceleration = acceleration;
            SetVelocityParams(parameters);
        }

        public void SetMoveAbsolutePosition_DeviceUnit(int position)
        {
            // The position is only stored; MoveAbsolute later moves to it.
            SetBlock(MotorBlocks.MoveAbsolutePosition, position);
        }

        public void SetMoveAbsolutePosition(decimal position)
        {
            SetMoveAbsolutePosition_DeviceUnit(UnitConverter.RealToDeviceUnit(position, DeviceUnitConverter.UnitType.Length));
        }

        public int GetMoveAbsolutePosition_DeviceUnit()
        {
            return GetBlock<int>(MotorBlocks.MoveAbsolutePosition);
        }

        public decimal GetMoveAbsolutePosition()
        {
            return UnitConverter.DeviceUnitToRoundedReal(GetMoveAbsolutePosition_DeviceUnit(), DeviceUnitConverter.UnitType.Length);
        }

        public void SetMoveRelativeDistance_DeviceUnit(int distance)
        {
            // The distance is only stored; MoveRelative(callback) later adds it to the live
            // position.
            SetBlock(MotorBlocks.MoveRelativeDistance, distance);
        }

        public void SetMoveRelativeDistance(decimal distance)
        {
            SetMoveRelativeDistance_DeviceUnit(UnitConverter.RealToDeviceUnit(distance, DeviceUnitConverter.UnitType.Length));
        }

        public int GetMoveRelativeDistance_DeviceUnit()
        {
            return GetBlock<int>(MotorBlocks.MoveRelativeDistance);
        }

        public decimal GetMoveRelativeDistance()
        {
            return UnitConverter.DeviceUnitToRoundedReal(GetMoveRelativeDistance_DeviceUnit(), DeviceUnitConverter.UnitType.Length);
        }

        public HomeParameters_DeviceUnit GetHomingParams_DeviceUnit()
        {
            return new HomeParameters_DeviceUnit(GetBlock<MOT_HomingParameters>(NativeMotor.HomeBlock));
        }

        public HomeParameters GetHomingParams()
        {
            return new HomeParameters(GetHomingParams_DeviceUnit(), UnitConverter);
        }

        public void SetHomingParams_DeviceUnit(HomeParameters_DeviceUnit homeParameters)
        {
            MOT_HomingParameters p = new MOT_HomingParameters();
            p.direction = (short)homeParameters.Direction;
            p.limitSwitch = (short)homeParameters.LimitSwitch;
            p.velocity = homeParameters.Velocity;
            p.offsetDistance = homeParameters.OffsetDistance;
            SetBlock(NativeMotor.HomeBlock, p);
        }

        public void SetHomingParams(HomeParameters homeParameters)
        {
            SetHomingParams_DeviceUnit(new HomeParameters_DeviceUnit(homeParameters, UnitConverter));
        }

        public uint GetHomingVelocity_DeviceUnit()
        {
            // The int velocity is cast to uint, so a negative stored value reads as a large
            // unsigned one.
            return (uint)GetHomingParams_DeviceUnit().Velocity;
        }

        public decimal GetHomingVelocity()
        {
            return GetHomingParams().Velocity;
        }

        public void SetHomingVelocity_DeviceUnit(uint velocity)
        {
            // Read-modify-write of the home block keeps direction, limit switch and offset.
            HomeParameters_DeviceUnit parameters = GetHomingParams_DeviceUnit();
            parameters.Velocity = (int)velocity;
            SetHomingParams_DeviceUnit(parameters);
        }

        public void SetHomingVelocity(decimal velocity)
        {
            // The converted velocity is cast to uint here and back to int in
            // SetHomingVelocity_DeviceUnit.
            SetHomingVelocity_DeviceUnit((uint)UnitConverter.RealToDeviceUnit(velocity, DeviceUnitConverter.UnitType.Velocity));
        }

        public LimitSwitchParameters_DeviceUnit GetLimitSwitchParams_DeviceUnit()
        {
            return new LimitSwitchParameters_DeviceUnit(GetBlock<MOT_LimitSwitchParameters>(NativeMotor.LimitSwitchBlock));
        }

        public LimitSwitchParameters GetLimitSwitchParams()
        {
            return new LimitSwitchParameters(GetLimitSwitchParams_DeviceUnit(), UnitConverter);
        }

        public void SetLimitSwitchParams_DeviceUnit(LimitSwitchParameters_DeviceUnit limitSwitchParameters)
        {
            MOT_LimitSwitchParameters p = new MOT_LimitSwitchParameters();
            p.clockwiseHardwareLimit = (short)limitSwitchParameters.ClockwiseHardwareLimit;
            p.anticlockwiseHardwareLimit = (short)limitSwitchParameters.AnticlockwiseHardwareLimit;
            p.softLimitMode = (short)limitSwitchParameters.SoftLimitModes;
            p.clockwisePosition = limitSwitchParameters.ClockwisePosition;
            p.anticlockwisePosition = limitSwitchParameters.AnticlockwisePosition;
            SetBlock(NativeMotor.LimitSwitchBlock, p);
        }

        public void SetLimitSwitchParams(LimitSwitchParameters limitSwitchParameters)
        {
            SetLimitSwitchParams_DeviceUnit(new LimitSwitchParameters_DeviceUnit(limitSwitchParameters, UnitConverter));
        }

        public LimitSettings.LimitsSoftwareApproachPolicies GetLimitsSoftwareApproachPolicy()
        {
            // The policy is held in this class, not read from the device.
            return _approachPolicy;
        }

        public void SetLimitsSoftwareApproachPolicy(LimitSettings.LimitsSoftwareApproachPolicies limitsSoftwareApproachPolicy)
        {
            // Changing the policy rebuilds the limits data, so CheckTarget uses the new policy on
            // the next move.
            _approachPolicy = limitsSoftwareApproachPolicy;
            UpdateLimitsData();
        }

        public JogParameters_DeviceUnit GetJogParams_DeviceUnit()
        {
            return new JogParameters_DeviceUnit(GetBlock<MOT_JogParameters>(NativeMotor.JogBlock));
        }

        public JogParameters GetJogParams()
        {
            return new JogParameters(GetJogParams_DeviceUnit(), UnitConverter);
        }

        public void SetJogParams_DeviceUnit(JogParameters_DeviceUnit jogParameters)
        {
            MOT_JogParameters p = new MOT_JogParameters();
            p.mode = (short)jogParameters.JogMode;
            p.stopMode = (short)jogParameters.StopMode;
            p.stepSize = jogParameters.StepSize;
            p.velParams.minVelocity = jogParameters.VelocityParams.MinVelocity;
            p.velParams.maxVelocity = jogParameters.VelocityParams.MaxVelocity;
            p.velParams.acceleration = jogParameters.VelocityParams.Acceleration;
            SetBlock(NativeMotor.JogBlock, p);
        }

        public void SetJogParams(JogParameters jogParameters)
        {
            SetJogParams_DeviceUnit(new JogParameters_DeviceUnit(jogParameters, UnitConverter));
        }

        public uint GetJogStepSize_DeviceUnit()
        {
            return (uint)GetJogParams_DeviceUnit().StepSize;
        }

        public decimal GetJogStepSize()
        {
            return GetJogParams().StepSize;
        }

        public void SetJogStepSize_DeviceUnit(uint stepSize)
        {
            // Keeps the jog block's mode, stop mode and velocities.
            JogParameters_DeviceUnit parameters = GetJogParams_DeviceUnit();
            parameters.StepSize = (int)stepSize;
            SetJogParams_DeviceUnit(parameters);
        }

        public void SetJogStepSize(decimal stepSize)
        {
            // The converted length is cast to uint, then back to int by SetJogStepSize_DeviceUnit.
            SetJogStepSize_DeviceUnit((uint)UnitConverter.RealToDeviceUnit(stepSize, DeviceUnitConverter.UnitType.Length));
        }

        public void GetJogVelocityParams_DeviceUnit(ref int maxVelocity, ref int acceleration)
        {
            VelocityParameters_DeviceUnit parameters = GetJogParams_DeviceUnit().VelocityParams;
            maxVelocity = parameters.MaxVelocity;
            acceleration = parameters.Acceleration;
        }

        public void GetJogVelocityParams(ref decimal maxVelocity, ref decimal acceleration)
        {
            VelocityParameters parameters = GetJogParams().VelocityParams;
            maxVelocity = parameters.MaxVelocity;
            acceleration = parameters.Acceleration;
        }

        public void SetJogVelocityParams_DeviceUnit(int maxVelocity, int acceleration)
        {
            JogParameters_DeviceUnit parameters = GetJogParams_DeviceUnit();
            // Only the jog max velocity and acceleration change; step size, modes and minimum jog
            // velocity are kept.
            parameters.VelocityParams.MaxVelocity = maxVelocity;
            parameters.VelocityParams.Acceleration = acceleration;
            SetJogParams_DeviceUnit(parameters);
        }

        public void SetJogVelocityParams(decimal maxVelocity, decimal acceleration)
        {
            SetJogVelocityParams_DeviceUnit(UnitConverter.RealToDeviceUnit(maxVelocity, DeviceUnitConverter.UnitType.Velocity), UnitConverter.RealToDeviceUnit(acceleration, DeviceUnitConverter.UnitType.Acceleration));
        }

        public int GetBacklash_DeviceUnit()
        {
            return GetBlock<int>(MotorBlocks.Backlash);
        }

        public decimal GetBacklash()
        {
            // Rounded real value; GetSettings stores it as BacklashDistUnit.
            return UnitConverter.DeviceUnitToRoundedReal(GetBacklash_DeviceUnit(), DeviceUnitConverter.UnitType.Length);
        }

        public void SetBacklash_DeviceUnit(int backlash)
        {
            SetBlock(MotorBlocks.Backlash, backlash);
        }

        public void SetBacklash(decimal backlash)
        {
            SetBacklash_DeviceUnit(UnitConverter.RealToDeviceUnit(backlash, DeviceUnitConverter.UnitType.Length));
        }

        #endregion

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The converter and limits are released first. The base Dispose runs in finally,
                // so it still runs if either release throws; finalization only runs the base.
                try
                {
                    _unitConverter?.Dispose();
                    _advancedMotorLimits?.Dispose();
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
}
