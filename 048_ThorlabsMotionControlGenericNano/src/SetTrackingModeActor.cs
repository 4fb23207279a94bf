/*
 * Wraps one device command, setting the NanoTrak operating mode, as a function actor that a
 * sequence can create parameters for, verify and invoke. CreateParameter supplies a parameters
 * object whose mode starts as Tracking, and VerifyParameters hands range checking to that
 * parameters class. Invoke casts the device and parameters to their concrete types before calling
 * SetMode. Failures are reported to the caller as a false return, and device exceptions are also
 * logged and forwarded through the device.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericNanoTrakCLI
{
    public class SetTrackingModeActor : FunctionActor
    {
        /// <summary>
        /// Registers a single function definition that describes the mode argument shown to whoever
        /// builds the sequence step.
        /// </summary>
        public SetTrackingModeActor(IGenericDeviceCLI device) : base(device, "Sets the tracking mode", FunctionActorTypes.DeviceCmd)
        {
            //Initialise the function definitions for this device
            var functionDefinitions = new List<FunctionParameterDefinition>();
            functionDefinitions.Add(new SetTrackingModeFunction(
                "Control Mode",
                "The control mode"
                ));

            this.FunctionDefinitions = functionDefinitions;
        }

        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Both casts use 'as', so a device or parameter object of another type yields null and
            // falls through to the diagnostic below and a false return instead of throwing.
            var device = _device as ThorlabsGenericNanoTrakCLI;
            var actorParams = @params as SetTrackingModeFunctionParameters;
            if (device != null && actorParams != null)
            {
                //Write a log diagnostic message to show that we are invoking the action 
                EventLogManager.DefaultLogger.RecordDiagnostic(int.Parse(device.SerialNo), "Invoke Action: ", Description, actorParams.CreateCollection());
                try
                {
                    // Only DeviceException is caught here; any other exception type propagates out
                    // of Invoke to the caller.
                    device.SetMode(actorParams.Mode);
                }
                catch (DeviceException ex)
                {
                    ex.LogException();
                    // Forwarding raises the error to listeners on the device while the sequence
                    // itself only sees the false result.
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return false;
                }
                return true;
            }

            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");    /* 1040 = Invalid Device*/
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            return new SetTrackingModeFunctionParameters();
        }

        public override bool VerifyParameters(FunctionParameters @params)
        {
            //Specifically verify the parameters for this action
            return SetTrackingModeFunctionParameters.Verify(@params, _device);
        }

        /// <summary>
        /// Adds nothing to the base behaviour; the mode argument is not drawn from device settings.
        /// </summary>
        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
        }
    }
}
