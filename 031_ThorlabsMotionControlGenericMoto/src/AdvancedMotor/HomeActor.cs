/*
 * Provides a sequence function that homes a motor, together with its parameter type. HomeActor
 * checks that its device is a GenericAdvancedMotorCLI, logs the step to the sequence logger, and
 * issues Home or Stop with the caller's callback. It keeps the returned command or stop ID in
 * inherited fields. HomeFunctionParameters carries no data; it only marks parameters as belonging
 * to this function.
 */
using System;
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.Tools.Logging;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    public class HomeFunctionParameters: FunctionParameters
    {
        #region Static Methods

        /// <summary>
        /// Accepts any HomeFunctionParameters instance, subclasses included; null or any other type
        /// gives false. The device argument is not consulted.
        /// </summary>
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            if (functionParameters as HomeFunctionParameters != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion Static Methods

        #region Public Methods

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>FunctionParameters</returns>
        public override FunctionParameters Clone()
        {
            // With no fields to copy, a new empty instance is a complete clone.
            return new HomeFunctionParameters();
        }

        #endregion
    }

    public class HomeActor : StoppableFunctionActor
    {
        #region Constructor

        public HomeActor(IGenericDeviceCLI device)
            : base(device, "Move to the Home position.")
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns 0 without logging when the device is not a GenericAdvancedMotorCLI. Otherwise
        /// the ID from advMotor.Stop is both stored in _stopID and returned. Exceptions thrown by
        /// Stop are not caught here.
        /// </summary>
        public override ulong Stop(ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            GenericAdvancedMotorCLI advMotor = _device as GenericAdvancedMotorCLI;

            if (advMotor != null)
            {
                sequenceLogger.LogDeviceEntry(advMotor.DeviceID, "Stopped", null);
                ulong stopID = advMotor.Stop(callback);
                this._stopID = stopID;
                return stopID;
            }
            return 0;
        }

        /// <summary>
        /// Invokes the function.
        /// </summary>
        /// <param name="params">The function parameters.</param>
        /// <param name="sequenceLogger">The sequence logger.</param>
        public override ulong Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger, Action<ulong> callback)
        {
            // A return of 0 means no homing command was issued. Either the device has the wrong
            // type, which is recorded as diagnostic 1040, or Home threw a DeviceException, which
            // is logged to the sequence and passed to advMotor.ForwardException. Exceptions of
            // other types propagate to the caller.
            GenericAdvancedMotorCLI advMotor = this._device as GenericAdvancedMotorCLI;

            if (advMotor != null)
            {
                try
                {
                    sequenceLogger.LogDeviceEntry(advMotor.DeviceID, "Homing", null);
                    ulong commandID = advMotor.Home(callback);
                    this._commandID = commandID;
                    return commandID;
                }
                catch (DeviceException ex)
                {
                    sequenceLogger.LogError(advMotor.DeviceID, "Sequence Error", ex);
                    advMotor.ForwardException(this, new ExceptionUpdateEventArgs(ex.DeviceID, ex));
                }
            }
            else
            {
                EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", null);
            }
            return 0;
        }

        public override FunctionParameters CreateParameter()
        {
            return new HomeFunctionParameters();
        }

        /// <summary>
        /// Delegates to HomeFunctionParameters.Verify, so only the runtime type of the parameters
        /// decides the result.
        /// </summary>
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return HomeFunctionParameters.Verify(@params, this._device);
        }

        #region Properties

        /// <summary>
        /// Gets the long description.
        /// </summary>
        /// <value>The long description.</value>
        public override String LongDescription
        {
            get { return "This function will locate the Home position and move to it."; }
        }

        #endregion

        #endregion Methods
    }
}
