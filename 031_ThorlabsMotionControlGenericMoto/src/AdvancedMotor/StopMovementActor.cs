/*
 * Provides a function actor that halts a continuous move on an advanced motor.
 * StopMoveFunctionParameters carries no data, so verifying it is only a type check. Invoke and
 * Stop both call the device's Stop with the caller's callback and return the asynchronous command
 * ID, which they store in _commandID and _stopID respectively. Each returns 0 when the device is
 * not a GenericAdvancedMotorCLI; Invoke also returns 0 when the device call throws. The actor
 * starts disabled, and UpdateSettings enables it only for motors whose rotation mode is not
 * LinearRange.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class StopMoveFunctionParameters : FunctionParameters, IFunctionParameters
    {

        public StopMoveFunctionParameters ()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            StopMoveFunctionParameters localFP = functionParameters as StopMoveFunctionParameters;
            
            // A null argument or any other parameter type fails.
            return (localFP != null);
        }

        public override FunctionParameters Clone()
        {
            // There is no state to copy, so a clone is just a new empty instance.
            return new StopMoveFunctionParameters();
        }
    }
    public class StopMoveActor : StoppableFunctionActor
    {
        public override string LongDescription
        { get {
                string message = "This function is only available if a Rotational Stage is fitted.";
                return "This function will Stop the Motor when when performing a Move Continuous command." + System.Environment.NewLine + message; 
            } }


        /// <summary>
        /// Registers the physical and rotation settings sections so that UsesSettingsID matches
        /// updates to either section. The actor stays disabled until UpdateSettings sees a rotation
        /// mode other than LinearRange.
        /// </summary>
        public StopMoveActor(IGenericDeviceCLI device) : base(device, "Stop a Move Continuous command.")
        {
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
            this.AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);
            Enabled = false;
        }

        /// <summary>
        /// This function stops any outstanding function.
        /// </summary>
        /// <param name="sequenceLogger"></param>
        /// <param name="callback"></param>
        /// <returns>The command ID associated with the stop functions command</returns>
        public override ulong Stop (ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            GenericAdvancedMotorCLI device = _device as GenericAdvancedMotorCLI;
            if (device != null)
            {
                // Stop has no try/catch, so a DeviceException from device.Stop reaches the caller;
                // Invoke catches it instead.
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Stopped", null);
                ulong cmdID = device.Stop(callback);
                // The stop command's ID is kept in _stopID, apart from the _commandID that Invoke
                // records.
                _stopID = cmdID;
                return cmdID;
            }

            return 0;
        }

        /// <summary>
        /// Invoke stop move on the GenericAdvancedMotorCLI object.  
        /// </summary>
        /// <param name="sequenceLogger"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            // The @params argument is not read here; the only dependency is the device type.
            GenericAdvancedMotorCLI device = _device as GenericAdvancedMotorCLI;
            if (device != null)
            {
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Stop Move", null);
                try
                {
                    ulong cmdID = device.Stop(callback);

                    // Record the Asynchronous CmdID
                    this._commandID = cmdID;
                    return cmdID;
                }
                catch (DeviceException e)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", e);
                    // After forwarding, control falls through and returns 0, the same value
                    // returned for an unsupported device.
                    device.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                }
                return 0;

            }
            // Records diagnostic 1040, the same code the PID actor uses for an unsupported device.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", default(string), default(Dictionary<string, object>)); 


            return 0;
        }

        /// <summary>
        /// Creates the Parameters used to define Stop Move function actor.
        /// </summary>
        /// <returns></returns>
        public override FunctionParameters CreateParameter()
        {
            return new StopMoveFunctionParameters();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return StopMoveFunctionParameters.Verify(@params, _device);
        }

        /// <summary>
        /// Uses the DeviceSettings to enable the Stop Method.  If a Device is not a Rotational Stage it sets the Actor to 
        /// be disabled.
        /// </summary>
        /// <param name="deviceSettings"></param>
        /// <param name="settingsID"></param>
        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);

            // Updates to unregistered sections leave Enabled unchanged.
            if (UsesSettingsID(settingsID))
            {
                // Enabled is reset to false first, so non-motor settings or missing rotation
                // settings leave the actor disabled.
                Enabled = false;
                MotorDeviceSettings motorSettings = deviceSettings as MotorDeviceSettings;
                if (motorSettings != null)
                {
                    RotationSettings rotationSettings = motorSettings.Rotation;
                    if (rotationSettings != null)
                    {
                        // LinearRange maps to 0 (disabled) and any other mode maps to 1 (enabled);
                        // for example, RotationalUnlimited enables the actor.
                        byte enabled = (byte)((rotationSettings.RotationMode == RotationSettings.RotationModes.LinearRange) ? 0 : 1);
                        Enabled = enabled != 0;
                    }
                }
            }
        }
    }

}
