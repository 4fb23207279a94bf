/*
 * Exposes continuous motion of an advanced motor as a sequence function. It is enabled only when
 * the device's rotation settings are in a mode other than LinearRange. UpdateSettings re-evaluates
 * that flag whenever UsesSettingsID accepts the incoming section, and Invoke also refuses to move
 * unless the limits report rotational travel units. Unlike the jog and relative move actors,
 * Invoke returns a Boolean rather than a command ID and takes no completion callback. The class
 * does not override Stop, so the motion is ended through a separate stop function.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveContinuousActor : FunctionActor
    {

        #region Constructors

        public override string LongDescription
        {
            get
            {
                string operationDescription = "This function will move the Motor in a continuous motion."
                                              + Environment.NewLine;

                string contextComment = "Use the Stop function to stop the motor.";

                string contextComment2 = "This function is only available if a Rotational Stage is fitted.";
                return operationDescription + contextComment + Environment.NewLine + contextComment2;
            }
        }
    

        /// <summary>
        /// Registers the physical and rotation settings sections. The actor starts disabled, so the
        /// function stays unavailable until UpdateSettings sees rotation settings that allow it.
        /// </summary>
        public MoveContinuousActor(IGenericDeviceCLI device) :
            base(device, "Move the Motor in a continuous motion.", FunctionActorTypes.DeviceCmd)
        {

            AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);

            Enabled = false;

            FunctionDefinitions = new List<FunctionParameterDefinition>();

            FunctionDefinitions.Add(new SetDirectionFunction("Move direction", "The direction of the move"));

        }

        #endregion

        #region Implementation of IGenericFunctionActor

    

        public override Boolean Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            var device = _device as GenericAdvancedMotorCLI;
            var parameters = @params as MoveContinuousFunctionParameters;
            
            if (device != null && parameters != null)
            {
                // This is a second guard, separate from Enabled: the live limits must report
                // rotational units. Otherwise a warning keyed by serial number is logged and false
                // is returned without moving.
                if (device.AdvancedMotorLimits.TravelMode != AdvancedMotorLimits.ControlUnits.RotationalUnits)
                {
                    sequenceLogger.LogWarning(device.SerialNo, "Sequence warning", "Cannot use MoveContinuous on non rotational stage");
                    return false;

                }
                try{
                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Move Continuous");

                    // Only starts the motion. True is returned once MoveContinuous returns without
                    // throwing, and there is no command ID to track.
                    device.MoveContinuous(parameters.Direction);
                    return true;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
            }
            // Reached for a device or parameters of the wrong type, including null parameters.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");

            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new MoveContinuousFunctionParameters();
        }


        #endregion

        #region Overrides of FunctionActor

        public override bool VerifyParameters(FunctionParameters @params)
        {

            return MoveContinuousFunctionParameters.Verify(@params, _device);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            if (UsesSettingsID(settingsID))
            {
                 // Resets to disabled first, so settings that are not MotorDeviceSettings, or a
                 // null Rotation section, leave the function unavailable.
                 Enabled = false;
                var settings = deviceSettings as MotorDeviceSettings;
                if (settings != null)
                {
                    RotationSettings rotationsettings = settings.Rotation;
                    if (rotationsettings != null)
                    {
                       // LinearRange maps to 0 and any other rotation mode maps to 1, so Enabled
                       // is true only for modes other than LinearRange. For example, a stage set
                       // to LinearRange gives mode 0 and Enabled false.
                       byte mode = (rotationsettings.RotationMode == RotationSettings.RotationModes.LinearRange) ? (byte)0 : (byte)1;
                        Enabled =  mode != 0;
                    }
                }
            }
        }

        #endregion
    }
}
