/*
 * Wraps a single jog of an advanced motor as a stoppable sequence function. CreateParameter
 * supplies a JogFunctionParameters that holds only a direction, and VerifyParameters hands it to
 * that class's Verify. Invoke logs the step, switches the device's jog mode to single step if
 * needed, then starts the jog. Invoke and Stop each store the command ID the device returns, in
 * _commandID and _stopID, and return it. They return 0 when the device is not a
 * GenericAdvancedMotorCLI or a device call throws a DeviceException.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class JogActor : StoppableFunctionActor
    {

        #region Constructors

        public override string LongDescription
        {
            get
            {
                string operationDescription = "This function will Jog the Motor in the defined direction."
                                              + Environment.NewLine;


                string contextComment =
                    "The step size, velocity and acceleration can be defined using the Set Jog Parameters Function.";
                   

                return operationDescription + contextComment;
            }
        }


        /// <summary>
        /// Declares one user-editable parameter, the jog direction. Step size, velocity and
        /// acceleration are not parameters of this actor and come from the jog settings already on
        /// the device.
        /// </summary>
        public JogActor(IGenericDeviceCLI device) :
            base(device, "Jog the Motor.")
        {


            FunctionDefinitions = new List<FunctionParameterDefinition>();

            FunctionDefinitions.Add(new SetDirectionFunction("Jog Direction", "The direction in which the jog will move"));
        }

        #endregion

        #region Implementation of IGenericFunctionActor

        /// <summary>
        /// Issues a stop only when the device is a GenericAdvancedMotorCLI, storing the returned ID
        /// in _stopID as well as returning it. For any other device nothing is logged and 0 is
        /// returned.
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
            var parameters = @params as JogFunctionParameters;
            if (device != null && parameters != null)
            {
                try
                {


                    sequenceLogger.LogDeviceEntry(device.DeviceID, "Jog", parameters.CreateCollection());

                    // Jog parameters are read in device units so they can be written back
                    // unchanged apart from the mode.
                    var jogParameters = device.GetJogParams_DeviceUnit();

                    // Invoke always jogs in single-step mode. A device in any other jog mode is
                    // switched to SingleStep and a warning goes to the sequence log. If the mode
                    // is already SingleStep, nothing is written and there is no pause.
                    if (jogParameters.JogMode != JogParametersBase.JogModes.SingleStep)
                    {
                        jogParameters.JogMode = JogParametersBase.JogModes.SingleStep;
                        device.SetJogParams_DeviceUnit(jogParameters);
                        // Pauses 100 ms after writing the new mode, before the jog command is
                        // sent.
                        System.Threading.Thread.Sleep(100);
                        sequenceLogger.LogWarning(device.DeviceID,
                                                  "Sequence warning", "Changing Jog Mode to Single Step");
                    }

                    // The ID from MoveJog is kept in _commandID and returned to the sequence.
                    var commandID = device.MoveJog(parameters.Direction, callback);
                    _commandID = commandID;
                    return commandID;
                }

                catch (DeviceException ex)
                {
                    // A DeviceException from any device call in the try block is logged, passed to
                    // device.ForwardException, and turned into a 0 return instead of propagating.
                    sequenceLogger.LogError(device.DeviceID, "Sequence Error", ex);
                    device.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                    return 0;
                }
            }
            // Reached when the device or the parameters are not of the expected type, including a
            // null @params. A diagnostic is recorded and 0 is returned.
            EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device");
            return 0;
        }

        public override FunctionParameters CreateParameter()
        {
            return new JogFunctionParameters();
        }

        #endregion

        #region Overrides of FunctionActor

        public override bool VerifyParameters(FunctionParameters @params)
        {

            return JogFunctionParameters.Verify(@params, _device);
        }

        /// <summary>
        /// Adds no settings handling of its own, and the constructor registers no settings sections
        /// for this actor.
        /// </summary>
        public override void UpdateSettings(DeviceSettings deviceSettings, DeviceSettingsSectionIDs? settingsID)
        {
            base.UpdateSettings(deviceSettings, settingsID);
        }

        #endregion


    }
}
