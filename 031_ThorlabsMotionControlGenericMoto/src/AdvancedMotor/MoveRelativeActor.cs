/*
 * Turns a relative move of an advanced motor into a stoppable sequence function whose parameters
 * are a step size in real units and a direction. The step-size definition is kept in a field so
 * that UpdateSettings can pass fresh motor settings into it. VerifyParameters checks the step
 * against the maximum position in _deviceSettings. Invoke converts the real distance to device
 * units, sends the move and keeps the returned command ID. Stop does the same for a stop command.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class MoveRelativeActor : StoppableFunctionActor
    {

        #region Constructors

        public override string LongDescription
        {
            get
            {
                return "This function will Move the Motor by the defined distance and direction.";
            }
        }



        public MoveRelativeActor(IGenericDeviceCLI device) :
            base(device, "Move the Motor by a defined distance.")
        {

           AddDeviceSettingsID(DeviceSettingsSectionIDs.PhysicalSettings);
           AddDeviceSettingsID(DeviceSettingsSectionIDs.RotationSettings);

            // The step-size definition receives the device and is the only definition this actor
            // updates when settings change.
            _setStepSizeFunction = new SetStepSizeFunction(device,
                "Move distance", "The relative move distance");
            


            FunctionDefinitions = new List<FunctionParameterDefinition>();

            FunctionDefinitions.Add(_setStepSizeFunction);

            FunctionDefinitions.Add(new SetDirectionFunction("Move Direction", "The direction of travel of the move"));
        }

        #endregion

        #region Implementation of IGenericFunctionActor

        /// <summary>
        /// Stops only a GenericAdvancedMotorCLI, recording the ID in _stopID. Any other device gets
        /// no log entry and a 0 return.
        /// </summary>
        public override UInt64 Stop(ISequenceLogger sequenceLogger, Action<UInt64> callback)
        {
           var device = _device as GenericAdvancedMotorCLI;
 
           if (device != null)
           {
               sequenceLogger.LogDeviceEntry(device.DeviceID, "Stopped");
               var commandID = device.Stop(callback);
               _stopID = commandID; 
               return commandID;
            }
           return 0;
        }

        public override UInt64 Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger,
                                      Action<UInt64> callback)
        {
            var device = _device as GenericAdvancedMotorCLI;
            var parameters = @params as MoveRelativeFunctionParameters;
            
           
            if (device != null && parameters != null)
            {
                // The move is logged with its parameters before any conversion or device call.
                sequenceLogger.LogDeviceEntry(device.DeviceID, "Move Relative", parameters.CreateCollection());

                decimal realDistance = parameters.StepSize;
                // Converts the real-unit step to device units using the Length conversion. The
                // result is cast to UInt32 because direction travels as a separate argument and
                // Verify requires a step greater than zero.
                var distance = device.UnitConverter.RealToDeviceUnit(realDistance, DeviceUnitConverter.UnitType.Length, false);

                try
                {
                    var commandID = device.MoveRelative_DeviceUnit(parameters.Direction, (UInt32)distance, callback);
                    // The ID is kept in _commandID as well as returned.
                    _commandID = commandID;
                    return commandID;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return 0;
                }
            }
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return 0;
        }

        public override FunctionParameters CreateParameter()
        {
            return new MoveRelativeFunctionParameters();
        }

        #endregion

        #region Overrides of FunctionActor

        public override bool VerifyParameters(FunctionParameters @params)
        {
           
            // _deviceSettings is cast to MotorDeviceSettings because Verify reads
            // settings.Physical.MaxPosUnit.
            return MoveRelativeFunctionParameters.Verify(@params, _device, _deviceSettings as MotorDeviceSettings);
        }

        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
            // Acts only on sections that UsesSettingsID accepts, and forwards only
            // MotorDeviceSettings to the step-size definition.
            if (UsesSettingsID(settingsID))
            {
                var settings = deviceSettings as MotorDeviceSettings;
                if (settings != null)
                {
                    _setStepSizeFunction.UpdateSettings(settings);
                }
            }
        }

        #endregion

        private SetStepSizeFunction _setStepSizeFunction;
    }
}
