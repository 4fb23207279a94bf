/*
 * Provides the parameters and the actor for starting a continuous move of an advanced motor in a
 * chosen direction. MoveContinuousExtFunctionParameters adds a direction, defaulting to forward,
 * to the velocity parameters and carries it through cloning and the dictionary form.
 * MoveContinuousExtActor first lets SetVelocityParamsActor write velocity and acceleration to the
 * device, waits 100 ms, then starts the move only when the stage travels in rotational units. The
 * actor starts disabled, and UpdateSettings enables it only when rotation settings exist with a
 * mode other than linear range. The move is left running and must be stopped separately.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveContinuousExtFunctionParameters : SetVelocityParsFunctionParameters, ISetDirectionFunction
    {
        /// <summary>
        /// Backing field for Direction. An enum field starts at its zero value, so every
        /// constructor assigns a direction explicitly.
        /// </summary>
        private MotorDirection _direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveContinuousExtFunctionParameters"/> class.
        /// </summary>
        /// <param name="controlSettings"> </param>
        public MoveContinuousExtFunctionParameters(ControlSettings controlSettings)
            : base(controlSettings)
        {

            this.Direction = MotorDirection.Forward;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="MoveContinuousExtFunctionParameters"/> class.
        /// </summary>
        /// <param name="functionActor"> The parameters to copy. </param>
        public MoveContinuousExtFunctionParameters(MoveContinuousExtFunctionParameters functionActor)
            : base((SetVelocityParsFunctionParameters)functionActor)
        {
            this.Direction = functionActor.Direction;

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MoveContinuousExtFunctionParameters"/> class.
        /// </summary>
        public MoveContinuousExtFunctionParameters()
        {
            Direction = MotorDirection.Forward;
        }

        /// <summary>
        /// Accepts only parameters that pass the base velocity range check and whose direction is
        /// exactly Forward or Backward. An enum variable can hold integers outside its named
        /// members, so this test is still needed.
        /// </summary>
        public static Boolean Verify(FunctionParameters functionParameters,
                                IGenericDeviceCLI device,
                                MotorDeviceSettings settings)
        {
            if (!SetVelocityParsFunctionParameters.Verify(functionParameters, device, settings))
            {
                return false;
            }

            // The base check only required the velocity type, so this cast rejects parameters that
            // lack a direction.
            MoveContinuousExtFunctionParameters moveParameters = functionParameters as MoveContinuousExtFunctionParameters;

            if (moveParameters == null)
            {
                return false;
            }

            if (moveParameters.Direction != MotorDirection.Forward && moveParameters.Direction != MotorDirection.Backward)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets or sets the motor's direction of travel.
        /// </summary>
        /// <value> The <see cref="MotorDirection">Direction</see>. </value>
        public virtual MotorDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public override Boolean PopulateFromCollection(Dictionary<String, Object> parameters)
        {
            base.PopulateFromCollection(parameters);
            // Direction is read under the same key that CreateCollection writes, with Forward as
            // the fallback.
            this.Direction = this.ReadAndCheckEnum(parameters, "Direction", MotorDirection.Forward);

            return true;
        }

        public override Dictionary<String, Object> CreateCollection()
        {
            Dictionary<string, object> dictionary = base.CreateCollection();
            // Stored as an integer, so the entry round-trips through PopulateFromCollection.
            dictionary.Add("Direction", (Int32)(this.Direction));
            return dictionary;
        }

        /// <summary>
        /// Creates a new MoveContinuousExtFunctionParameters instance constructed from the current instance.
        /// </summary>
        /// <returns></returns>
        public override FunctionParameters Clone()
        {
            return new MoveContinuousExtFunctionParameters(this);
        }
    }


    public class MoveContinuousExtActor : SetVelocityParamsActor
    {
        public override string LongDescription
        {
            get { return "This function will move the Motor in a continuous motion using the supplied parameters." + Environment.NewLine + "Use the Stop function to stop the motor." + Environment.NewLine + "This function is only available if a Rotational Stage is fitted."; }
        }

        public MoveContinuousExtActor(IGenericDeviceCLI device)
            : base(device)
        {
            // Replaces the description set by the base constructor.
            Description = "Move the Motor in a continuous motion.";

            AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);


            // Stays disabled until UpdateSettings finds rotation settings that permit continuous
            // moves.
            Enabled = false;
            // Inserted at index 0 so that direction comes before the acceleration and velocity
            // definitions added by the base constructor.
            FunctionDefinitions.Insert(0, new SetDirectionFunction("Move direction", "The direction in which to move"));
        }
        /// <summary>
        /// Runs in two phases. The base first writes velocity and acceleration to the device, and
        /// if that fails the step ends without moving. The parameters must therefore be
        /// MoveContinuousExtFunctionParameters to get past the second cast.
        /// </summary>
        public override Boolean Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            if (!base.Invoke(@params, sequenceLogger))
            {
                return false;
            }

            // Waits 100 ms between writing the velocity settings and sending the move.
            Thread.Sleep(100);

            GenericAdvancedMotorCLI motor = _device as GenericAdvancedMotorCLI;
            MoveContinuousExtFunctionParameters moveParams = @params as MoveContinuousExtFunctionParameters;

            if (motor != null && moveParams != null)
            {
                Dictionary<string, object> dict = moveParams.CreateCollection();
                String message = "Move Continuous";

                sequenceLogger.LogDeviceEntry(motor.DeviceID, message, dict);
                // Enabled follows the settings, but this runtime check uses the motor's current
                // travel mode. A non-rotational stage gets a sequence warning under its serial
                // number, and no move is made.
                if (motor.AdvancedMotorLimits.TravelMode != AdvancedMotorLimits.ControlUnits.RotationalUnits)
                {
                    String warningMessage = "Cannot use MoveContinuous on non rotational stage";
                    String source = "Sequence warning";
                    sequenceLogger.LogWarning(motor.SerialNo, source, warningMessage, null);
                    return false;
                }

                try
                {
                    // Returns as soon as the move is issued, and the motor keeps moving until
                    // stopped.
                    motor.MoveContinuous(moveParams.Direction);
                    return true;
                }
                catch (DeviceException e)
                {
                    String errorMessage = "Sequence Error";
                    sequenceLogger.LogError(motor.DeviceID, errorMessage, e);
                    motor.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    return false;
                }

            }

            EventLogManager.DefaultLogger.RecordDiagnostic(EventLogger.LogFilterID.Warning, "Invalid Device");
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            MotorDeviceSettings settings = _deviceSettings as MotorDeviceSettings;
            if (settings != null)
            {
                // Velocity defaults come from the control settings section, and direction starts
                // as Forward.
                return new MoveContinuousExtFunctionParameters(settings.Control);
            }
            return new MoveContinuousExtFunctionParameters();
        }

        public override Boolean VerifyParameters(FunctionParameters @params)
        {
            return MoveContinuousExtFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            if (UsesSettingsID(settingsID))
            {
                // Resets to disabled first, so settings that are not motor settings or lack a
                // rotation section leave the actor off.
                Enabled = false;

                MotorDeviceSettings motorDeviceSettings = deviceSettings as MotorDeviceSettings;

                if (motorDeviceSettings != null)
                {
                    RotationSettings rotSettings = motorDeviceSettings.Rotation;
                    if (rotSettings != null)
                    {
                        // Any rotation mode other than LinearRange enables the actor, and the byte
                        // only carries that test result.
                        Byte valueEnabled = (rotSettings.RotationMode == RotationSettings.RotationModes.LinearRange) ? (Byte)0 : (Byte)1;
                        Enabled = (valueEnabled != (Byte)0);
                    }
                }

            }
        }
    }
}
