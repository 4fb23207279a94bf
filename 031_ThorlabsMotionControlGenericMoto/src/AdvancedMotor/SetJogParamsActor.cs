/*
 * Sets the jog parameters used by later jog commands. SetJogParsFunctionParameters holds step
 * size, stop mode, maximum velocity and acceleration in real units, and it can be checked, cloned
 * and round-tripped through a string-keyed collection. SetJogParamsActor builds these parameters
 * from the device's jog settings and exposes them through four field definitions. It keeps each
 * definition's range in step with the physical and jog settings. When invoked, it converts the
 * values to device units and sends them to a GenericAdvancedMotorCLI as a single-step jog.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using System.Runtime.InteropServices;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;


namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    /// Each value is reached by field definitions through its own interface, so a definition only
    /// sees the one property it edits.
    /// </summary>
    public class SetJogParsFunctionParameters : FunctionParameters, ISetAccelerationFunction, ISetMaxVelocityFunction, ISetStepSizeFunction, ISetStopModeFunction
    {
        private decimal _maxVelocity;
        private decimal _acceleration;
        private decimal _stepSize;
        private JogParametersBase.StopModes _stopMode;

        public SetJogParsFunctionParameters(JogSettings jogSettings)
        {
            // With null settings every field keeps its default, so StepSize is zero and Verify
            // rejects the instance.
            if (jogSettings != null)
            {
                _stopMode = jogSettings.JogStopMode;
                _stepSize = jogSettings.JogStepSize;
                _maxVelocity = jogSettings.JogMaxVel;
                _acceleration = jogSettings.JogAccn;
            }
        }
        public SetJogParsFunctionParameters(SetJogParsFunctionParameters functionActor)
        {
            this.StepSize = functionActor.StepSize;
            this.StopMode = functionActor.StopMode;
            this.Acceleration = functionActor.Acceleration;
            this.MaxVelocity = functionActor.MaxVelocity;
        }

        /// <summary>
        /// Leaves every field at its default; StepSize starts at zero.
        /// </summary>
        public SetJogParsFunctionParameters() { }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device, MotorDeviceSettings settings)
        {
            // Step size must be greater than zero while velocity and acceleration may be zero.
            int accnMinGuard = 0, stepMinGuard = 0;
            SetJogParsFunctionParameters setStepSizeFunctionParameters = functionParameters as SetJogParsFunctionParameters;
            GenericAdvancedMotorCLI advMotor = device as GenericAdvancedMotorCLI;

            // The stop mode must be Immediate or Profiled; any other integer cast to the enum
            // fails.
            if ((setStepSizeFunctionParameters != null) && (advMotor != null) && (settings != null))
            {
                // Every bound except the step size minimum is inclusive; e.g. with MaxVelUnit 2.4, a velocity of 2.4 passes and
                // 2.5 fails.
                return ((setStepSizeFunctionParameters.Acceleration >= accnMinGuard) && (setStepSizeFunctionParameters.Acceleration <= settings.Physical.MaxAccnUnit)
                    && (setStepSizeFunctionParameters.MaxVelocity >= accnMinGuard) && (setStepSizeFunctionParameters.MaxVelocity <= settings.Physical.MaxVelUnit)
                    && (setStepSizeFunctionParameters.StepSize > stepMinGuard) && (setStepSizeFunctionParameters.StepSize <= advMotor.MotorPositionLimits.MaxValue)
                    && ((setStepSizeFunctionParameters.StopMode == JogParametersBase.StopModes.Immediate) ||
                    (setStepSizeFunctionParameters.StopMode == JogParametersBase.StopModes.Profiled)));
            }
            else
            {
                return false;
            }
        }

        public virtual decimal StepSize
        {
            get { return _stepSize; }
            set { _stepSize = value; }
        }

        public virtual JogParametersBase.StopModes StopMode
        {
            get { return _stopMode; }
            set { _stopMode = value; }
        }

        public virtual decimal MaxVelocity
        {
            get { return _maxVelocity; }
            set { _maxVelocity = value; }
        }

        public virtual decimal Acceleration
        {
            get { return _acceleration; }
            set { _acceleration = value; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            double minGuard = 0.1;
            int accelMinGuard = 0;

            this._stepSize = this.ReadParameter(parameters, "StepSize", (decimal)minGuard);
            this._stopMode = ReadAndCheckEnum(parameters, "StopMode", JogParametersBase.StopModes.Profiled);
            this._maxVelocity = ReadParameter(parameters, "MaxVelocity", (decimal)accelMinGuard);
            this._acceleration = ReadParameter(parameters, "Acceleration", (decimal)accelMinGuard);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add("JogMode", JogParametersBase.JogModes.SingleStep);
            parameters.Add("StepSize", this._stepSize);
            parameters.Add("StopMode", this._stopMode);
            parameters.Add("MaxVelocity", this._maxVelocity);
            parameters.Add("Acceleration", this._acceleration);
            return parameters;
        }

        public override string GetDetails(Dictionary<string, string> units)
        {
            string unitString = "";
            if ((units != null) && units.ContainsKey("Step Size"))
            {
                unitString = units["Step Size"];
            }

            return string.Format("{0} {1}", this.StepSize, unitString);
        }

        public override FunctionParameters Clone()
        {
            return new SetJogParsFunctionParameters(this);
        }
    }

    /// <summary>
    /// The three numeric definitions are kept in fields because UpdateSettings must reset their
    /// ranges. The stop mode definition is not kept, because its choices are fixed when it is
    /// built.
    /// </summary>
    public class SetJogParamsActor : FunctionActor
    {
        private SetStepSizeFunction _setStepSizeFunction;
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;

        public override string LongDescription
        {
            get
            {
                string endl = Environment.NewLine;
                return "This function will set the parameters for a Jog command." + endl +
                    "Step Size: distance to jog," + endl
                + "Velocity: The maximum velocity for subsequent jogs," + endl +
                "Acceleration: The acceleration for subsequent jogs.";
            }
        }

        /// <summary>
        /// Registering the physical and jog sections is what lets UpdateSettings react when either
        /// of them changes.
        /// </summary>
        public SetJogParamsActor(IGenericDeviceCLI device)
            : base(device, "Set the Jog Parameters for subsequent Jog commands.", FunctionActorTypes.DeviceCmd)
        {
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.JogSettings);
            _setStepSizeFunction = new SetStepSizeFunction(device, "Step Size", "The size of step to be performed");
            _setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the jog");
            _setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the jog");
            this.FunctionDefinitions = new List<FunctionParameterDefinition>();
            this.FunctionDefinitions.Add(_setStepSizeFunction);
            this.FunctionDefinitions.Add(_setMaxVelocityFunction);
            this.FunctionDefinitions.Add(_setAccelerationFunction);
            this.FunctionDefinitions.Add(new SetStopModeFunction("Stop Mode", "The active Stop Mode"));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            GenericAdvancedMotorCLI advMotor = _device as GenericAdvancedMotorCLI;
            SetJogParsFunctionParameters setJogParams = @params as SetJogParsFunctionParameters;
            if ((advMotor != null) && (setJogParams != null))
            {
                // populate for logging
                Dictionary<string, object> parameters = setJogParams.CreateCollection();
                sequenceLogger.LogDeviceEntry(advMotor.DeviceID, "Set Jog Parameters", parameters);

                JogParameters_DeviceUnit jogParam = new JogParameters_DeviceUnit();
                // The jog mode is forced to single step and MinVelocity to zero whatever the
                // caller supplied.
                jogParam.JogMode = JogParametersBase.JogModes.SingleStep;
                jogParam.StopMode = setJogParams.StopMode;
                decimal stepSize = setJogParams.StepSize;
                jogParam.StepSize = advMotor.UnitConverter.RealToDeviceUnit(stepSize);

                decimal acceleration = setJogParams.Acceleration;
                jogParam.VelocityParams.Acceleration = advMotor.UnitConverter.RealToDeviceUnit(acceleration, DeviceUnitConverter.UnitType.Acceleration);

                decimal maxVelocity = setJogParams.MaxVelocity;
                jogParam.VelocityParams.MaxVelocity = advMotor.UnitConverter.RealToDeviceUnit(maxVelocity, DeviceUnitConverter.UnitType.Velocity);
                jogParam.VelocityParams.MinVelocity = 0;

                try
                {
                    advMotor.SetJogParams_DeviceUnit(jogParam);
                    return true;
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(advMotor.DeviceID, "Sequence Error", e);
                    advMotor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                }
                return false;
            }
            else
            {
                // With the wrong device or parameter type only a diagnostic warning is recorded;
                // nothing goes to the sequence logger.
                EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            }
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            MotorDeviceSettings motorSettings = this._deviceSettings as MotorDeviceSettings;
            if (motorSettings != null)
            {
                return new SetJogParsFunctionParameters(motorSettings.Jog);
            }
            return new SetJogParsFunctionParameters();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool VerifyParameters(FunctionParameters @params)
        {
            // Settings that are not MotorDeviceSettings become null here, so Verify returns false.
            return SetJogParsFunctionParameters.Verify(@params, _device, this._deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            if (this.UsesSettingsID(settingsID))
            {
                MotorDeviceSettings motorSettings = deviceSettings as MotorDeviceSettings;
                if (motorSettings != null)
                {
                    _setStepSizeFunction.UpdateSettings(motorSettings);
                    _setMaxVelocityFunction.UpdateSettings(motorSettings);
                    _setAccelerationFunction.UpdateSettings(motorSettings);
                }
            }
        }
    }
}
