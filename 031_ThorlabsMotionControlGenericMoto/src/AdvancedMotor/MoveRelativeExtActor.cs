/*
 * Runs a relative move with its own acceleration and top speed, and can put the motor's previous
 * speed settings back afterwards. The constructor builds five parameter definitions: step size,
 * direction, acceleration, maximum velocity and restore. Invoke reads the device's current
 * velocity parameters into the parameter object's ParameterStore, writes the new ones, pauses,
 * then sends the move. PostStepInvoke writes ParameterStore back when Reset is set, so it depends
 * on an earlier Invoke having filled that store. UpdateSettings refreshes the limits of the step,
 * velocity and acceleration definitions when the physical or rotation settings change.
 */
namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveRelativeExtActor : Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.StoppableFunctionActor
    {
        /// <summary>
        /// The step, velocity and acceleration definitions are kept in fields so UpdateSettings can
        /// refresh their limits; the direction and restore definitions are only added to the list.
        /// </summary>
        private SetStepSizeFunction _setStepSizeFunction;
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;
        public override string LongDescription
        {
            get
            {
                // The result is the two sentences joined by Environment.NewLine, with the move
                // sentence first.
                string environment;
                string str = "This function uses the defined parameters.";
                environment = System.Environment.NewLine;
                return string.Concat("This function will Move the Motor by the defined distance and direction." + environment, str);
            }
        }
        public MoveRelativeExtActor(Thorlabs.MotionControl.DeviceManagerCLI.IGenericDeviceCLI device) : base(device, "Move the Motor by a defined amount.")
        {
            // Registers the Physical and Rotation sections; UpdateSettings returns early when
            // UsesSettingsID rejects the section that changed.
            base.AddDeviceSettingsID(Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionIDs.PhysicalSettings);
            base.AddDeviceSettingsID(Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionIDs.RotationSettings);
            this._setStepSizeFunction = new SetStepSizeFunction(device, "Move distance", "The relative move distance");
            this._setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the move");
            this._setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the move");
            // A fresh list replaces whatever the base constructor set, filled in the order step,
            // direction, acceleration, maximum velocity, restore.
            base.FunctionDefinitions = new System.Collections.Generic.List<Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameterDefinition>();
            base.FunctionDefinitions.Add(this._setStepSizeFunction);
            base.FunctionDefinitions.Add(new SetDirectionFunction("Move Direction", "The direction of travel of the move"));
            base.FunctionDefinitions.Add(this._setAccelerationFunction);
            base.FunctionDefinitions.Add(this._setMaxVelocityFunction);
            base.FunctionDefinitions.Add(new SetResetFunction("Restore Parameters", "Restore original parameters on completion"));
        }
        public override ulong Stop(Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.ISequenceLogger sequenceLogger, System.Action<ulong> callback)
        {
            ulong num;
            // If the device is not a GenericAdvancedMotorCLI, 0 is returned and nothing is logged
            // or sent.
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
            if (genericAdvancedMotorCLI == null)
            {
                return (ulong)0;
            }
            sequenceLogger.LogDeviceEntry(genericAdvancedMotorCLI.DeviceID, "Stopped", null);
            num = genericAdvancedMotorCLI.Stop(callback);
            // The id returned by the device's Stop is kept in _stopID and also returned to the
            // caller.
            this._stopID = num;
            return num;
        }
        public override ulong Invoke(Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameters @params, Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.ISequenceLogger sequenceLogger, System.Action<ulong> callback)
        {
            ulong num;
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
            MoveRelativeExtFunctionParameters functionParameter = @params as MoveRelativeExtFunctionParameters;
            // A wrong device type or a wrong parameter type is recorded under diagnostic code 1040
            // and the method returns 0. Every failure path in this method returns 0 instead of a
            // command id.
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                Thorlabs.MotionControl.Tools.Logging.EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
                return (ulong)0;
            }
            sequenceLogger.LogDeviceEntry(genericAdvancedMotorCLI.DeviceID, "Move Relative", functionParameter.CreateCollection());
            Thorlabs.MotionControl.Tools.Logging.EventLogManager.DefaultLogger.RecordDiagnostic(genericAdvancedMotorCLI.DeviceID, "Set velocity parameters", functionParameter.CreateCollection());
            // Acceleration and MaxVelocity are converted from real units to device units, and
            // MinVelocity is fixed at 0.
            Thorlabs.MotionControl.GenericMotorCLI.ControlParameters.VelocityParameters_DeviceUnit velocityParameterDeviceUnit = new Thorlabs.MotionControl.GenericMotorCLI.ControlParameters.VelocityParameters_DeviceUnit()
            {
                Acceleration = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true),
                MaxVelocity = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true),
                MinVelocity = 0
            };
            try
            {
                // The current velocity parameters are read before the write so PostStepInvoke can
                // restore them. If the read throws, nothing is written and no move is sent. If
                // only the write throws, ParameterStore still holds the readings.
                functionParameter.ParameterStore = genericAdvancedMotorCLI.GetVelocityParams_DeviceUnit();
                genericAdvancedMotorCLI.SetVelocityParams_DeviceUnit(velocityParameterDeviceUnit);
                // The move command is only sent after this 100 ms pause following the velocity
                // write.
                System.Threading.Thread.Sleep(100);
            }
            catch (Thorlabs.MotionControl.DeviceManagerCLI.DeviceException deviceException)
            {
                sequenceLogger.LogError(genericAdvancedMotorCLI.DeviceID, "Sequence Error", deviceException);
                genericAdvancedMotorCLI.ForwardException(this, new Thorlabs.MotionControl.DeviceManagerCLI.ExceptionUpdateEventArgs(deviceException.DeviceID, deviceException));
                return (ulong)0;
            }
            // The distance is converted as a length. It is passed as an unsigned magnitude, and
            // the direction travels in a separate argument.
            int stepSize = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.StepSize, DeviceUnitConverter.UnitType.Length, false);
            try
            {
                Thorlabs.MotionControl.Tools.Logging.EventLogManager.DefaultLogger.RecordDiagnostic(genericAdvancedMotorCLI.DeviceID, "Move relative", functionParameter.CreateCollection());
                num = genericAdvancedMotorCLI.MoveRelative_DeviceUnit(functionParameter.Direction, (uint)stepSize, callback);
                // The command id from the device is kept in _commandID and returned, and the
                // callback is passed through unchanged.
                this._commandID = num;
            }
            catch (Thorlabs.MotionControl.DeviceManagerCLI.DeviceException deviceException)
            {
                sequenceLogger.LogError(genericAdvancedMotorCLI.DeviceID, "Sequence Error", deviceException);
                genericAdvancedMotorCLI.ForwardException(this, new Thorlabs.MotionControl.DeviceManagerCLI.ExceptionUpdateEventArgs(deviceException.DeviceID, deviceException));
                return (ulong)0;
            }
            return num;
        }
        public override bool PostStepInvoke(Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameters @params, Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.ISequenceLogger sequenceLogger)
        {
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
            MoveRelativeExtFunctionParameters functionParameter = @params as MoveRelativeExtFunctionParameters;
            // Returns false on a wrong device or parameter type, and on a DeviceException during
            // the restore.
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                Thorlabs.MotionControl.Tools.Logging.EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
                return false;
            }
            try
            {
                // Nothing is restored when Reset is false or when ParameterStore is null, for
                // example after Invoke returned before reading it. The method still returns true
                // in those cases.
                if (functionParameter.Reset && functionParameter.ParameterStore != null)
                {
                    sequenceLogger.LogDeviceEntry(genericAdvancedMotorCLI.DeviceID, "Reset Velocity Parameters", functionParameter.CreateCollection());
                    genericAdvancedMotorCLI.SetVelocityParams_DeviceUnit(functionParameter.ParameterStore);
                }
            }
            catch (Thorlabs.MotionControl.DeviceManagerCLI.DeviceException deviceException)
            {
                sequenceLogger.LogError(genericAdvancedMotorCLI.DeviceID, "Sequence Error", deviceException);
                genericAdvancedMotorCLI.ForwardException(this, new Thorlabs.MotionControl.DeviceManagerCLI.ExceptionUpdateEventArgs(deviceException.DeviceID, deviceException));
                return false;
            }
            return true;
        }
        public override Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameters CreateParameter()
        {
            // With MotorDeviceSettings the parameters are seeded from its Control and Jog
            // sections. With no settings, or settings of another type, the parameterless defaults
            // are used.
            Thorlabs.MotionControl.GenericMotorCLI.Settings.MotorDeviceSettings motorDeviceSetting = this._deviceSettings as Thorlabs.MotionControl.GenericMotorCLI.Settings.MotorDeviceSettings;
            if (motorDeviceSetting != null)
            {
                return new MoveRelativeExtFunctionParameters(motorDeviceSetting.Control, motorDeviceSetting.Jog);
            }
            return new MoveRelativeExtFunctionParameters();
        }
        public override bool VerifyParameters(Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors.FunctionParameters @params)
        {
            // The settings argument is null when _deviceSettings is not MotorDeviceSettings,
            // because of the as cast.
            return MoveRelativeExtFunctionParameters.Verify(@params, this._device, this._deviceSettings as Thorlabs.MotionControl.GenericMotorCLI.Settings.MotorDeviceSettings);
        }
        public override void UpdateSettings(Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettings deviceSettings, System.Nullable<Thorlabs.MotionControl.DeviceManagerCLI.DeviceSettingsSectionIDs> settingsID)
        {
            // The base update runs before the section check, so the base sees every change,
            // including changes to sections this actor skips.
            base.UpdateSettings(deviceSettings, settingsID);
            if (!this.UsesSettingsID(settingsID))
            {
                return;
            }
            Thorlabs.MotionControl.GenericMotorCLI.Settings.MotorDeviceSettings motorDevice = deviceSettings as Thorlabs.MotionControl.GenericMotorCLI.Settings.MotorDeviceSettings;
            if (motorDevice != null)
            {
                this._setStepSizeFunction.UpdateSettings(motorDevice);
                this._setMaxVelocityFunction.UpdateSettings(motorDevice);
                this._setAccelerationFunction.UpdateSettings(motorDevice);
            }
        }
    }
}
