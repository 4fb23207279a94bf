/*
 * Holds the maximum velocity and acceleration used by later moves and writes them to an advanced
 * motor as a sequence step. SetVelocityParsFunctionParameters carries the two values in real
 * units, takes defaults from control settings, checks them against the physical limits, and
 * converts to and from a dictionary keyed "MaxVelocity" and "Acceleration". SetVelocityParamsActor
 * converts the values to device units and sets them on the motor with a minimum velocity of 0.
 * MoveContinuousExtActor and its parameters derive from these classes and build on their Invoke,
 * Verify and UpdateSettings.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class SetVelocityParsFunctionParameters : FunctionParameters, ISetAccelerationFunction, ISetMaxVelocityFunction
    {
        private Decimal _maxVelocity;
        private Decimal _acceleration;

        /// <summary>
        /// With null settings, both values stay at their field default of zero.
        /// </summary>
        public SetVelocityParsFunctionParameters(ControlSettings controlSettings)
        {
            if (controlSettings != null)
            {
                this.MaxVelocity = controlSettings.DefMaxVel;
                this.Acceleration = controlSettings.DefAccn;
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, which zeroes both values, before copying; a
        /// null argument throws on the first property read.
        /// </summary>
        public SetVelocityParsFunctionParameters(SetVelocityParsFunctionParameters functionParameters)
            : this()
        {
            this.MaxVelocity = functionParameters.MaxVelocity;
            this.Acceleration = functionParameters.Acceleration;
        }

        public SetVelocityParsFunctionParameters()
        {
            this._acceleration = (Decimal)0;
            this._maxVelocity = (Decimal)0;
        }

        /// <summary>
        /// Valid only when both values lie in closed ranges from 0 up to the physical limits. For
        /// example, with MaxVelUnit 2.0 a MaxVelocity of 2.0 passes and 2.01 fails. Missing
        /// settings or the wrong parameter type also fail.
        /// </summary>
        public static Boolean Verify(FunctionParameters functionParameters,
                                     IGenericDeviceCLI device,
                                     MotorDeviceSettings settings)
        {
            SetVelocityParsFunctionParameters velocityParameters = functionParameters as SetVelocityParsFunctionParameters;
            if (velocityParameters != null && settings != null)
            {
                return velocityParameters.Acceleration >= (Decimal)0 &&
                       velocityParameters.Acceleration <= settings.Physical.MaxAccnUnit
                       && velocityParameters.MaxVelocity >= (Decimal)0 && velocityParameters.MaxVelocity <= settings.Physical.MaxVelUnit;
            }
            return false;
        }

        #region Public Interface

        public virtual Decimal MaxVelocity
        {
            get { return this._maxVelocity; }
            set { this._maxVelocity = value; }
        }

        public virtual Decimal Acceleration
        {
            get { return this._acceleration; }
            set { this._acceleration = value; }
        }

        #endregion

        public override Boolean PopulateFromCollection(Dictionary<String, Object> parameters)
        {
            // Missing keys fall back to 0, which Verify accepts, and the method returns true in
            // every case.
            this.MaxVelocity = this.ReadParameter(parameters, "MaxVelocity", (Decimal)0);
            this.Acceleration = this.ReadParameter(parameters, "Acceleration", (Decimal)0);
            return true;
        }

        public override Dictionary<String, Object> CreateCollection()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // Writes the backing fields directly, so overrides of the virtual properties are not
            // seen here.
            dictionary.Add("MaxVelocity", _maxVelocity);
            dictionary.Add("Acceleration", _acceleration);
            return dictionary;
        }

        /// <summary>
        /// Describes only the maximum velocity. For example, 5 with units "mm/s" gives "5 mm/s",
        /// and with no matching units entry the text ends in a space.
        /// </summary>
        public override String GetDetails(Dictionary<String, String> units)
        {
            String units2 = "";
            if (units != null && units.ContainsKey("Maximum Velocity"))
            {
                units2 = units["Maximum Velocity"];
            }

            return String.Format("{0} {1}", _maxVelocity, units2);
        }

        /// <summary>
        /// Subclasses override this, and MoveContinuousExtFunctionParameters returns its own type
        /// so that the direction is kept.
        /// </summary>
        public override FunctionParameters Clone()
        {
            return new SetVelocityParsFunctionParameters(this);
        }
    }


    public class SetVelocityParamsActor : FunctionActor
    {
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;

        public override string LongDescription
        {
            get { return "This function will set the parameters for all Move commands." + Environment.NewLine + "Velocity: The maximum velocity for subsequent moves," + Environment.NewLine + "Acceleration: The acceleration for subsequent moves."; }
        }

        /// <summary>
        /// Registered as a device command, with definitions listed as acceleration then velocity.
        /// </summary>
        public SetVelocityParamsActor(IGenericDeviceCLI device)
            : base(device, "Set the Velocity for subsequent Move commands.", FunctionActorTypes.DeviceCmd)
        {
            AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);

            _setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the move");
            _setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the move");

            FunctionDefinitions = new List<FunctionParameterDefinition>();
            FunctionDefinitions.Add(_setAccelerationFunction);
            FunctionDefinitions.Add(_setMaxVelocityFunction);

        }

        /// <summary>
        /// Returns true only when the device accepts the new velocity parameters. Wrong device or
        /// parameter types are recorded as an invalid device.
        /// </summary>
        public override Boolean Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            GenericAdvancedMotorCLI motor = _device as GenericAdvancedMotorCLI;
            SetVelocityParsFunctionParameters velocityParams = @params as SetVelocityParsFunctionParameters;
            if (motor != null && velocityParams != null)
            {
                sequenceLogger.LogDeviceEntry(motor.DeviceID, "Set Velocity Parameters", velocityParams.CreateCollection());
                VelocityParameters_DeviceUnit settings = new VelocityParameters_DeviceUnit();
                // Converted to device units with true as the last argument, unlike the jog path,
                // which passes false.
                settings.Acceleration = motor.UnitConverter.RealToDeviceUnit(velocityParams.Acceleration, DeviceUnitConverter.UnitType.Acceleration, true);
                settings.MaxVelocity = motor.UnitConverter.RealToDeviceUnit(velocityParams.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, true);
                // Minimum velocity is always written as 0.
                settings.MinVelocity = 0;

                try
                {
                    motor.SetVelocityParams_DeviceUnit(settings);
                    return true;
                }
                catch (DeviceException e)
                {
                    String _Message_SequenceError = "Sequence Error";
                    sequenceLogger.LogError(motor.DeviceID, _Message_SequenceError, e);
                    motor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return false;
                }
            }

            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return false;
        }

        /// <summary>
        /// Defaults come from the control settings section when motor settings are loaded;
        /// otherwise both values are zero.
        /// </summary>
        public override FunctionParameters CreateParameter()
        {
            MotorDeviceSettings settings = _deviceSettings as MotorDeviceSettings;
            if (settings != null)
            {
                return new SetVelocityParsFunctionParameters(settings.Control);
            }
            return new SetVelocityParsFunctionParameters();
        }

        public override Boolean VerifyParameters(FunctionParameters @params)
        {
            return SetVelocityParsFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            // Refreshes the two held definitions when the section applies and the settings are
            // motor settings. MoveContinuousExtActor calls this first and then sets its own
            // enabled state.
            if (UsesSettingsID(settingsID))
            {
                MotorDeviceSettings motorDeviceSettings = deviceSettings as MotorDeviceSettings;
                if (motorDeviceSettings != null)
                {

                    _setMaxVelocityFunction.UpdateSettings(motorDeviceSettings);
                    _setAccelerationFunction.UpdateSettings(motorDeviceSettings);

                }
            }
        }
    }
}
