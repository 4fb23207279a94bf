/*
 * Moves the motor to an absolute position with one Position parameter. Invoke logs the request,
 * converts Position from real length to device units and sends MoveTo_DeviceUnit, returning the
 * command id or 0 on failure. Unlike the relative move actor, it leaves velocity parameters alone
 * and has no post-step restore. UpdateSettings passes physical and rotation changes to the
 * position definition so its limits follow the travel and rotation modes.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveToActor : StoppableFunctionActor
    {
        /// <summary>
        /// The position definition is kept in a field so UpdateSettings can reset its limits.
        /// </summary>
        private SetPositionFunction _setPositionFunction;
        public override string LongDescription
        {
            get
            {
                string environment;
                string str = "If a Rotational Stage is fitted, then the limits are defined by the Rotation Mode.";
                environment = System.Environment.NewLine;
                return string.Concat("This function will move the Motor to the specified position." + environment, str);
            }
        }

        public MoveToActor(IGenericDeviceCLI device) : base(device, "Move the Motor to the specified position.")
        {
            base.AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            base.AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);
            this._setPositionFunction = new SetPositionFunction(device, "Position", "Target Position");
            base.FunctionDefinitions = new System.Collections.Generic.List<FunctionParameterDefinition>();
            base.FunctionDefinitions.Add(this._setPositionFunction);
        }

        /// <summary>
        /// Returns 0 without logging when the device is not a GenericAdvancedMotorCLI. Otherwise it
        /// stores the stop id in _stopID.
        /// </summary>
        public override ulong Stop(ISequenceLogger sequenceLogger, System.Action<ulong> callback)
        {
            ulong num;
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
            if (genericAdvancedMotorCLI == null)
            {
                return (ulong)0;
            }
            sequenceLogger.LogDeviceEntry(genericAdvancedMotorCLI.DeviceID, "Stopped", null);
            num = genericAdvancedMotorCLI.Stop(callback);
            this._stopID = num;
            return num;
        }

        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, System.Action<ulong> callback)
        {
            ulong num;
            GenericAdvancedMotorCLI genericAdvancedMotorCLI = this._device as GenericAdvancedMotorCLI;
            MoveToFunctionParameters functionParameter = @params as MoveToFunctionParameters;
            // A wrong device or parameter type is recorded with diagnostic code 1040 and the
            // method returns 0.
            if (genericAdvancedMotorCLI == null || functionParameter == null)
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null, null);
                return (ulong)0;
            }
            sequenceLogger.LogDeviceEntry(genericAdvancedMotorCLI.DeviceID, "Move Absolute", functionParameter.CreateCollection());
            // The conversion runs outside the try block, so only a DeviceException from the move
            // itself is caught and forwarded.
            int position = genericAdvancedMotorCLI.UnitConverter.RealToDeviceUnit(functionParameter.Position, DeviceUnitConverter.UnitType.Length, false);
            try
            {
                num = genericAdvancedMotorCLI.MoveTo_DeviceUnit(position, callback);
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

        public override FunctionParameters CreateParameter()
        {
            // Always starts at Position 0; device settings are not consulted here.
            return new MoveToFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            return MoveToFunctionParameters.Verify(@params, this._device, this._deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, System.Nullable<DeviceSettingsSectionIDs> settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            if (!this.UsesSettingsID(settingsID))
            {
                return;
            }
            // Only MotorDeviceSettings carries the physical and rotation data the position
            // definition reads, so other settings types are skipped.
            if (deviceSettings as MotorDeviceSettings != null)
            {
                this._setPositionFunction.UpdateSettings(deviceSettings as MotorDeviceSettings);
            }
        }
    }
}
