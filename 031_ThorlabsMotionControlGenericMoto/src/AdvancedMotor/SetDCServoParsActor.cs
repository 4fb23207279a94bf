/*
 * Exposes a device command that writes PID gains (proportional, integral, derivative and integral
 * limit) to a DC servo motor. Four integer parameter definitions each read or write one gain
 * through their own interface, and SetDCServoParamsActor registers them so each gain can be edited
 * on its own. SetDCServoParsFunctionParameters holds the four values. CreateParameter seeds it
 * from the device's DC servo settings; it can be turned into a string-keyed dictionary and read
 * back from one, and Verify checks every gain against 0–32767. Invoke copies the values into a
 * DCPIDParameters and sends them with SetDCPIDParams, logging the call and forwarding any
 * DeviceException.
 */
using Thorlabs.MotionControl.DeviceManagerCLI;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.GenericMotorCLI.ControlParameters;
using Thorlabs.MotionControl.GenericMotorCLI.Settings;
using Thorlabs.MotionControl.Tools.Logging;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Thorlabs.MotionControl.GenericMotorCLI.AdvancedMotor
{
    /// <summary>
    ///  A ISetFunction that is used for setting the PID Derivative parameter.
    /// </summary>
    class SetDerivativeFunction : FunctionParameterIntDefinition<ISetDerivativeFunction>
    {
        private int DerivativeMinValue;
        private int DerivativeMaxValue;
        private int DerivativeStepSize;

        /// <summary>
        /// The base receives an empty third argument and the range 0 to 0x7fff (32767) with step 1,
        /// which are the same bounds SetDCServoParsFunctionParameters.Verify checks before the
        /// actor is invoked.
        /// </summary>
        public SetDerivativeFunction(string shortName, string longName)
            : base(shortName, longName, string.Empty, 0, 0x7fff, 1)
        { }

        /// <summary>
        /// Goes through ISetDerivativeFunction, so any parameter object that implements it can be
        /// edited; in this code that object is SetDCServoParsFunctionParameters.
        /// </summary>
        public override int GetValue(ISetDerivativeFunction functionParameter)
        {
            return functionParameter.Derivative;
        }

        public override void SetValue(ISetDerivativeFunction functionParameter, int value)
        {
            functionParameter.Derivative = value;
        }
    }

    /// <summary>
    ///  A ISetFunction that is used for setting the PID Integral parameter.
    /// </summary>
    class SetIntegralFunction : FunctionParameterIntDefinition<ISetIntegralFunction>
    {
        private int IntegralMinValue;
        private int IntegralMaxValue;
        private int IntegralStepSize;

        /// <summary>
        /// Same 0–32767 range and step of 1 as the derivative definition.
        /// </summary>
        public SetIntegralFunction(string shortName, string longName)
            : base(shortName, longName, string.Empty, 0, 0x7fff, 1)
        { }

        public override int GetValue(ISetIntegralFunction functionParameter)
        {
            return functionParameter.Integral;
        }

        public override void SetValue(ISetIntegralFunction functionParameter, int value)
        {
            functionParameter.Integral = value;
        }
    }

    /// <summary>
    ///  A ISetFunction that is used for setting the PID Integral Limit parameter.
    /// </summary>
    class SetIntegralLimitFunction : FunctionParameterIntDefinition<ISetIntegralLimitFunction>
    {
        private int IntegralLimitMinValue;
        private int IntegralLimitMaxValue;
        private int IntegralLimitStepSize;

        /// <summary>
        /// The integral limit uses the same 0–32767 range, even though it bounds the integral term
        /// rather than acting as a gain.
        /// </summary>
        public SetIntegralLimitFunction(string shortName, string longName)
            : base(shortName, longName, string.Empty, 0, 0x7fff, 1)
        { }

        public override int GetValue(ISetIntegralLimitFunction functionParameter)
        {
            return functionParameter.IntegralLimit;
        }

        public override void SetValue(ISetIntegralLimitFunction functionParameter, int value)
        {
            functionParameter.IntegralLimit = value;
        }
    }

    /// <summary>
    /// Edits the proportional gain, following the same pattern and 0–32767 range as the other three
    /// definitions.
    /// </summary>
    class SetProportionalFunction : FunctionParameterIntDefinition<ISetProportionalFunction>
    {
        private int ProportionalMinValue;
        private int ProportionalMaxValue;
        private int ProportionalStepSize;

        public SetProportionalFunction(string shortName, string longName)
            : base(shortName, longName, string.Empty, 0, 0x7fff, 1)
        { }

        public override int GetValue(ISetProportionalFunction functionParameter)
        {
            return functionParameter.Proportional;
        }

        public override void SetValue(ISetProportionalFunction functionParameter, int value)
        {
            functionParameter.Proportional = value;
        }
    }

    /// <summary>
    /// Implements all four per-gain interfaces, so a single instance serves every definition that
    /// SetDCServoParamsActor registers.
    /// </summary>
    public class SetDCServoParsFunctionParameters : FunctionParameters, ISetDerivativeFunction, ISetIntegralFunction, ISetIntegralLimitFunction, ISetProportionalFunction
    {
        #region Fields
        private int _derivative;
        private int _integral;
        private int _integralLimit;
        private int _proportional;
        #endregion

        #region Constructors
        /// <summary>
        /// All gains start at zero and are then copied from DCDiff, DCInt, DCIntLim and DCProp; a
        /// null settings argument leaves all four at zero.
        /// </summary>
        public SetDCServoParsFunctionParameters(DCServoSettings dcServoSettings)
        {
            _derivative = 0;
            _integral = 0;
            _integralLimit = 0;
            _proportional = 0;
            if (dcServoSettings != null)
            {
                this.Derivative = dcServoSettings.DCDiff;
                this.Integral = dcServoSettings.DCInt;
                this.IntegralLimit = dcServoSettings.DCIntLim;
                this.Proportional = dcServoSettings.DCProp;
            }
        }

        /// <summary>
        /// Copy constructor used by Clone. It copies through the virtual properties, so a derived
        /// class's setter overrides also run here. A null source throws NullReferenceException.
        /// </summary>
        public SetDCServoParsFunctionParameters(SetDCServoParsFunctionParameters functionActor)
        {
            _derivative = 0;
            _integral = 0;
            _integralLimit = 0;
            _proportional = 0;
            this.Derivative = functionActor.Derivative;
            this.Integral = functionActor.Integral;
            this.IntegralLimit = functionActor.IntegralLimit;
            this.Proportional = functionActor.Proportional;
        }

        public SetDCServoParsFunctionParameters()
        {
            _derivative = 0;
            _integral = 0;
            _integralLimit = 0;
            _proportional = 0;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Checks the supplied <see cref="FunctionActors.FunctionParameters"/> can be
        /// cast to this type.
        /// </summary>
        /// <param name="functionParameters"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Verify(FunctionParameters functionParameters, IGenericDeviceCLI device)
        {
            // A null argument or any other FunctionParameters subtype fails the type check and
            // returns false before any range test.
            SetDCServoParsFunctionParameters fp = functionParameters as SetDCServoParsFunctionParameters;
            if (fp == null)
            {
                return false;
            }

            // Every gain must lie in 0..32767 inclusive. For example, Proportional = 40000 fails
            // the whole check even when the other three are valid.
            return fp.Proportional >= 0 && fp.Proportional <= 32767
                && fp.Integral >= 0 && fp.Integral <= 32767
                && fp.Derivative >= 0 && fp.Derivative <= 32767
                && fp.IntegralLimit >= 0 && fp.IntegralLimit <= 32767;
        }
        #endregion

        #region Properties
        public virtual int Derivative
        {
            get
            {
                return _derivative;
            }
            set
            {
                _derivative = value;
            }
        }

        public virtual int Integral
        {
            get
            {
                return _integral;
            }
            set
            {
                _integral = value;
            }
        }

        public virtual int IntegralLimit
        {
            get
            {
                return _integralLimit;
            }
            set
            {
                _integralLimit = value;
            }
        }

        public virtual int Proportional
        {
            get
            {
                return _proportional;
            }
            set
            {
                _proportional = value;
            }
        }

        #endregion

        #region Methods

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool PopulateFromCollection(Dictionary<string, object> parameters)
        {
            // Writes the backing fields directly and bypasses the virtual setters. Each key
            // matches one that CreateCollection writes, so a round trip restores the same values.
            // The method returns true in every case.
            _derivative = ReadParameter<int>(parameters, "Derivative", 0);
            _integral = ReadParameter<int>(parameters, "Integral", 0);
            _integralLimit = ReadParameter<int>(parameters, "IntegralLimit", 0);
            _proportional = ReadParameter<int>(parameters, "Proportional", 0);
            return true;
        }

        public override Dictionary<string, object> CreateCollection()
        {
            // These keys must stay identical to the ones PopulateFromCollection reads. They also
            // match the short names that the actor gives its definitions.
            Dictionary<string, object> buffer = new Dictionary<string, object>();
            if (buffer != null)
            {
                buffer.Add("Derivative", _derivative);
                buffer.Add("Integral", _integral);
                buffer.Add("IntegralLimit", _integralLimit);
                buffer.Add("Proportional", _proportional);
            }
            return buffer;
        }

        public override string GetDetails(Dictionary<string, string> units)
        {
            // The units argument is not used. For example, P=10, I=5, D=3 and limit 100 give the
            // four lines "P=10", "I=5", "D=3" and "ILimit=100".
            return string.Format("P={0}\nI={1}\nD={2}\nILimit={3}", Proportional, Integral, Derivative, IntegralLimit);
        }

        public override FunctionParameters Clone()
        {
            return new SetDCServoParsFunctionParameters(this);
        }

        #endregion
    }

    /// <summary>
    /// The actor behind the "Set PID Parameters" device command. It owns the four per-gain
    /// definitions and turns a SetDCServoParsFunctionParameters into one SetDCPIDParams call.
    /// </summary>
    public class SetDCServoParamsActor : FunctionActor
    {
        #region Fields
        private SetDerivativeFunction _setDerivativeFunction = null;
        private SetIntegralFunction _setIntegralFunction = null;
        private SetIntegralLimitFunction _setIntegralLimitFunction = null;
        private SetProportionalFunction _setProportionalFunction = null;
        #endregion

        #region Constructors

        public override string LongDescription
        { get { return "This function will set the PID parameters."; } }

        /// <summary>
        /// Each definition's short name equals its dictionary key, and the list is built in the
        /// order P, I, D, IntegralLimit.
        /// </summary>
        public SetDCServoParamsActor(IGenericDeviceCLI device)
            : base(device, "Set PID Parameters.", FunctionActorTypes.DeviceCmd)
        {
            _setDerivativeFunction = new SetDerivativeFunction("Derivative", "The derivative component of the PID settings");
            _setIntegralFunction = new SetIntegralFunction("Integral", "The integral component of the PID settings");
            _setIntegralLimitFunction = new SetIntegralLimitFunction("IntegralLimit", "The upper limit of the integral component of the PID settings");
            _setProportionalFunction = new SetProportionalFunction("Proportional", "The proportional component of the PID settings");

            // Replaces any existing FunctionDefinitions list with a fresh one that holds only
            // these four definitions.
            FunctionDefinitions = new List<FunctionParameterDefinition>();
            FunctionDefinitions.Add(_setProportionalFunction);
            FunctionDefinitions.Add(_setIntegralFunction);
            FunctionDefinitions.Add(_setDerivativeFunction);
            FunctionDefinitions.Add(_setIntegralLimitFunction);
        }
        #endregion

        #region Methods

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Invoke(FunctionParameters @params, ISequenceLogger sequenceLogger)
        {
            // Both casts must succeed. Otherwise control skips to the diagnostic and returns false
            // without writing a sequence log entry.
            IDCPIDParameters deviceInterface = _device as IDCPIDParameters;
            SetDCServoParsFunctionParameters functionParams = @params as SetDCServoParsFunctionParameters;
            if (deviceInterface != null && functionParams != null)
            {
                // The entry is logged before the device call, so it is recorded even when
                // SetDCPIDParams throws.
                sequenceLogger.LogDeviceEntry(_device.DeviceID, "Set PID Parameters", functionParams.CreateCollection());
                try
                {
                    // Derivative, Integral, IntegralLimit and Proportional map onto the matching
                    // gain fields, and ParameterFilter is set to the fixed value 15 on every call.
                    DCPIDParameters pidParameters = new DCPIDParameters();
                    pidParameters.DerivativeGain = functionParams.Derivative;
                    pidParameters.IntegralGain = functionParams.Integral;
                    pidParameters.IntegralLimit = functionParams.IntegralLimit;
                    pidParameters.ProportionalGain = functionParams.Proportional;
                    pidParameters.ParameterFilter = 15;
                    deviceInterface.SetDCPIDParams(pidParameters);
                    return true;
                }
                catch (DeviceException e)
                {
                    // Only DeviceException is caught; other exceptions propagate. The exception is
                    // forwarded only when the device also implements IGenericCoreDeviceCLI, and
                    // false is returned either way.
                    sequenceLogger.LogError(_device.DeviceID, "Sequence Error", e);
                    IGenericCoreDeviceCLI core = _device as IGenericCoreDeviceCLI;
                    if (core != null)
                    {
                        core.ForwardException(this, new ExceptionUpdateEventArgs(e.DeviceID, e));
                    }
                }
                return false;
            }
            // Reached when the device lacks IDCPIDParameters or the parameters are of the wrong
            // type. It records diagnostic 1040.
            Tools.Logging.EventLogManager.DefaultLogger.RecordDiagnostic(1040, "Invalid Device", default(string), default(Dictionary<string, object>));
            return false;
        }

        public override FunctionParameters CreateParameter()
        {
            // When the actor's settings implement IDCServoSettings, the parameters are prefilled
            // with the device's current gains; otherwise they are all zero.
            IDCServoSettings params_settings = _deviceSettings as IDCServoSettings;
            if (params_settings != null)
            {
                return new SetDCServoParsFunctionParameters(params_settings.DCServo);
            }
            return new SetDCServoParsFunctionParameters();
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public override bool VerifyParameters(FunctionParameters @params)
        {
            return SetDCServoParsFunctionParameters.Verify(@params, _device);
        }
        #endregion
    }
}
