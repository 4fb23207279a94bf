/*
 * Runs a single-step jog on an advanced motor as a stoppable sequence step. The step size,
 * velocity, acceleration, stop mode and direction come from a JogExtFunctionParameters object.
 * Invoke converts the real-unit values to device units, saves the motor's current jog parameters
 * into that object, writes the new ones, then starts the jog and keeps the returned command ID.
 * PostStepInvoke runs after the step and, when reset is requested, writes the saved parameters
 * back, so it relies on Invoke having filled ParameterStore first. UpdateSettings keeps the step
 * size, velocity and acceleration definitions in line with the motor settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class JogExtActor : StoppableFunctionActor
    {
        /// <summary>
        /// These three definitions are kept as fields, unlike direction, stop mode and reset, so
        /// that UpdateSettings can refresh them when motor settings change.
        /// </summary>
        private SetStepSizeFunction _setStepSizeFunction;
        private SetMaxVelocityFunction _setMaxVelocityFunction;
        private SetAccelerationFunction _setAccelerationFunction;

        public override string LongDescription
        {
            get { return "This function will Jog the Motor in the defined direction using the supplied parameters."; }
        }

        public JogExtActor(IGenericDeviceCLI device)
            : base(device, "Jog the Motor using the supplied parameters.")
        {
            // Registers the physical and rotation settings sections that this actor depends on.
            AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);


            _setStepSizeFunction = new SetStepSizeFunction(device, "Step Size", "The size of the jog step to be performed");
            _setMaxVelocityFunction = new SetMaxVelocityFunction("Maximum Velocity", "The Maximum Velocity for the jog");
            _setAccelerationFunction = new SetAccelerationFunction("Acceleration", "The Acceleration for the jog");

            // List order sets the order of the parameter definitions. The step size, velocity and
            // acceleration entries are the same instances held in the fields.
            FunctionDefinitions = new List<FunctionParameterDefinition>
                                      {
                                          new SetDirectionFunction("Jog Direction", "The direction in which the jog will move"),
                                          _setStepSizeFunction,
                                          _setMaxVelocityFunction,
                                          _setAccelerationFunction,
                                          new SetStopModeFunction("Stop Mode", "The active Stop Mode"),
                                          new SetResetFunction("Restore Parameters", "Restore original parameters on completion")
                                      };

        }

        /// <summary>
        /// Issues a stop only when the device is an advanced motor. Otherwise nothing is logged and
        /// 0 is returned in place of a stop ID.
        /// </summary>
        public override ulong Stop(ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            GenericAdvancedMotorCLI motor = _device as GenericAdvancedMotorCLI;
            if (motor != null)
            {
                string message = "Stopped";
                sequenceLogger.LogDeviceEntry(motor.DeviceID, message, null);

                // The callback goes straight to the motor, and the ID it returns is kept in
                // _stopID as well as returned.
                ulong stopID = motor.Stop(callback);
                _stopID = stopID;
                return stopID;
            }
            return 0;
        }

        /// <summary>
        /// Returns the motor's jog command ID, or 0 when the device or parameters are of the wrong
        /// type or either device call throws a DeviceException.
        /// </summary>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            GenericAdvancedMotorCLI motor = _device as GenericAdvancedMotorCLI;
            JogExtFunctionParameters jogParams = @params as JogExtFunctionParameters;

            if (motor != null && jogParams != null)
            {

                Dictionary<string, object> dict = jogParams.CreateCollection();
                sequenceLogger.LogDeviceEntry(motor.DeviceID, "Jog", dict);

                JogParameters_DeviceUnit jogP = new JogParameters_DeviceUnit();
                // Each jog is configured as a single step, and minimum velocity is fixed at 0
                // below.
                jogP.JogMode = JogParametersBase.JogModes.SingleStep;
                jogP.StopMode = jogParams.StopMode;
                // Step size, acceleration and velocity are converted from real units to device
                // units with false as the last argument, whereas SetVelocityParamsActor passes
                // true.
                jogP.StepSize = motor.UnitConverter.RealToDeviceUnit(jogParams.StepSize, DeviceUnitConverter.UnitType.Length, false);
                jogP.VelocityParams.Acceleration = motor.UnitConverter.RealToDeviceUnit(jogParams.Acceleration, DeviceUnitConverter.UnitType.Acceleration, false);
                jogP.VelocityParams.MaxVelocity = motor.UnitConverter.RealToDeviceUnit(jogParams.MaxVelocity, DeviceUnitConverter.UnitType.Velocity, false);
                jogP.VelocityParams.MinVelocity = 0;

                try
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(motor.DeviceID, "Set jog parameters", jogParams.CreateCollection());

                    // get the parameter store for reset purposes
                    jogParams.ParameterStore = motor.GetJogParams_DeviceUnit();
                    // The old parameters are read before the new ones are written, which lets
                    // PostStepInvoke restore them. Swapping the two calls would save the values
                    // just written instead.
                    motor.SetJogParams_DeviceUnit(jogP);
                    // Waits 100 ms after writing the jog parameters before the jog command in the
                    // next block is sent.
                    Thread.Sleep(100);
                }
                catch (DeviceException e)
                {
                    // A failure while setting parameters goes to the event log rather than the
                    // sequence log, and no jog is started.
                    e.LogException();
                    motor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return 0;
                }


                try
                {
                    EventLogManager.DefaultLogger.RecordDiagnostic(motor.DeviceID, "Jog", jogParams.CreateCollection());
                    // The jog ID is stored in _commandID and also returned to the caller.
                    ulong id = motor.MoveJog(jogParams.Direction, callback);
                    _commandID = id;
                    return id;
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(motor.DeviceID, "Sequence Error", e);
                    motor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return 0;
                }


            }
            // Reached when the device is not an advanced motor or the parameters are not
            // JogExtFunctionParameters.
            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return 0;

        }

        /// <summary>
        /// Returns true when no reset is needed or the restore succeeds, and false for wrong types
        /// or a device error.
        /// </summary>
        public override Boolean PostStepInvoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            GenericAdvancedMotorCLI motor = _device as GenericAdvancedMotorCLI;
            JogExtFunctionParameters jogParams = @params as JogExtFunctionParameters;
            if (motor != null && jogParams != null)
            {

                try
                {
                    // If Invoke never got as far as reading the parameters, ParameterStore stays
                    // unset and no restore is attempted.
                    if (jogParams.Reset && jogParams.ParameterStore != null)
                    {
                        Dictionary<string, object> dict = jogParams.CreateCollection();
                        sequenceLogger.LogDeviceEntry(motor.DeviceID, "Reset jog parameters", dict);
                        motor.SetJogParams_DeviceUnit(jogParams.ParameterStore);
                    }
                    return true;
                }
                catch (DeviceException e)
                {
                    string _Message_SequenceError = "Sequence Error";
                    sequenceLogger.LogError(motor.DeviceID, _Message_SequenceError, e);
                    motor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return false;
                }
               
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return false;
        }

        /// <summary>
        /// Uses the device's jog settings as defaults when motor settings are loaded, otherwise the
        /// parameterless defaults.
        /// </summary>
        public override FunctionParameters CreateParameter()
        {
            MotorDeviceSettings settings = _deviceSettings as MotorDeviceSettings;
            if (settings != null)
            {
                return new JogExtFunctionParameters(settings.Jog);
            }
            return new JogExtFunctionParameters();
        }

        public override Boolean VerifyParameters(FunctionParameters @params)
        {
            return JogExtFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            // Refreshes the three definitions held in fields, but only when UsesSettingsID accepts
            // the section and the settings are motor settings.
            if (UsesSettingsID(settingsID))
            {
                MotorDeviceSettings motorDeviceSettings = deviceSettings as MotorDeviceSettings;
                if (motorDeviceSettings != null)
                {
                    _setStepSizeFunction.UpdateSettings(motorDeviceSettings);
                    _setMaxVelocityFunction.UpdateSettings(motorDeviceSettings);
                    _setAccelerationFunction.UpdateSettings(motorDeviceSettings);
                }
            }
        }
    }
}
