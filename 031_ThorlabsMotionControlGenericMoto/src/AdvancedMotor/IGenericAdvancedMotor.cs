namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    using System;
    using System.Runtime.InteropServices;

    using Thorlabs.MotionControl.DeviceManagerCLI;
    using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
    using Thorlabs.MotionControl.GenericMotorCLI.Settings;

    /// <summary>
    /// Contract for a motor driven through real-world units or raw device units; most operations
    /// come in both forms, and the two must describe the same hardware state.
    /// </summary>
    public interface IGenericAdvancedMotor : IGenericMotor
    {
        #region Calibration

        /// <summary>
        /// The bool is marshalled as a single byte (U1) so it matches a one-byte native boolean
        /// rather than the four-byte default.
        /// </summary>
        void SetCalibrationFile(string filename, [MarshalAs(UnmanagedType.U1)] bool enabled);

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsCalibrationActive();

        /// <summary>
        /// Pairs with SetCalibrationFile; IsCalibrationActive reports whether the file is in use,
        /// which the name alone does not show.
        /// </summary>
        string GetCalibrationFile();

        #endregion
        #region General Status 

        /// <summary>
        /// Status snapshot typed as the base class; callers needing device-specific fields must
        /// cast.
        /// </summary>
        StatusBase Status { get; }

        #endregion
        #region Configuration
        /// <summary>
        /// Both overloads take the same startup settings mode; choose the mode deliberately, since
        /// it decides where initial settings come from.
        /// </summary>
        MotorConfiguration GetMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        MotorConfiguration LoadMotorConfiguration(string serialNo, DeviceConfiguration.DeviceSettingsUseOptionType startupSettingsMode);

        /// <summary>
        /// Overload without a startup settings mode, for callers that do not choose one.
        /// </summary>
        MotorConfiguration LoadMotorConfiguration(string serialNo);

        #endregion
        #region Move to home

        /// <summary>
        /// Check CanHome before issuing a home; a device that cannot home has no reference point to
        /// move to.
        /// </summary>
        bool CanHome { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// When true, absolute positions are not yet referenced, so absolute moves should follow a
        /// home.
        /// </summary>
        bool NeedsHoming { [return: MarshalAs(UnmanagedType.U1)] get; }

        #endregion
        #region SettingsAndState

        // State functions
        bool IsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Feeds IsMotorSettingsValid together with UnitConverter.IsValid; real-unit calls depend
        /// on both.
        /// </summary>
        bool IsActuatorDefined { [return: MarshalAs(UnmanagedType.U1)] get; }

        /// <summary>
        /// Property view of the configuration loaded by LoadMotorConfiguration.
        /// </summary>
        MotorConfiguration MotorConfiguration { get; }

        /// <summary>
        /// Device settings; unit conversion is rebuilt from these by UpdateDeviceUnitConverter.
        /// </summary>
        MotorDeviceSettings MotorDeviceSettings { get; }

        /// <summary>
        /// Returns false when the converter cannot be rebuilt; real-unit conversions are then not
        /// valid.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool UpdateDeviceUnitConverter(DeviceSettings deviceSettings);

        /// <summary>
        /// Converts between decimal real-world units and Int32 device units; every non-_DeviceUnit
        /// member relies on it.
        /// </summary>
        DeviceUnitConverter UnitConverter { get; }

        /// <summary>
        /// Gets the physical limits of the motor.
        /// </summary>
        /// <value>The motor limits.</value>
        AdvancedMotorLimits AdvancedMotorLimits { get; }

        /// <summary>
        /// Gets a value indicating whether the settings of the actuator are valid. this value is the boolean and of the IsActuatorDefined and UnitConverter.IsValid properties.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the actuator settings are valid; otherwise, <c>false</c>.
        /// </value>
        bool IsMotorSettingsValid { [return: MarshalAs(UnmanagedType.U1)] get; }

        #endregion
        #region GenericAdvancedMotor Move
        // Move Functions
        // Move Device Units
        ulong MoveTo_DeviceUnit(Int32 position, Action<UInt64> callback);
        /// <summary>
        /// Each move has two forms: the callback form returns a ulong id passed back to the
        /// callback, the timeout form blocks up to waitTimeout.
        /// </summary>
        void MoveTo_DeviceUnit(Int32 position, Int32 waitTimeout);
        // Move Real World Units
        ulong MoveTo(decimal position, Action<UInt64> callback);
        /// <summary>
        /// Real-unit move, converted to device units through UnitConverter before sending.
        /// </summary>
        void MoveTo(decimal position, Int32 waitTimeout);
        // Move Jog
        ulong MoveJog(MotorDirection direction, Action<UInt64> callback);
        /// <summary>
        /// Jog uses the step size and velocities from the jog parameters, not the move velocity
        /// parameters.
        /// </summary>
        void MoveJog(MotorDirection direction, Int32 waitTimeout);
        // Move Relative
        ulong MoveRelative(Action<UInt64> callback);
        /// <summary>
        /// No-argument relative move uses the distance stored by SetMoveRelativeDistance.
        /// </summary>
        void MoveRelative(Int32 waitTimeout);
        /// <summary>
        /// Direction is given separately, so stepSize is a magnitude.
        /// </summary>
        ulong MoveRelative(MotorDirection direction, decimal stepSize, Action<UInt64> callback);
        /// <summary>
        /// Blocking form of the directed relative move.
        /// </summary>
        void MoveRelative(MotorDirection direction, decimal stepSize, Int32 waitTimeout);
        /// <summary>
        /// Step size is unsigned in device units, so the sign must come from direction.
        /// </summary>
        ulong MoveRelative_DeviceUnit(MotorDirection direction, UInt32 stepSize, Action<UInt64> callback);
        /// <summary>
        /// Blocking form; stepSize is unsigned, direction carries the sign.
        /// </summary>
        void MoveRelative_DeviceUnit(MotorDirection direction, UInt32 stepSize, Int32 waitTimeout);
        // Move Stop
        ulong Stop(Action<UInt64> callback);
        /// <summary>
        /// Blocking stop, as opposed to StopImmediate.
        /// </summary>
        void Stop(Int32 waitTimeout);
        /// <summary>
        /// Takes neither callback nor timeout, so completion is not reported through this call.
        /// </summary>
        void StopImmediate();
        // Move Continuous
        ulong MoveContinuous(MotorDirection direction);
        /// <summary>
        /// Velocity is in device units (Int32), unlike the decimal real-unit setters.
        /// </summary>
        ulong MoveContinuousAtVelocity(MotorDirection direction, Int32 velocity);
        // Move Continuous Jog
        ulong JogContinuous(MotorDirection direction);
        #endregion
        #region GenericAdvancedMotor State

        /// <summary>
        /// Gets the target position for the current move operation in real units.
        /// </summary>
        /// <value>The target position.</value>
        decimal TargetPosition { get; }

        /// <summary>
        /// Gets the target position for the current move operation in device units.
        /// </summary>
        /// <value>The target position device unit.</value>
        Int32 TargetPosition_DeviceUnit { get; }

        /// <summary>
        /// Gets the real time actual position of the device.
        /// </summary>
        /// <value>The position.</value>
        decimal DevicePosition { get; }

        /// <summary>
        /// Gets the real time actual position of the device in device units.
        /// </summary>
        /// <value>The position in device unit.</value>
        Int32 Position_DeviceUnit { get; }
        #endregion
        #region GenericAdvancedMotor ControlParameters
        /// <summary>
        /// Read only velocity parameters for the device (in real world units)
        /// </summary>
        /// <param name="maxVelocity">Maximum Velocity in RealUnits</param>
        /// <param name="acceleration">Acceleration in Real Units</param>
        void GetVelocityParams(ref decimal maxVelocity, ref decimal acceleration);

        /// <summary>
        /// Read only velocity parameters for the device (in real world units)
        /// </summary>
        /// <returns>VelocityParameters</returns>
        VelocityParameters GetVelocityParams();

        /// <summary>
        /// Read only velocity parameters for the device (in device units)
        /// </summary>
        /// <param name="maxVelocity">Maximum Velocity in DeviceUnits</param>
        /// <param name="acceleration">Acceleration in Device Units</param>
        void GetVelocityParams_DeviceUnit(ref Int32 maxVelocity, ref Int32 acceleration);

        /// <summary>
        /// Read only velocity parameters for the device (in device units)
        /// </summary>
        /// <returns>VelocityParameters</returns>
        VelocityParameters_DeviceUnit GetVelocityParams_DeviceUnit();

        /// <summary>
        /// Set velocity parameters for the device (in real world units)
        /// </summary>
        /// <param name="maxVelocity">Maximum Velocity in RealUnits</param>
        /// <param name="acceleration">Acceleration in Real Units</param>
        void SetVelocityParams(decimal maxVelocity, decimal acceleration);

        /// <summary>
        /// Set velocity parameters for the device (in real world units)
        /// </summary>
        /// <param name="velocityParameters">Velocity parameters</param>
        void SetVelocityParams(VelocityParameters velocityParameters);

        /// <summary>
        /// Set velocity parameters for the device (in device units)
        /// </summary>
        /// <param name="maxVelocity">Maximum Velocity in DeviceUnits</param>
        /// <param name="acceleration">Acceleration in Device Units</param>
        void SetVelocityParams_DeviceUnit(Int32 maxVelocity, Int32 acceleration);

        /// <summary>
        /// Set velocity parameters for the device (in device units)
        /// </summary>
        /// <param name="velocityParameters">Velocity parameters</param>
        void SetVelocityParams_DeviceUnit(VelocityParameters_DeviceUnit velocityParameters);
        // MoveAbsolute
        void SetMoveAbsolutePosition(decimal position);
        /// <summary>
        /// Stores the target only; MoveAbsolute performs the move.
        /// </summary>
        void SetMoveAbsolutePosition_DeviceUnit(Int32 position);
        /// <summary>
        /// Returns the stored target in real units, not the current position.
        /// </summary>
        decimal GetMoveAbsolutePosition();
        /// <summary>
        /// Device-unit form of the stored absolute target.
        /// </summary>
        Int32 GetMoveAbsolutePosition_DeviceUnit();
        /// <summary>
        /// Moves to the position stored by SetMoveAbsolutePosition.
        /// </summary>
        ulong MoveAbsolute(Action<UInt64> callback);
        /// <summary>
        /// Blocking form of the stored-target absolute move.
        /// </summary>
        void MoveAbsolute(Int32 waitTimeout);
        // MoveRelative
        void SetMoveRelativeDistance(decimal distance);
        /// <summary>
        /// Signed here, unlike the unsigned stepSize in MoveRelative_DeviceUnit, so the stored
        /// distance carries its own direction.
        /// </summary>
        void SetMoveRelativeDistance_DeviceUnit(Int32 distance);
        /// <summary>
        /// Reads back the stored relative distance in real units.
        /// </summary>
        decimal GetMoveRelativeDistance();
        /// <summary>
        /// Device-unit form of the stored relative distance.
        /// </summary>
        Int32 GetMoveRelativeDistance_DeviceUnit();
        // HomeParams
        /// <summary>
        /// Gets the homing parameters in real world units.
        /// </summary>
        /// <value>The homing parameters.</value>
        HomeParameters GetHomingParams();

        /// <summary>
        /// Gets the homing parameters in device units.
        /// </summary>
        /// <value>The homing parameters.</value>
        HomeParameters_DeviceUnit GetHomingParams_DeviceUnit();

        /// <summary>
        /// Sets the homing parameters in real world units.
        /// </summary>
        /// <param name="homeParameters">The homing parameters.</param>
        void SetHomingParams(HomeParameters homeParameters);

        /// <summary>
        /// Device-unit counterpart of SetHomingParams.
        /// </summary>
        void SetHomingParams_DeviceUnit(HomeParameters_DeviceUnit homeParameters);
        /// <summary>
        /// Homing velocity alone, without the rest of the homing parameters.
        /// </summary>
        decimal GetHomingVelocity();
        /// <summary>
        /// Unsigned: homing velocity is a magnitude.
        /// </summary>
        UInt32 GetHomingVelocity_DeviceUnit();
        /// <summary>
        /// Sets only the homing velocity in real units.
        /// </summary>
        void SetHomingVelocity(decimal velocity);
        /// <summary>
        /// Unsigned device-unit homing velocity.
        /// </summary>
        void SetHomingVelocity_DeviceUnit(UInt32 velocity);
        // LimitSwitchParams
        /// <summary>
        /// Gets the limit switch parameters in real world units.
        /// </summary>
        LimitSwitchParameters GetLimitSwitchParams();

        /// <summary>
        /// Gets the limit switch parameters in device units.
        /// </summary>
        LimitSwitchParameters_DeviceUnit GetLimitSwitchParams_DeviceUnit();

        /// <summary>
        /// Real-unit limit switch settings, converted through UnitConverter.
        /// </summary>
        void SetLimitSwitchParams(LimitSwitchParameters limitSwitchParameters);

        /// <summary>
        /// Device-unit form of the limit switch settings.
        /// </summary>
        void SetLimitSwitchParams_DeviceUnit(LimitSwitchParameters_DeviceUnit limitSwitchParameters);

        /// <summary>
        /// Determines how the device should operate when it encounters a software limit.
        /// </summary>
        LimitSettings.LimitsSoftwareApproachPolicies GetLimitsSoftwareApproachPolicy();
        /// <summary>
        /// Sets how moves approaching a software limit are handled.
        /// </summary>
        void SetLimitsSoftwareApproachPolicy(LimitSettings.LimitsSoftwareApproachPolicies limitsSoftwareApproachPolicy);
        // JogParams
        JogParameters GetJogParams();
        /// <summary>
        /// Device-unit form of the jog parameters.
        /// </summary>
        JogParameters_DeviceUnit GetJogParams_DeviceUnit();
        /// <summary>
        /// Replaces all jog parameters at once; the single-field setters below change one value.
        /// </summary>
        void SetJogParams(JogParameters jogParameters);
        /// <summary>
        /// Device-unit form of SetJogParams.
        /// </summary>
        void SetJogParams_DeviceUnit(JogParameters_DeviceUnit jogParameters);
        /// <summary>
        /// Jog step used by MoveJog.
        /// </summary>
        decimal GetJogStepSize();
        /// <summary>
        /// Unsigned: jog step is a magnitude, direction is given per jog.
        /// </summary>
        UInt32 GetJogStepSize_DeviceUnit();
        /// <summary>
        /// Sets the jog step in real units.
        /// </summary>
        void SetJogStepSize(decimal stepSize);
        /// <summary>
        /// Unsigned device-unit jog step.
        /// </summary>
        void SetJogStepSize_DeviceUnit(UInt32 stepSize);
        /// <summary>
        /// Jog velocities are separate from the move velocity parameters; both out values are
        /// written through ref.
        /// </summary>
        void GetJogVelocityParams(ref decimal maxVelocity, ref decimal acceleration);
        /// <summary>
        /// Device-unit form; both values written through ref.
        /// </summary>
        void GetJogVelocityParams_DeviceUnit(ref Int32 maxVelocity, ref Int32 acceleration);
        /// <summary>
        /// Sets jog velocity and acceleration in real units.
        /// </summary>
        void SetJogVelocityParams(decimal maxVelocity, decimal acceleration);
        /// <summary>
        /// Sets jog velocity and acceleration in device units.
        /// </summary>
        void SetJogVelocityParams_DeviceUnit(Int32 maxVelocity, Int32 acceleration);
        // BacklashParams
        // Gets the backlash distance setting (used to control hysteresis).
        Int32 GetBacklash_DeviceUnit();
        /// <summary>
        /// Real-unit form of the backlash distance.
        /// </summary>
        decimal GetBacklash();
        /// <summary>
        /// Device-unit form of the backlash setter.
        /// </summary>
        void SetBacklash_DeviceUnit(Int32 backlash);
        /// <summary>
        /// Real-unit form of the backlash setter.
        /// </summary>
        void SetBacklash(decimal backlash);
        //CounterParams
        Int32 GetPositionCounter();
        /// <summary>
        /// Overwrites the device's position count; following absolute positions are measured from
        /// the new value.
        /// </summary>
        void SetPositionCounter(Int32 positionCounter);
        /// <summary>
        /// Encoder count is kept apart from the position counter and may differ from it.
        /// </summary>
        Int32 GetEncoderCounter();
        /// <summary>
        /// Overwrites the encoder count only; the position counter is unchanged.
        /// </summary>
        void SetEncoderCounter(Int32 encoderCounter);
        #endregion

        #region GenericAdvancedMotor General Functions
        // General Move Commands
        void RequestPosition();
        /// <summary>
        /// Pairs with ResumeMoveMessages; calls should be balanced.
        /// </summary>
        void SuspendMoveMessages();
        /// <summary>
        /// Undoes SuspendMoveMessages.
        /// </summary>
        void ResumeMoveMessages();
        /// <summary>
        /// Resets the rotation modes to default forwards and hard limits. This function is OBSOLETE, it will be removed for Release. Use <see cref="ResetRotationModes"/> instead.
        /// </summary>
        [Obsolete("ResetMovementSettings is obsolete, please use ResetRotationModes instead")]
        void ResetMovementSettings();

        /// <summary>
        /// Resets the rotation modes to default forwards and hard limits
        /// </summary>
        void ResetRotationModes();

        /// <summary>
        /// Sets the Rotation mode, and rotational direction of motor movement. This function is OBSOLETE, it will be removed for Release. Use <see cref="SetRotationModes"/> instead.
        /// </summary>
        /// <param name="mode">Hardware or software mode</param>
        /// <param name="direction">Forwards or backwards rotation</param>
        [Obsolete("SetMovementSettings is obsolete, please use SetRotationModes instead")]
        void SetMovementSettings(RotationSettings.RotationModes mode, RotationSettings.RotationDirections direction);

        /// <summary>
        /// Sets the Rotation mode, and rotational direction of motor movement.
        /// </summary>
        /// <param name="mode">Hardware or software mode</param>
        /// <param name="direction">Forwards or backwards rotation</param>
        void SetRotationModes(RotationSettings.RotationModes mode, RotationSettings.RotationDirections direction);
        #endregion
    }
}
